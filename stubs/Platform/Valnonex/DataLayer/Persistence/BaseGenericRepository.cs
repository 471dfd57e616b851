// Stand-in for the application platform: the record repository base of the platform's generic repositories.
using System;
using Stubs.Data;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DataLayer.Persistence
{
    public class BaseGenericRepository<T> : RecordRepository<T> where T : DbRecord
    {
        public BaseGenericRepository(string typeName, Type recordType, IEntityBehaviorProvider behaviors)
            : base(typeName, recordType, behaviors)
        {
        }

        /// <summary>Read archived objects too (the stand-in keeps no archive, so there are none to add).</summary>
        public bool OperateArchivedData { get; set; }
    }
}
