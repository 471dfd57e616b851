// Stand-in for the application platform: inserts one row into a class.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Data;

namespace talnerex.SPS.DataLayer.Command
{
    /// <summary>Inserts one row: the given column values (parameters), a new ID when none is given.</summary>
    public class InsertQueryCommand
    {
        public InsertQueryCommand(Guid classId) : this(SPSDataEngineSchemaReader.ClassGetNameFromID(classId) ?? throw new ArgumentException("Unknown class ID " + classId, nameof(classId)))
        {
        }

        public InsertQueryCommand(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
        public IDictionary<string, object> Values { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Inserts the row; returns its ID.</summary>
        public Guid Execute()
        {
            if (!Values.TryGetValue("ID", out object id) || id == null || id is DBNull) Values["ID"] = id = Guid.NewGuid();
            var names = Values.Keys.ToList();
            string sql = "INSERT INTO " + Asql.Quote(ClassName) + " (" + string.Join(", ", names.Select(Asql.Quote)) + ") VALUES ("
                + string.Join(", ", names.Select((n, i) => "@p" + i)) + ")";
            SqlDb.Execute(sql, names.Select((n, i) => new KeyValuePair<string, object>("@p" + i, Values[n])));
            return id is Guid g ? g : Guid.Parse(id.ToString());
        }
    }
}
