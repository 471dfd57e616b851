/*
 * Declares fragment handling keyed by a ddName string. It covers add, which returns a Guid; update
 * with or without an allowed column list; list and single reads as JsonDataTable; delete; and
 * listing, adding and deleting relation items by relation name.
 */
using System;

namespace Valnonex.Pandora.Contracts.Generic
{
    public interface IFragmentService
    {
        Guid Add(string ddName, JsonDataRow fragmentData);

        void Update(string ddName, JsonDataRow fragmentData, string[] allowedColumns);

        void Update(string ddName, JsonDataRow fragmentData);

        JsonDataTable GetList(string ddName, FragmentListRequest request);

        JsonDataTable Get(string ddName, Guid fragmentId);

        void Delete(string ddName, Guid fragmentId);

        JsonDataTable GetRelationItems(string ddName, Guid fragmentId, string relationName, FragmentListRequest request);

        void DeleteRelation(string ddName, Guid fragmentId, string relationName, Guid relationFragmentId);

        void AddRelation(string ddName, Guid fragmentId, string relationName, Guid relationFragmentId);
    }
}
