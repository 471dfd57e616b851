// Stand-in for the application platform: one fragment (row) of a class.
using System;
using System.Data;
using System.Linq;

namespace talnerex.SPS.DataLayer
{
    public class SPSFragment
    {
        public SPSFragment(Guid classId, DataRow row)
        {
            ClassID = classId;
            Row = row;
        }

        public Guid ClassID { get; }
        /// <summary>Row security setting for the update (the stand-in data layer has no row security).</summary>
        public Security.IsSecured IsSecured { get; set; }
        public string ClassName => SPSDataEngineSchemaReader.ClassGetNameFromID(ClassID);
        public DataRow Row { get; }
        public Guid FragmentID => Row.Table.Columns.Contains("ID") && Row["ID"] is Guid id ? id : Guid.Empty;
        public Guid ID => FragmentID;
        public Guid ObjectID => Row.Table.Columns.Contains("Expression-ObjectID") && Row["Expression-ObjectID"] is Guid id ? id : Guid.Empty;

        /// <summary>The type of the owning object: the type made of this class whose table holds the object.</summary>
        public Guid TypeID
        {
            get
            {
                var type = Stubs.Data.SqlDb.Query("SELECT t.ID, t.Name FROM SchemaObjectType t JOIN SchemaObjectTypeClass c ON c.TypeID = t.ID WHERE c.ClassID = @class",
                        new System.Collections.Generic.Dictionary<string, object> { { "@class", ClassID } }).Rows.Cast<DataRow>()
                    .FirstOrDefault(r => Stubs.Data.SqlDb.TableExists((string)r["Name"])
                        && Convert.ToInt32(Stubs.Data.SqlDb.Scalar("SELECT COUNT(*) FROM [" + r["Name"] + "] WHERE ID = @id",
                            new System.Collections.Generic.Dictionary<string, object> { { "@id", ObjectID } })) > 0);
                return type == null ? Guid.Empty : (Guid)type["ID"];
            }
        }

        private SPSRelatedCollection _related;
        /// <summary><c>Related[className, attributeName]</c>: the references the fragment's relation attributes hold.</summary>
        public SPSRelatedCollection Related => _related ?? (_related = new SPSRelatedCollection(this));

        /// <summary>A column of the row; setting <c>UsedInTypeX</c> (no such column) assigns the fragment to that object of type X.</summary>
        public object this[string column]
        {
            get => Row[column];
            set
            {
                if (!Row.Table.Columns.Contains(column) && column.StartsWith("UsedInType", StringComparison.OrdinalIgnoreCase) && Row.Table.Columns.Contains("Expression-ObjectID"))
                    column = "Expression-ObjectID";
                Row[column] = value;
            }
        }

        /// <summary>The data set the fragment's row (and any localization rows) belong to.</summary>
        public DataSet FragmentDataSet => Row?.Table.DataSet;

        /// <summary>The table of the fragment's class.</summary>
        public DataTable FragmentTable => Row?.Table;

        /// <summary>True when no fragment was found.</summary>
        public bool IsEmpty => Row == null || Row.RowState == DataRowState.Deleted || Row.RowState == DataRowState.Detached;

        /// <summary>Writes the fragment's row (insert or update); a row without object belongs to the object its UsedInType column names.</summary>
        public void Update()
        {
            if (Row == null) throw new InvalidOperationException("The fragment does not exist.");
            if (Row.RowState != DataRowState.Deleted && Row.Table.Columns.Contains("Expression-ObjectID") && Row["Expression-ObjectID"] is DBNull)
            {
                DataColumn owner = Row.Table.Columns.Cast<DataColumn>().FirstOrDefault(c => c.ColumnName.StartsWith("UsedInType", StringComparison.OrdinalIgnoreCase) && !(Row[c] is DBNull));
                if (owner != null) Row["Expression-ObjectID"] = Row[owner];
            }
            SPSObject.SaveRows(Row.Table);
            _related?.Save();
            Row.Table.AcceptChanges();
        }

        /// <summary>Deletes the fragment's row.</summary>
        public void Delete()
        {
            if (IsEmpty) return;
            DataTable table = Row.Table;
            Row.Delete();
            SPSObject.SaveRows(table);
            table.AcceptChanges();
        }
    }
}
