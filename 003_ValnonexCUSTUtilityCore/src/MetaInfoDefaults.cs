/*
 * Supplies a fixed catalog of meta-information definitions so that an editor can offer the usual
 * entries even when none are stored for a schema item. Each definition holds a key, the schema
 * targets it applies to, a data kind, a caption, editing flags and an optional list of choices.
 * KnownDefinitions and MetaCaptions are built on first read and then reused. NewKeys runs a query
 * on every read and returns stored names that the catalog does not cover. Choices come from fixed
 * static lists, from the MetaInfo kind enums, or are loaded from the database on first read of
 * Options, depending on the definition's SpecialReference.
 */
namespace Valnonex.CUSTUtility.Core
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Diagnostics;
	using System.Linq;
	using Newtonsoft.Json;
	using talnerex.SPS.DataLayer;
	using talnerex.SPS.DataLayer.Schema;
	using talnerex.SPS.DataLayer.Schema.Internal;

	/// <summary>
	/// Helps that MetaInfoEditor always show all usual meta information items.
	/// </summary>
	public static class MetaInfoDefaults
	{
		/// <summary>
		/// Null until KnownDefinitions is first read; after that it holds the same list for every
		/// later read.
		/// </summary>
		private static List<MetaInfoDefinition> _knownDefinitions;
		/// <summary>
		/// Case-insensitive map from key to caption, filled on the first read of MetaCaptions from
		/// the cached definition list.
		/// </summary>
		private static SortedList<string, string> _metaCaptions;

		/// <summary>
		/// Stored values in these small lists are the lowercase strings false and true; only the
		/// captions differ between the true/false, yes/no and on/off lists.
		/// </summary>
		private static List<MetaInfoOption> _trueFalseOptions = new List<MetaInfoOption>()
		{
			new MetaInfoOption("false", "False"),
			new MetaInfoOption("true", "True"),
		};
		private static List<MetaInfoOption> _yesNoOptions = new List<MetaInfoOption>()
		{
			new MetaInfoOption("false", "No"),
			new MetaInfoOption("true", "Yes"),
		};
		/// <summary>
		/// Unlike the yes/no list, No is stored as an empty string rather than false, and every
		/// definition in the catalog that uses this list also sets RemoveIfEmpty.
		/// </summary>
		private static List<MetaInfoOption> _yesNullOptions = new List<MetaInfoOption>()
		{
			new MetaInfoOption("", "No"),
			new MetaInfoOption("true", "Yes"),
		};
		private static List<MetaInfoOption> _onOffOptions = new List<MetaInfoOption>()
		{
			new MetaInfoOption("false", "Off"),
			new MetaInfoOption("true", "On"),
		};

		/// <summary>
		/// These are expression-bodied properties, not cached fields, so each read enumerates the
		/// enum again and builds a new list whose option values are the member names.
		/// </summary>
		private static List<MetaInfoOption> _metaInfoTextKind => Enum.GetValues(typeof(MetaInfo.TextKind))
			.Cast<MetaInfo.TextKind>().Select(tk => new MetaInfoOption(tk)).ToList();
		private static List<MetaInfoOption> _metaInfoNumericKind => Enum.GetValues(typeof(MetaInfo.NumericKind))
			.Cast<MetaInfo.NumericKind>().Select(tk => new MetaInfoOption(tk)).ToList();
		private static List<MetaInfoOption> _metaInfoBlobKind => Enum.GetValues(typeof(MetaInfo.BlobKind))
			.Cast<MetaInfo.BlobKind>().Select(tk => new MetaInfoOption(tk)).ToList();
		private static List<MetaInfoOption> _metaInfoBoolKind => Enum.GetValues(typeof(MetaInfo.BoolKind))
			.Cast<MetaInfo.BoolKind>().Select(tk => new MetaInfoOption(tk)).ToList();

		/// <summary>
		/// Each read returns a fresh array built from a fresh list, so a caller can change its
		/// array without affecting any other caller.
		/// </summary>
		public static MetaInfoOption[] MetaInfoTextKind => _metaInfoTextKind.ToArray();
		public static MetaInfoOption[] MetaInfoBlobKind => _metaInfoBlobKind.ToArray();
		public static MetaInfoOption[] MetaInfoNumericKind => _metaInfoNumericKind.ToArray();

		/// <summary>
		/// Several keys occur more than once with different targets, such as UseSimpleExpression
		/// for types and for classes and StagingPrefix for attributes and for classes, so Key alone
		/// does not pick a single entry. Shared lists such as _yesNoOptions are the same instance
		/// in every definition that uses them.
		/// </summary>
		public static List<MetaInfoDefinition> KnownDefinitions
		{
			get
			{
				if (_knownDefinitions == null)
				{
					// The named entries near the end of this list are the same objects as the
					// public static fields below, so a change made through either is seen through
					// both. Those fields are already set here because static field initializers
					// run before any static property of the class is read.
					_knownDefinitions = new List<MetaInfoDefinition>()
					{
						new MetaInfoDefinition() { Target = TargetKind.Any, Type = DataKind.String, Key = "CIType", Caption = "CI-Type", Options = MetaInfoOption.Options("System", "Customizable", "Custom") },
						new MetaInfoDefinition() { Target = TargetKind.Any, Type = DataKind.Date, Key = "IntroductionDate", Caption = "Introduction Date", NewByMpl = true, AllowAdd = true, RemoveIfEmpty = true },
						new MetaInfoDefinition() { Target = TargetKind.Any, Type = DataKind.Version, Key = "IntroductionVersion", Caption = "Introduction Version", NewByMpl = true, AllowAdd = true, RemoveIfEmpty = true },
						new MetaInfoDefinition() { Target = TargetKind.Type | TargetKind.Class, Type = DataKind.Asql, Key = "DisplayExpression", Caption = "Display-Expression", AllowAdd = true, RemoveIfEmpty = true },
						new MetaInfoDefinition() { Target = TargetKind.Type | TargetKind.Class, Type = DataKind.Asql, Key = "SvDisplayExpression", Caption = "SV Display-Expression", AllowAdd = true, RemoveIfEmpty = true },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Integer, Key = "Width", Caption = "Dialog Width", Unit = "px" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Integer, Key = "Height", Caption = "Dialog Height", Unit = "px" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "Icon", SpecialReference = MetaInfoDefinition.Special.IconFiles, IsIcon = true },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Bool, Key = "DisplaySPSWizard", Caption = "Display Wizard", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Bool, Key = "IsDialogCentered", Caption = "Centered Dialog", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Bool, Key = "EnableAttachmentObject", Caption = "Enable Attachment Object", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Bool, Key = "EnableExtendedDialog", Caption = "Enable Extended Dialog", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "ObjectDetailsAssembly", Caption = "Object-Details Assembly" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "ObjectDetailsType", Caption = "Object-Details Type" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Bool, Key = "UseUserCurrency", Caption = "Use User Currency", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Bool, Key = "UseSimpleExpression", Caption = "Use simple Expression", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Integer, Key = "AvailableJScriptAttrCounter", Caption = "Available JScript Attr-Counter" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "DDAddedByCustomer", Caption = "DD added by Customer" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Bool, Key = "DisableUINew", Caption = "Creation disabled in UI", Options = _onOffOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "DisplayTitle", Caption = "Display-Title" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "StateAssembly", Caption = "State Assembly" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "StateAssemblyVersion", Caption = "State Assembly Version" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "StateType", Caption = "State Type" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Bool, Key = "UseCustomReports", Caption = "Use Custom-Reports", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Bool, Key = "noDialog", Caption = "Hide Dialog", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.Bool, Key = "MultiLine", Caption = "Multi-line", Options = _yesNoOptions, AllowAdd = true, NewByMpl = true },
						new MetaInfoDefinition() { Target = TargetKind.RelationAttribute, Type = DataKind.Asql, Key = "WhereClause", Caption = "Where-clause", NewByMpl = true, RemoveIfEmpty = true },
						new MetaInfoDefinition() { Target = TargetKind.Class | TargetKind.Attribute, Type = DataKind.String, Key = "Format" },
						new MetaInfoDefinition() { Target = TargetKind.Class, Type = DataKind.Bool, Key = "UseSimpleExpression", Caption = "Use simple Expression", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.RelationAttribute, Type = DataKind.String, Key = "GridLayout", AllowAdd = true, NewByMpl = true, RemoveIfEmpty = true, SpecialReference = MetaInfoDefinition.Special.GridLayout },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.String, Key = "DisplayExpressionLeft", Caption = "Display-Expression (left)" },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.String, Key = "DisplayExpressionRight", Caption = "Display-Expression (right)" },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.String, Key = "StagingAttributeName", Caption = "Staging-Attribute Name" },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.String, Key = "StagingAttributeType", Caption = "Staging-Attribute Type" },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.String, Key = "StagingPrefix", Caption = "Staging-Prefix" },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.Float, Key = "AttributeSortOrder", Caption = "Attribute Sort-Order" },
						new MetaInfoDefinition() { Target = TargetKind.Class, Type = DataKind.String, Key = "ProductionClassName", Caption = "Production-Class Name" },
						new MetaInfoDefinition() { Target = TargetKind.Class, Type = DataKind.String, Key = "ProductionTypeName", Caption = "Production-Type Name" },
						new MetaInfoDefinition() { Target = TargetKind.Class, Type = DataKind.String, Key = "StagingAttributeCreation", Caption = "Staging-Attribute Creation" },
						new MetaInfoDefinition() { Target = TargetKind.Class, Type = DataKind.String, Key = "StagingClassCreation", Caption = "Staging-Class Creation" },
						new MetaInfoDefinition() { Target = TargetKind.Class, Type = DataKind.String, Key = "StagingClassType", Caption = "Staging-Class Type" },
						new MetaInfoDefinition() { Target = TargetKind.Class, Type = DataKind.String, Key = "StagingPrefix", Caption = "Staging-Prefix" },
						new MetaInfoDefinition() { Target = TargetKind.Class, Type = DataKind.String, Key = "StagingRelationCreation", Caption = "Staging-Relation Creation" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "AvailableJScriptAttr_1", Caption = "Available JScript-Attr" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "SSRSPath", Caption = "SSRS Path" },
						new MetaInfoDefinition() { Target = TargetKind.Type | TargetKind.Class, Type = DataKind.Bool, Key = "Deprecated", ReadOnly = true, NewByMpl = true, Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "UUXIcon", Caption = "UUX Icon", IsUuxIcon = true },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "ArchivingEnabled", Caption = "Archiving Enabled", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "ArchivingExpression", Caption = "Archiving Expression" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "PlusIcon", Caption = "UUX Plus-Icon", IsUuxIcon = true },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "StateAttributeID", Caption = "State Attribute", SpecialReference = MetaInfoDefinition.Special.StateAttribute },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "DeleteAssembly", Caption = "Deletion Assembly" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.String, Key = "DeleteType", Caption = "Deletion Code-Type" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Bool, Key = "MergeDisabled", Caption = "Merge Disabled", Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.HtmlColor, Key = "UUXColor", Caption = "UUX Color" },
						new MetaInfoDefinition() { Target = TargetKind.Type, Type = DataKind.Integer, Key = "AddActionPosition", Caption = "Position of Add-Action" },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.Bool, Key = "PLTOLocalizationParsing", Caption = "Localization-Parsing", AllowAdd = true, NewByMpl = true, RemoveIfEmpty = true, Options = _yesNullOptions },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.Bool, Key = "PLTOTrailingColumnImport", Caption = "Trailing Column-Import", AllowAdd = true, NewByMpl = true, RemoveIfEmpty = true, Options = _yesNullOptions },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.Bool, Key = "PLTOIdentifierColumn", Caption = "Is Identifier-Column", AllowAdd = true, NewByMpl = true, RemoveIfEmpty = true, Options = _yesNullOptions },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.Bool, Key = "PLTONoSchemaTransfer", Caption = "Exclude from SchemaTransfer", AllowAdd = true, NewByMpl = true, RemoveIfEmpty = true, Options = _yesNullOptions },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.Bool, Key = "PLTONoConfigPackage", Caption = "Exclude from Config-Package", AllowAdd = true, NewByMpl = true, RemoveIfEmpty = true, Options = _yesNullOptions },
						new MetaInfoDefinition() { Target = TargetKind.Class, Type = DataKind.Bool, Key = "PLTOExistsEOID", Caption = "Identify by EOID", AllowAdd = true, NewByMpl = true, RemoveIfEmpty = true, Options = _yesNullOptions },
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.Bool, Key = "ContainsHtml", Caption = "Contains HTML-tags", AllowAdd = true, RemoveIfEmpty = true, Options = _yesNoOptions },
						MetaInfoBizStateDefinition,
						MetaInfoTextDefinition,
						MetaInfoBlobDefinition,
						MetaInfoBoolDefinition,
						MetaInfoNumericDefinition,
						MetaInfoPickupReference,
						MetaInfoStateGroup,
						MetaInfoPickupIsFlag,
						new MetaInfoDefinition() { Target = TargetKind.Attribute, Type = DataKind.Bool, Key = "SvClCheckExistence", Caption = "SV-CL Check Existence", AllowAdd = true, NewByMpl = true, RemoveIfEmpty = true, Options = _yesNoOptions },
						new MetaInfoDefinition() { Target = TargetKind.Class, Type = DataKind.String, Key = "SvAbbreviation", Caption = "SV Abbreviation", AllowAdd = true, NewByMpl = true, RemoveIfEmpty = true },
					};
				}
				return _knownDefinitions;
			}
		}

		public static SortedList<string, string> MetaCaptions
		{
			get
			{
				if (_metaCaptions == null)
					_metaCaptions = KnownDefinitions.ToSortedList(a => a.Key, a => a.Caption, StringComparer.OrdinalIgnoreCase);
				return _metaCaptions;
			}
		}

		/// <summary>
		/// Nothing is cached here, so every read runs the query against the Schema-MetaInfo table
		/// again.
		/// </summary>
		public static List<string> NewKeys
		{
			get
			{
				var keys = new HashSet<string>();
				var names = DataLayerUtils.LoadSqlTable("SELECT DISTINCT [Name] FROM [Schema-MetaInfo]");
				// If the query does not report Ok, the set stays empty and the result is an empty
				// list.
				if (names.Ok)
				{
					foreach (DataRow row in names.Data.Rows) keys.Add(Convert.ToString(row["Name"]));
				}
				// The HashSet uses the default case-sensitive comparer, so a stored name that
				// differs from a known key only in case, such as width against Width, is kept. For
				// example, stored names Width and Foo leave only Foo.
				foreach (var definition in KnownDefinitions)
					keys.Remove(definition.Key);
				return keys.ToList();
			}
		}

		/// <summary>
		/// Options here is built once from the TextKind enum when this field is initialized, so
		/// this definition keeps its own list instead of rebuilding it on each read.
		/// </summary>
		public static MetaInfoDefinition MetaInfoTextDefinition = new MetaInfoDefinition()
		{
			Target = TargetKind.Attribute,
			Type = DataKind.Integer,
			Cf = "Text Kind",
			Key = "TextKind",
			Options = _metaInfoTextKind,
			Caption = "Text kind",
			NewByMpl = true
		};
		public static MetaInfoDefinition MetaInfoBlobDefinition = new MetaInfoDefinition()
		{
			Target = TargetKind.Attribute,
			Type = DataKind.Integer,
			Cf = "Blob Kind",
			Key = "BlobKind",
			Options = _metaInfoBlobKind,
			Caption = "Blob kind",
			NewByMpl = true
		};
		public static MetaInfoDefinition MetaInfoBoolDefinition = new MetaInfoDefinition()
		{
			Target = TargetKind.Attribute,
			Type = DataKind.Bool,
			Cf = "Bool Kind",
			Key = "BoolKind",
			Options = _metaInfoBoolKind,
			Caption = "Bool kind",
			NewByMpl = true
		};
		public static MetaInfoDefinition MetaInfoNumericDefinition = new MetaInfoDefinition()
		{
			Target = TargetKind.Attribute,
			Type = DataKind.Integer,
			Cf = "Numeric Kind",
			Key = "NumericKind",
			Options = _metaInfoNumericKind,
			Caption = "Numeric kind",
			NewByMpl = true,
		};
		/// <summary>
		/// Options are listed as No Constraint, Recommended, Required, so the value 2 comes before
		/// 1 in the list of choices.
		/// </summary>
		public static MetaInfoDefinition MetaInfoBizStateDefinition = new MetaInfoDefinition()
		{
			Target = TargetKind.Attribute,
			Type = DataKind.Integer,
			Key = "BizState",
			Caption = "Biz State",
			ReadOnly = true,
			Options = new List<MetaInfoOption>()
			{
				new MetaInfoOption("0", "No Constraint"),
				new MetaInfoOption("2", "Recommended"),
				new MetaInfoOption("1", "Required"),
			},
		};
		/// <summary>
		/// No fixed options are given here. Because SpecialReference is PickupReference, Options is
		/// filled from the schema's pickup classes on its first read.
		/// </summary>
		public static MetaInfoDefinition MetaInfoPickupReference = new MetaInfoDefinition()
		{
			Target = TargetKind.Attribute,
			Type = DataKind.String,
			Key = "PickupClass",
			Caption = "Pickup-class reference",
			SpecialReference = MetaInfoDefinition.Special.PickupReference,
			NewByMpl = true,
			RemoveIfEmpty = true,
			EmptyCaption = "None",
        };
		/// <summary>
		/// Options come from the state-group table on first read. The values are group numbers
		/// written as invariant-culture strings, matching the Integer data kind.
		/// </summary>
		public static MetaInfoDefinition MetaInfoStateGroup = new MetaInfoDefinition()
		{
			Target = TargetKind.Type,
			Type = DataKind.Integer,
			Key = "StateGroup",
			Caption = "State Group",
			SpecialReference = MetaInfoDefinition.Special.StateGroup,
			NewByMpl = true,
			AllowAdd = true,
			RemoveIfEmpty = true,
			EmptyCaption = "None",
		};
		/// <summary>
		/// This reads _yesNoOptions, which is declared above and is therefore already set, because
		/// static field initializers run in text order. A field declared after this one would still
		/// be null at this point.
		/// </summary>
		public static MetaInfoDefinition MetaInfoPickupIsFlag = new MetaInfoDefinition()
		{
			Target = TargetKind.Class,
			Type = DataKind.Bool,
			Key = "IsFlag",
			Caption = "Pickup is Flag",
			Options = _yesNoOptions,
			NewByMpl = true,
		};

		/// <summary>
		/// Represents a single choice, where Value is what gets stored and Caption is what is
		/// shown. Some Guid fields record the origin of loaded options, such as ClassId for pickup
		/// classes, FragmentId for state groups, and ClassId with AttributeId for state attributes.
		/// </summary>
		[DebuggerDisplay("Caption = {Caption}")]
		public class MetaInfoOption
		{
			public string Value, Caption;
			public string[] AltValues = new string[] { };
			public Guid TypeId, ClassId, AttributeId, ObjectId, FragmentId;
			/// <summary>
			/// A call with a single string argument binds to this constructor rather than the
			/// params overload, so AltValues stays the empty array from its initializer.
			/// </summary>
			public MetaInfoOption(string value)
			{
				this.Value = value;
				this.Caption = value;
			}
			/// <summary>
			/// A null caption falls back to the value, and a null altValues array is replaced by an
			/// empty one, so AltValues is not null after this constructor.
			/// </summary>
			public MetaInfoOption(string value, string caption = null, params string[] altValues)
			{
				this.Value = value;
				this.Caption = caption ?? value;
				this.AltValues = altValues ?? new string[] { };
			}
			/// <summary>
			/// The enum constructors store the member name as Value. Without an explicit caption,
			/// they use the member's Description-based string form.
			/// </summary>
			public MetaInfoOption(MetaInfo.TextKind value, string caption = null)
			{
				this.Value = value.ToString();
				this.Caption = caption ?? value.ToString(EnumStringChoice.Description);
			}
			public MetaInfoOption(MetaInfo.BlobKind value, string caption = null)
			{
				this.Value = value.ToString();
				this.Caption = caption ?? value.ToString(EnumStringChoice.Description);
			}
			public MetaInfoOption(MetaInfo.BoolKind value, string caption = null)
			{
				this.Value = value.ToString();
				this.Caption = caption ?? value.ToString(EnumStringChoice.Description);
			}
			public MetaInfoOption(MetaInfo.NumericKind value, string caption = null)
			{
				this.Value = value.ToString();
				this.Caption = caption ?? value.ToString(EnumStringChoice.Description);
			}
			public static List<MetaInfoOption> Options(params string[] values)
			{
				return values.Select(v => new MetaInfoOption(v)).ToList();
			}
			/// <summary>
			/// Takes value and caption pairs. An odd last element is dropped because n is rounded
			/// down to an even count; for example, five strings give n = 4 and two options.
			/// </summary>
			public static List<MetaInfoOption> Options2(params string[] values) // (v, c, v, c, ...)
			{
				var result = new List<MetaInfoOption>();
				int n = (values.Length / 2) * 2;
				for (int i = 0; i < n; i += 2) result.Add(new MetaInfoOption(values[i], values[i + 1]));
				return result;
			}
			/// <summary>
			/// Returning Caption makes the option display as its caption wherever ToString is used.
			/// </summary>
			public override string ToString() { return Caption; }
		}

		/// <summary>
		/// Describes one meta-information entry. Its fields are public and are set through object
		/// initializers in the catalog above.
		/// </summary>
		[DebuggerDisplay("Caption = {Caption}")]
		public class MetaInfoDefinition
		{
			public TargetKind Target;
			/// <summary>
			/// A definition that sets no Type is a string by default. SpecialReference defaults to
			/// None, which makes Options fall through the switch without a database load.
			/// </summary>
			public DataKind Type = DataKind.String;
			public Special SpecialReference = Special.None;
			public bool RemoveIfEmpty = false;
			public bool NewByMpl = false;
			public string EmptyCaption = null;
			public bool AllowAdd = false;
			public bool ReadOnly = false;
			public string Cf = null;

			public string Unit = null;
			public bool IsIcon = false;
			public bool IsUuxIcon = false;

			private string _key;
			/// <summary>
			/// Setting Key copies it into Caption only while Caption is blank, so the order written
			/// in an initializer matters. Key before Caption lets the later Caption win, Caption
			/// before Key keeps the Caption, and Key alone makes the key the caption.
			/// </summary>
			public string Key
			{
				get { return _key; }
				set
				{
					_key = value;
					if (string.IsNullOrWhiteSpace(Caption)) Caption = value;
				}
			}
			public string Caption;
			private List<MetaInfoOption> _options;
			/// <summary>
			/// Lazy getter: when no list has been assigned, it builds one according to
			/// SpecialReference and keeps it, so each query runs once per definition. For None,
			/// GridLayout, Wizard, IconFiles and SchemaClassificationProject no branch assigns a
			/// list, so Options stays null and later reads go through the switch again.
			/// </summary>
			public List<MetaInfoOption> Options
			{
				get
				{
					if (_options == null) switch(SpecialReference)
						{
							case Special.PickupReference:
								this._options = new List<MetaInfoOption>();
								// Pickup classes are ordered by name, ignoring case. The caption
								// adds the display name in brackets only when it differs beyond
								// case: Name Location with DisplayName Site gives Location (Site),
								// while DisplayName LOCATION gives just Location.
								var classes = SPSDataEngineSchemaReader.ObjectClasses.Where(c => c.ClassType == ObjectClassType.PickUp).Sorted(
									(a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
								this._options.AddRange(classes.Select(cls => new MetaInfoOption(cls.Name, cls.Name + (string.Equals(cls.Name, cls.DisplayName, StringComparison.OrdinalIgnoreCase) ? "" : " (" + cls.DisplayName + ")"))
								{ ClassId = cls.ID }));
								break;
							case Special.StateGroup:
								this._options = new List<MetaInfoOption>();
								// Rows come ordered by Value. A null DisplayString gives a caption
								// such as Group 3, and otherwise the caption is DisplayString (3).
								// The number is formatted with the invariant culture so it reads
								// the same under every locale, and the row ID goes into
								// FragmentId.
								var groups = DataLayerUtils.LoadSqlTable("SELECT [ID],[Value],[DisplayString] FROM [SPSCommonPickupStateGroup] ORDER BY [Value] ASC");
								foreach (DataRow row in groups.Data.Rows)
								{
									int value = Convert.ToInt32(row["Value"]);
									string caption = row.IsNull("DisplayString") ? ("Group " + value) : (row["DisplayString"]?.ToString() + " (" + value + ")");
									this._options.Add(new MetaInfoOption(value.ToString(System.Globalization.CultureInfo.InvariantCulture), caption) { FragmentId = row.GetGuid("ID") });
								}
								break;
							// This assigns an empty list rather than null, so HasOptions is true
							// even though there are no choices.
							case Special.Tabulator:
								this._options = new List<MetaInfoOption>();
								break;
							case Special.StateAttribute:
								this._options = new List<MetaInfoOption>() { };
								// Each option's value is the attribute ID as a string and its
								// caption is ClassName.AttrName, ordered by class name and then
								// attribute name. ClassId and AttributeId keep both IDs for later
								// lookups.
								var sql = DataLayerUtils.LoadSqlTable("SELECT c.ID AS ClassID, c.Name AS ClassName, a.ID AS AttrID, a.Name AS AttrName"
									+ " FROM SchemaObjectAttribute AS a"
									+ " INNER JOIN SchemaObjectClass AS c ON c.ID = a.BelongsToSchemaObjectClass"
									+ " WHERE ValueType IN (2,4)"
									+ " ORDER BY c.Name ASC, a.Name ASC");
								foreach (DataRow row in sql.Data.Rows)
								{
									var attrId = row.GetGuid("AttrID");
									string attrName = row.GetString("AttrName"), className = row.GetString("ClassName");
									this._options.Add(new MetaInfoOption(attrId.ToString(), className + "." + attrName)
									{ ClassId = (Guid)row["ClassID"], AttributeId = attrId });
								}
								break;
							case Special.SchemaClassification:
								this._options = new List<MetaInfoOption>();
								// Fixed classification names are merged with the ones already
								// stored. The set ignores case, so a stored value that matches a
								// fixed name apart from case, or repeats across rows, adds no
								// second option.
								var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
								{
									"Schema Infrastructure",
									"Asset Management",
									"SkyTab development",
									"Compliance Rules Infrastructure",
									"Contract Management",
									"Empirum Integration",
									"Data Import",
									"License Management",
									"License Intelligence Service",
									"UUX Infrastructure",
									"Platform Business Applications",
									"Platform Business Engine",
									"Platform Security",
									"Platform Service Layer",
									"Platform Security Token",
									"Platform",
									"Platform Workflow Engine",
									"Valnonex Standard Product",
									"Self-Service / Catalog",
									"Service Management",
									"Platform Color Management",
									"Channel",
									"Change & Incident Management",
									"Sales Administration",
									"SCCM Integration",
									"Neun AG Product",
									"Valnonex Trainings Management",
									"Marketplace Product",
									"Marketplace Platform",
									"Valnonex Product",
									"Platform Transport Operations",
									"Platform Convenience",
									"IT-SM",
									"Valnonex internal Quality Assessment",
									"Valnonex internal development",
									"Valnonex Customer Service",
									"Valnonex Customer Service internal",
									"Valnonex Internal Service-Store",
									"Customer-specific Extension",
									"Customer-defined Extension",
								};
								// Only stored rows with a non-empty value are selected, and they
								// are merged only when the result has a data table.
								var schemaClassification = DataLayerUtils.LoadSqlTable("SELECT [Value] FROM [Schema-MetaInfo] WHERE [Name] = 'MplSchemaClassification' AND ISNULL([Value],'') <> ''");
								if (schemaClassification.Data != null)
								{
									foreach (DataRow row in schemaClassification.Data.Rows)
										set.Add(Convert.ToString(row["Value"], System.Globalization.CultureInfo.InvariantCulture));
								}
								foreach (string a in set)
									this._options.Add(new MetaInfoOption(a, a));
								break;
							case Special.SchemaClassificationProject:
								break;
						}
					return this._options;
				}
				set
				{
					this._options = value;
				}
			}
			/// <summary>
			/// Reading this calls the Options getter, so it can start the database load for a
			/// special reference. It is true for any assigned list, including an empty one.
			/// </summary>
			public bool HasOptions => Options != null;
			public enum Special
			{
				None,
				PickupReference,
				StateGroup,
				GridLayout,
				Tabulator,
				Wizard,
				IconFiles,
				StateAttribute,
				SchemaClassification,
				SchemaClassificationProject,
			}
			public MetaInfoResolution Resolution;

			public MetaInfoDefinition()
			{
			}

		}

		/// <summary>
		/// Immutable holder of three strings that are set only through its constructor.
		/// </summary>
		public class MetaInfoResolution
		{
			public string ClassName { get; }
			public string DisplayExpression { get; }
			public string WhereClauseFormat { get; }
			public MetaInfoResolution(string className, string displayExpression, string whereClauseFormat)
			{
				this.ClassName = className;
				this.DisplayExpression = displayExpression;
				this.WhereClauseFormat = whereClauseFormat;
			}
		}

		/// <summary>
		/// Data kind of a meta value. The Description attributes give display texts for GUID, ASQL
		/// and HTML/CSS Color.
		/// </summary>
		public enum DataKind
		{
			String,
			Integer,
			Float,
			[Description("GUID")]
			Guid,
			[Description("ASQL")]
			Asql,
			Date,
			Bool,
			[Description("HTML/CSS Color")]
			HtmlColor,
			Version,
		}

		/// <summary>
		/// Targets combine bitwise: Type | Class is 3, and RelationAttribute is 8 | 4 = 12. Any is
		/// 255, which sets every defined bit.
		/// </summary>
		[Flags]
		public enum TargetKind
		{
			Type = 1,
			Class = 2,
			Attribute = 4,
			Relation = 8,
			RelationAttribute = Relation | Attribute,
			Any = 255,
		}
	}
}
