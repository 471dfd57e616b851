/*
 * Works on one stored record addressed by table and column names. It offers typed reads and
 * writes, null assignment, saving, deletion and loading, with an optional all-cultures flag.
 * Multi-fragment tables hold repeated child rows that are reached by index or fragment id through
 * IFragmentAdapter. N-to-m relations are read as Guid arrays and added one id at a time, either on
 * the record or on a fragment. Localized resources are read and written per table or per fragment.
 */
using System;
using System.Collections.Generic;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
	public interface IDbRecordAdapter
	{
		Guid GetId();

        T GetValue<T>(String table, String column);
		void SetValue<T>(String table, String column, T value);
		/// <summary>
		/// Try form of GetValue: the bool reports whether a value was found, and result carries it.
		/// </summary>
		bool TryGetValue<T>(String table, String column, out T result);
	    
	    void Update();

		IFragmentAdapter GetMultiFragmentAdapter(String table, Int32 index);
		IFragmentAdapter GetMultiFragmentAdapter(String table, Guid fragmentId);

		IFragmentAdapter CreateMultiFragmentAdapter(String table);
        IFragmentAdapter CreateMultiFragmentAdapter(String table, Guid fragmentId);

        /// <summary>
        /// The count gives the upper bound for the index form of GetMultiFragmentAdapter.
        /// </summary>
        Int32 GetMultiFragmentsCount(String table);

		void Delete();

        void Load(Boolean getAllCultures = false);

		Guid[] GetRelationsN2M(String table, String column);

        Guid[] GetRelationsMultiFragmentN2M(String table, String column, Guid fragmentId);

	    void AddRelationN2M(String table, String column, Guid refId);

	    void AddRelationMultiFragmentN2M(String table, String column, Guid fragmentId, Guid refId);

        void SetNullValue(String table, String column);

	    IEnumerable<ResourceLocalization<T>> GetLocalizations<T>(String table) where T : class, new();
	    IEnumerable<ResourceLocalization<T>> GetFragmentLocalizations<T>(String multifragmentTable, Guid id) where T : class, new();

        void SetLocalization<T>(String table, ResourceLocalization<T> resourceLocalization) where T : class, new();
	    void SetFragmentLocalizations<T>(String fragmentTable, Guid id, ResourceLocalization<T> resourceLocalization)
	        where T : class, new();
	}
}
