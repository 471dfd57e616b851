/*
 * Defines a three-state database boolean, a catalogue of transfer item kinds read from the
 * PLTOItemKind table, a SQL lookup string and a base for attribute-name ordering.
 * TransferItemKind.GetValues fills the static _values list, keyed by ID, when the data engine is
 * initialized, and every lookup (GetByName, GetByTypeId, the named static properties) calls
 * GetValues again and scans its result. Each kind resolves its type names and class name against
 * SPSDataEngineSchemaReader, retrying lazily while nothing has resolved yet. The static fields
 * _values, _valuesLoaded and _sortedByTypeName are shared by every caller, and a reload rewrites
 * the first two and clears the third.
 */
namespace Valnonex.CUSTUtility.Core
{
	using System;

	public struct DBBool
	{
		/// <summary>
		/// -1 stands for database null, 1 for true and 0 for false; default(DBBool) holds 0, so an
		/// unassigned value reads as false, not null.
		/// </summary>
		private readonly int _value;

		private DBBool(int value) { _value = value; }

		/// <summary>
		/// Maps the internal state to DBNull.Value or a boxed bool, e.g. 1 gives boxed true and -1
		/// gives DBNull.Value.
		/// </summary>
		public object Value => _value == -1 ? DBNull.Value : (object)(_value == 1);
		public static DBNull Null => DBNull.Value;
		/// <summary>
		/// True and False are plain ints, so assigning them to a DBBool goes through the int
		/// conversion below.
		/// </summary>
		public static int True => 1;
		public static int False => 0;

		public static implicit operator DBBool(DBNull b) => new(-1);
		/// <summary>
		/// Every positive int becomes true, and zero and negatives, including -1, become false, so
		/// an int can never produce the null state; e.g. 5 gives 1 and -1 gives 0.
		/// </summary>
		public static implicit operator DBBool(int i) => new(i > 0 ? 1 : 0);
		public static implicit operator DBBool(bool b) => new(b ? 1 : 0);
		/// <summary>
		/// A nullable without a value maps to the null state (-1).
		/// </summary>
		public static implicit operator DBBool(bool? b) => !b.HasValue ? new(-1) : new(b.Value ? 1 : 0);
		#region  Tribool Parsing  ----

		public static bool TryParse(string value, out DBBool triBool)
		{
			// Preset to the null state, so the null/"none" branch returns it unchanged and a
			// failed parse also leaves the out value in the null state.
			triBool = new(-1);
			// A null or empty string counts as a successful parse to the null state; the word
			// lists are matched with OrdinalIgnoreCase passed to In.
			if (string.IsNullOrEmpty(value) || value.In(StringComparison.OrdinalIgnoreCase, "null", "none"))
			{
				return true;
			}

			if (value.In(StringComparison.OrdinalIgnoreCase, "true", "yes", "1", "on"))
			{
				triBool = new(1);
				return true;
			}

			if (value.In(StringComparison.OrdinalIgnoreCase, "false", "no", "0", "off"))
			{
				triBool = new(0);
				return true;
			}

			// Unrecognised text returns false while triBool is still the null state, so callers
			// must test the result rather than the out value.
			return false;
		}

		/// <summary>
		/// Same word lists as TryParse, but unrecognised text throws FormatException instead of
		/// returning false.
		/// </summary>
		public static DBBool Parse(string value)
		{
			if (!TryParse(value, out DBBool triBool))
			{
				throw new FormatException($"'{value}' could not be parsed to TriBool. Allowed strings are '0', '1', 'false', 'true', 'off', 'on', 'no', 'yes', 'null', 'none' and empty/null string");
			}

			return triBool;
		}

		#endregion  ----
	}
}

namespace Valnonex.CUSTUtility.Core
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Linq;
	using talnerex.SPS.DataLayer;
	using talnerex.SPS.DataLayer.Schema.Internal;

	public class TransferItemKind : PlToObject, IComparable
	{
		#region  STATIC  ----

		/// <summary>
		/// Becomes true only after a successful load from PLTOItemKind; while false, each GetValues
		/// call retries the load.
		/// </summary>
		private static bool _valuesLoaded = false;
		/// <summary>
		/// Shared by all callers and keyed by ID, so it lists kinds in Guid order; the Sorting
		/// order is applied by the parameterless GetValues.
		/// </summary>
		private static SortedList<Guid, TransferItemKind> _values = new();

		/// <summary>
		/// Built directly and never added to _values, so GetByName("None") finds it only if the
		/// table also has a row named None.
		/// </summary>
		private static TransferItemKind _none = new(new Guid("20e846e2-755a-4c8a-975a-52b4e03e745c"), 0, ItemContext.Datamodel, "None", "None", SchemaFileKind.None, "", "", "", false, null);

		/// <summary>
		/// Orders by Sorting; a null x or y throws NullReferenceException.
		/// </summary>
		public static TransferItemKindComparer Comparer = new();

		public class TransferItemKindComparer : IComparer<TransferItemKind>
		{
			public int Compare(TransferItemKind x, TransferItemKind y) => x.Sorting.CompareTo(y.Sorting);
		}

		public class List : SortedList<Guid, TransferItemKind>
		{
			public void Add(
				Guid id,
				int sorting,
				ItemContext context,
				string name,
				string displayName,
				SchemaFileKind extension = SchemaFileKind.None,
				string typeNames = "",
				object classInfo = null,
				string prefix = "",
				bool forCompare = false,
				Version obsolete = null)
			{
				// Indexer assignment replaces an existing entry with the same id instead of
				// throwing as SortedList.Add would.
				this[id] = new(id, sorting, context, name, displayName, extension, typeNames, classInfo, prefix, forCompare, obsolete);
			}
		}

		/// <summary>
		/// Datamodel and Payload are 8 and 16 while the first four run 0 to 3; loaded rows cast the
		/// Context column straight to this enum, so an unmapped integer yields an unnamed value.
		/// </summary>
		public enum ItemContext
		{ 
			None,
			
			[Description("Legacy UI")]
			SpsInfrastructure,

			[Description("UUX UI")]
			UuxInfrastructure,

			[Description("Infrastructure")]
			CommonInfrastructure,

			[Description("Data-model")]
			Datamodel = 8,
			Payload = 16
		}

		#endregion  ----

		protected readonly string _name;
		protected readonly string _displayName;
		ObjectClass _objectClass;
		/// <summary>
		/// Keyed by type ID, so the same type resolved or added twice is held once.
		/// </summary>
		SortedList<Guid, ObjectType> _objectTypes = new();
		string[] _typeNames;
		int _sorting;

		[Obsolete("Please use the Sorting property.", true)]
		public int Value
		{
			get => _sorting;
			protected set => _sorting = value;
		}

		public int Sorting
		{
			get => _sorting;
			protected set => _sorting = value;
		}
		public override string Name => Strings.CoalesceW(_name, Sorting.ToString());
		public string DisplayName => Strings.CoalesceW(_displayName, _name, Sorting.ToString());
		/// <summary>
		/// True whenever a version was given, whatever its value.
		/// </summary>
		public bool Obsolete => ObsoleteVersion != null;
		public Version ObsoleteVersion { get; protected set; }
		public ItemContext Context { get; }
		/// <summary>
		/// 1 only for the SpsInfrastructure context, fixed at construction.
		/// </summary>
		public int Legacy { get; }

		public string[] TypeNames

		{
			get 
			{
				if(_objectTypes is not null && _objectTypes.Count > 0)
				{
					// Rebuilt from the resolved types once any resolve, so names the schema did not know
					// are not returned.
					_typeNames = _objectTypes.Select(a => a.Value.Name).Sorted(StringComparer.OrdinalIgnoreCase).ToArray();
				}

				return _typeNames;
			}

			set 
			{ 
				// Null becomes an empty array; the resolved types are cleared, which also drops
				// any added through AddType.
				_typeNames = value ?? Array.Empty<string>();
				_objectTypes.Clear();

				foreach (string typeName in _typeNames)
				{
					// Names the schema reader does not know stay in _typeNames but get no entry in
					// _objectTypes.
					if (SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType type))
					{
						_objectTypes[type.ID] = type;
					}
				}
			}
		}

		/// <summary>
		/// Reads ObjectTypes, so it can trigger the lazy type resolution.
		/// </summary>
		public bool HasTypes => ObjectTypes.Length > 0;

		public string ClassName
		{
			get => _objectClass?.Name;

			// Blank or unknown names are ignored and leave _objectClass as it was, so this setter
			// never clears the class.
			private set
			{
				if (!string.IsNullOrWhiteSpace(value) && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(value, out ObjectClass objectClass))
				{
					_objectClass = objectClass;
				}
			}
		}

		public string Prefix { get; }
		public string CodeName => Name.Replace(' ', '_');
		public SchemaFileKind Extension { get; }
		public bool ForCompare { get; }

		public ObjectClass ObjectClass
		{
			get
			{
				if(_objectClass is null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(ClassName ?? "", out ObjectClass objectClass))
				{
					_objectClass = objectClass;
				}

				return _objectClass;
			}

			// Stores the value, then passes its name through ClassName, which swaps in the schema
			// reader's instance if the name is found; a null value leaves _objectClass null
			// because the ClassName setter ignores null.
			set => ClassName = (_objectClass = value)?.Name;
		}

		public ObjectType[] ObjectTypes
		{
			get
			{
				// Resolution is retried on every read while no type has resolved, e.g. when the
				// schema was not yet loaded at construction.
				if(_objectTypes.Count < 1 && !_typeNames.IsNullOrEmpty())
				{
					foreach (string typeName in _typeNames)
					{
						if (SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType type))
						{
							_objectTypes[type.ID] = type;
						}
					}
				}

				// Returns a new array in type-ID order each time.
				return _objectTypes.Values.ToArray();
			}
		}

		/// <summary>
		/// Overwrites any type with the same ID; a null type throws NullReferenceException.
		/// </summary>
		public void AddType(ObjectType type) => _objectTypes[type.ID] = type;

		public TransferItemKind(Guid id, int sorting, ItemContext context, string name, string displayName, SchemaFileKind extension = SchemaFileKind.None, string typeNames = "", object classInfo = null, string prefix = "", bool forCompare = false, Version obsolete = null)
		{
			Sorting = sorting;
			_name = name;
			_displayName = displayName;
			ObsoleteVersion = obsolete;

			ID = id;
			Context = context;
			// Context must be assigned first because Legacy is derived from it.
			Legacy = Context == ItemContext.SpsInfrastructure ? 1 : 0;
			// The type-name string is split on ',' and ';' with RemoveEmptyEntries, then passed
			// through TrimAll before the TypeNames setter resolves it.
			TypeNames = Strings.Split(typeNames ?? "", StringSplitOptions.RemoveEmptyEntries, new[] { ',', ';' }).TrimAll(false).ToArray();

			// Only an ObjectClass or a string is used; any other classInfo, including null, leaves
			// no class set.
			switch (classInfo) 
			{
				case ObjectClass value:  ObjectClass = value; break; 
				case string className:   ClassName = className; break;
			}

			Prefix = prefix;
			Extension = extension;
			ForCompare = forCompare;
		}

		/// <summary>
		/// Unlike the engine overload, which returns Guid order, this one returns the kinds ordered
		/// by Sorting.
		/// </summary>
		public static List<TransferItemKind> GetValues(bool reload = false) =>
			GetValues(SPSDataEngine.Instance(), reload).Sorted((a, b) => a.Sorting.CompareTo(b.Sorting));

		public static List<TransferItemKind> GetValues(SPSDataEngine engine, bool reload = false)
		{
			// When the engine is not initialized, whatever _values already holds is returned,
			// possibly an empty list.
			if (engine.IsInitialized && (!_valuesLoaded || reload))
			{
				// If the PLTOItemKind class is missing, _valuesLoaded stays false and the next
				// call tries again.
				if (SPSDataEngineSchemaReader.ClassExists("PLTOItemKind"))
				{
					DataSet dataSet = new();

					DataLayerUtils.FillDataSet(dataSet, "SELECT * FROM PLTOItemKind", 30, null, -1);

					foreach (DataRow row in dataSet.Tables[0].Rows)
					{
						// A failed lookup leaves objectClass null, so the constructor sets no
						// class for that row.
						SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(row.GetString("ClassName", "---"), out ObjectClass objectClass);

						// Text Version.TryParse cannot read, including empty text, gives null and
						// so a kind that is not obsolete; e.g. "2.1" gives Version 2.1 and
						// Obsolete true.
						var obsolete = Version.TryParse(row.GetString("Obsolete"), out Version obs) ? obs : null;

						TransferItemKind value = new
						(
							row.GetGuid("ID"),
							row.GetInteger("Sorting"),
							(ItemContext)row.GetInteger("Context"),
							row.GetString("Name"),
							row.GetString("DisplayName"),
							(SchemaFileKind)row.GetInteger("FileKind"),
							row.GetString("TypeNames"),
							objectClass,
							row.GetString("Prefix"),
							row.GetBool("ForComparison"),
							obsolete
						);

						// Rows overwrite entries by ID; on reload, entries whose rows are gone
						// remain in _values.
						_values[value.ID] = value;
					}

					// Clears the type-name index so the next SortedByTypeName read rebuilds it
					// from the new kinds.
					_sortedByTypeName = null;
					_valuesLoaded = true;
				}
			}

			return _values.Values.ToList();
		}

		/// <summary>
		/// Scans in Sorting order and returns the first kind that holds the type; otherwise falls
		/// back to Any_Data, itself a name lookup that may be null.
		/// </summary>
		public static TransferItemKind GetByTypeId(Guid typeId, bool reload = false)
		{
			List<TransferItemKind> kinds = GetValues(reload);

			foreach (var kind in kinds)
			{
				if (kind.ObjectTypes.Any(a => a.ID == typeId))
				{
					return kind;
				}
			}

			return Any_Data;
		}

		public static TransferItemKind GetByTypeName(string typeName, bool reload = false)
		{
			List<TransferItemKind> kinds = GetValues(reload);

			foreach (var kind in kinds)
			{
				if (kind.ObjectTypes.Any(a => string.Equals(a.Name, typeName, StringComparison.OrdinalIgnoreCase)))
				{
					return kind;
				}
			}

			return Any_Data;
		}

		public static TransferItemKind GetByName(string name, bool reload = false)
		{
			List<TransferItemKind> kinds = GetValues(reload);

			// Matches the exact name or its space/underscore variants ignoring case, e.g.
			// "Pre_SQL" finds the kind named "Pre SQL"; returns null when none match.
			return kinds.FirstOrDefault(a => name.InOic(a.Name, a.Name.Replace(' ', '_'), a.Name.Replace('_', ' ')));
		}

		public static string[] AllTypeNames
		{
			get
			{
				// Deduplicates names ignoring case; HashSet gives no defined order for the result.
				HashSet<string> typeNames = new(StringComparer.OrdinalIgnoreCase);
				List<TransferItemKind> kinds = GetValues();

				foreach (var kind in kinds)
				{
					foreach (var name in kind.TypeNames)
					{
						typeNames.Add(name);
					}
				}

				return typeNames.ToArray();
			}
		}

		public static ObjectType[] AllObjectTypes
		{
			get
			{
				// Deduplication follows ObjectType's own equality.
				HashSet<ObjectType> objectTypes = new();
				List<TransferItemKind> kinds = GetValues();

				foreach (var kind in kinds)
				{
					foreach (var type in kind.ObjectTypes)
					{
						objectTypes.Add(type);
					}
				}

				return objectTypes.ToArray();
			}
		}

		/// <summary>
		/// The replacements turn every underscore in this kind's name into a space, e.g. "Pre_SQL"
		/// becomes "Pre SQL"; the given names are compared as they are.
		/// </summary>
		public bool In(params string[] names) => Name.Replace(' ', '_').Replace('_', ' ').InOic(names);
		/// <summary>
		/// Null entries never match. Only this kind's name is normalized
		/// before comparing.
		/// </summary>
		public bool In(params TransferItemKind[] kinds)
		{
			var name = Name.Replace(' ', '_').Replace('_', ' ');
			var kind = kinds.FirstOrDefault(a => string.Equals(name, a?.Name, StringComparison.OrdinalIgnoreCase));
			return kind != null;
		}
		[Obsolete("Please use the In() method.")]
		public bool Any(params string[] names) => Name.Replace(' ', '_').Replace('_', ' ').InOic(names);

		public static TransferItemKind GetById(Guid id, bool reload = false)
		{
			List<TransferItemKind> kinds = GetValues(reload);

			// Returns null when no loaded kind has the id.
			return kinds.FirstOrDefault(a => a.ID == id);
		}

		public static bool TryGetByName(string name, out TransferItemKind kind, bool reload = false)
		{
			kind = GetByName(name, reload);

			return kind != null;
		}

		public static bool TryGetByTypeName(string name, out TransferItemKind kind, bool reload = false)
		{
			// GetByTypeName falls back to Any_Data, so this returns false only when no kind named
			// "Any Data" exists.
			kind = GetByTypeName(name, reload);

			return kind != null;
		}

		public static bool TryGetById(Guid id, out TransferItemKind kind, bool reload = false)
		{
			kind = GetById(id, reload);

			return kind != null;
		}

		static SortedList<string, TransferItemKind> _sortedByTypeName;
		public static SortedList<string, TransferItemKind> SortedByTypeName
		{
			get
			{
				if (_sortedByTypeName is null)
				{
					List<TransferItemKind> kinds = GetValues();

					_sortedByTypeName ??= new(StringComparer.OrdinalIgnoreCase);

					foreach (var kind in kinds)
					{
						foreach (var type in kind.ObjectTypes)
						{
							// Kinds come in Sorting order, so for a shared type name the last kind
							// wins, while GetByTypeName returns the first.
							_sortedByTypeName[type.Name] = kind;
						}
					}
				}

				return _sortedByTypeName;
			}
		}

		/// <summary>
		/// A null argument throws NullReferenceException.
		/// </summary>
		public int CompareTo(TransferItemKind kind) => Sorting.CompareTo(kind.Sorting);

		#region  Type extension  ----

		public bool IsDatFormat => Extension == SchemaFileKind.Dat;
		/// <summary>
		/// Equals compares by name, so any Dat-format kind named "Pickup Data" is excluded.
		/// </summary>
		public bool IsDatFormatWithoutPickup => Extension == SchemaFileKind.Dat && !Equals(Pickup_Data);
		/// <summary>
		/// Dat for Pre SQL, Post SQL and Post SQL Res, Xml for every other kind; each read makes
		/// three name lookups, and lookups that return null are skipped by In.
		/// </summary>
		public TransferItemFormat DefaultFormat => In(Pre_SQL, Post_SQL, Post_SQL_Res) ? TransferItemFormat.Dat : TransferItemFormat.Xml;
		public bool IsUuxComponent => Context.In(ItemContext.UuxInfrastructure);

		#endregion  ----

		// Value does not matter, only Name
		public override bool Equals(object obj) => obj is TransferItemKind kind && !Equals(kind, null) && kind.In(Name); 
		/// <summary>
		/// Objects that are not TransferItemKind compare as equal (0).
		/// </summary>
		public int CompareTo(object obj) => obj is TransferItemKind value ? Sorting.CompareTo(value.Sorting) : 0;

		#pragma warning disable CS0618 // Disable 'Obsolete' hint
		
		/// <summary>
		/// None returns the fixed instance; each other property below does a fresh GetByName on
		/// every access and returns null when no row has that name.
		/// </summary>
		public static TransferItemKind None => _none;
		public static TransferItemKind Pre_SQL => GetByName("Pre SQL");
		public static TransferItemKind Pickup => GetByName("Pickup");
		public static TransferItemKind Pickup_Data => GetByName("Pickup Data");
		public static TransferItemKind Class => GetByName("Class");
		public static TransferItemKind Type => GetByName("Type");
		public static TransferItemKind Attribute => GetByName("Attribute");
		public static TransferItemKind Relation => GetByName("Relation");
		public static TransferItemKind Type_Update => GetByName("Type Update");
		public static TransferItemKind Transport_Item_Kind => GetByName("Transport Item Kind");
		public static TransferItemKind Transport_Selection_Descriptor => GetByName("Transport Selection Descriptor");
		public static TransferItemKind Project_Settings => GetByName("Project Settings");
		public static TransferItemKind User_Role => GetByName("User Role");
		public static TransferItemKind Grid_Layout => GetByName("Grid Layout");
		public static TransferItemKind Structure => GetByName("Structure");
		public static TransferItemKind Tabulator => GetByName("Tabulator");
		public static TransferItemKind Workspace => GetByName("Workspace");
		public static TransferItemKind Engine => GetByName("Engine");
		public static TransferItemKind Engine_Activation => GetByName("Engine Activation");
		public static TransferItemKind Service => GetByName("Service");
		public static TransferItemKind Workflow_Activity => GetByName("Workflow Activity");
		public static TransferItemKind Workflow_Descriptor => GetByName("Workflow Descriptor");
		public static TransferItemKind Workflow_Configuration => GetByName("Workflow Configuration");
		public static TransferItemKind Old_Workflow_Descriptor => GetByName("Old Workflow Descriptor");
		public static TransferItemKind Change_Template => GetByName("Change Template");
		public static TransferItemKind Wizard => GetByName("Wizard");
		public static TransferItemKind Wizard_Page => GetByName("Wizard Page");
		public static TransferItemKind Alert => GetByName("Alert");
		public static TransferItemKind Script_Definition => GetByName("Script Definition");
		public static TransferItemKind Event_Handler => GetByName("Event Handler");
		public static TransferItemKind Gdie_Import => GetByName("Gdie Import");
		public static TransferItemKind Compliance_Rule => GetByName("Compliance Rule");
		public static TransferItemKind Action_Group => GetByName("Action Group");
		public static TransferItemKind Action => GetByName("Action");
		public static TransferItemKind Type_Dialog => GetByName("Type Dialog");
		public static TransferItemKind Host => GetByName("Host");
		public static TransferItemKind Portfolio => GetByName("Portfolio");
		public static TransferItemKind Location => GetByName("Location");
		public static TransferItemKind OrgUnit => GetByName("OrgUnit");
		public static TransferItemKind CostCenter => GetByName("CostCenter");
		public static TransferItemKind UuxDataQuery => GetByName("UuxDataQuery");
		public static TransferItemKind UuxWidgetTemplate => GetByName("UuxWidgetTemplate");
		public static TransferItemKind UuxWidgetDialog => GetByName("UuxWidgetDialog");
		public static TransferItemKind UuxWidgetTemplateView => GetByName("UuxWidgetTemplateView");
		public static TransferItemKind UuxWidgetBase => GetByName("UuxWidgetBase");
		public static TransferItemKind UuxAction => GetByName("UuxAction");
		public static TransferItemKind UuxApplication => GetByName("UuxApplication");
		public static TransferItemKind UuxContentStructure => GetByName("UuxContentStructure");
		public static TransferItemKind UuxWidgetLandingPage => GetByName("UuxWidgetLandingPage");
		public static TransferItemKind UuxWidgetList => GetByName("UuxWidgetList");
		public static TransferItemKind UuxWidgetPreview => GetByName("UuxWidgetPreview");
		public static TransferItemKind UuxWidgetWizard => GetByName("UuxWidgetWizard");
		public static TransferItemKind UuxEmailDescriptor => GetByName("UuxEmailDescriptor");
		public static TransferItemKind UuxControlDescriptor => GetByName("UuxControlDescriptor");
		public static TransferItemKind UuxDataQueryFilter => GetByName("UuxDataQueryFilter");
		public static TransferItemKind WebService => GetByName("WebService");
		public static TransferItemKind WebServiceOperation => GetByName("WebServiceOperation");
		public static TransferItemKind UuxNavigationItem => GetByName("UuxNavigationItem");
		public static TransferItemKind UuxMigrationHistoryType => GetByName("UuxMigrationHistoryType");
		public static TransferItemKind UuxThemeType => GetByName("UuxThemeType");
		public static TransferItemKind Any_Data => GetByName("Any Data");
		public static TransferItemKind Widget_Data => GetByName("Widget Data");
		public static TransferItemKind Type_Autonumbering => GetByName("Type Autonumbering");
		public static TransferItemKind Deletion => GetByName("Deletion");
		public static TransferItemKind Binary => GetByName("Binary");
		public static TransferItemKind Post_SQL => GetByName("Post SQL");
		public static TransferItemKind Post_SQL_Res => GetByName("Post SQL Res");
		public static TransferItemKind Attachment => GetByName("Attachment");

		#pragma warning restore CS0618 // Re-enable'Obsolete' hint

		/// <summary>
		/// Returns the raw stored name, which may be null, without the fallback that Name applies.
		/// </summary>
		public override string ToString() => _name;
	}
} 

namespace Valnonex.CUSTUtility.Core
{
	/// <summary>
	/// Holds a SQL Server query that finds either of two schema-update procedures in sys.objects,
	/// limited to types 'P' (SQL procedure) and 'PC' (CLR procedure).
	/// </summary>
	public static class TransportOperations
	{
		/// <summary>
		/// Selection of procedures by name
		/// </summary>
		public static string SqlFindStoredProcedure =
			"SELECT * FROM sys.objects AS o WHERE o.[object_id] IN ( OBJECT_ID(N'[usp_CUSTSchemaTransferUpdateSchemaScripts]'), OBJECT_ID(N'[usp_PLTO_UpdateSchemaScripts]') ) AND o.[type] in (N'P', N'PC')";
	}
}
#region  Attribute Tables    ----

namespace Valnonex.CUSTUtility.Core
{
	using System.Collections.Generic;

	/// <summary>
	/// Abstract base giving subclasses a per-instance _firstColumns list and a static list of ten
	/// fixed attribute names shared by all subclasses.
	/// </summary>
	public abstract class AttributeNameComparer
	{
		protected List<string> _firstColumns = new();

		protected static string[] _fixedAttr =
		{
			"ID", "Timestamp", "Expression-ObjectID", "TypeID", "ObjectID", "TicketNumber",
			"Name", "Title", "DisplayString", "Value"
		};
	}
}

#endregion Attribute Tables ----
