/*
 * Builds display-ready views of stored objects, column expressions that yield an owning type's ID
 * or name, and configuration data, all on top of the SPS data layer's schema reader and object
 * requests. GetResolvedObject loads one object, collects the pickup values and related object IDs
 * found across its included classes, and then loads display texts in one query per target class
 * through LoadClassDisplayExpression. Each TypeIdColumn and TypeNameColumn overload ends in one
 * ObjectClass-based implementation, which returns a fixed column, a literal or a CASE expression
 * over UsedInType columns. LoadGlobalConfig flattens the global configuration object into a key
 * list. FixSpsConfig copies database configuration rows into an XML config file and can queue SQL
 * updates. LoadProductAndDbVersion keeps schema and product versions in the shared
 * _productVersions field until a reload is requested.
 */
namespace Valnonex.CUSTUtility.Core
{
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Security.Principal;
    using System.Text;
    using System.Xml;
    using talnerex.SPS.DataLayer.Command;
    using talnerex.SPS.DataLayer.Schema.Internal;
    using talnerex.SPS.Instrumentation;
    using talnerex.SPS.Utility;
    using DataColumn = System.Data.DataColumn;
    using DataRow = System.Data.DataRow;
    using DataRowVersion = System.Data.DataRowVersion;
    using DataRowView = System.Data.DataRowView;
    using DataTable = System.Data.DataTable;
    using Encoding = System.Text.Encoding;
    using Thread = System.Threading.Thread;
    using Timer = System.Timers.Timer;
    using View = System.Data.DataView;
    using ViewRowState = System.Data.DataViewRowState;

    public static partial class DataLayerUtils
    {
        /// <summary>
        /// Returns the object together with lookup tables keyed by target class ID, so callers can
        /// turn raw pickup integers and relation GUIDs into text. If any step fails, the partly
        /// filled info is still returned inside the failure result.
        /// </summary>
        public static GenericResult<ResolvedObjectInfo> GetResolvedObject(Guid typeId, Guid objectId, int lcid)
        {
            // LCIDs 9 and 127 map to the invariant culture. Any other value goes to the
            // CultureInfo constructor, which runs before the try block and before the thread
            // culture changes, so an exception from it leaves this method.
            CultureInfo culture = lcid.In(new int[] { 9, 127 }) ? CultureInfo.InvariantCulture : new CultureInfo(lcid);
            // The thread cultures are saved because the loads below run under the requested
            // culture. The try/catch catches every exception, so the restore after it is reached
            // on every path past this point.
            CultureInfo orgCultureSettings = Thread.CurrentThread.CurrentCulture;
            CultureInfo orgUiCultureSettings = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // Fixed Yes/No texts are used for booleans until the SPSGeneralPickupYesNo pickup
            // supplies its own strings.
            ResolvedObjectInfo ret = new ResolvedObjectInfo
            {
                RelationDisplays = new SortedSortedList<Guid, Guid, string>(),
                PickupDisplays = new SortedSortedList<Guid, int, string>(),
                BoolDisplays = new SortedList<bool, string> { { false, "No" }, { true, "Yes" } }
            };
            GenericResult<ResolvedObjectInfo> failure = null;
            try
            {
                DataTable yesNoTable = talnerex.SPS.DataLayer.FragmentRequestBase.SimpleLoad(
                        talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName("SPSGeneralPickupYesNo"),
                        "Value,DisplayString"
                    );
                // A row with a positive Value overwrites the true text and any other row
                // overwrites the false text, so when several rows map to one side, the last row
                // loaded wins.
                foreach (DataRow r in yesNoTable.Rows)
                {
                    int val = r.GetInteger("Value");
                    if (val > 0)
                        ret.BoolDisplays[true] = r.GetString("DisplayString");
                    else
                        ret.BoolDisplays[false] = r.GetString("DisplayString");
                }
                // The object is loaded first, then every class its type includes, across all
                // cardinalities, is walked to find outgoing references.
                ret.Object = talnerex.SPS.DataLayer.ObjectRequest.GetSPSObject(typeId, objectId);
                talnerex.SPS.DataLayer.Schema.Internal.ObjectType objType = talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectTypes[typeId];
                ClassInclusion[] includedClasses = objType.IncludedClasses(CardinalitySelection.All);
                foreach (ClassInclusion includeClass in includedClasses)
                {
                    // A class can have several fragment instances, and each instance row carries
                    // its own ID, which is used to look up its relations.
                    int frCount = ret.Object.GetFragmentCount(includeClass.Name);
                    if (frCount > 0)
                    {
                        for (int inst = 0; inst < frCount; inst++)
                        {
                            DataRow instRow = ret.Object[includeClass.Name, inst];
                            Guid currntObjID = instRow.GetGuid("ID");
                            // Only relation attributes count. Relations in the internal schema,
                            // targets whose name ends in -CI, relations whose name starts with
                            // ST-, names in ObjectResolutionExcludedColumns and UsedInType
                            // attributes are all skipped.
                            foreach (ObjectAttribute a in includeClass.Attributes)
                                if (a.RelationAttributeOtherSide != null &&
                                    !a.ImplementedRelation.IsInternalSchema &&
                                    !a.RelationOtherSide.Name.EndsWith("-CI", StringComparison.OrdinalIgnoreCase) &&
                                    !a.ImplementedRelation.Name.StartsWithAny(StringComparison.OrdinalIgnoreCase, new string[] { "ST-" }) &&
                                    !a.Name.In(StringComparison.OrdinalIgnoreCase, ObjectResolutionExcludedColumns) &&
                                    !a.Name.StartsWith("UsedInType", StringComparison.OrdinalIgnoreCase))
                                {
                                    // A pickup target stores its integer value directly in the
                                    // fragment column. A null value means nothing is selected and
                                    // is ignored.
                                    if (a.RelationOtherSide.ClassType == talnerex.SPS.DataLayer.Schema.ObjectClassType.Pickup)
                                    {
                                        int? v = instRow.GetNInteger(a.DbColumnName);
                                        if (v.HasValue)
                                        {
                                            if (!ret.PickupDisplays.TryGetValue(a.RelationOtherSide.ID, out SortedList<int, string> pickupDisp))
                                            {
                                                pickupDisp = new SortedList<int, string>();
                                                ret.PickupDisplays[a.RelationOtherSide.ID] = pickupDisp;
                                            }
                                            // The value's invariant text is a placeholder until
                                            // the pickup pass below finds a display text; for
                                            // example, value 3 shows as "3" until then.
                                            pickupDisp[v.Value] = v.Value.ToStringInvariant();
                                        }
                                    }
                                    else
                                    {
                                        // Other relations are read through the Related accessor,
                                        // and only the Guid entries referenced by this instance's
                                        // ID are kept.
                                        talnerex.SPS.DataLayer.FragmentRequestRelated frr = ret.Object.Related[includeClass.Name, a.Name];
                                        List<Guid> frrDips = frr.GetRef(currntObjID).OfType<Guid>().ToList();
                                        if (frrDips.Count > 0)
                                        {
                                            if (!ret.RelationDisplays.TryGetValue(a.RelationOtherSide.ID, out SortedList<Guid, string> relDisp))
                                            {
                                                relDisp = new SortedList<Guid, string>();
                                                ret.RelationDisplays[a.RelationOtherSide.ID] = relDisp;
                                            }
                                            foreach (Guid frrDip in frrDips)
                                                relDisp[frrDip] = includeClass.Name + " " + frrDip;
                                        }
                                    }
                                }
                        }
                    }
                }
                // Display texts are resolved with one query per target class, not one query per
                // reference.
                foreach (KeyValuePair<Guid, SortedList<Guid, string>> cidd in ret.RelationDisplays)
                {
                    talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls = talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectClasses[cidd.Key];
                    GenericResult<string, PickupCorrection> clsDisp = LoadClassDisplayExpression(cls, false, true);
                    // The display expression is chosen in this order: the class's loaded
                    // expression, then a Title attribute, then a Name attribute. If none applies,
                    // no query runs and the placeholders remain.
                    if (string.IsNullOrWhiteSpace(clsDisp.Data) && cls.AttributeTable.TryGetValue("Title", out ObjectAttribute titleAttr)) clsDisp.Data = titleAttr.Name;
                    if (string.IsNullOrWhiteSpace(clsDisp.Data) && cls.AttributeTable.TryGetValue("Name", out ObjectAttribute nameAttr)) clsDisp.Data = nameAttr.Name;
                    if (!string.IsNullOrWhiteSpace(clsDisp.Data))
                    {
                        // The expression is aliased Dex, and the collected IDs are inlined into an
                        // IN list through JoinQuoted with a comma separator and single quotes.
                        var data = talnerex.SPS.DataLayer.FragmentRequestBase.SimpleLoad(
                                cls.ID,
                                clsDisp.Data + " AS Dex,ID",
                                "ID IN (" + cidd.Value.Keys.JoinQuoted(",", '\'') + ")"
                            );
                        foreach (DataRow r in data.Rows)
                        {
                            Guid id = r.GetGuid("ID");
                            string v = r.GetString("Dex");
                            // A blank display text leaves the placeholder in place.
                            if (!string.IsNullOrWhiteSpace(v))
                                cidd.Value[id] = v;
                        }
                    }
                }
                foreach (KeyValuePair<Guid, SortedList<int, string>> cidd in ret.PickupDisplays)
                {
                    talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls = talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectClasses[cidd.Key];
                    GenericResult<string, PickupCorrection> clsDisp = LoadClassDisplayExpression(cls, false, true);
                    // A PickupCorrection in Data2 can rename the value and display columns.
                    // Without one, the defaults Value and DisplayString are used.
                    string valueColumn = clsDisp.Data2?.ValueColumn ?? "Value";
                    if (string.IsNullOrWhiteSpace(clsDisp.Data)) clsDisp.Data = clsDisp.Data2?.DisplayStringColumn ?? "DisplayString";
                    if (!string.IsNullOrWhiteSpace(clsDisp.Data))
                    {
                        // The integer keys are joined without quotes; for example, values 1 and 4
                        // give "Value IN (1,4)" when no correction applies.
                        var data = talnerex.SPS.DataLayer.FragmentRequestBase.SimpleLoad(
                                cls.ID,
                                clsDisp.Data + " AS Dex," + valueColumn + " AS Value",
                                valueColumn + " IN (" + cidd.Value.Keys.Join(",") + ")"
                            );
                        foreach (DataRow r in data.Rows)
                        {
                            int id = r.GetInteger("Value");
                            string v = r.GetString("Dex");
                            if (!string.IsNullOrWhiteSpace(v))
                                cidd.Value[id] = v;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure carries both the exception and the partly filled ret. The culture
                // restore below still runs.
                failure = new GenericResult<ResolvedObjectInfo>(ex, ret, "SPS-Object with TID '" + typeId + "' and OID '" + objectId + "' could not be loaded and resolved.");
            }
            Thread.CurrentThread.CurrentCulture = orgCultureSettings;
            Thread.CurrentThread.CurrentUICulture = orgUiCultureSettings;
            // failure stays null when no exception occurred, so the coalesce picks the success
            // result.
            return failure ?? new GenericResult<ResolvedObjectInfo>(ret);
        }

        /// <summary>
        /// The name-based overloads resolve the class with TryGetValue and report a missing class
        /// as a failed result instead of throwing.
        /// </summary>
        public static GenericResult<string> TypeIdColumn(string className)
        {
            return
                talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls) ?
                    TypeIdColumn(cls) :
                    new GenericResult<string>(false, null, "Class '" + className + "' does not exist.");
        }

        public static GenericResult<string> TypeIdColumn(string className, string separator)
        {
            return
                talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls) ?
                    TypeIdColumn(cls, separator) :
                    new GenericResult<string>(false, null, "Class '" + className + "' does not exist.");
        }

        /// <summary>
        /// The SPSClass overloads look the class up by ID through the indexer, without the
        /// TryGetValue check used by the name-based overloads.
        /// </summary>
        public static GenericResult<string> TypeIdColumn(this talnerex.SPS.DataLayer.Schema.SPSClass cls)
        {
            return TypeIdColumn(talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectClasses[cls.ID]);
        }

        public static GenericResult<string> TypeIdColumn(this talnerex.SPS.DataLayer.Schema.SPSClass cls, string separator)
        {
            return TypeIdColumn(talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectClasses[cls.ID], separator);
        }

        /// <summary>
        /// A single space is the default separator between the CASE branches.
        /// </summary>
        public static GenericResult<string> TypeIdColumn(this talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls)
        {
            return TypeIdColumn(cls, " ");
        }

        /// <summary>
        /// Returns a column name or expression that yields the owning type's ID for rows of this
        /// class, or a failed result when none can be built.
        /// </summary>
        public static GenericResult<string> TypeIdColumn(this talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls, string separator)
        {
            // Classes listed in _forceUsedInType skip the class-type checks and go straight to the
            // UsedInType handling.
            if (!cls.Name.In(StringComparison.OrdinalIgnoreCase, _forceUsedInType))
            {
                // Only the five object-like class types can expose a type ID. Any other class type
                // fails here unless it is forced.
                if (!cls.ClassType.In(talnerex.SPS.DataLayer.Schema.ObjectClassType.Object, talnerex.SPS.DataLayer.Schema.ObjectClassType.Object_Helper, talnerex.SPS.DataLayer.Schema.ObjectClassType.Additional_Object_Data, talnerex.SPS.DataLayer.Schema.ObjectClassType.Empty_Object_Helper, talnerex.SPS.DataLayer.Schema.ObjectClassType.Empty_Object))
                    return new GenericResult<string>(false, null, "Class '" + cls.Name + "' has no accessible Type-ID in its instance data.");
                // Additional_Object_Data, Empty_Object_Helper and Empty_Object classes read the
                // type from a TypeID column, and Object classes use their own ID column.
                // Object_Helper classes, and classes missing the needed column, fall through to
                // the UsedInType handling.
                if (cls.ClassType.In(talnerex.SPS.DataLayer.Schema.ObjectClassType.Additional_Object_Data, talnerex.SPS.DataLayer.Schema.ObjectClassType.Empty_Object_Helper, talnerex.SPS.DataLayer.Schema.ObjectClassType.Empty_Object) && cls.AttributeTable.Contains("TypeID"))
                    return new GenericResult<string>("TypeID");
                if (cls.ClassType.In(talnerex.SPS.DataLayer.Schema.ObjectClassType.Object) && cls.AttributeTable.Contains("ID"))
                    return new GenericResult<string>("ID");
            }
            List<ObjectType> usedIn = cls.UsedInTypeTable.ToList();
            // With exactly one using type, its ID becomes a quoted constant literal.
            if (usedIn.Count == 0) return new GenericResult<string>(false, null, "Class '" + cls.Name + "' has no accessible Type-ID in its instance data.");
            if (usedIn.Count == 1) return new GenericResult<string>("'" + usedIn[0].ID + "'");
            // When several types use the class and all of them relate to SPSCommonClassBase, the
            // type ID is read through that class.
            if (usedIn.All(t => t.RelatedClasses.Contains("SPSCommonClassBase")))
                return new GenericResult<string>("T(SPSCommonClassBase).TypeID");
            // Otherwise a CASE picks the type whose UsedInType column is not null; for example,
            // types A and B give "CASE WHEN UsedInTypeA IS NOT NULL THEN 'idA' WHEN UsedInTypeB IS
            // NOT NULL THEN 'idB' ELSE NULL END", with the separator between the branches.
            return new GenericResult<string>("CASE " + usedIn.Select(a => "WHEN UsedInType" + a.Name + " IS NOT NULL THEN '" + a.ID + "'").Join(separator, StringSplitOptions.None) + " ELSE NULL END");
        }

        public static GenericResult<string> TypeNameColumn(string className)
        {
            if (!talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls)) return new GenericResult<string>(false, null, "Class '" + className + "' does not exist.");
            return TypeNameColumn(cls);
        }

        public static GenericResult<string> TypeNameColumn(string className, string separator)
        {
            if (!talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls)) return new GenericResult<string>(false, null, "Class '" + className + "' does not exist.");
            return TypeNameColumn(cls, separator);
        }

        public static GenericResult<string> TypeNameColumn(talnerex.SPS.DataLayer.Schema.SPSClass cls)
        {
            return TypeNameColumn(talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectClasses[cls.ID]);
        }

        public static GenericResult<string> TypeNameColumn(talnerex.SPS.DataLayer.Schema.SPSClass cls, string separator)
        {
            return TypeNameColumn(talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectClasses[cls.ID], separator);
        }

        public static GenericResult<string> TypeNameColumn(talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls)
        {
            return TypeNameColumn(cls, " ");
        }

        /// <summary>
        /// Follows TypeIdColumn but yields type names. TypeID classes join to BasicSchemaObjectType
        /// to read Name, and Object classes use their own Name column. The UsedInType fallback has
        /// no SPSCommonClassBase shortcut.
        /// </summary>
        public static GenericResult<string> TypeNameColumn(talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls, string separator)
        {
            if (!cls.Name.In(StringComparison.OrdinalIgnoreCase, _forceUsedInType))
            {
                if (!cls.ClassType.In(talnerex.SPS.DataLayer.Schema.ObjectClassType.Object, talnerex.SPS.DataLayer.Schema.ObjectClassType.Object_Helper, talnerex.SPS.DataLayer.Schema.ObjectClassType.Additional_Object_Data, talnerex.SPS.DataLayer.Schema.ObjectClassType.Empty_Object_Helper, talnerex.SPS.DataLayer.Schema.ObjectClassType.Empty_Object))
                    return new GenericResult<string>(false, null, "Class '" + cls.Name + "' has no accessible Type-Name in its instance data.");
                if (cls.ClassType.In(talnerex.SPS.DataLayer.Schema.ObjectClassType.Additional_Object_Data, talnerex.SPS.DataLayer.Schema.ObjectClassType.Empty_Object_Helper, talnerex.SPS.DataLayer.Schema.ObjectClassType.Empty_Object) && cls.AttributeTable.Contains("TypeID"))
                    return new GenericResult<string>("JOIN(BasicSchemaObjectType, L.TypeID = R.ID).Name");
                if (cls.ClassType.In(talnerex.SPS.DataLayer.Schema.ObjectClassType.Object) && cls.AttributeTable.Contains("ID"))
                    return new GenericResult<string>("Name");
            }
            List<ObjectType> usedIn = cls.UsedInTypeTable.ToList();
            if (usedIn.Count == 0) return new GenericResult<string>(false, null, "Class '" + cls.Name + "' has no accessible Type-Name in its instance data.");
            if (usedIn.Count == 1) return new GenericResult<string>("'" + usedIn[0].Name + "'");
            return new GenericResult<string>("CASE " + usedIn.Select(a => "WHEN UsedInType" + a.Name + " IS NOT NULL THEN '" + a.Name + "'").Join(separator, StringSplitOptions.None) + " ELSE NULL END");
        }

        /// <summary>
        /// Flattens the global configuration object into "Class.Attribute" keys with
        /// invariant-culture string values. Database nulls are kept as null values.
        /// </summary>
        public static SortedList<string, string> LoadGlobalConfig()
        {
            SortedList<string, string> ret = new SortedList<string, string>();
            // These two classes hold key/value rows with any number of fragments, so each row is
            // read as a "Class.Key" entry instead of one entry per attribute.
            string[] relaxed = new string[] { "PDRDwpConfigurationClass", "PDRDwpFrontendConfigurationClass" };
            talnerex.SPS.DataLayer.Schema.Internal.ObjectType globalKonfigType = talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectTypes["SPSGlobalConfigurationType"];
            // The object is fetched by a fixed type GUID and object GUID. An empty object returns
            // an empty list.
            talnerex.SPS.DataLayer.SPSObject globalKonfig = talnerex.SPS.DataLayer.ObjectRequest.GetSPSObject(new Guid("383bfa4a-188d-4f5e-aa71-f01ad7191354"), new Guid("cc0ea0cd-a84a-487c-ae1d-a68ef33e7de1"));
            if (!globalKonfig.IsEmpty)
            {
                // Only single-cardinality inclusions are walked here, and each one is read from
                // its single fragment row.
                foreach (ClassInclusion incl in globalKonfigType.IncludedSingleClasses())
                {
                    int frcl = globalKonfig.GetFragmentCount(incl.Name);
                    if (frcl > 0)
                    {
                        DataRow r = globalKonfig[incl.Name];
                        // Virtual, internal-schema and UsedInType attributes, and names in
                        // ObjectResolutionExcludedColumns, are left out.
                        foreach (ObjectAttribute attr in incl.Attributes.Where(a => !a.IsVirtual && !a.IsInternalSchema && !a.IsUsedInTypeAttribute && !a.Name.In(StringComparison.OrdinalIgnoreCase, ObjectResolutionExcludedColumns)))
                            ret[incl.Name + "." + attr.Name] = r.IsNull(attr.DbColumnName) ? (string)null : Convert.ToString(r[attr.DbColumnName], CultureInfo.InvariantCulture);
                    }
                }
                foreach (string relaxedClass in relaxed)
                {
                    int frcl = globalKonfig.GetFragmentCount(relaxedClass);
                    for (int i = 0; i < frcl; i++)
                    {
                        DataRow r = globalKonfig[relaxedClass, i];
                        // Because the list is keyed by the combined string, a later row with the
                        // same key overwrites an earlier one.
                        ret[relaxedClass + "." + r["Key"]] = r.GetString("Value");
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Rewrites the XML file at spsPath. It refreshes the header comment, copies
        /// PDRDwpConfigurationClass entries into section elements as attributes, optionally clears
        /// the history database name, saves the file, and then runs any queued SQL.
        /// </summary>
        public static GenericResult FixSpsConfig(string spsPath, Version version, bool disableHistory, string extraComment = null)
        {
            StringBuilder sb = new StringBuilder();
            StringList cmds = new StringList();
            try
            {
                XmlDocument spsXml = new XmlDocument();
                spsXml.Load(spsPath);
                if (spsXml.DocumentElement != null)
                {
                    // Only the first top-level comment is edited, because the break at the end of
                    // the loop stops after it.
                    foreach (XmlComment intro in spsXml.ChildNodes.OfType<XmlComment>())
                    {
                        List<string> introLines = intro.InnerText.Trim().ToLines().ToList();
                        for (int i = 0; i < introLines.Count; i++)
                        {
                            string introLine = introLines[i] ?? "";
                            // When the product marker starts within a line's first 8 characters,
                            // the line becomes the text before the marker plus a versioned title.
                            int idx = introLine.IndexOf("Workplace Management", StringComparison.OrdinalIgnoreCase);
                            if (idx < 0) idx = introLine.IndexOf("SPS ", StringComparison.OrdinalIgnoreCase);
                            if (idx >= 0 && idx < 8)
                                introLines[i] = introLine.Substring(0, idx) + " Workplace Management " + version + " CONFIGURATION";
                            int idx2 = introLine.IndexOf("Copyright", StringComparison.OrdinalIgnoreCase);
                            // The end year comes from tomorrow's date and gains one more year when
                            // that date is in November or December. The company suffix depends on
                            // whether today is before a fixed cutoff.
                            DateTime now = DateTime.Now.AddDays(+1);
                            if (idx2 >= 0 && idx2 < 8) introLines[i] = introLine.Substring(0, idx2) + "Copyright (C) Valnonex " + (DateTime.Now < new DateTime(2022, 11, 07) ? "AG" : "GmbH") + " 2003-" + (now.Year + (now.Month > 10 ? +1 : 0));
                        }
                        // extraComment is appended after the header lines when it is given and
                        // does not match any existing line, ignoring case.
                        if (!string.IsNullOrWhiteSpace(extraComment) && !extraComment.In(StringComparison.OrdinalIgnoreCase, introLines)) introLines.Add("\t " + extraComment);
                        intro.InnerText = string.Join(Environment.NewLine, introLines) + Environment.NewLine;
                        break;
                    }

                    SortedSortedList<string, string> globalConf = new SortedSortedList<string, string>(StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
                    DataTable dt = talnerex.SPS.DataLayer.FragmentRequestBase.SimpleLoad(talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName("PDRDwpConfigurationClass"),
                            "Key,Value"
                        );
                    foreach (DataRow r in dt.Rows)
                    {
                        // A key must contain exactly one hyphen; for example,
                        // "talnerex.SPS.History-databaseConnectString" gives section
                        // talnerex.SPS.History and setting databaseConnectString. Keys with no
                        // hyphen or with two hyphens are skipped.
                        string[] keyParts = r.GetString("Key").Split(new char[] { '-' });
                        if (keyParts.Length == 2)
                        {
                            string secName = keyParts[0];
                            string setName = keyParts[1];
                            string val = r.GetString("Value");
                            if (!string.IsNullOrWhiteSpace(secName) && !string.IsNullOrWhiteSpace(setName))
                            {
                                globalConf[secName, setName] = val;
                            }
                        }
                    }
                    SortedSortedList<string, string> extraConf = new SortedSortedList<string, string>(StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
                    foreach (KeyValuePair<string, SortedList<string, string>> section in globalConf)
                    {
                        // The section is matched against SpsConfig.KnownSections, ignoring case,
                        // so a newly created known section can get its caption and comment.
                        SpsConfig knownSection = SpsConfig.KnownSections.FirstOrDefault(a => string.Equals(a.Key, section.Key, StringComparison.OrdinalIgnoreCase));
                        if (knownSection == null) extraConf[section.Key] = section.Value;
                        XmlElement secEl = null;
                        // The section is searched anywhere in the document by element name through
                        // XPath. A missing section is appended under the root, after its comment
                        // when the section is known.
                        var nodes = spsXml.SelectNodes("//" + section.Key);
                        if (nodes == null || nodes.Count < 1)
                        {
                            if (knownSection != null)
                            {
                                XmlComment comment = spsXml.CreateComment(" " + Strings.Join("\r\n\t", true, knownSection.Caption, knownSection.Comment) + " ");
                                spsXml.DocumentElement.AppendChild(comment);
                            }
                            secEl = spsXml.CreateElement(section.Key);
                            spsXml.DocumentElement.AppendChild(secEl);
                        }
                        else
                            secEl = nodes.OfType<XmlElement>().FirstOrDefault();
                        if (secEl != null)
                        {
                            foreach (KeyValuePair<string, string> values in section.Value)
                                secEl.SetAttribute(values.Key, values.Value ?? "");
                        }

                    }
                    if (disableHistory)
                    {
                        // For each History element, the connection string comes from the database
                        // setting when present, otherwise from the element. Its Database part is
                        // then emptied, and the same string is both written to the element and
                        // queued as an UPDATE.
                        var nodes = spsXml.SelectNodes("//talnerex.SPS.History");
                        foreach (XmlElement el in nodes)
                        {
                            ConnectionString cs = new ConnectionString(globalConf.TryGetValue("talnerex.SPS.History", "databaseConnectString", out string cf) ? cf : el.GetAttribute("databaseConnectString"));
                            cs.Set(ConnectionString.Kind.Database, "");
                            el.SetAttribute("databaseConnectString", cs.ToString());
                            // Single quotes are doubled so the connection string fits inside the
                            // SQL literal.
                            cmds.Add("UPDATE PDRDwpConfigurationClass SET [Value]='" + cs.ToString().Replace("'", "''") + "' WHERE [Key]='talnerex.SPS.History-databaseConnectString';");
                        }
                    }

                    // The writer puts each attribute on its own line with two-space indentation.
                    // The file is saved before the SQL runs, so a failing command still leaves the
                    // file changed.
                    using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(spsPath, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = false, Indent = true, IndentChars = "  ", NewLineOnAttributes = true }))
                    {
                        spsXml.WriteTo(writer);
                        writer.Flush();
                    }
                    if (cmds.Count > 0)
                    {
                        // All queued statements run as one command, separated by newlines.
                        DirectDbCommand cmd = new DirectDbCommand(cmds.Join(Environment.NewLine, StringSplitOptions.None));
                        cmd.Execute();
                    }
                    return new GenericResult(true) { DebugInfo = sb.ToString().EmptyToNull() };
                }
                else
                    return new GenericResult(false, "FixSpsConfig failed. SPS.config seems to be empty.");
            }
            catch (Exception ex)
            {
                 return new GenericResult(ex, "FixSpsConfig failed.");
            }
        }

        /// <summary>
        /// Versions are cached in _productVersions, and reload forces a fresh query. The result
        /// holds the product version first and the schema version second.
        /// </summary>
        public static GenericResult<Version, Version> LoadProductAndDbVersion(bool reload = false)
        {
            if (reload || _productVersions == null)
            {
                // The LEFT JOIN ON 1=1 attaches the product version row to the schema version row,
                // so a missing product version leaves the Version column null.
                CUSTUtility.Core.SqlResult productVersionRes = LoadSqlTable("SELECT TOP 1 s.[Main],s.[Minor],p.[Version] FROM [SchemaVersion] AS s LEFT JOIN [SchemaProductVersion] AS p ON 1=1");
                bool hasProdVer = productVersionRes.Ok && productVersionRes.Data.Rows.Count > 0;
                if (hasProdVer)
                {
                    foreach (DataRow r in productVersionRes.Data.Rows)
                    {
                        Version schVer = new Version(r.GetInteger("Main"), r.GetInteger("Minor"));
                        // The product version falls back to "1.0" through GetString's default
                        // argument.
                        Version prodVer = new Version(r.GetString("Version", "1.0"));
                        _productVersions = new Pair<Version>(prodVer, schVer);
                    }
                }
                else
                    return new GenericResult<Version, Version>(productVersionRes.Exception, productVersionRes.Message);
            }
            return new GenericResult<Version, Version>(_productVersions.First, _productVersions.Second);
        }

    }
}
