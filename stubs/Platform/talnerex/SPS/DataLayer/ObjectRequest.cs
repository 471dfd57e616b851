// Stand-in for the application platform: loads or creates one object with its fragments.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.DataLayer.Transaction;

namespace talnerex.SPS.DataLayer
{
    /// <summary>
    /// Loads an object: the fragments of every class of its type (SchemaObjectTypeClass) and of the
    /// classes named in <see cref="FragmentRequestList"/>. <see cref="SpsObject"/> is null when the object
    /// has neither a type-table row nor a fragment.
    /// </summary>
    public class ObjectRequest
    {
        public ObjectRequest(Guid typeId, Guid objectId)
        {
            TypeID = typeId;
            ObjectID = objectId;
        }

        public ObjectRequest(Guid typeId, Guid objectId, object fragmentSelectOption) : this(typeId, objectId)
        {
        }

        public ObjectRequest(string typeName, Guid objectId) : this(SPSDataEngineSchemaReader.TypeGetIDFromName(typeName), objectId)
        {
        }

        public ObjectRequest(string typeName, Guid objectId, object fragmentSelectOption) : this(typeName, objectId)
        {
        }

        /// <summary>Loads (again) the given classes into an object already at hand.</summary>
        public ObjectRequest(SPSObject spsObject, string[] classNames) : this(spsObject.TypeID, spsObject.ObjectID)
        {
            SpsObject = spsObject;
            OnlyListed = true;
            foreach (string name in classNames ?? new string[0]) FragmentRequestList.Add(new FragmentRequestBase(name, ColumnSelectOption.All));
        }

        public Guid TypeID { get; }
        public Guid ObjectID { get; }
        public bool GetAllCultures { get; set; }
        public bool LockForUpdate { get; set; }
        public object IsSecured { get; set; }
        public FragmentRequestCollection FragmentRequestList { get; } = new FragmentRequestCollection();
        public SPSObject SpsObject { get; private set; }
        private bool OnlyListed { get; }

        public void Load(SPSTransaction transaction) => Load();

        public void Load()
        {
            ObjectType type = SPSDataEngineSchemaReader.ObjectTypes[TypeID];
            var classes = new List<string>();
            if (!OnlyListed) classes.AddRange(type.RelatedClasses.Select(c => c.Name));
            foreach (FragmentRequestBase r in FragmentRequestList)
                if (!classes.Contains(r.ClassName, StringComparer.OrdinalIgnoreCase)) classes.Add(r.ClassName);
            var p = new Dictionary<string, object> { { "@id", ObjectID } };
            bool exists = Convert.ToInt64(SqlDb.Scalar("SELECT COUNT(*) FROM " + Asql.Quote(type.Name) + " WHERE ID = @id", p)) > 0;
            SPSObject obj = SpsObject ?? new SPSObject(TypeID, ObjectID, false);
            foreach (string cls in classes)
            {
                if (!SqlDb.Columns(cls).Contains("Expression-ObjectID")) continue;
                DataTable table = SqlDb.Query("SELECT * FROM " + Asql.Quote(cls) + " WHERE [Expression-ObjectID] = @id", p);
                table.TableName = cls;
                if (obj.ObjectDataSet.Tables.Contains(cls)) obj.ObjectDataSet.Tables.Remove(cls);
                obj.ObjectDataSet.Tables.Add(table);
                if (table.Rows.Count > 0) exists = true;
            }
            // a missing object is an empty one (IsEmpty) without an ID, as the platform returns it
            if (!exists && SpsObject == null) obj.ObjectID = Guid.Empty;
            SpsObject = obj;
            // the listed requests read and change the object's own fragment tables
            foreach (FragmentRequestBase r in FragmentRequestList)
                r.AttachTo(obj.ObjectDataSet);
        }

        /// <summary>The object, or null when it does not exist.</summary>
        public static SPSObject GetSPSObject(Guid typeId, Guid objectId)
        {
            var request = new ObjectRequest(typeId, objectId);
            request.Load();
            return request.SpsObject;
        }

        public static SPSObject GetSPSObject(Guid typeId, Guid objectId, SPSTransaction transaction) => GetSPSObject(typeId, objectId);

        /// <summary>A new object of the type (written by SPSObject.Update); its fragments come on first use.</summary>
        public static SPSObject CreateObject(Guid typeId) => CreateObject(typeId, Guid.NewGuid());

        public static SPSObject CreateObject(Guid typeId, Guid objectId)
        {
            if (!SPSDataEngineSchemaReader.ObjectTypes.Contains(typeId)) throw new ArgumentException("Unknown type ID " + typeId, nameof(typeId));
            return new SPSObject(typeId, objectId, true);
        }
    }
}
