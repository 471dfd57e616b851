/*
 * Builds a shared in-memory map of the database's dbo user tables and their columns, linking each
 * one to the schema model and to whatever the column points at. LoadAllTables clears and refills
 * the static Tables list in a fixed order. It reads foreign keys, then columns, then adds
 * relations from model attributes, many-to-many collections, predefined joins plus leftover
 * foreign keys, database foreign keys, "Related" type collections and attached-file links. The
 * join and foreign-key passes only fill columns whose Relation is still null, so earlier passes
 * take precedence. DbSqlForeignKey and DbAttrRel are working records used only during the load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.Utility;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Common naming for tables and columns: Name is the database name, while ModelName and
    /// ModelDisplayName come from the matching schema model entry and stay null when there is none.
    /// </summary>
    public abstract class DbSqlItem
    {
        public string Name { get; set; }
        public string ModelName { get; set; }
        public string ModelDisplayName { get; set; }
        public string Alias { get; set; }

        public bool HasModel => !string.IsNullOrWhiteSpace(ModelName);

        public override string ToString() => Name;
    }

    /// <summary>
    /// One directed link from a source column to a target column; Kind records which loading pass
    /// created it. A FilesFolder relation sets only Kind and leaves tables and columns null.
    /// </summary>
    public class DbSqlRelation
    {
        public DbSqlRelationKind Kind { get; set; }
        public DbSqlTable SourceTable { get; set; }
        public DbSqlColumn SourceColumn { get; set; }
        public DbSqlTable TargetTable { get; set; }
        public DbSqlColumn TargetColumn { get; set; }
    }

    public class DbSqlTable : DbSqlItem
    {
        /// <summary>
        /// Returns one row per column pair of each foreign key constraint, with object ids and
        /// schema names on both sides, so a multi-column key yields several rows.
        /// </summary>
        private static string _foreignKeysSql = "SELECT " + Environment.NewLine
                                                          + "tab1.object_id AS [tableId]," + Environment.NewLine
                                                          + "sch1.name AS [tableSchema]," + Environment.NewLine
                                                          + "tab1.name AS [table], " + Environment.NewLine
                                                          + "col1.name AS [column], " + Environment.NewLine
                                                          + "tab2.object_id AS [referenced_tableId]," + Environment.NewLine
                                                          + "sch2.name AS [referenced_tableSchema]," + Environment.NewLine
                                                          + "tab2.name AS [referenced_table], " + Environment.NewLine
                                                          + "col2.name AS [referenced_column] " + Environment.NewLine
                                                          + "FROM sys.foreign_key_columns fkc " + Environment.NewLine
                                                          + "INNER JOIN sys.objects AS obj ON obj.object_id = fkc.constraint_object_id " + Environment.NewLine
                                                          + "INNER JOIN sys.tables AS tab1 ON tab1.object_id = fkc.parent_object_id " + Environment.NewLine
                                                          + "INNER JOIN sys.schemas AS sch1 ON tab1.schema_id = sch1.schema_id " + Environment.NewLine
                                                          + "INNER JOIN sys.columns AS col1 ON col1.column_id = parent_column_id AND col1.object_id = tab1.object_id " + Environment.NewLine
                                                          + "INNER JOIN sys.tables AS tab2 ON tab2.object_id = fkc.referenced_object_id " + Environment.NewLine
                                                          + "INNER JOIN sys.columns AS col2 ON col2.column_id = referenced_column_id AND col2.object_id = tab2.object_id" + Environment.NewLine
                                                          + "INNER JOIN sys.schemas AS sch2 ON tab2.schema_id = sch2.schema_id ";

        /// <summary>
        /// Columns of user tables owned by dbo only; each column is joined to its own type row
        /// through its user type id, so it appears once.
        /// </summary>
        private static string _tableColumnsSql =
            "SELECT sysobjects.[name] AS [table_name],systypes.[name] AS [datatype_name],syscolumns.name," + Environment.NewLine
            + "syscolumns.[length],syscolumns.scale,syscolumns.prec,syscolumns.iscomputed,syscolumns.isnullable" + Environment.NewLine
            + "FROM sysobjects " + Environment.NewLine
            + "INNER JOIN syscolumns on sysobjects.id = syscolumns.id " + Environment.NewLine
            + "INNER JOIN systypes on syscolumns.xusertype = systypes.xusertype " + Environment.NewLine
            + "INNER JOIN sysusers ON sysobjects.uid = sysusers.uid " + Environment.NewLine
            + "WHERE sysusers.name = 'dbo' AND sysobjects.xtype = 'U'";

        /// <summary>
        /// Returns the same foreign key column pairs as above but with table and column names only;
        /// it is read late in the load to fill columns that still have no relation.
        /// </summary>
        private static string _relationsSql = "SELECT " + Environment.NewLine
                                                        + "tab1.name AS [table],col1.name AS [column],tab2.name AS [referenced_table],col2.name AS [referenced_column] " + Environment.NewLine
                                                        + "FROM sys.foreign_key_columns fkc " + Environment.NewLine
                                                        + "INNER JOIN sys.objects obj ON obj.object_id = fkc.constraint_object_id " + Environment.NewLine
                                                        + "INNER JOIN sys.tables tab1 ON tab1.object_id = fkc.parent_object_id " + Environment.NewLine
                                                        + "INNER JOIN sys.schemas sch ON tab1.schema_id = sch.schema_id " + Environment.NewLine
                                                        + "INNER JOIN sys.columns col1 ON col1.column_id = parent_column_id AND col1.object_id = tab1.object_id " + Environment.NewLine
                                                        + "INNER JOIN sys.tables tab2 ON tab2.object_id = fkc.referenced_object_id " + Environment.NewLine
                                                        + "INNER JOIN sys.columns col2 ON col2.column_id = referenced_column_id AND col2.object_id = tab2.object_id";


        /// <summary>
        /// A single static instance with case-insensitive keys. Every LoadAllTables call clears and
        /// refills this same list, and the result it returns carries this instance as its Data.
        /// </summary>
        public static SortedList<string, DbSqlTable> Tables { get; } = new SortedList<string, DbSqlTable>(StringComparer.OrdinalIgnoreCase);
        public List<DbSqlColumn> Columns { get; } = new List<DbSqlColumn>();

        /// <summary>
        /// Becomes true during loading as soon as any added column has the system object id
        /// attribute kind.
        /// </summary>
        public bool HasObjectId { get; set; }
        public ObjectClassType ModelKind { get; set; }
        public bool IsFiles { get; set; }

        /// <summary>
        /// Returns the first column whose name matches, ignoring case, or null when there is none.
        /// </summary>
        public DbSqlColumn FindColumn(string name)
        {
            return Columns.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public bool TryFindColumn(string name, out DbSqlColumn column)
        {
            column = Columns.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
            return column != null;
        }

        /// <summary>
        /// The result carries the filled tables and, in DebugInfo, any unresolved relation messages
        /// joined by newlines. If an exception is thrown, an error result is returned that still
        /// holds the tables filled so far.
        /// </summary>
        public static GenericResult<SortedList<string, DbSqlTable>> LoadAllTables()
        {
            var tables = Tables;
            // Clearing first means an early failure leaves the shared list empty or partly filled,
            // not holding stale data.
            tables.Clear();
           
            List<DbSqlForeignKey> entries = new List<DbSqlForeignKey>();
            List<DbAttrRel> relations = new List<DbAttrRel>();
            List<string> debug = new List<string>();

            try
            {
               var result = DataLayerUtils.LoadSqlTable(_foreignKeysSql);
                // A failed foreign key query is not reported; entries stays empty, so no reverse
                // foreign key joins are added later.
                if(result.Ok)
                {
                    entries.AddRange(result.Data.Rows.Cast<DataRow>().Select(row => new DbSqlForeignKey()
                    {
                        SourceId = row.GetInteger("tableId"),
                        SourceSchema = row.GetString("tableSchema"),
                        SourceTable = row.GetString("table"),
                        SourceColumn = row.GetString("column"),
                        TargetId = row.GetInteger("referenced_tableId"),
                        TargetSchema = row.GetString("referenced_tableSchema"),
                        TargetTable = row.GetString("referenced_table"),
                        TargetColumn = row.GetString("referenced_column"),
                    }));
                }

                // Everything after this depends on the column query. If it fails, all relation
                // passes are skipped and the cleared list is returned without an error.
                result = DataLayerUtils.LoadSqlTable(_tableColumnsSql);
                if (result.Ok)
                {
                    foreach (DataRow row in result.Data.Rows)
                    {
                        string tableName = row.GetString("table_name");
                        string columnName = row.GetString("name");
                        // A table name may match a schema object type, a class, or both. The type
                        // takes precedence for the table's model data, but the class is still used
                        // below to match column attributes.
                        SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(tableName, out ObjectType type);
                        SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(tableName, out ObjectClass clazz);
                        if (!tables.TryGetValue(tableName, out var table))
                        {
                            table = new DbSqlTable() { Name = tableName };
                            if (string.Equals(tableName, "Files", StringComparison.OrdinalIgnoreCase))
                                table.IsFiles = true;
                            if (type != null)
                            {
                                table.ModelName = type.Name;
                                table.ModelDisplayName = new[] { type.CustomDisplayName, type.DisplayName, type.Name }.CoalesceW();
                                table.ModelKind = ObjectClassType.SchemaObjectType;
                            }
                            else if (clazz != null)
                            {
                                table.ModelName = clazz.Name;
                                table.ModelDisplayName = new[] { clazz.CustomDisplayName, clazz.DisplayName, clazz.Name }.CoalesceW();
                                table.ModelKind = clazz.ClassType;
                            }
                            tables[tableName] = table;
                        }

                        // A row with a blank column name only creates the table entry and adds no
                        // column.
                        if (!string.IsNullOrWhiteSpace(columnName))
                        {
                            var column = new DbSqlColumn(table, columnName)
                            {
                                DataTypeName = row.GetString("datatype_name").ToUpperInvariant(),
                                Length = row.GetInteger("length"),
                                Scale = row.GetInteger("scale"),
                                Precision = row.GetInteger("prec"),
                                IsComputed = row.GetBool("iscomputed"),
                                AllowsNull = row.GetBool("isnullable")
                            };
                            // A column is tied to a class attribute when the attribute table
                            // contains the column's name.
                            if (clazz != null && clazz.AttributeTable.Contains(columnName))
                            {
                                var objectAttr = clazz.AttributeTable[columnName];

                                column.ModelName = objectAttr.Name;
                                column.ModelDisplayName = new[] { objectAttr.CustomDisplayName, objectAttr.DisplayName, objectAttr.Name}.Coalesce();
                                column.ModelKind = objectAttr.AttributeValueType;
                                column.AutoNumbering = objectAttr.AutoNumbering;

                                // Relational attributes are queued for the pass after all tables
                                // exist, because the other side's table may not have been read
                                // yet. The first foreign key entry with the same class and
                                // attribute name is removed so it does not also become a reverse
                                // join later.
                                if (objectAttr.RelationOtherSide != null)
                                {
                                    relations.Add(new DbAttrRel(column, objectAttr));
                                    var fk = entries.FirstOrDefault(a => a.SourceTable.Equals(clazz.Name, StringComparison.OrdinalIgnoreCase) && a.SourceColumn.Equals(objectAttr.Name, StringComparison.OrdinalIgnoreCase));
                                    if (fk != null)
                                        entries.Remove(fk);
                                }
                            }

                           
                            table.Columns.Add(column);
                            table.HasObjectId |= column.IsObjectId;
                        }
                    }


                    // Runs once every table and column is known. For each queued attribute, the
                    // column gets a relation to the other side's column, and the other table gets
                    // a new collection column that points back. For example, Order.Customer adds a
                    // collection column to Customer whose relation targets Order.Customer.
                    foreach (var ar in relations)
                    {
                        if(tables.TryGetValue(ar.Attribute.RelationOtherSide.Name, out var otherTable))
                        {
                           // The other side's database column comes from its virtual-relation id
                           // attribute when that exists, otherwise from its own database column
                           // name.
                           var otherColumnName = ar.Attribute.RelationAttributeOtherSide.IDForVirtualRelation?.DbColumnName ?? ar.Attribute.RelationAttributeOtherSide.DbColumnName;
                           // A blank name only adds a debug line; the relation is still built with
                           // whatever FindColumn returns.
                           if(string.IsNullOrWhiteSpace(otherColumnName))
                                debug.Add("ERROR: SQL Relation for "+ar.Column.Table.Name+"."+ar.Column.Name+" could not be resolved.");
                           var otherColumn = otherTable.FindColumn(otherColumnName);
                           ar.Column.Relation = new DbSqlRelation() {Kind = DbSqlRelationKind.Model, SourceTable = ar.Column.Table, SourceColumn = ar.Column, TargetTable = otherTable, TargetColumn = otherColumn};
                           var otherRelColumn = new DbSqlColumn(otherTable, ar.Attribute.RelationAttributeOtherSide.Name)
                           {
                               ModelKind = AttributeType.Collection,
                               ModelName = ar.Attribute.RelationAttributeOtherSide.Name,
                               ModelDisplayName = ar.Attribute.RelationAttributeOtherSide.DisplayName,
                               Relation = new DbSqlRelation() {Kind = DbSqlRelationKind.Model, SourceTable = otherTable, SourceColumn = otherColumn, TargetTable = ar.Column.Table, TargetColumn = ar.Column}
                           };
                           otherTable.Columns.Add(otherRelColumn);
                        }
                    }


                    // For each many-to-many relation whose two classes both have tables, a
                    // synthetic collection column is added on each side. Each relation targets the
                    // other side's synthetic column, not a real database column.
                    foreach (var rel in SPSDataEngineSchemaReader.ObjectRelations.Where(a => a.RelationClass == ObjectRelationType.NAToNBRelation)) //m-m
                    {
                        if (tables.TryGetValue(rel.LeftAttribute.BelongsToSchemaObjectClass.Name, out var left) && tables.TryGetValue(rel.RightAttribute.BelongsToSchemaObjectClass.Name, out var right))
                        {
                            DbSqlColumn lefts = new DbSqlColumn(left, rel.LeftAttribute.Name)
                            {
                                ModelKind = AttributeType.Collection,
                                ModelName = rel.LeftAttribute.Name,
                                ModelDisplayName = rel.LeftAttribute.DisplayName
                            };
                            DbSqlColumn rights = new DbSqlColumn(right, rel.RightAttribute.Name)
                            {
                                ModelKind = AttributeType.Collection,
                                ModelName = rel.RightAttribute.Name,
                                ModelDisplayName = rel.RightAttribute.DisplayName
                            };
                            lefts.Relation = new DbSqlRelation() { Kind = DbSqlRelationKind.Model, SourceTable = left, SourceColumn = lefts, TargetTable = right, TargetColumn = rights };
                            rights.Relation = new DbSqlRelation() { Kind = DbSqlRelationKind.Model, SourceTable = right, SourceColumn = rights, TargetTable = left, TargetColumn = lefts };
                            left.Columns.Add(lefts);
                            right.Columns.Add(rights);
                        }
                    }



                    // Predefined joins, excluding the listed target kinds, are combined with one
                    // Fragment definition, named "FKReverse-" plus the column, for each foreign
                    // key not claimed by a model attribute.
                    var allJoins = FakeJoins.AllJoins.Where(a => !a.TargetKind.In(FakeJoins.Kind.None, FakeJoins.Kind.NoReference, FakeJoins.Kind.Transaction, FakeJoins.Kind.WorkflowInstance)).ToList();
                    allJoins.AddRange(entries.Select(fk => new FakeJoins.Definition(fk.SourceTable, fk.SourceColumn, FakeJoins.Kind.Fragment, fk.TargetTable, fk.TargetColumn, "FKReverse-" + fk.SourceColumn, false)));

                    // A join is applied only when its source table and column exist, the column
                    // has no relation yet, and the target table and column exist. The first
                    // applicable definition for a column wins.
                    foreach (var ss in allJoins)
                    {
                        var targetTableName = ss.GetTargetTableName();
                        if (!string.IsNullOrWhiteSpace(targetTableName))
                        {
                            if (tables.TryGetValue(ss.Class, out var sTable))
                            {
                                var sColumn = sTable.FindColumn(ss.Attribute);
                                if (sColumn != null && sColumn.Relation == null)
                                {
                                    if (tables.TryGetValue(targetTableName, out var tTable))
                                    {
                                        var tColumn = tTable.FindColumn(ss.TargetAttribute);
                                        if (tColumn != null)
                                        {
                                            sColumn.Relation = new DbSqlRelation() { Kind = DbSqlRelationKind.FakeJoin, SourceTable = sTable, SourceColumn = sColumn, TargetTable = tTable, TargetColumn = tColumn };
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // Columns still without a relation get one from the database's own foreign
                    // keys, marked with the Database kind.
                    result = DataLayerUtils.LoadSqlTable(_relationsSql);
                    if (result.Ok)
                    {
                        foreach (var row in result.Data.Rows.Cast<DataRow>())
                        {
                            var tableName = row.GetString("table");
                            if (tables.TryGetValue(tableName, out var sTable))
                            {
                                var columnName = row.GetString("column");
                                var sColumn = sTable.FindColumn(columnName);
                                if (sColumn != null && sColumn.Relation == null)
                                {
                                    var targetTableName = row.GetString("referenced_table");
                                    var targetColumnName = row.GetString("referenced_column");
                                    if (tables.TryGetValue(targetTableName, out var tTable))
                                    {
                                        var tColumn = tTable.FindColumn(targetColumnName);
                                        if (tColumn != null)
                                        {
                                            sColumn.Relation = new DbSqlRelation() { Kind = DbSqlRelationKind.Database, SourceTable = sTable, SourceColumn = sColumn, TargetTable = tTable, TargetColumn = tColumn };
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Only tables mapped to an existing schema object type are processed. For each
                    // related class, the table gets a "Related" collection column linking its ID
                    // column to the related table.
                    foreach (var t in tables.Values.Where(a => a.ModelKind == ObjectClassType.SchemaObjectType && !string.IsNullOrWhiteSpace(a.ModelName) && SPSDataEngineSchemaReader.TypeExists(a.ModelName)))
                    {
                        // TypeExists was checked in the filter above, so this indexer lookup finds
                        // the type.
                        var type = SPSDataEngineSchemaReader.ObjectTypes[t.ModelName]; 
                        foreach (var c in type.RelatedClasses)
                        {
                            var rName = "Related" + c.Name;
                            //all relations already exist
                            if (t.Columns.Any(a => string.Equals(rName, a.Name, StringComparison.OrdinalIgnoreCase)))
                                continue;

                          //  Attribute on the other side IS the column,
                          //  either the UsedInType on the other class, or the UsedInType<Type> -- but the <Type>, not the related-type!
                          //  which might not be related at all
                                                                              
                            var c1 = t.FindColumn("ID");
                            // The target column depends on the class type. For a type named
                            // Project, a shared type class table is joined on "UsedInType", and
                            // any other related class table on "UsedInTypeProject". Without an ID
                            // column or a related table, nothing is added.
                            if (c1 != null && tables.TryGetValue(c.Name, out var tt))
                            {
                                var c2 = c.ClassType == ObjectClassType.SharedTypeClass ? tt.FindColumn("UsedInType") : tt.FindColumn("UsedInType" + type.Name);

                                if (c2 != null)
                                {
                                    var rel = new DbSqlColumn(t, rName)
                                    {
                                        AllowsNull = true,
                                        ModelName = rName,
                                        ModelDisplayName = "Related " + c.DisplayName,
                                        ModelKind = AttributeType.Collection,
                                        Relation = new DbSqlRelation() { Kind = DbSqlRelationKind.Model, SourceColumn = c1, SourceTable = t, TargetTable = tt, TargetColumn = c2 }
                                    };
                                    t.Columns.Add(rel);
                                }
                            }
                        }
                    }


                    // Attached files need a Files table with a Folder column. Folder is marked
                    // FilesFolder, replacing any relation set earlier.
                    if (tables.Keys.Contains("Files"))
                    {
                        var f = tables["Files"];
                        var folder = f.FindColumn("Folder");
                        if (folder != null)
                        {
                            folder.Relation = new DbSqlRelation() { Kind = DbSqlRelationKind.FilesFolder };
                            // Every table that has an Expression-ObjectID column, including Files
                            // itself if it has one, gets a synthetic "Files" collection linking
                            // that column to Files.Folder.
                            foreach (var t in tables.Values)
                            {
                                var expObjectId = t.FindColumn("Expression-ObjectID");
                                if (expObjectId != null)
                                {
                                    var files = new DbSqlColumn(t, "Files")
                                    {
                                        AllowsNull = true,
                                        ModelName = "Files",
                                        ModelDisplayName = "Attached Files",
                                        ModelKind = AttributeType.Collection,
                                        Relation = new DbSqlRelation() { Kind = DbSqlRelationKind.Files, SourceColumn = expObjectId, SourceTable = t, TargetTable = f, TargetColumn = folder }
                                    };
                                    t.Columns.Add(files);
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Exceptions are turned into an error result, not rethrown, and the partly filled
                // tables and debug lines are still returned.
                return new GenericResult<SortedList<string, DbSqlTable>>(ex, "Filling the SQL tables list failed"){Data = tables, DebugInfo = String.Join(Environment.NewLine, debug)};
            }
            return new GenericResult<SortedList<string, DbSqlTable>>(tables){DebugInfo = String.Join(Environment.NewLine, debug)};
        }

    }

    /// <summary>
    /// A database column, or a synthetic collection column added during loading, with its SQL type
    /// details and an optional relation.
    /// </summary>
    public class DbSqlColumn : DbSqlItem
    {
        public DbSqlTable Table { get; set; }
        public string DataTypeName { get; set; }
        public bool AutoNumbering { get; set; }
        public int Length { get; set; }
        public int Scale { get; set; }
        public int Precision { get; set; }
        public bool IsComputed { get; set; }
        public bool AllowsNull { get; set; }
        public DbSqlRelation Relation { get; set; }
        

        /// <summary>
        /// The constructor only sets the back reference to the table; the caller must add the
        /// column to Table.Columns.
        /// </summary>
        public DbSqlColumn(DbSqlTable table, string name, string dataTypeName = null)
        {
            Table = table;
            Name = name;
            DataTypeName = dataTypeName;
        }

        /// <summary>
        /// InvalidType is kept for columns not matched to any model attribute.
        /// </summary>
        public AttributeType ModelKind { get; set; } = AttributeType.InvalidType;

        public bool IsObjectId => ModelKind == AttributeType.SystemAttributeObjectId;
        
        /// <summary>
        /// With a relation, the text is the column label followed by " &gt;&gt; " and the target
        /// table name plus its model name in brackets. A FilesFolder relation has no target table,
        /// so it shows " &gt;&gt; Object". Without a relation, the text joins the label, full type
        /// and an auto-number note with two spaces, for example "Amount  DECIMAL(18,2)".
        /// </summary>
        public string ToolTipText
        {
            get
            {
                if (Relation != null)
                {
                    if (Relation.Kind == DbSqlRelationKind.FilesFolder)
                       return new[] {ModelDisplayName, ModelName, Name }.Coalesce() + " >> Object";
                    else
                    {
                        var absTable = Relation.TargetTable;
                        return new[] { ModelDisplayName, ModelName, Name }.Coalesce() + " >> " + absTable.Name + new[] { " (", new[] { absTable.ModelDisplayName, absTable.ModelName }.Coalesce(), ")" }.EmptyJoin();
                    }
                }
                else return new[]
                {
                    (ModelDisplayName ?? Name), 
                    FullType, 
                    AutoNumbering ? " auto-number" : null
                }.Join("  ", StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Orders columns so that the names passed to the constructor come first, in the given
        /// order and ignoring case; blank names are dropped. All other columns follow by name. For
        /// example, Comparer("ID", "Name") sorts ID, Name, Amount, Zeta.
        /// </summary>
        public class Comparer : IComparer<DbSqlColumn>
        {
            List<string> _fixedAttr = new List<string>();

            public Comparer(params string[] firstAttributes)
            {
                _fixedAttr = new List<string>(firstAttributes.Where(a => !string.IsNullOrWhiteSpace(a)));
            }

            public int Compare(DbSqlColumn x, DbSqlColumn y)
            {
                int ix = _fixedAttr.IndexOf(x.Name, StringComparison.OrdinalIgnoreCase);
                int iy = _fixedAttr.IndexOf(y.Name, StringComparison.OrdinalIgnoreCase);
                if (ix > -1 && iy > -1)
                    return ix.CompareTo(iy);
                else if (ix > -1) return -1;
                else if (iy > -1) return 1;
                else return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
            }
        }

        #region SQL data types

        /// <summary>
        /// Integer and binary types count as having a length, so they also show their stored length
        /// in brackets.
        /// </summary>
        protected bool HasLength => DataTypeName.In(StringComparison.OrdinalIgnoreCase, "VARCHAR", "NVARCHAR", "BIGINT", "SMALLINT", "INT", "TINYINT", "BINARY", "VARBINARY", "CHAR", "NCHAR");
        protected bool HasPrecision => DataTypeName.In(StringComparison.OrdinalIgnoreCase, "FLOAT", "DOUBLE", "DECIMAL", "NUMERIC");
        

        /// <summary>
        /// Appends "(length)" or "(precision,scale)" to the upper-cased type name. A negative
        /// length shows as MAX, so NVARCHAR with length -1 gives "NVARCHAR(MAX)", and DECIMAL with
        /// precision 18 and scale 2 gives "DECIMAL(18,2)".
        /// </summary>
        public string FullType => new[] { DataTypeName, 
            HasLength ? "(" + (Length < 0 ? "MAX" : Length.ToStringInvariant()) + ")" : null, 
            HasPrecision ? "(" + Precision + "," + Scale + ")" : null
        }.Join("", StringSplitOptions.RemoveEmptyEntries);

        #endregion
    }

    /// <summary>
    /// One row of the foreign key query, kept during loading until it is either claimed by a model
    /// attribute or turned into a reverse join definition.
    /// </summary>
    public class DbSqlForeignKey
    {
        public int SourceId;
        public string SourceSchema;
        public string SourceTable;
        public string SourceColumn;
        public int TargetId;
        public string TargetSchema;
        public string TargetTable;
        public string TargetColumn;

        public override string ToString() => SourceTable + "." + SourceColumn + " ⯈ " + TargetTable + "." + TargetColumn;
    }

    /// <summary>
    /// Pairs a column with its relational model attribute, so the relation can be resolved after
    /// all tables are loaded.
    /// </summary>
    public class DbAttrRel
    {
        public DbSqlColumn Column;
        public ObjectAttribute Attribute;

        public DbAttrRel(DbSqlColumn column, ObjectAttribute attribute)
        {
            Column = column;
            Attribute = attribute;
        }

        public override string ToString() => Column.Table.Name + "." + Column.Name;
    }
}
