// Stand-in for the application platform: loads or creates one fragment (row) of a class by its ID.
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.Data;

namespace talnerex.SPS.DataLayer
{
    public class FragmentRequest
    {
        public FragmentRequest(Guid classId, Guid fragmentId)
        {
            ClassID = classId;
            FragmentID = fragmentId;
        }

        public FragmentRequest(string className, Guid fragmentId) : this(SPSDataEngineSchemaReader.ClassGetIDFromName(className), fragmentId)
        {
        }

        public Guid ClassID { get; }
        public Guid FragmentID { get; }
        /// <summary>Row security setting of the request (the stand-in data layer has no row security).</summary>
        public Security.IsSecured IsSecured { get; set; }
        /// <summary>Also load the localizations (the class's "-CI" rows) of every culture.</summary>
        public bool GetAllCultures { get; set; }
        /// <summary>The fragment after <see cref="Load"/>; its row is null when there is none with the ID.</summary>
        public SPSFragment SpsFragment { get; private set; }

        public void Load()
        {
            string className = SPSDataEngineSchemaReader.ClassGetNameFromID(ClassID);
            var set = new DataSet();
            var p = new Dictionary<string, object> { { "@id", FragmentID } };
            DataTable table = SqlDb.Query("SELECT * FROM " + Asql.Quote(className) + " WHERE ID = @id", p);
            table.TableName = className;
            set.Tables.Add(table);
            string ci = className + "-CI";
            if (GetAllCultures && SqlDb.TableExists(ci))
            {
                DataTable loc = SqlDb.Query("SELECT * FROM " + Asql.Quote(ci) + " WHERE Owner = @id", p);
                loc.TableName = ci;
                set.Tables.Add(loc);
            }
            SpsFragment = new SPSFragment(ClassID, table.Rows.Count > 0 ? table.Rows[0] : null);
        }

        /// <summary>The fragment with the ID (its row null when absent).</summary>
        public static SPSFragment GetSPSFragment(Guid classId, Guid fragmentId)
        {
            var request = new FragmentRequest(classId, fragmentId);
            request.Load();
            return request.SpsFragment;
        }

        /// <summary>The fragment with the ID, read for the listed columns (the stand-in reads the whole row).</summary>
        public static SPSFragment GetSPSFragment(Guid classId, Guid fragmentId, string[] columns) => GetSPSFragment(classId, fragmentId);

        /// <summary>A new fragment of the class with the ID, not yet written.</summary>
        public static SPSFragment CreateFragment(Guid classId, Guid fragmentId)
        {
            string className = SPSDataEngineSchemaReader.ClassGetNameFromID(classId);
            var set = new DataSet();
            DataTable table = SqlDb.Query("SELECT * FROM " + Asql.Quote(className) + " WHERE 0", null);
            table.TableName = className;
            set.Tables.Add(table);
            DataRow row = table.NewRow();
            if (table.Columns.Contains("ID")) row["ID"] = fragmentId;
            // a new fragment starts with the attributes' default values
            foreach (DataRow column in SqlDb.Query("PRAGMA table_info(" + Asql.Quote(className) + ")", null).Rows)
            {
                string name = (string)column["name"];
                if (column["dflt_value"] is string text && table.Columns.Contains(name) && row.IsNull(name))
                {
                    text = text.Trim('(', ')');
                    object value = text.StartsWith("'") ? text.Trim('\'') : (object)decimal.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                    try { row[name] = Convert.ChangeType(value, table.Columns[name].DataType, System.Globalization.CultureInfo.InvariantCulture); }
                    catch (Exception) { }
                }
            }
            table.Rows.Add(row);
            return new SPSFragment(classId, row);
        }
    }
}
