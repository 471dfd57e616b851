/*
 * Reads the product and schema versions from the database and caches them in a static pair, writes
 * the data engine's schema (types, included classes, classes and attributes) out as XML, and
 * restarts configuration observation. It also runs caller actions inside a history transaction or
 * under a temporarily swapped thread principal, and resolves object types and classes by id or
 * name. The version pair is shared across calls, so a refresh needs the reload flag. Several
 * methods report failure as a GenericResult instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml;
using Valnonex.CUSTUtility.Core.Import;
using Valnonex.CUSTUtility.Core.Linking;
using Valnonex.CUSTUtility.Core.Linking.Netwalk;
using Valnonex.CUSTUtility.Core.PreService;
using Valnonex.CUSTUtility.Core.Reflection;
using Valnonex.CUSTUtility.Core.Services;
using Valnonex.CUSTUtility.Core.ServiceTypes;
using Valnonex.Common.Configuration;
using talnerex.ServiceManager.BizLogic;
using talnerex.SPS.Config;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.History;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.DataLayer.Transaction;
using talnerex.SPS.Engines;
using talnerex.SPS.Security;
using talnerex.SPS.Utility;

namespace Valnonex.CUSTUtility.Core
{
	public static partial class DataLayerUtils
	{
		/// <summary>
		/// Returns the cached product version as First and the schema version as Second; the
		/// database is queried only on the first call or when reload is true.
		/// </summary>
		public static GenericResult<Version, Version> LoadProductAndDbVersion(string connectString, bool reload = false)
		{
			if (reload || _productVersions == default)
			{
				// The LEFT JOIN ON 1=1 still yields a row when SchemaProductVersion is empty, with
				// a null Version column, so the schema version can load without a product row.
				CUSTUtility.Core.SqlResult res = LoadRemoteSqlTable(connectString, 30, "SELECT TOP 1 s.[Main],s.[Minor],p.[Version] FROM [SchemaVersion] AS s LEFT JOIN [SchemaProductVersion] AS p ON 1=1");
				// An empty result is treated like a failed query; the cache is left untouched, so
				// after a failed reload later calls keep returning the older pair.
				if (res.Ok && res.Data.Rows.Count > 0)
				{
					// TOP 1 limits this loop to at most one pass.
					foreach (DataRow r in res.Data.Rows)
					{
						var sqlVersion = new Version(r.GetInteger("Main"), r.GetInteger("Minor"));
						var productVersion = new Version(r.GetString("Version", "1.0"));
						_productVersions = new Pair<Version>(productVersion, sqlVersion);
					}
				}
				else
				{
					return new GenericResult<Version, Version>(res.Exception, res.Message);
				}
			}
			return new GenericResult<Version, Version>(_productVersions.First, _productVersions.Second);
		}

		/// <summary>
		/// Trims spaces and brackets from the alias and brackets it again if it contains a space or
		/// hyphen or is reserved; First tells whether that happened. Example: expression "[Order
		/// Date]" with alias "Order Date" becomes "[Order Date]" because it matches the bracketed
		/// alias. Example: "SUM(x)" with " Total " gives "SUM(x) AS Total", if Total is not
		/// reserved.
		/// </summary>
		public static Pair<bool, string> ExpressionAlias(string expression, string alias)
		{
			alias = alias?.Trim(' ', '[', ']') ?? "";
			var res = new Pair<bool, string>(alias.ContainsAny(' ', '-') || _asqlReservedIdentifier.Contains(alias));
			if (res.First)
				alias = '[' + alias + ']';
			res.Second = string.Equals(expression, '[' + alias + ']', StringComparison.Ordinal)
				|| string.Equals(expression, alias, StringComparison.Ordinal)
					? alias : expression + " AS " + alias;
			return res;
		}

		public static GenericResult<string> ExportSchemaSummaryXml()
		{
			try
			{
				var res = new StringBuilder();
				using XmlWriter writer = res.XmlWriterWithEncoding(false);
				// The root element is stamped with the current UTC time in round-trip "O" format.
				writer.WriteStartElementWithAttributes("SchemaSummary", "Time", DateTime.UtcNow.ToString("O", CultureInfo.InvariantCulture));
				DataTable schemaVersion = FragmentRequestBase.SimpleLoad(
					SPSDataEngineSchemaReader.ClassGetIDFromName("PLBAProductVersionClassBase"),
					"MajorVersion,ServicePack,Patch,BuildNumber,InstallationDate", "");
				// Sorting by InstallationDate descending and taking one row picks the latest
				// installation. The version attributes must be written here, before the Types
				// child, because XmlWriter accepts attributes only before element content. An
				// empty table writes no version attributes.
				foreach (DataRow r in schemaVersion.Select("", "InstallationDate DESC").Take(1))
				{
					writer.WriteAttributeString("Major", r.GetInteger("MajorVersion"));
					writer.WriteAttributeString("ServicePack", r.GetInteger("ServicePack"));
					writer.WriteAttributeString("Patch", r.GetInteger("Patch"));
					writer.WriteAttributeString("Build", r.GetInteger("BuildNumber"));
					writer.WriteAttributeString("Installation", r.GetDateTime("InstallationDate"));
				}
				writer.WriteStartElement("Types");
				foreach (ObjectType type in SPSDataEngineSchemaReader.ObjectTypes)
				{
					writer.WriteStartElement("Type");
					writer.WriteAttributeString("Name", type.Name);
					writer.WriteAttributeString("DisplayName", type.DisplayName);
					// BaseClass is written only when the base definition has a different name than
					// the type itself.
					if (type.BaseDataDefinition != null && !string.Equals(type.Name, type.BaseDataDefinition.Name))
						writer.WriteAttributeString("BaseClass", type.BaseDataDefinition.Name);
					foreach (ClassInclusion included in type.IncludedClasses(CardinalitySelection.All))
					{
						writer.WriteStartElement("Class");
						writer.WriteAttributeString("Name", included.Name);
						writer.WriteAttributeString("DisplayName", included.Class.DisplayName);
						writer.WriteAttributeString("Cardinality", included.Cardinality.ToString());
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				// Class elements sit directly under the root, after the closed Types element, with
				// no wrapper.
				foreach (ObjectClass objectClass in SPSDataEngineSchemaReader.ObjectClasses)
				{
					writer.WriteStartElement("Class");
					writer.WriteAttributeString("Name", objectClass.Name);
					writer.WriteAttributeString("DisplayName", objectClass.DisplayName);
					writer.WriteAttributeString("Kind", objectClass.ClassType.ToString());
					foreach (ObjectAttribute attr in objectClass.AttributeTable)
					{
						writer.WriteStartElement("Attribute");
						writer.WriteAttributeString("Name", attr.Name);
						writer.WriteAttributeString("DisplayName", attr.DisplayName);
						// Strips the text "Type" from the value-type name, so the Kind attribute
						// holds the shorter form.
						writer.WriteAttributeString("Kind", attr.AttributeValueType.ToString().Replace("Type", ""));
						// Zero length, scale or precision is left out of the output.
						if (attr.AttributeLength > 0)
							writer.WriteAttributeString("Length", attr.AttributeLength.ToString(CultureInfo.InvariantCulture));
						if (attr.Scale > 0)
							writer.WriteAttributeString("Scale", attr.Scale.ToString(CultureInfo.InvariantCulture));
						if (attr.Precision > 0)
							writer.WriteAttributeString("Precision", attr.Precision.ToString(CultureInfo.InvariantCulture));
						if (attr.RelationAttributeOtherSide != null)
						{
							writer.WriteAttributeString("TargetClass", attr.RelationOtherSide.Name);
							// A relation to the target's ID attribute (case-insensitive) writes
							// only TargetClass.
							if (!string.Equals(attr.RelationAttributeOtherSide.Name, "ID", StringComparison.OrdinalIgnoreCase))
								writer.WriteAttributeString("TargetAttribute", attr.RelationAttributeOtherSide.Name);
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.Flush();
				// The writer is flushed first so the builder holds the whole document; any
				// exception discards the partial XML.
				return new GenericResult<string>(res.ToString());
			}
			catch (Exception ex) { return new GenericResult<string>(ex, "SchemaSummary could not be generated."); }
		}

		public static GenericResult<ObjectDoc> GetObjectDoc(Guid typeId, Guid objectId, int lcid, bool includeCommonClass = false, bool includeOnlyBasicCommonAttributes = true)
		{
			return null;
		}

		/// <summary>
		/// The new coruId becomes the history transaction id. Queued events recorded under that id
		/// and the given object are then deleted, which keeps the action's changes while dropping
		/// their queued events.
		/// </summary>
		public static void RunInCoruTransaction(Action action, Guid objectId, bool suppressCoru = true)
		{
			var coruId = Guid.NewGuid();
			using (var scope = new SPSTransactionScope(new HistoryContext(coruId, Guid.NewGuid(), nameof(RunInCoruTransaction))))
			{
				action.Invoke();
				if (suppressCoru)
				{
					var queueFilter = string.Format("dbo.CREventQueueClassBase where TransactionId='{0}' AND ObjectId='{1}'", coruId, objectId);
					// Event data rows are found through the queue rows, so they have to be deleted
					// while those queue rows still exist.
					DirectDbCommand.ExecuteNonQuery("Delete dbo.CREventData where Event IN (Select ID from " + queueFilter + ")");
					DirectDbCommand.ExecuteNonQuery("Delete " + queueFilter);
				}
				// An exception from the action skips Complete, and the scope is disposed without
				// it.
				scope.Complete();
			}
		}

		/// <summary>
		/// Uses Provider.Instance when no provider is passed, registers a configuration reader and
		/// starts observation with a new engine. The collected messages are joined with CRLF in
		/// both the success and the failure result.
		/// </summary>
		public static GenericResult ConfigProviderObservationReset(Provider? provider = null)
		{
			var report = new List<string>();
			try
			{
                if (provider == null)
                {
                    report.Add("Config-Provider is taken from default Instance.");
                    provider = Provider.Instance;
                }
				ConfigurationDataLayerFactory.Instance.GetOrAdd<SPSConfigurationReader>(new SPSConfigurationReader());
				var reader = new SPSConfigurationEngine();
				provider.StartConfigurationObservation(reader);

			}
			catch (Exception ex)
			{
                report.Add("Config-Provider could not be reset.");
				return new GenericResult(ex, string.Join("\r\n", report));
			}
			return new GenericResult(true, string.Join("\r\n", report));
		}

		public static GenericResult RunInSecurityContext(Action action)
		{
			// The current principal is saved so that the finally block can restore it, whether the
			// action succeeds or throws.
			IPrincipal backup = Thread.CurrentPrincipal!;
			try
			{
				// The action runs as a SYSTEM identity that holds the single role string given
				// here.
				var restrict = new SpsPrincipal(new SpsIdentity("SYSTEM", default, default, default, default), new[] {
				"c94b9fd8-f594-4720-97b2-99a0edbfc7aa"});
				Thread.CurrentPrincipal = restrict;
				// A null action is skipped and still reported as success.
				action?.Invoke();
			}
			catch (Exception ex)
			{
				return new GenericResult(ex, "Failed on running process in security context.");
			}
			finally
			{
				Thread.CurrentPrincipal = backup;
			}
			return new GenericResult(true);
		}

		public static bool TryGetType(this Guid typeId, [NotNullWhen(true)] out ObjectType? objectType) => SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeId, out objectType);

		public static bool TryGetClass(this Guid classId, [NotNullWhen(true)] out ObjectClass? objectClass) => SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(classId, out objectClass);

		public static bool TryGetType(this string typeName, [NotNullWhen(true)] out ObjectType? objectType) => SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out objectType);

		public static bool TryGetClass(this string className, [NotNullWhen(true)] out ObjectClass? objectClass) => SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out objectClass);

		/// <summary>
		/// True only when the id resolves and the found name matches the given name, ignoring case.
		/// </summary>
		public static bool TryMatchType(this Guid typeId, string typeName) => SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeId, out var type) && String.Equals(type.Name, typeName, StringComparison.OrdinalIgnoreCase);

		public static bool TryMatchClass(this Guid classId, string className) => SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(classId, out var type) && String.Equals(type.Name, className, StringComparison.OrdinalIgnoreCase);
	}
}
