using System;
using System.Data;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Generic
{
    /// <summary>Rows (fragments) of any class, by class ID.</summary>
    public interface IGenericFragmentRepository
    {
        /// <summary>A new, unsaved fragment of the class with the ID given; saved by its adapter's Update.</summary>
        DbFragment GetNewFragment(Guid classId, Guid fragmentId);

        /// <summary>The row a fragment writes into.</summary>
        DataRow GetDataRowFromDbFragment(DbFragment fragment);

        /// <summary>All columns of the rows matching the ASQL filter.</summary>
        DataRow[] Get(Guid classId, string filter);

        /// <summary>
        /// The columns (ASQL; empty: all) of a page of the matching rows; order holds (column,
        /// direction) pairs; take 0: all rows.
        /// </summary>
        DataRow[] Get(Guid classId, string filter, string columns, int skip, int take, string[] order = null);

        /// <summary>As <see cref="Get(Guid, string, string, int, int, string[])"/>, with the class's localization rows in table "Class-CI".</summary>
        DataSet GetIncludeTranslations(Guid classId, string filter, string columns, int skip, int take, string[] order);

        /// <summary>Sets attributes ("A, B") to values ("expr AS A, expr AS B") on the matching rows.</summary>
        void Update(Guid classId, string attributes, string values, string filter);

        void Delete(Guid classId, string filter);
    }
}
