/*
 * Reads, adds, edits and deletes communication updates attached to a change request or incident,
 * along with their per-language copies. Each update is a row of the main communication class, and
 * its translations are rows of the "-CI" class that point back to it through Owner. Reads, edits
 * and deletes run inside a security context and a UI transaction on the shared database provider.
 * Adding saves through data fragments, and the main row must be saved before its translations so
 * that its ID can serve as their Owner.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Transaction;
using talnerex.SPS.Security;
using Valnonex.Common;
using Valnonex.Contracts.Platform;
using Valnonex.DataLayer.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.Utility;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using talnerex.ServiceManager.Common.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.ServiceManager.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    public class ActivityCommunicationService : IActivityCommunicationService
    {
        /// <summary>
        /// Fixed class ID for new main communication fragments. Translation fragments look up their
        /// class ID by name instead, in AddCulture.
        /// </summary>
        private static readonly Guid _communicationClassID = new Guid("7e3d8270-af60-f011-4089-000c29e37e5a");

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private IDbProvider _dbProvider;

        /// <summary>
        /// Table names used by the provider queries. Translation rows (-CI) point to a main row
        /// through their Owner column.
        /// </summary>
        private const string _communicationClass = "ESMActivityClassCommunication";
        private const string _communicationClassCI = "ESMActivityClassCommunication-CI";

        public ActivityCommunicationService(IDbProvider dbProvider) => _dbProvider = dbProvider;

        public CommunicationInfo GetCommunicationList(Guid objectID, bool loadLocalization = false)
        {
            if (objectID == Guid.Empty)
            {
                throw new ArgumentException("objectID is empty");
            }

            using (new SpsBizLogicSecurityContext())
            using (new SchemaContextScope(DataHelper.GetTypeId(objectID) == Guid.Empty ? ArchiveContext.Archive : ArchiveContext.Default))
            {
                // All three reads share one UI transaction and come back as a single tuple.
                var (isVisible, title, details) = _dbProvider.RunInUiTransaction(() =>
                {
                    // One filter serves both the activity base query and the communication query.
                    string filterWhereExpression = $"[Expression-ObjectID] = '{objectID}'";

                    // With no matching row, FirstOrDefault gives (false, null), so the method then
                    // returns an empty CommunicationInfo. The flag is stored as an int, and only 1
                    // counts as visible.
                    var (visibleInSAC, communicationTitle) = _dbProvider.GetData<(bool, string)>("SPSActivityClassBase", "VisibleInServiceAvailabilityCenter, CommunicationTitle", filterWhereExpression, row =>
                        (row.Field<int>("VisibleInServiceAvailabilityCenter") == 1, row.Field<string>("CommunicationTitle"))).FirstOrDefault();

                    // Ordered by CreatedDate descending, so the newest update comes first in
                    // Details.
                    var communicationInfoDetails = _dbProvider.GetData(
                       _communicationClass,
                       "ID, CreatedDate, Message, Status",
                       new Valnonex.Persistence.Contracts.QueryOptions() {
                           WhereExpression = filterWhereExpression,
                           OrderBy = new Valnonex.Persistence.Contracts.Order[] {
                               new Valnonex.Persistence.Contracts.Order()
                               {
                                   Column = "CreatedDate",
                                   Type = Valnonex.Persistence.Contracts.OrderType.Desc
                               }
                           }
                        },
                       row =>
                       new CommunicationInfoDetails
                       {
                           ID = row.Field<Guid>("ID"),
                           CreatedDate = row.Field<DateTime>("CreatedDate"),
                           Message = row.Field<string>("Message"),
                           Status = (CommunicationUpdateStatus)row.Field<int>("Status")
                       });

                    if(loadLocalization)
                    {
                        // A single query with an IN condition on Owner fetches the translations
                        // for every loaded detail at once.
                        var communicationsInfoCultures = _dbProvider.GetData(
                           _communicationClassCI,
                           "ID, Message, LCID, Owner",
                           AsqlHelper.BuildInCondition("Owner", communicationInfoDetails.Select(x => x.ID)),
                           row =>
                           new CommunicationInfoCulture
                           {
                               ID = row.Field<Guid>("ID"),
                               Message = row.Field<string>("Message"),
                               LCID = row.Field<int>("LCID"),
                               Owner = row.Field<Guid>("Owner")
                           }
                        );

                        foreach (var detail in communicationInfoDetails)
                        {
                            // Groups each detail's translations by LCID as a string. If there are
                            // duplicates, the first is kept, so two rows with LCID 1033 give one
                            // "1033" entry. A detail with no translations gets an empty
                            // dictionary.
                            detail.Cultures = communicationsInfoCultures.Where(ci => ci.Owner == detail.ID)
                                .GroupBy(ci => ci.LCID.ToString(), (key, g) =>
                                    new KeyValuePair<string, CommunicationInfoCulture>(key, g.FirstOrDefault()))
                                .ToDictionary(ci => ci.Key, ci => ci.Value);
                        }
                    }

                    return (visibleInSAC, communicationTitle, communicationInfoDetails);
                });

                // The queries run whether or not the object is visible. When it is hidden, only an
                // empty result is returned, without title or details.
                return !isVisible ? new CommunicationInfo() : new CommunicationInfo
                {
                    Title = title,
                    Details = details
                };
            }
        }

        public Guid AddCommunication(Guid objectID, CommunicationInfoRequest communicationInfo)
        {
            if (objectID == Guid.Empty || communicationInfo == null)
            {
                throw new ArgumentException("Invalid communication information provided.");
            }

            // The new communication gets a freshly generated ID, and that ID is returned to the
            // caller.
            var fragment = FragmentRequest.CreateFragment(_communicationClassID, Guid.NewGuid());

            fragment.IsSecured = talnerex.SPS.DataLayer.Security.IsSecured.False;
            fragment["Message"] = communicationInfo.Message;
            fragment["CreatedDate"] = DateTime.UtcNow;
            fragment["Status"] = (int)communicationInfo.Status;

            // The object's type decides which reference column links the communication. Any type
            // other than change request or incident throws before Update, so nothing is saved.
            Guid objTypeID = DataHelper.GetTypeId(objectID);
            if (objTypeID == SVMConst.ChangeRequestTypeId)
            {
                fragment["UsedInTypeSVMChangeRequestType"] = objectID;
            }
            else if (objTypeID == SVMConst.IncidentTypeId)
            {
                fragment["UsedInTypeSPSActivityTypeIncident"] = objectID;
            }
            else
            {
                throw new NotSupportedException($"Communication Update is not supported for CI ID '{objTypeID}'");
            }
            // The fragment must be saved first because AddCulture uses fragment.ID as the Owner of
            // each translation.
            fragment.Update();

            // When Cultures is null, no translation rows are created.
            foreach (var culture in communicationInfo.Cultures ?? new Dictionary<string, CommunicationInfoCulture>())
            {
                AddCulture(culture.Key, culture.Value, fragment.ID);
            }

            return fragment.ID;
        }

        public void UpdateCommunication(CommunicationInfoRequest communicationInfo)
        {
            // A null request or a null ID falls through to the ArgumentException below.
            if (communicationInfo?.ID is Guid infoID)
            {
                using (new SpsBizLogicSecurityContext())
                {
                    _dbProvider.RunInUiTransaction(() =>
                    {
                        // Only Message is rewritten, so Status and CreatedDate stay as they are.
                        // Doubling single quotes keeps the text a valid literal: It's becomes
                        // 'It''s'.
                        _dbProvider.Update(_communicationClass, "Message", "'" + communicationInfo.Message?.Replace("'", "''") + "' as Message", $"ID = '{infoID}'");

                        foreach (var culture in communicationInfo.Cultures ?? new Dictionary<string, CommunicationInfoCulture>())
                        {
                            // Entries keyed "0" are skipped and never added or updated.
                            if (culture.Key == "0")
                            {
                                continue;
                            }

                            AddOrUpdateCulture(culture.Key, culture.Value, infoID);
                        }
                    });
                }
            }
            else
            {
                throw new ArgumentException("Invalid communication information provided.");
            }
        }

        public void DeleteCommunication(Guid communicationID)
        {
            using (new SpsBizLogicSecurityContext())
            {
                _dbProvider.RunInUiTransaction(() =>
                {
                    // Translation rows are deleted before their owning row, and both deletes share
                    // one transaction.
                    _dbProvider.Delete(_communicationClassCI, $"Owner = '{communicationID}'");
                    _dbProvider.Delete(_communicationClass, $"ID = '{communicationID}'");
                });
            }
        }

        private void AddOrUpdateCulture(string culture, CommunicationInfoCulture cultureInfo, Guid owner)
        {
            // An empty ID marks a translation that has no row yet, so a new one is created.
            // Otherwise the existing row is updated by its ID.
            if (cultureInfo.ID == Guid.Empty)
            {
                AddCulture(culture, cultureInfo, owner);
            }
            else
            {
                UpdateCulture(culture, cultureInfo);
            }
        }

        private void AddCulture(string culture, CommunicationInfoCulture cultureInfo, Guid owner)
        {
            var fragment = FragmentRequest.CreateFragment(SPSDataEngineSchemaReader.ClassGetIDFromName(_communicationClassCI), Guid.NewGuid());

            fragment.IsSecured = talnerex.SPS.DataLayer.Security.IsSecured.False;
            fragment["Message"] = cultureInfo.Message;
            // LCID is assigned the dictionary key string, the same value GetCommunicationList
            // reads back as an int.
            fragment["LCID"] = culture;
            fragment["Owner"] = owner;

            fragment.Update();
        }

        private void UpdateCulture(string culture, CommunicationInfoCulture cultureInfo)
        {
            // Only Message changes. The culture argument is not used, so the row keeps its LCID.
            _dbProvider.Update(_communicationClassCI, "Message", "'" + cultureInfo.Message?.Replace("'", "''") + "' as Message", $"ID = '{cultureInfo.ID}'");
        }
    }
}
