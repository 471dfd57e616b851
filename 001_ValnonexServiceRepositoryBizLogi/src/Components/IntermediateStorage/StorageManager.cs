/*
 * Stores serializable objects per user in the data-layer class identified by StorageClassId, with
 * one fragment row per object keyed by its id. Writes go through FillFragment, which puts the id,
 * type id, assembly-qualified type name, user id and serialized Data bytes into named columns.
 * Reads go through GetObjectFromRow, which turns those columns back into a StorageObject. Both use
 * the shared StorageObjectSerializer, so the column names and the stored type name must match on
 * both sides. Overloads without a BehaviorActionContext pass a new one.
 */
using System;
using System.Data;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;

namespace Valnonex.ServiceRepository.BizLogic.Components.IntermediateStorage
{
    public class StorageManager : IStorageManager
    {
        public readonly string StorageClassName = "PLSLIntermediateStorageClass";
        public readonly Guid StorageClassId = new Guid("ca0eb5c0-f18e-e111-dd82-002556cc0845");

        /// <summary>
        /// Loads the rows whose User column equals userId. An empty Guid is rejected with
        /// ArgumentNullException, and a user with no rows gets an empty array.
        /// </summary>
        public StorageObject[] GetUserComponents(Guid userId)
        {
            if (userId == Guid.Empty)
            {
                throw new ArgumentNullException("userId");
            }

            var query = new FragmentRequestBase(StorageClassId, ColumnSelectOption.AllSpecified)
            {
                Where = $"User = '{userId}'"
            };

            query.Load();

            var rowCollection = query.DataSet.Tables[0].Rows;
            var results = new StorageObject[rowCollection.Count];
            for (var i = 0; i < rowCollection.Count; i++)
            {
                results[i] = GetObjectFromRow(rowCollection[i]);
            }

            return results;
        }

        /// <summary>
        /// Creates a new fragment for item.Id and writes all of its columns, whereas Modify first
        /// loads the existing fragment.
        /// </summary>
        public void Add(ref StorageObject item, BehaviorActionContext context)
        {
            var fragment = FragmentRequest.CreateFragment(StorageClassId, item.Id);
            FillFragment(fragment, item);
            fragment.Update();
        }

        public void Add(ref StorageObject item)
        {
            Add(ref item, new BehaviorActionContext());
        }

        public StorageObject Get(Guid id)
        {
            var comp = FragmentRequest.GetSPSFragment(StorageClassId, id);

            // Returns null when no fragment exists for the id; otherwise it rebuilds the object
            // from the first row of the fragment table.
            return comp.IsEmpty ? null : GetObjectFromRow(comp.FragmentTable.Rows[0]);
        }

        public StorageObject GetNew(BehaviorActionContext context)
        {
            throw new NotSupportedException();
        }

        public bool Has(Guid componentId)
        {
            var comp = FragmentRequest.GetSPSFragment(StorageClassId, componentId);

            return !comp.IsEmpty;
        }

        public void Modify(ref StorageObject item, BehaviorActionContext context)
        {
            var comp = FragmentRequest.GetSPSFragment(StorageClassId, item.Id);

            FillFragment(comp, item);
            comp.Update();
        }

        public void Modify(ref StorageObject item)
        {
            Modify(ref item, new BehaviorActionContext());
        }

        public void Remove(StorageObject item, BehaviorActionContext context)
        {
            // Deletes by matching the Id column against item.Id; no other member of item is read.
            var query = new DeleteQueryCommand(StorageClassId, $"Id = '{item.Id}'");
            query.Execute();
        }

        public void Remove(StorageObject item)
        {
            Remove(item, new BehaviorActionContext());
        }
    
        public StorageObject GetNew()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serialize throws ArgumentNullException when obj.Object is null, so every stored object
        /// must carry a value.
        /// </summary>
        private static void FillFragment(SPSFragment fragment, StorageObject obj)
        {
            fragment["ObjectID"] = obj.Id;
            fragment["TypeID"] = obj.TypeId;
            fragment["ComponentFullTypeName"] = obj.ObjectFullTypeName;

            fragment["User"] = obj.UserId;

            var serializer = StorageObjectSerializer.GetSerializedForStorageObject();

            fragment["Data"] = serializer.Serialize(obj.Object);

        }

        private static StorageObject GetObjectFromRow(DataRow fragment)
        {
            var serializer = StorageObjectSerializer.GetSerializedForStorageObject();
            // The stored assembly-qualified name selects the type to deserialize into. A row whose
            // type can no longer be loaded raises ComponentException from the serializer.
            var obj = serializer.Deserialize((byte[])fragment["Data"], fragment["ComponentFullTypeName"].ToString());
            var result = new StorageObject(obj)
            {
                TypeId = (Guid)fragment["TypeID"],
                Id = (Guid)fragment["ObjectID"],
                UserId = (Guid)fragment["User"]
            };
            return result;
        }
    }
}
