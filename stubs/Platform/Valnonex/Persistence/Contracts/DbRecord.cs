// Stand-in for the application platform: a stored record (one object) of the data layer.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>
    /// A record: one object of a type, read and written through <see cref="Adapter"/> (which holds the
    /// object's fragments). Record classes expose their fragments by Adapter.GetFragment&lt;T&gt;().
    /// </summary>
    public class DbRecord : ITransformable
    {
        /// <summary>The changes the record makes to its transfer form (the behaviours' InitTransformations add none in the stand-in).</summary>
        public System.Collections.Generic.IList<IDataTransformation> Transformations { get; } = new System.Collections.Generic.List<IDataTransformation>();

        private RecordAdapter _adapter;

        public RecordAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                if (value != null) OnAdapterConnected?.DynamicInvoke(this);
            }
        }

        private Delegate _onAdapterConnected;

        /// <summary>
        /// Called each time the record gets its adapter (its data): an Action of the record's class; set on a record
        /// that has its data already (a new record of a repository), it is called at once.
        /// </summary>
        public Delegate OnAdapterConnected
        {
            get => _onAdapterConnected;
            set
            {
                _onAdapterConnected = value;
                if (value != null && _adapter != null) value.DynamicInvoke(this);
            }
        }

        /// <summary>
        /// Sets the values of the JSON form ({"Class": {"Column": value, ...}, ...}) on the record's fragments;
        /// IDs are kept; members that are not single-row objects (arrays, values) and columns the class lacks are left out.
        /// </summary>
        public void MapFromJson(string json)
        {
            if (string.IsNullOrEmpty(json) || Adapter == null) return;
            foreach (var table in Newtonsoft.Json.Linq.JObject.Parse(json).Properties())
            {
                if (!(table.Value is Newtonsoft.Json.Linq.JObject row)) continue;
                if (!talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassExists(table.Name)) continue;
                foreach (var column in row.Properties())
                {
                    if (column.Name.Equals("ID", StringComparison.OrdinalIgnoreCase) || column.Name.Equals("Expression-ObjectID", StringComparison.OrdinalIgnoreCase)
                        || !talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassHasAttribute(table.Name, column.Name)) continue;
                    Adapter.SetValue(table.Name, column.Name, column.Value is Newtonsoft.Json.Linq.JValue v ? v.Value : column.Value.ToString());
                }
            }
        }

        /// <summary>Gives the (not yet stored) record another object ID, its fragments' owner ID with it.</summary>
        public void ChangeCurrentIdentity(Guid objectId)
        {
            if (Adapter == null) throw new InvalidOperationException("The record has no data.");
            Adapter.Source.ObjectID = objectId;
            foreach (System.Data.DataTable table in Adapter.ToDataSet().Tables)
                if (table.Columns.Contains("Expression-ObjectID"))
                    foreach (System.Data.DataRow row in table.Rows)
                        if (row.RowState != System.Data.DataRowState.Deleted) row["Expression-ObjectID"] = objectId;
        }

        /// <summary>The object ID.</summary>
        public virtual Guid Id => Adapter == null ? Guid.Empty : Adapter.GetId();

        /// <summary>Whether the record's object is not stored yet.</summary>
        public bool IsTransient() => Adapter != null && Adapter.Source.IsNew;

        /// <summary>The type name of the object (the repository key).</summary>
        public string EntityName => Adapter?.TypeName;

        /// <summary>Validation text the behaviours add to; a save with text here fails.</summary>
        public string ValidationError { get; set; }

        private readonly System.Collections.Generic.Dictionary<string, Guid[]> _initialRelations = new System.Collections.Generic.Dictionary<string, Guid[]>();

        /// <summary>
        /// Takes the n:m relation's current links as its initial state (links are written at once in the stand-in, so this
        /// only keeps them for <see cref="GetInitialMultiRelation"/>).
        /// </summary>
        public void AddInitialMultiRelation(DbFragment fragment, string attributeName) =>
            _initialRelations[fragment.TableName + "." + attributeName] = System.Linq.Enumerable.ToArray(fragment.GetRelations(attributeName));

        /// <summary>The links taken as initial by <see cref="AddInitialMultiRelation"/>, or null.</summary>
        public Guid[] GetInitialMultiRelation(DbFragment fragment, string attributeName) =>
            _initialRelations.TryGetValue(fragment.TableName + "." + attributeName, out Guid[] ids) ? ids : null;
    }
}
