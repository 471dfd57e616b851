/*
 * Looks up readable names for object class kinds, loads grid layouts with their columns, reads
 * display strings for fragments and pickup values, writes journal entries and fetches fragments
 * and objects by class or type name. Class-kind names come from a lazily built list of templates
 * with a {0} placeholder, which the extension methods fill with "Class", "DD" or a caller-supplied
 * word. The public grid-layout lookups each build a filter condition and pass it to the private
 * LoadGridLayouts. That method loads one row per column, groups the rows into layouts by layout
 * ObjectID, then derives each layout's short ComboName, sorts its columns and parses their
 * expressions. The display-expression and object methods build requests from a class or type name
 * and return plain dictionaries, GenericResult flags or the loaded object.
 */
using Valnonex.BizLogic.Common.Journal;
using Valnonex.Contracts.Platform.Journal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Query;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.Utility;
using System.Security.AccessControl;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer.Query.Expressions;
using talnerex.SPS.DataLayer.Transaction;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Helper-class for handling DataLayer operations
    /// </summary>
    public static partial class DataLayerUtils
    {
        /// <summary>
        /// Marked obsolete with the error flag set, so any reference to this property fails to
        /// compile; its getter still builds and caches its list in _objectClassTypeNames on first
        /// use.
        /// </summary>
        [Obsolete("Please use DataDefinitionTypeNames with placeholder", true)]
        internal static SortedList<ObjectClassType, string> ObjectClassTypeNames
        {
            get
            {
                // The cached list is read into a local; only when it is still null is a new list
                // built and stored, so later calls reuse the same instance.
                var result = _objectClassTypeNames;
                if (result == null)
                {
                    result = new SortedList<ObjectClassType, string>();
                    // SortedList.Add throws on a duplicate key, so each ObjectClassType can appear
                    // only once in this list.
                    result.Add(ObjectClassType.SchemaClass, "Schema Class");
                    result.Add(ObjectClassType.CustomType, "Custom Type Class");
                    result.Add(ObjectClassType.Relation, "Relation Helper Class");
                    result.Add(ObjectClassType.Custom, "Custom Class");
                    result.Add(ObjectClassType.Pickup, "Pickup Class");
                    result.Add(ObjectClassType.SchemaType, "Schema Type Class");
                    result.Add(ObjectClassType.QueryResult, "Query-Result Class");
                    result.Add(ObjectClassType.Language, "Language Class");
                    result.Add(ObjectClassType.Staging, "Staging Class");
                    result.Add(ObjectClassType.CustomCommon, "Custom Common Class");
                    result.Add(ObjectClassType.ViewBased, "View-based Class");
                    result.Add(ObjectClassType.Structure, "Structure Class");
                    result.Add(ObjectClassType.SimpleCommon, "Simple Common Class");
                    result.Add(ObjectClassType.SimpleType, "Simple Type Class");
                    _objectClassTypeNames = result;
                }
                return result;
            }
        }

        /// <summary>
        /// Holds a template per class kind whose {0} placeholder is filled by
        /// ObjectClassTypeString, DataDefinitionTypeString or DataDefinitionKindString; it is built
        /// lazily and cached in _dataDefinitionTypeNames the same way as the list above.
        /// </summary>
        internal static SortedList<ObjectClassType, string> DataDefinitionTypeNames
        {
            get
            {
                var result = _dataDefinitionTypeNames;
                if (result == null)
                {
                    result = new SortedList<ObjectClassType, string>();
                    // Example: SchemaClass formatted with "Class" gives "Schema Class", and with
                    // "DD" gives "Schema DD".
                    result.Add(ObjectClassType.SchemaClass, "Schema {0}");
                    result.Add(ObjectClassType.CustomType, "Custom Type {0}");
                    result.Add(ObjectClassType.Relation, "Relation {0}");
                    result.Add(ObjectClassType.Custom, "Custom {0}");
                    result.Add(ObjectClassType.Pickup, "Pickup {0}");
                    result.Add(ObjectClassType.SchemaType, "Schema-Type {0}");
                    result.Add(ObjectClassType.QueryResult, "Query-Result {0}");
                    result.Add(ObjectClassType.Language, "Language {0}");
                    result.Add(ObjectClassType.Staging, "Staging {0}");
                    result.Add(ObjectClassType.CustomCommon, "Custom Common {0}");
                    result.Add(ObjectClassType.ViewBased, "View-based {0}");
                    result.Add(ObjectClassType.Structure, "Structure {0}");
                    result.Add(ObjectClassType.SimpleCommon, "Simple Common {0}");
                    result.Add(ObjectClassType.SimpleType, "Simple Type {0}");
                    _dataDefinitionTypeNames = result;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns readable description
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string ObjectClassTypeString(this ObjectClassType type)
        {
            string description;
            // Example: ObjectClassType.Relation finds "Relation {0}" and yields "Relation Class";
            // a kind missing from the list yields the fixed fallback text.
            return DataDefinitionTypeNames.TryGetValue(type, out description) ? string.Format(description, "Class") : @"unknown class kind";
        }

        /// <summary>
        /// Same lookup as the overload above, but it also reports through the return value whether
        /// the kind was found, so callers can tell a real name from the fallback text.
        /// </summary>
        public static bool ObjectClassTypeString(this ObjectClassType type, out string description)
        {
            // On a miss TryGetValue sets description to null, and the next line always replaces it
            // with either the formatted name or the fallback.
            var found = DataDefinitionTypeNames.TryGetValue(type, out description);
            description = found ? string.Format(description, "Class") : "unknown class kind";
            return found;
        }

        /// <summary>
        /// Returns readable short description
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string DataDefinitionTypeString(this ObjectClassType type)
        {
            string description;
            // Example: ObjectClassType.Pickup gives "Pickup DD".
            return DataDefinitionTypeNames.TryGetValue(type, out description) ? string.Format(description, "DD") : "unknown DD kind";
        }

        /// <summary>
        /// Returns readable short description with format
        /// </summary>
        /// <param name="type"></param>
        /// <param name="infix"></param>
        /// <returns></returns>
        public static string DataDefinitionKindString(this ObjectClassType type, string infix)
        {
            string description;
            // Trim removes the space left over by an empty infix: "Custom {0}" with "" becomes
            // "Custom " and then "Custom". The fallback is not trimmed, so an empty infix gives
            // "unknown  kind" with two spaces.
            return DataDefinitionTypeNames.TryGetValue(type, out description) ? string.Format(description, infix).Trim() : "unknown " + infix + " kind";
        }

        /// <summary>
        /// ToArray creates a new array on each access, so changing the returned array leaves
        /// _obsoleteClasses unchanged.
        /// </summary>
        public static string[] ObsoleteClasses => _obsoleteClasses.ToArray();

        /// <summary>
        /// Scans _obsoleteRelations row by row; column 0 holds the class name and column 1 the
        /// attribute name. Both must match, ignoring case, for true.
        /// </summary>
        public static bool IsRelationObsolete(string className, string attributeName)
        {
            // GetLength(0) is the number of rows in the two-dimensional array.
            int count = _obsoleteRelations.GetLength(0);
            for (int i = 0; i < count; i++)
            {
                if (
                    String.Equals(className, _obsoleteRelations[i, 0], StringComparison.OrdinalIgnoreCase)
                    && String.Equals(attributeName, _obsoleteRelations[i, 1], StringComparison.OrdinalIgnoreCase)
                )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a grid-layout by the class-name.
        /// </summary>
        /// <param name="className">Systemname of class (without underscore)</param>
        /// <param name="defaultOnly">Get only the default-layout</param>
        public static GenericResult<GridLayout[]> GetGridLayoutsByClass(string className, bool defaultOnly = false, bool fixColumns = false)
        {
            // The extra condition is placed inside the bracketed filter, so it restricts the
            // layout records themselves.
            var sqlDefaultOnly = defaultOnly ? " AND IsDefault=1" : "";
            // Single quotes in the class name are doubled so it stays one literal; a null name
            // becomes an empty literal ''.
            var result = LoadGridLayouts("T(PDRDataQueryClassBase)[SchemaClassName='" + className?.Replace("'", "''") + "'" + sqlDefaultOnly + "]", fixColumns);
            // LoadGridLayouts reports Ok only when at least one layout was found, so a class
            // without layouts also produces this error message; any exception from the load is
            // copied over.
            return new GenericResult<GridLayout[]>(result.Ok, result.Data, result.Ok ? null : @"Could not load GridLayouts by Class name '" + className + @"'") { Exception = result.Exception };
        }

        /// <summary>
        ///  Returns a grid-layout by the class-id.
        /// </summary>
        /// <param name="classId">ObjectID of class</param>
        /// <param name="defaultOnly">Get only the default-layout</param>
        public static GenericResult<GridLayout[]> GetGridLayoutsByClass(Guid classId, bool defaultOnly = false, bool fixColumns = false)
        {
            var sqlDefaultOnly = defaultOnly ? " AND IsDefault=1" : "";
            // The class ID is matched through a join from the layout's SchemaClassName to the
            // class Name. The __SD__ marker is replaced with the default-only condition or
            // removed, keeping it inside the closing bracket.
            var result = LoadGridLayouts("T(PDRDataQueryClassBase)[JOIN(BasicSchemaObjectClass, L.SchemaClassName = R.Name).ID='" + classId + "'__SD__]".Replace("__SD__", sqlDefaultOnly),
                fixColumns);
            return new GenericResult<GridLayout[]>(result.Ok, result.Data, result.Ok ? null : @"Could not load GridLayouts by Class ID '" + classId + @"'") { Exception = result.Exception };
        }

        /// <summary> 
        /// Returns a grid-layout by its name
        /// </summary>
        /// <param name="name">Name of grid-layout</param>
        public static GenericResult<GridLayout> GetGridLayout(string name, bool fixColumns = false)
        {
            // Matches the layout record's Name exactly, with quotes doubled as in the class-name
            // lookup.
            var result = LoadGridLayouts("T(PDRDataQueryClassBase).Name='" + name?.Replace("'", "''") + "'", fixColumns);
            // When Ok, Data holds at least one layout and only the first is returned; layouts come
            // out ordered by ObjectId, so with several matches this is the one with the lowest ID.
            return new GenericResult<GridLayout>(result.Ok, result.Ok ? result.Data[0] : null, result.Ok ? null : @"Could not load GridLayouts by Name '" + name + @"'") { Exception = result.Exception };
        }

        /// <summary>
        ///  Returns a grid-layout by its object-ID used in SPSTypePDRDataQueryType
        /// </summary>
        /// <param name="objectId">ObjectID of grid-layout</param>
        public static GenericResult<GridLayout> GetGridLayout(Guid objectId, bool fixColumns = false)
        {
            // Filters on the same column that LoadGridLayouts reads as ObjectID, so every matching
            // column row falls into a single layout.
            var result = LoadGridLayouts("UsedInTypePDRDataQueryType='" + objectId + @"'", fixColumns);
            return new GenericResult<GridLayout>(result.Ok, result.Ok ? result.Data[0] : null, result.Ok ? null : @"Could not load GridLayouts by Object-ID '" + objectId + @"'") { Exception = result.Exception };
        }

        /// <summary>
        /// Marked obsolete with the error flag set; it forwards to the two-argument overload and
        /// ignores legacyWhereClause.
        /// </summary>
        [Obsolete("Please use LoadGridLayouts(uuxWhereClause, fixColumns)", true)]
        private static GenericResult<GridLayout[]> LoadGridLayouts(string legacyWhereClause, string uuxWhereClause, bool fixColumns)
        {
            return LoadGridLayouts(uuxWhereClause, fixColumns);
        }

        /// <summary>
        /// Method which generalizes reading grid layouts. Specify the 'whereClause' to match only the needed records.
        /// </summary>
        private static GenericResult<GridLayout[]> LoadGridLayouts(string uuxWhereClause, bool fixColumns)
        {
            // Keyed by layout ObjectID so that all column rows of one layout end up in one
            // GridLayout; being sorted, the values come out in ID order.
            var dictionary = new SortedList<Guid, GridLayout>();
            try
            {
                // If the column class is not in the schema, nothing is loaded, the dictionary
                // stays empty and the result has Ok false.
                if (SPSDataEngineSchemaReader.ObjectClasses.TryGetValue("PDRDataQueryClassColumn", out var objectClass))
                {
                    // Only columns with DisplayType 0 on layouts whose ImplementationType is 'd'
                    // are read; the caller's condition is added only when non-empty and everything
                    // is joined with AND.
                    var whereConditions = new List<string> { "DisplayType = 0", "T(PDRDataQueryClassBase).ImplementationType = 'd'" };
                    whereConditions.AddIfNotNullOrEmpty(uuxWhereClause);

                    var table = FragmentRequestBase.SimpleLoad(
                        objectClass.ID,
                        "Alignment," +                          // Layout Column Alignment
                        "Color," +
                        "ColorType," +
                        "DisplayImage," +                       // Image 0=no 1=yes
                        "Expression," +                         // AttributeName / Expressions  Example: =[Name]
                        "Name AS ColumnName," +                 // Layout Column Name ( Hidden )
                        "Position," +
                        "Sorting," +                            // 0 Sorting none 1 ascending 2 descending
                        "SortingExpression," +
                        "Title AS Caption," +                   // Layout grid header Column Caption
                        "IsKeyword," +                          // IsKeyword
                        "IsSystem," +                           // IsSystem
                        "Format," +
                        "Width," +
                        "ID AS ColumnFragmentID," +
                        "T(PDRDataQueryClassBase).IsDefault AS IsDefault," +
                        "T(PDRDataQueryClassBase).SchemaClassName AS SchemaClassName," +
                        "T(PDRDataQueryClassBase).JOIN(BasicSchemaObjectClass, L.SchemaClassName = R.Name).ID AS SchemaClassID," +
                        "T(PDRDataQueryClassBase).ID AS LayoutFragemntID," +
                        "T(PDRDataQueryClassBase).Name AS Name," +
                        "UsedInTypePDRDataQueryType AS ObjectID",
                        whereConditions.Join(" AND "));

                    // Declared outside the row loop, so alias numbers keep rising across layouts:
                    // if the first layout has three columns, the next layout's first column
                    // becomes Column04.
                    var colIndex = 0;

                    foreach (DataRow row in table.Rows)
                    {
                        // The first row seen for an ObjectID creates the layout from the
                        // layout-level fields; later rows for the same ID only add columns.
                        var objectId = row.GetGuid("ObjectID");
                        if (!dictionary.TryGetValue(objectId, out var layout))
                        {
                            dictionary[objectId] = layout = new GridLayout
                            {
                                Kind = GridLayoutKind.Uux,
                                ObjectId = objectId,
                                FragmentId = row.GetGuid("LayoutFragemntID"),
                                Name = row.GetString("Name", null), // Name of Layout
                                ClassSchemaId = row.GetGuid("SchemaClassID"),
                                ClassSchemaName = row.GetString("SchemaClassName", null),
                                IsDefault = row.GetBool("IsDefault", false)
                            };
                        }
                        // Removes leading and trailing '=' and spaces, so "=[Name]" becomes
                        // "[Name]".
                        var expr = row.GetString("Expression", null).Trim(new[] { '=', ' ' });
                        // The caption falls back from Title to the column's Name and then to the
                        // trimmed expression.
                        var caption = Strings.CoalesceW(row.GetString("Caption", null), row.GetString("ColumnName", null), expr);

                        if (fixColumns)
                        {
                            // Counts earlier columns of this layout with the same original
                            // caption, ignoring case; with two earlier "Name" columns the new
                            // caption becomes "Name 3", and the second one became "Name 2".
                            var count = layout.Columns.Count(a => String.Equals(a.OrigCaption, caption, StringComparison.OrdinalIgnoreCase));
                            if (count > 0)
                                // duplicated caption? => add an ascending postfix
                                caption = caption + " " + (count + 1);
                        }

                        // OrigCaption skips the column Name fallback and keeps the un-suffixed
                        // caption, which is what the duplicate count above compares against. Asql
                        // strips only leading '=', unlike ColumnExpression. Width defaults to
                        // "100" and is parsed with the invariant culture.
                        layout.Columns.Add(
                                new GridColumn
                                {
                                    Kind = GridLayoutKind.Uux,
                                    FragmentId = row.GetGuid("ColumnFragmentID"),
                                    Align = (GridColumnAlign)row.GetInteger("Alignment", 0),
                                    ColumnExpression = expr,
                                    Asql = row.GetString("Expression", null).TrimStart(new[] { '=' }),
                                    OrigCaption = Strings.CoalesceW(row.GetString("Caption", null), expr),
                                    Caption = caption,
                                    Alias = "Column" + (++colIndex).ToString("D2"),
                                    Color = row.GetString("Color", null),
                                    Format = row.GetString("Format", null),
                                    Position = row.GetInteger("Position", 0),
                                    Sorting = (GridColumnSorting)row.GetInteger("Sorting", 0),
                                    UseImage = row.GetInteger("DisplayImage", 0) > 0,
                                    Width = System.Web.UI.WebControls.Unit.Parse(row.GetString("Width", "100"), CultureInfo.InvariantCulture)
                                }
                                );
                    }
                }

                //Parse ColumnExpressions with D42-ExpressionParser and determine related Relationattribute for target TargetDisplaystring
                var parser = new ColumnExpressionParser();
                foreach (var layout in dictionary.Values)
                {
                    // Example of the ComboName steps: Name "Contact_Short" on class "Contact"
                    // becomes "_Short", then "Short", then "~Short"; a Name equal to the class
                    // name ends up empty.
                    layout.ComboName = layout.Name;
                    if (layout.ComboName.StartsWith(layout.ClassSchemaName, StringComparison.OrdinalIgnoreCase))
                        layout.ComboName = layout.ComboName.Substring(layout.ClassSchemaName.Length);

                    if (layout.ComboName.StartsWith("_", StringComparison.OrdinalIgnoreCase))
                        layout.ComboName = layout.ComboName.Substring(1);

                    // The "~" prefix marks a name that was shortened; a name left unchanged keeps
                    // its plain form.
                    if (layout.ComboName.Length > 0 && !layout.ComboName.Equals(layout.Name, StringComparison.OrdinalIgnoreCase))
                        layout.ComboName = "~" + layout.ComboName;

                    if (String.IsNullOrWhiteSpace(layout.ComboName))
                    {
                        // An empty name falls back to the class's DisplayName, looked up by the
                        // layout's class name.
                        var ds = SPSDataEngineSchemaReader.ObjectClasses[layout.ClassSchemaName];
                        layout.ComboName = ds.DisplayName;
                    }

                    // Columns must be in Position order before parsing, because parse results are
                    // matched back to columns by index.
                    layout.Columns.Sort((a, b) => a.Position.CompareTo(b.Position));

                    try
                    {
                        // All columns are parsed together as one select list of "expression AS
                        // [ColumnNN]" items, separated by a comma and a newline, against the
                        // layout's class ID.
                        var expressionTable = parser.ParseAndAddSchemaInfo(layout.ClassSchemaId, string.Join("," + Environment.NewLine, layout.Columns.Select(a => a.ColumnExpression + " AS [" + a.Alias + "]")));

                        // The i-th parsed expression is assigned to the i-th sorted column.
                        for (var i = 0; i < expressionTable.Count; i++)
                        {
                            var col = layout.Columns[i];
                            col.BaseExpression = expressionTable[i];
                            col.AttributeType = col.BaseExpression.AttributeType;
                            // Only expressions with children carry an attribute chain; the
                            // attribute at its end becomes the column's Attribute.
                            if (col.BaseExpression is BaseExpressionWithChilds xpr)
                            {
                                if (xpr.AttributeExpressionChainEnd != null)
                                {
                                    col.Attribute = xpr.AttributeExpressionChainEnd.ObjectAttribute;
                                    if ((col.Attribute != null) && (col.Attribute.RelationOtherSide != null))
                                    {
                                        // For a relation attribute, the display expression of the
                                        // class on the other side is used; whitespace-only results
                                        // become null.
                                        col.TargetDisplayExpression = GetClassDisplayExpression(col.Attribute.RelationOtherSide, false, false).ToNullIfWhitespace();
                                        if (col.TargetDisplayExpression != null)
                                            // when the expression does end with an relation attribute, add the display expression for this target too
                                            col.Asql = col.ColumnExpression + "[" + col.TargetDisplayExpression + "]";
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A parse failure only affects this layout: it is logged at debug level
                        // and the layout is still returned, with columns after the failure point
                        // left without parsed details.
                        LoggerSingleton.CoreLogger.Debug(@"Loading grid-layout failed for '" + uuxWhereClause + @"'.", e);
                    }
                }

                // Ok is true only when at least one layout was built.
                return new GenericResult<GridLayout[]>(dictionary.Count > 0, dictionary.Values.ToArray());
            }
            catch (Exception exception)
            {
                // An error outside the per-layout parsing produces a result built from the
                // exception, with no layouts.
                return new GenericResult<GridLayout[]>(exception, null);
            }
        }

        /// <summary>
        /// Gets values for an given DisplayExpression for specified fragment-ids, using the pickup expression as default.
        /// </summary>
        /// <param name="className">Systemname of class (without underscore)</param>
        /// <param name="defaultExpression">Default-Expression, when class has no DisplayExpression</param>
        /// <param name="fragmentIds">Fragment-IDs whose DisplayExpression should be loaded</param>
        /// <returns>Dictionary with requested fragment-IDs as keys and DisplayExpression as value</returns>
        public static Dictionary<Guid, string> GetDisplayExpressionValues(string className, string defaultExpression, params Guid[] fragmentIds)
        {
            var result = new Dictionary<Guid, string>();
            // An empty ID list returns an empty dictionary without running any query.
            if (fragmentIds.Length < 1)
                return result;
            // The class's own display expression wins; defaultExpression is used only when the
            // class has none. If both are blank, no query runs and the result is empty.
            var displayExpression = GetClassDisplayExpression(className, false, false);
            if (String.IsNullOrWhiteSpace(displayExpression) && !String.IsNullOrWhiteSpace(defaultExpression))
                displayExpression = defaultExpression;
            if (!String.IsNullOrWhiteSpace(displayExpression))
            {
                // The expression is wrapped in parentheses so that a compound expression is
                // aliased as a whole.
                var expression = @"[ID],(" + displayExpression + @") AS [DisplayExpression]";
                var request = new FragmentRequestReport(SPSDataEngineSchemaReader.ClassGetIDFromName(className), expression)
                {
                    Where = @"[ID] IN (" + Strings.JoinQuoted(@",", @"'", fragmentIds) + @")"
                };

                request.Load();
                var table = request.DataSet.Tables[0];
                foreach (DataRow row in table.Rows)
                {
                    var id = row.GetGuid("ID");
                    var displayString = row.GetString("DisplayExpression", null);
                    // Blank display strings are left out, as are IDs with no matching row, so
                    // callers must expect missing keys.
                    if (!String.IsNullOrWhiteSpace(displayString))
                        result[id] = displayString;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets values for an given DisplayExpression for specified pickups, using the pickup expression as default.
        /// </summary>
        /// <param name="className">Systemname of class (without underscore)</param>
        /// <param name="defaultExpression">Default-Expression, when class has no DisplayExpression</param>
        /// <param name="values">Pickupvalues whose DisplayExpression should be loaded</param>
        /// <returns>Dictionary with requested pickup-Values as keys and DisplayExpression as value</returns>
        public static Dictionary<int, string> GetPickupDisplayExpressionValues(string className, string defaultExpression, params int[] values)
        {
            var objectClass = SPSDataEngineSchemaReader.ObjectClasses[className];
            var result = new Dictionary<int, string>();
            var valueAttribute = "Value";
            // The class's display expression comes first and defaultExpression serves as the
            // fallback.
            var displayExpression = Strings.CoalesceW(objectClass.GetDisplayExpression(false), defaultExpression);

            // A pickup correction replaces both the value column and the display column,
            // overriding the expression chosen above.
            if (PickupCorrection.Find(className, out var pickupCorrection))
            {
                // pickup has a different structure than default
                valueAttribute = pickupCorrection.ValueColumn;
                displayExpression = pickupCorrection.DisplayStringColumn;
            }

            var expression = "[" + valueAttribute + "] AS [Value]," + displayExpression + @" AS [DisplayExpression]";
            var request = new FragmentRequestReport(SPSDataEngineSchemaReader.ClassGetIDFromName(className), expression);
            
            // With no values there is no filter and every pickup row is loaded. Values use
            // invariant formatting, e.g. 1, 2 and 10 give [Value] IN (1,2,10).
            if (values.Length != 0)
                request.Where = @"[" + valueAttribute + @"] IN (" + values.Select(v => v.ToString(CultureInfo.InvariantCulture)).Join(@",") + @")";
            
            request.Load();
            
            var table = request.DataSet.Tables[0];
            foreach (DataRow row in table.Rows)
            {
                var id = row.GetInteger("Value");
                var displayString = row.GetString("DisplayExpression", null);
                // Rows with a blank display string are left out of the result.
                if (!String.IsNullOrWhiteSpace(displayString))
                    result[id] = displayString;
            }
            return result;
        }

        /// <summary>
        /// Convenience overload that takes the type and object IDs from the given object.
        /// </summary>
        public static Guid CreateJournalEntry(SPSObject spsObject, Guid userFragmentId, String htmlText, ActivityAction journalKind, bool visibleInPortal = false, bool publish = true, params JournalEntryParameterBase[] parameters)
        {
            return CreateJournalEntry(spsObject.TypeID, spsObject.ObjectID, userFragmentId, htmlText, journalKind, visibleInPortal, publish, parameters);
        }

        public static Guid CreateJournalEntry(Guid typeId, Guid objectId, Guid userFragmentId, String htmlText, ActivityAction journalKind, bool visibleInPortal = false, bool publish = true, params JournalEntryParameterBase[] parameters)
        {
            // The ActivityAction value is passed as its integer code; the other settings go into
            // the entry's properties.
            var journalEntry = new JournalEntry(objectId, typeId, (int)journalKind) { Creator = userFragmentId, Comments = htmlText, VisibleInPortal = visibleInPortal, Publish = publish };

            foreach (var p in parameters)
                journalEntry.Parameters.Add(p);

            // Returns the Guid that JournalManager gives for the added entry.
            return JournalManager.AddJournalEntry(journalEntry);
        }

        /// <summary>
        /// Returns a fragment of class 'classname' with ID 'fragmentId' 
        /// </summary>
        /// <param name="className">Class-name for data-operations</param>
        /// <param name="fragmentId">ID of requested item by Systemname of class</param>
        /// <param name="additionalColumns">Optional string of additional columns, e.g. AuthorFragment</param>
        /// <returns>SPSFragment</returns>
        public static SPSFragment GetFragment(string className, Guid fragmentId, string additionalColumns = null)
        {
            // The class name is first resolved to its class ID.
            return ObjectBroker.GetFragment(SPSDataEngineSchemaReader.ClassGetIDFromName(className), fragmentId, additionalColumns);
        }
        
        /// <summary>
        /// Returns an object by type name.
        /// </summary>
        /// <param name="typeName">Name of type</param>
        /// <param name="objectId">ID of requested item</param>
        [Obsolete("Please use GetObject(typeName, objectId, out spsObject)")]
        public static SPSObject GetObject(string typeName, Guid objectID)
        {
            // The scope is disposed at method exit by the using declaration; Complete is called
            // after the load and before that disposal.
            using var ts = new SPSTransactionScope();
            var o = ObjectRequest.GetSPSObject(SPSDataEngineSchemaReader.TypeGetIDFromName(typeName), objectID, SPSTransaction.Current);
            ts.Complete();
            return o;
        }

        /// <summary>
        /// Returns an object by type name.
        /// </summary>
        /// <param name="typeName">Name of type</param>
        /// <param name="objectId">ID of requested item</param>
        /// <param name="spsObject">returns the object if successful</param>
        /// <returns>Generic result with an ok-flag which is true when the object is successfully loaded</returns>
        public static GenericResult GetObject(string typeName, Guid objectId, out SPSObject spsObject)
        {
            spsObject = null;
            // A null type name is replaced by "---" so it becomes an ordinary lookup miss instead
            // of being passed as a key.
            if (SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName ?? "---", out var ot))
            {
                spsObject = ObjectRequest.GetSPSObject(ot.ID, objectId);
                // A null object and an empty object both give Ok false with different messages; in
                // the empty case spsObject still holds the loaded object.
                if (spsObject is null)
                    return new GenericResult(false, typeName + " with ID " + objectId + " was not found.");
                if (spsObject.IsEmpty)
                    return new GenericResult(false, typeName + " with ID " + objectId + " is empty.");
                return new GenericResult(true, null);
            }
            return new GenericResult(false, typeName + " was not found.");
        }

        /// <summary>
        /// Returns an object by type name.
        /// </summary>
        /// <param name="typeName">Name of type</param>
        /// <param name="objectId">ID of requested item</param>
        public static SPSObject GetObject(string typeName, Guid objectID, SPSTransaction spsTransaction)
        {
            // Loads within the caller's transaction; no scope is created here, so completing the
            // transaction is left to the caller.
            var orq = new ObjectRequest(SPSDataEngineSchemaReader.TypeGetIDFromName(typeName), objectID);
            orq.Load(spsTransaction);

            return orq.SpsObject;
        }
    }
}
