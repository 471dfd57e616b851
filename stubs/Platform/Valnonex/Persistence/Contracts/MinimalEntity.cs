// Stand-in for the application platform.
using System;
using System.Data;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Data of one object or list in its smallest transfer form.</summary>
    [Newtonsoft.Json.JsonConverter(typeof(MinimalEntityJsonConverter))]
    public class MinimalEntity
    {
        public MinimalEntity()
        {
        }

        /// <summary>An entity in its transfer form, described by the data descriptor.</summary>
        public MinimalEntity(object entity, DataDescriptor dataDescriptor)
        {
            Source = entity;
            Entity = entity as DbRecord;
            DataDescriptor = dataDescriptor;
        }

        /// <summary>The object the data came from (a record, a JSON object, ...).</summary>
        public object Source { get; }

        /// <summary>The record the data came from (null when it came from something else).</summary>
        public DbRecord Entity { get; }

        /// <summary>Leave the ID column out of the transfer form.</summary>
        public bool SuppressIdColumn { get; set; }

        /// <summary>Leave the display strings out of the transfer form (the stand-in's form holds none).</summary>
        public bool ExcludeDisplayStrings { get; set; }

        /// <summary>The tables and columns the transfer form may hold (null: all).</summary>
        public string[] AllowedData { get; set; }

        public DataDescriptor DataDescriptor { get; }

        /// <summary>Values the behaviours hand to the dialog along with the data (name to value).</summary>
        public System.Collections.Generic.Dictionary<string, object> InitialProperties { get; } = new System.Collections.Generic.Dictionary<string, object>();

        /// <summary>The object's class tables (one DataTable per class, named after it).</summary>
        public DataSet Data { get; set; } = new DataSet();

        /// <summary>The table of one class (null when the entity has none).</summary>
        public virtual DataTable GeDataTable(string className) => Data.Tables[className];
    }
}
