// Stand-in for the application platform: one object of the data engine with its loaded fragments.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer
{
    /// <summary>
    /// An object: its row in the type table (ID = ObjectID) and its fragments, one DataTable per class
    /// in <see cref="ObjectDataSet"/> (rows with [Expression-ObjectID] = ObjectID). <see cref="Update"/>
    /// writes added, changed and deleted fragment rows.
    /// </summary>
    public class SPSObject : SPSDataRelationBase
    {
        public SPSObject(Guid typeId, Guid objectId, bool isNew)
        {
            TypeID = typeId;
            ObjectID = objectId;
            IsNew = isNew;
            ObjectDataSet = new DataSet("SPSObject");
        }

        public Guid ObjectID { get; set; }
        public override Guid TypeID { get; }
        public bool IsNew { get; private set; }
        /// <summary>Whether saving checks the caller's rights (the stand-in has no row security).</summary>
        public object IsSecured { get; set; }
        public DataSet ObjectDataSet { get; }
        private SPSRelatedCollection _related;
        /// <summary>The relation attributes of the object's fragments (see <see cref="SPSRelation"/>).</summary>
        public SPSRelatedCollection Related => _related ?? (_related = new SPSRelatedCollection(this));

        public ObjectType ConfigurationItem => SPSDataEngineSchemaReader.ObjectTypes[TypeID];
        public string TypeName => ConfigurationItem.Name;
        public string TypeDisplayName => ConfigurationItem.DisplayName ?? TypeName;
        /// <summary>The object's display text: DisplayExpression of the type, else of its main class, else its ID.</summary>
        public string DisplayName
        {
            get
            {
                if (IsNew) return ObjectID.ToString();
                string expression = SPSDataEngineSchemaReader.TypeGetMetaInfo(TypeID, "DisplayExpression");
                if (!string.IsNullOrEmpty(expression))
                    return Convert.ToString(new SqliteDbProvider().GetValue(TypeID, ObjectID, expression)) ?? ObjectID.ToString();
                ObjectClass main = ConfigurationItem.BaseDataDefinition;
                expression = main == null ? null : SPSDataEngineSchemaReader.ClassGetMetaInfo(main.ID, "DisplayExpression");
                if (string.IsNullOrEmpty(expression)) return ObjectID.ToString();
                DataTable t = SqlDb.Query(Asql.Select(main.Name, expression + " AS [V]", "base.[Expression-ObjectID] = @id"), new Dictionary<string, object> { { "@id", ObjectID } });
                return t.Rows.Count > 0 && !(t.Rows[0][0] is DBNull) ? Convert.ToString(t.Rows[0][0]) : ObjectID.ToString();
            }
        }

        /// <summary>True when the object has no fragment.</summary>
        public bool IsEmpty => ObjectDataSet.Tables.Cast<DataTable>().All(t => t.Rows.Cast<DataRow>().All(r => r.RowState == DataRowState.Deleted));

        /// <summary>The first fragment of the class; a new object gets one on first use; null when absent.</summary>
        public DataRow this[string className]
        {
            get
            {
                DataTable table = ObjectDataSet.Tables[className] ?? (SqlDb.TableExists(className) ? GetFragmentTable(className) : null);
                DataRow row = table?.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted);
                if (row == null && IsNew) row = AddFragment(className, CreateFragment(className));
                return row;
            }
        }

        /// <summary>The index-th fragment of the class (multi classes), or null.</summary>
        public DataRow this[string className, int index]
        {
            get
            {
                DataTable table = ObjectDataSet.Tables[className];
                var rows = table?.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToList();
                return rows != null && index >= 0 && index < rows.Count ? rows[index] : null;
            }
        }

        /// <summary>The fragment of the class with the given ID, or null.</summary>
        public DataRow this[string className, Guid fragmentId]
            => ObjectDataSet.Tables[className]?.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted && r["ID"] is Guid id && id == fragmentId);

        /// <summary>The same as <see cref="ObjectID"/>.</summary>
        public Guid ID => ObjectID;

        public DataRow this[Guid classId] => this[SPSDataEngineSchemaReader.ClassGetNameFromID(classId)];

        /// <summary>The fragment table of a class (read on first use: the object's rows of the class).</summary>
        /// <summary>The loaded tables of the object's classes, by class name.</summary>
        public DataTableCollection ClassTable => ObjectDataSet.Tables;

        /// <summary>Whether the table of the class has been loaded into the object.</summary>
        public bool IsClassTableLoaded(string className) => ObjectDataSet.Tables.Contains(className);

        public DataTable GetFragmentTable(string className)
        {
            DataTable table = ObjectDataSet.Tables[className];
            if (table != null) return table;
            // a class not loaded yet: its rows of this object (none for a new object)
            table = !IsNew && SqlDb.Columns(className).Contains("Expression-ObjectID")
                ? SqlDb.Query("SELECT * FROM " + Asql.Quote(className) + " WHERE [Expression-ObjectID] = @id", new Dictionary<string, object> { { "@id", ObjectID } })
                : SqlDb.Query("SELECT * FROM " + Asql.Quote(className) + " WHERE 0", null);
            table.TableName = className;
            ObjectDataSet.Tables.Add(table);
            return table;
        }

        /// <summary>A new fragment row of the class for this object (not yet added); the object's fragment of a single class (not Multiple) has the object's ID.</summary>
        public DataRow CreateFragment(string className)
        {
            DataTable table = GetFragmentTable(className);
            DataRow row = table.NewRow();
            bool single = !(SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass objectClass) && objectClass.IsUsedMultipleInAnyType)
                && !table.Rows.Cast<DataRow>().Any(r => ObjectID.Equals(r["ID", r.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current]));
            if (table.Columns.Contains("ID")) row["ID"] = single ? ObjectID : Guid.NewGuid();
            if (table.Columns.Contains("Expression-ObjectID")) row["Expression-ObjectID"] = ObjectID;
            return row;
        }

        public DataRow AddFragment(string className, DataRow row)
        {
            DataTable table = GetFragmentTable(className);
            if (row.Table != table)
            {
                DataRow copy = table.NewRow();
                foreach (DataColumn c in row.Table.Columns)
                    if (table.Columns.Contains(c.ColumnName)) copy[c.ColumnName] = row[c];
                row = copy;
            }
            if (table.Columns.Contains("Expression-ObjectID")) row["Expression-ObjectID"] = ObjectID;
            if (table.Columns.Contains("ID") && row["ID"] is DBNull) row["ID"] = Guid.NewGuid();
            table.Rows.Add(row);
            return row;
        }

        /// <summary>Drops the class's rows from the object (they are neither copied nor written).</summary>
        public void RemoveClassTable(string className)
        {
            if (ObjectDataSet.Tables.Contains(className)) ObjectDataSet.Tables.Remove(className);
        }

        public int GetFragmentCount(string className)
            => (ObjectDataSet.Tables[className] ?? (SqlDb.TableExists(className) ? GetFragmentTable(className) : null))?.Rows.Cast<DataRow>().Count(r => r.RowState != DataRowState.Deleted) ?? 0;

        /// <summary>Links <paramref name="targetId"/> through the relation attribute of the class.</summary>
        public void AddRef(string className, string attribute, Guid targetId) => Related[className, attribute].AddRef(targetId);

        /// <summary>A new object (new object ID) of the same type with copies of the fragments.</summary>
        public SPSObject CreateCopy() => CreateCopy(true);

        /// <summary>The translated rows of a class by class name; the stand-in keeps no translations, so each is an empty table.</summary>
        public LanguageTables LanguageTable => new LanguageTables();

        public sealed class LanguageTables
        {
            public DataTable this[string className] => new DataTable(className);
        }

        /// <summary>A new object of the same type with copies of the fragments (new IDs).</summary>
        public SPSObject CreateCopy(bool newObjectId)
        {
            var copy = new SPSObject(TypeID, newObjectId ? Guid.NewGuid() : ObjectID, true);
            foreach (DataTable table in ObjectDataSet.Tables)
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Deleted) continue;
                    DataRow c = copy.CreateFragment(table.TableName);
                    foreach (DataColumn col in table.Columns)
                        if (col.ColumnName != "ID" && col.ColumnName != "Expression-ObjectID") c[col.ColumnName] = row[col];
                    copy.AddFragment(table.TableName, c);
                }
            return copy;
        }

        /// <summary>Writes the object: its type row when new, then every added, changed and deleted fragment.</summary>
        public void Update()
        {
            SqlDb.BeginTransaction();
            bool ok = false;
            try
            {
                var p = new Dictionary<string, object> { { "@id", ObjectID } };
                if (Convert.ToInt64(SqlDb.Scalar("SELECT COUNT(*) FROM " + Asql.Quote(TypeName) + " WHERE ID = @id", p)) == 0)
                    SqlDb.Execute("INSERT INTO " + Asql.Quote(TypeName) + " (ID) VALUES (@id)", p);
                foreach (DataTable table in ObjectDataSet.Tables)
                {
                    // rows added to a fragment table directly belong to this object
                    if (table.Columns.Contains("Expression-ObjectID"))
                        foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Added && r["Expression-ObjectID"] is DBNull))
                            row["Expression-ObjectID"] = ObjectID;
                    SaveRows(table);
                }
                _related?.Save();
                ObjectDataSet.AcceptChanges();
                IsNew = false;
                ok = true;
            }
            finally
            {
                SqlDb.EndTransaction(ok);
            }
        }

        internal static void SaveRows(DataTable table)
        {
            var columns = SqlDb.Columns(table.TableName);
            foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
            {
                switch (row.RowState)
                {
                    case DataRowState.Added:
                    {
                        var names = table.Columns.Cast<DataColumn>().Where(c => columns.Contains(c.ColumnName) && !(row[c] is DBNull)).Select(c => c.ColumnName).ToList();
                        SqlDb.Execute("INSERT INTO " + Asql.Quote(table.TableName) + " (" + string.Join(", ", names.Select(Asql.Quote)) + ") VALUES ("
                            + string.Join(", ", names.Select((n, i) => "@p" + i)) + ")", names.Select((n, i) => new KeyValuePair<string, object>("@p" + i, row[n])));
                        break;
                    }
                    case DataRowState.Modified:
                    {
                        var names = table.Columns.Cast<DataColumn>().Where(c => columns.Contains(c.ColumnName) && c.ColumnName != "ID"
                            && !Equals(row[c, DataRowVersion.Original], row[c, DataRowVersion.Current])).Select(c => c.ColumnName).ToList();
                        if (names.Count == 0) break;
                        var values = names.Select((n, i) => new KeyValuePair<string, object>("@p" + i, row[n])).ToList();
                        values.Add(new KeyValuePair<string, object>("@id", row["ID", DataRowVersion.Original]));
                        SqlDb.Execute("UPDATE " + Asql.Quote(table.TableName) + " SET " + string.Join(", ", names.Select((n, i) => Asql.Quote(n) + " = @p" + i)) + " WHERE ID = @id", values);
                        break;
                    }
                    case DataRowState.Deleted:
                        SqlDb.Execute("DELETE FROM " + Asql.Quote(table.TableName) + " WHERE ID = @id",
                            new Dictionary<string, object> { { "@id", row["ID", DataRowVersion.Original] } });
                        break;
                }
            }
        }

        /// <summary>Deletes the object with all its fragments.</summary>
        public void Update(Transaction.SPSTransaction transaction) => Update();

        public override void Delete() => new SqliteDbProvider().Delete(TypeID, ObjectID);

        /// <summary>Deletes the object within the given transaction (the stand-in's one connection joins it).</summary>
        public void Delete(Transaction.SPSTransaction transaction) => Delete();

        public override string ToString() => TypeName + " " + ObjectID;
    }
}
