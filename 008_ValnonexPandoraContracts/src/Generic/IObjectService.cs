/*
 * Declares object handling keyed by ciName. It reads and updates a JsonDataSet with a full flag,
 * adds with a returned Guid, deletes, and gets display strings per object id. Its CheckAccess has
 * the same signature as IObjectAccessProvider.CheckAccess.
 */
using Valnonex.Contracts.Common;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.Security.ObjectAccess;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.Generic
{
    public interface IObjectService
    {
        JsonDataSet Get(string ciName, Guid objectId, bool full);

        void Update(string ciName, JsonDataSet objectData, bool full);

        Guid Add(string ciName, JsonDataSet objectData);

        void Delete(string ciName, Guid objectId);

        Dictionary<Guid, string> GetObjectsDisplayStrings(ObjectDescriptor[] objects);

        CheckAccessResult[] CheckAccess(Guid userObjectId, CheckAccessObject[] checkAccessObjects);
    }
}
