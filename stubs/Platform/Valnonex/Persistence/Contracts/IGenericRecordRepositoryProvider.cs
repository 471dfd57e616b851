// Stand-in for the application platform: hands out record repositories by type name.
namespace Valnonex.Persistence.Contracts
{
    public interface IGenericRecordRepositoryProvider
    {
        /// <summary>Records of the type named by the key are made as T.</summary>
        void RegisterRecordType<T>(string key) where T : DbRecord;

        IRecordRepository<T> GetRepository<T>(string key) where T : DbRecord;

        /// <summary>The repository of the type, its records made as the registered record class (else DbRecord).</summary>
        IRecordRepository<DbRecord> GetRepository(string key);

        /// <summary>A new, not yet stored row of the class (a new ID, the other columns empty).</summary>
        DbFragment GetNewFragment(string className);
    }
}
