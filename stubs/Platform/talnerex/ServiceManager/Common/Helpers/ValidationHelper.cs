// Stand-in for the legacy service manager engine of the platform: checks before actions on tickets.
using System;
using System.Collections.Generic;
using Stubs.Data;
using talnerex.ServiceManager.Common.DataContracts;

namespace talnerex.ServiceManager.Common.Helpers
{
    public static class ValidationHelper
    {
        /// <summary>Sets <paramref name="message"/> when one of the objects is not a stored incident; else it stays null.</summary>
        public static void CheckIncidents(List<Guid> objectIds, out string message)
        {
            message = null;
            foreach (Guid id in objectIds)
            {
                var count = SqlDb.Scalar("SELECT COUNT(*) FROM SPSCommonClassBase WHERE [Expression-ObjectID] = @id AND TypeID = @type",
                    new Dictionary<string, object> { { "@id", id }, { "@type", SVMConst.IncidentTypeId } });
                if (Convert.ToInt64(count) == 0)
                {
                    message = "Object " + id + " is not an incident.";
                    return;
                }
            }
        }
    }
}
