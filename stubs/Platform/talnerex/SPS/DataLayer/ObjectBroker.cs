// Stand-in for the application platform: loads single fragments by ID.
using System;
using System.Data;

namespace talnerex.SPS.DataLayer
{
    public static class ObjectBroker
    {
        /// <summary>The fragment with this ID (all columns, or only the given extra ones with the ID), or null.</summary>
        public static SPSFragment GetFragment(Guid classId, Guid fragmentId, string additionalColumns = null)
        {
            var request = new FragmentRequestBase(classId, string.IsNullOrWhiteSpace(additionalColumns) ? ColumnSelectOption.All : ColumnSelectOption.Specified,
                string.IsNullOrWhiteSpace(additionalColumns) ? null : "ID," + additionalColumns) { Where = "[ID] = @id" };
            request.AsqlParameters.Add("id", fragmentId);
            request.Load();
            DataTable table = request.DataSet.Tables[0];
            return table.Rows.Count == 0 ? null : new SPSFragment(classId, table.Rows[0]);
        }

        /// <summary>The object the request names, loaded.</summary>
        public static SPSObject GetObject(ObjectRequest request)
        {
            request.Load();
            return request.SpsObject;
        }

        /// <summary>A new object of the type with the given ID (saved by <see cref="SPSObject.Update"/>).</summary>
        public static SPSObject CreateObject(Guid typeId, Guid objectId) => ObjectRequest.CreateObject(typeId, objectId);
    }
}
