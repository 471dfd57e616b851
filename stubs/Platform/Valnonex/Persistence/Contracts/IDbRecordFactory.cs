// Stand-in for the application platform: makes new records of the record types bound to object types.
using System;

namespace Valnonex.Persistence.Contracts
{
    public interface IDbRecordFactory
    {
        /// <summary>A new record of the object type T is bound to, set up by init (not stored yet).</summary>
        T CreateRecord<T>(Action<T> init) where T : DbRecord;
    }
}
