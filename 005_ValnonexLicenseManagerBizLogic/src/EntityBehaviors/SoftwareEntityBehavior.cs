/*
 * Applies software-specific rules around the add, modify, save, get and remove steps of
 * SoftwareRecord. Adding and modifying both run Validate, which gathers all field errors into
 * ValidationError, throws once if any exist, then rejects duplicates with a database query.
 * Modifying also detects the object's changes, adds relation diffs and original license owners,
 * clears demand sources of removed AD groups, and parks the changes in _usersChanges under the
 * current user's id. OnModified hands that entry to ISoftware, while OnSaved and OnGetting drop
 * it. Removal is refused while demand rules still reference the software.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.LicenseManagement;
using Valnonex.DataLayer.Persistence;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Entites;
using Valnonex.LicenseManager.BizLogic.Helpers;
using Valnonex.Pandora.Contracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Resources;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using Valnonex.Common;
using talnerex.LicenseManager.BizLogic.Components.MultiTenancy;

namespace Valnonex.LicenseManager.BizLogic.EntityBehaviors
{
    public class SoftwareEntityBehavior : GenericEntityBehavior<SoftwareRecord>
    {
        /// <summary>
        /// Pending ObjectChanges keyed by user id: written by CollectChanges in OnModifing, read by
        /// ApplyChanges in OnModified, and removed in OnSaved and OnGetting so a stale entry is not
        /// reused.
        /// </summary>
        private Dictionary<Guid, ObjectChanges> _usersChanges = new Dictionary<Guid, ObjectChanges>();
        private const string _defaultSoftwareVersion = "Non-specific";
        protected readonly IDependencyResolver _resolver;
        private IPandoraUserProfile _userProfile;

        [ExcludeFromCodeCoverage]
        public SoftwareEntityBehavior(IDependencyResolver resolver)
        {
            _resolver = Guard.NullArgument( resolver, "resolver" );
        }

        [ExcludeFromCodeCoverage]
        protected IPandoraUserProfile UserProfile
        {
            get
            {
                // Resolved on first use and cached, so every later access on this instance returns
                // the same profile.
                return _userProfile ?? (_userProfile = Resolver.Get<IPandoraUserProfile>());
            }
        }

        [ExcludeFromCodeCoverage]
        protected IDependencyResolver Resolver
        {
            get
            {
                return _resolver;
            }
        }

        public override void OnAdding(SoftwareRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);
            Validate(dbRecord);
        }

        public override void OnAdded(SoftwareRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdded(dbRecord, context);
            // Passes the added record's Id to ISoftware normalization once base handling is done.
            ServiceProviderManager.GetService<ISoftware>().NormalizationCustomSoftwareProductAsync(dbRecord.Id);
        }

        public override void OnModifing(SoftwareRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModifing(dbRecord, context);
            // This must precede OnModified for the same user, because ApplyChanges reads the entry
            // CollectChanges stores.
            CollectChanges(dbRecord, context);
        }

        public override void OnModified(SoftwareRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);
            ApplyChanges(dbRecord);
        }

        public override void OnSaved(SoftwareRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaved(dbRecord, context);
            // Drops this user's pending changes after the save; Dictionary.Remove does nothing if
            // no entry exists.
            _usersChanges.Remove(UserProfile.UserId);
        }

        public override void OnGetting(Guid id, DataDescriptor descriptor)
        {
            base.OnGetting(id, descriptor);
            _usersChanges.Remove(UserProfile.UserId);
        }

        public override void OnRemoving(SoftwareRecord dbRecord, BehaviorActionContext context)
        {
            // Counts demand rules where this software is the target (demands) and the source
            // (superiors); either count being non-zero blocks deletion.
            int demands = dbRecord.SoftwareBase.TargetInDemandRule.ToList().Count;
            int superiors = dbRecord.SoftwareBase.SourceInDemandRule.ToList().Count;

            if (demands > 0 || superiors > 0)
            {
                // Thrown before base.OnRemoving, so the base removal step is not reached for a
                // referenced software.
                throw new PandoraException(GRM.GetString(GetType(), "Validate.Error55"));
            }

            base.OnRemoving(dbRecord, context);
        }

        public override void OnRemoved(SoftwareRecord dbRecord, BehaviorActionContext context)
        {
            ServiceProviderManager.GetService<ISoftware>().StartPostProcessDeletedSoftwareAsync();
            
            base.OnRemoved(dbRecord, context);
        }

        /// <summary>
        /// Collects every field error through SetValidationError so that one exception carries all
        /// the messages, then throws if ValidationError is non-empty. Only a record that passes all
        /// field checks reaches the duplicate query and the non-specific version rewrite. It may
        /// also add a license-model fragment as a side effect.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void Validate(SoftwareRecord dbRecord)
        {
            var softwareBase = dbRecord.SoftwareBase;
            var common = dbRecord.CommonClassFragment;

            if (softwareBase.Supplier == Guid.Empty)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error1"));
            }

            if (string.IsNullOrEmpty(softwareBase.Version))
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error2"));
            }

            if (string.IsNullOrEmpty(softwareBase.Name))
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error3"));
            }

            if (softwareBase.LicenseModel == Guid.Empty)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error4"));
            }

            if (common.OU == Guid.Empty)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error6"));
            }

            // The OU must equal the organizational unit MultiTenancyManager returns for it; any
            // other OU adds Error7.
            var defaultOu = MultiTenancyManager.Instance.GetTenantOrganizationalUnit(common.OU);
            if (common.OU != defaultOu)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error7"));
            }

            // A missing or negative entitlement period fails; zero is accepted.
            if (dbRecord.SoftwareBase.EntitlementPeriod == null || dbRecord.SoftwareBase.EntitlementPeriod < 0)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error44"));
            }

            ValidateIncompatibility(dbRecord);
            ValidateRemoteTracking(dbRecord);

            // Looks for a non-deleted relevant-license-model entry for the chosen LicenseModel.
            // Example: model B is chosen, and the entries are A (live) and B (deleted), so there
            // is no match.
            bool anyActive = dbRecord.RelevantLicenseModels.Where(lm => !lm.IsDeleted && lm.LicenseModel == softwareBase.LicenseModel).Any();
            if (!anyActive)
            {
                bool isNew = dbRecord.Adapter.Source.IsNew;
                // With no match, an existing record that still has other live entries gets
                // Error53. A new record, or one with no live entries, instead gets a fresh entry
                // for the chosen model with CreatedByLIS false.
                if (dbRecord.RelevantLicenseModels.Where(lm => !lm.IsDeleted).Any() && !isNew)
                {
                    SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error53"));
                }
                else
                {
                    var frLicenseModel = dbRecord.RelevantLicenseModels.CreateFragment();
                    frLicenseModel.LicenseModel = softwareBase.LicenseModel;
                    frLicenseModel.CreatedByLIS = false;
                }
            }     

            // Any text in ValidationError at this point, including every error set above, ends
            // validation here with a single exception.
            if (!String.IsNullOrEmpty(dbRecord.ValidationError))
            {
                throw new LicenseManagerException(dbRecord.ValidationError);
            }

            var dbProvider = _resolver.Get<IDbProvider>();
            // Duplicate check: another software (its ID differs) with the same Name, the same
            // Version and a Manufacturer equal to this Supplier, whose common class has the same
            // OU, Location and CostCenter, raises Error5. Name and Version go through
            // DataLayerHelper.PrepareString before being quoted; the Guids are formatted directly.
            DataRowCollection rows = dbProvider.GetData("SPSSoftwareClassBase", "ID AS SoftwareID",
                string.Format(@"Name = '{0}' AND Version = '{1}'
                   AND Manufacturer = '{2}' AND ID <> '{3}' AND 
                   T(SPSCommonClassBase)[OU = '{4}' AND Location = '{5}' AND CostCenter = '{6}']",
                       DataLayerHelper.PrepareString(softwareBase.Name),
                       DataLayerHelper.PrepareString(softwareBase.Version),
                       softwareBase.Supplier,
                       softwareBase.Id,
                       common.OU,
                       common.Location,
                       common.CostCenter)).Rows;

            if (rows.Count > 0)
            {
                throw new LicenseManagerException(GRM.GetString(GetType(), "Validate.Error5"));
            }

            // This runs after the duplicate query, so that comparison used the entered version,
            // not the Non-specific text.
            if (dbRecord.SoftwareBase.NonSpecificVersion)
            {
                dbRecord.SoftwareBase.Version = _defaultSoftwareVersion;
            }
        }

        /// <summary>
        /// Requires the record's adapter to be an SpsDataRelationBaseAdapter&lt;SPSObject&gt; with
        /// an SPSObject source, and context.OldValue to be a SoftwareRecord; the as-casts are
        /// dereferenced directly. Validate runs before change detection, so any edits it makes to
        /// the record are already in place when the changes are detected.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void CollectChanges(SoftwareRecord dbRecord, BehaviorActionContext context)
        {
            SpsDataRelationBaseAdapter<SPSObject> adapter = dbRecord.Adapter as SpsDataRelationBaseAdapter<SPSObject>;
            SPSObject val = adapter.Source as SPSObject;
            var oldSoftware = (context.OldValue as SoftwareRecord).SoftwareBase;

            Validate(dbRecord);

            ObjectChanges changes = DataLayerHelper.DetectSPSObjectChanges(val);
            // IsObjectNew is true only when the context action is Add, even though this runs from
            // OnModifing.
            changes.IsObjectNew = context.Action == BehaviorAction.Add;
            changes.AddRelationsChanges("SPSSoftwareClassBase", "InventoryApplication", oldSoftware.ReportedBy, dbRecord.SoftwareBase.ReportedBy);
            changes.AddRelationsChanges("SPSSoftwareClassBase", "IncludedIntoSuiteByTheUser", oldSoftware.IncludedIntoSuiteByTheUser, dbRecord.SoftwareBase.IncludedIntoSuiteByTheUser);
            changes.AddRelationsChanges("SPSSoftwareClassBase", "SuiteSoftwareByTheUser", oldSoftware.SuiteSoftwareByTheUser, dbRecord.SoftwareBase.SuiteSoftwareByTheUser);
            changes.AddRelationsChanges("SPSSoftwareClassBase", "LicensesValidFor", oldSoftware.LicensesValidFor, dbRecord.SoftwareBase.LicensesValidFor);
            changes.AddRelationsChanges("SPSSoftwareClassBase", "LicensesValidFrom", oldSoftware.LicensesValidFrom, dbRecord.SoftwareBase.LicensesValidFrom);
            changes.AddRelationsChanges("SPSSoftwareClassBase", "Licenses", oldSoftware.Licenses, dbRecord.SoftwareBase.Licenses);
            
            // Passes the old product group, so remote-tracking settings are reset only when the
            // own-product status actually flips.
            ResetRemoteTracking(dbRecord, oldSoftware.ProductGroup);
            
            SetLicenseOriginalSoftware(changes);
            CorrectADGroupRemove(changes);
            // Remove comes before Add because Dictionary.Add throws on an existing key, for
            // example when a user modifies twice without saving.
            _usersChanges.Remove(UserProfile.UserId);
            _usersChanges.Add(UserProfile.UserId, changes);
        }

        [ExcludeFromCodeCoverage]
        private void ApplyChanges(SoftwareRecord dbRecord)
        {
            // The indexer throws KeyNotFoundException if nothing was collected for this user; the
            // null check covers only a stored null.
            var changes = _usersChanges[UserProfile.UserId];
            if(changes != null)
            {
                changes.ObjectID = dbRecord.Id;
                ServiceProviderManager.GetService<ISoftware>().ApplyChangesAsync(changes);
            }
        }

        [ExcludeFromCodeCoverage]
        private void ValidateIncompatibility(SoftwareRecord dbRecord)
        {
            SoftwareBaseFragment s = dbRecord.SoftwareBase;
            // A software may not appear in both LicensesValidFor and LicensesValidFrom. For
            // example, {A,B} and {B,C} share B, the count is 1, and Error51 is set.
            int count = s.LicensesValidFor.Intersect(s.LicensesValidFrom).Count();
            if (count > 0)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error51"));
            }

            // Likewise, SuiteSoftwareByTheUser and IncludedIntoSuiteByTheUser must share no id, or
            // Error52 is set.
            count = s.SuiteSoftwareByTheUser.Intersect(s.IncludedIntoSuiteByTheUser).Count();
            if (count > 0)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error52"));
            }
        }

        /// <summary>
        /// Acts only when ProductGroup moves into or out of OwnProduct compared with
        /// originalProductGroup; if both or neither are OwnProduct, nothing changes.
        /// </summary>
        [ExcludeFromCodeCoverage]
        internal void ResetRemoteTracking(SoftwareRecord dbRecord, int originalProductGroup)
        {
            ApplicationUsageFragment aus = dbRecord.ApplicationUsageSettings;
            bool newOwnProduct = dbRecord.SoftwareBase.ProductGroup == (int)ProductGroups.OwnProduct;
            bool oldOwnProduct = originalProductGroup == (int)ProductGroups.OwnProduct;
            if (newOwnProduct != oldOwnProduct)
            {
                //Reset remote tracking
                if (newOwnProduct)
                {
                    // On becoming an own product: session tracking is turned off, all four access
                    // flags are turned on and the session requirements are cleared.
                    aus.TrackSessions = false;
                    aus.InternetAccess = true;
                    aus.IntranetAccess = true;
                    aus.CorporateLiableDeviceAccess = true;
                    aus.EmployeeLiableDeviceAccess = true;
                    aus.ClearRelations("RequirementWithSessionToSoftware");
                }
                else
                {
                    SpsDataRelationBaseAdapter<SPSObject> adapter = dbRecord.Adapter as SpsDataRelationBaseAdapter<SPSObject>;
                    SPSObject val = adapter.Source as SPSObject;

                    // On leaving the own-product group: usage tracking is turned off and every
                    // non-deleted executable is removed from the record.
                    aus.TrackUsages = false;
                    
                    foreach (var executable in dbRecord.Executables.Where(t => !t.IsDeleted))
                    {
                        dbRecord.Executables.RemoveFragment(executable.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the old ID of each deleted SPSSoftwareClassADGroup entry, skipping any that
        /// parse to Guid.Empty. It then runs an update that sets SourceGroup to NULL in
        /// LCMLicenseDemandClassSource for those ids. The update executes immediately during
        /// OnModifing, not through ApplyChanges.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void CorrectADGroupRemove(ObjectChanges changes)
        {
            var adGroupsOld = new List<Guid>();

            if(changes.MultiFragments.ContainsKey("SPSSoftwareClassADGroup"))
            {
                foreach (ClassChanges change in changes.MultiFragments["SPSSoftwareClassADGroup"])
                {
                    if(change.State == DataState.Deleted)
                    {
                        Guid idOld = change.Changes["ID"].OldValue.ParseGuid();
                        if(idOld != Guid.Empty)
                        {
                            adGroupsOld.Add(idOld);
                        }
                    }
                }

                if (adGroupsOld.Count > 0) 
                {
                    UpdateQueryCommand command = new UpdateQueryCommand(
                        SPSDataEngineSchemaReader.ClassGetIDFromName("LCMLicenseDemandClassSource"),
                        "SourceGroup", "NULL as SourceGroup",
                        DataLayerHelper.BuildInCondition("SourceGroup", adGroupsOld));
                    DataLayerHelper.ExecuteCommand(command);
                }
            }
        }

        /// <summary>
        /// Usage and session tracking exclude each other: enabling both sets only Error11 and
        /// returns, skipping the executable and requirement checks. Both existence flags start as
        /// true, so a disabled option never fails its check.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void ValidateRemoteTracking(SoftwareRecord dbRecord)
        {
            ApplicationUsageFragment aus = dbRecord.ApplicationUsageSettings;
            bool executablesExist = true;
            bool sessionreqExist = true;
            
            if(aus.TrackUsages)
            {
                executablesExist = dbRecord.Executables.Where(t => !t.IsDeleted).Count() > 0;    
            }

            if(aus.TrackSessions)
            {
                sessionreqExist = aus.RequirementWithSessionToSoftware.Count() > 0;
            }

            if(aus.TrackUsages && aus.TrackSessions)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error11"));
                return;
            }

            // Example: TrackUsages is on, TrackSessions is off and there are no live executables,
            // so Error22 is set.
            if(aus.TrackUsages && !executablesExist)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error22"));
            }

            if(aus.TrackSessions && !sessionreqExist)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error33"));
            }
        }

        /// <summary>
        /// Requires a Licenses relation entry under SPSSoftwareClassBase in changes. For each newly
        /// added license id, it loads the license's Software column and stores it in a
        /// LicenseOriginalSoftware class, keyed by the license id string, with null and the
        /// software id as values. This runs in OnModifing, before ApplyChanges, so it reads the
        /// Software value held at that point.
        /// </summary>
        private void SetLicenseOriginalSoftware(ObjectChanges changes)
        {
            var recordsGuids = changes.Classes["SPSSoftwareClassBase"].Relations["Licenses"].AddedRelations;
            if (recordsGuids.Count > 0)
            {
                var fragmentRequest = new FragmentRequestBase("SPSAssetClassLicense", ColumnSelectOption.Specified, "Software, ID");
                fragmentRequest.Where = DataLayerHelper.BuildInCondition("ID", recordsGuids);
                fragmentRequest.SuppressSecurityColumns = true;
                fragmentRequest.SuppressTypeIDHelperColumn = true;
                fragmentRequest.Load();

                var rows = fragmentRequest.DataSet.Tables[fragmentRequest.SelectTableName].Rows;
                var licenseOriginalSoftware = new ClassChanges();
                foreach (DataRow row in rows)
                {
                    Guid licenseId = (Guid)row["ID"];
                    Guid software = row["Software"].ParseGuid();
                    licenseOriginalSoftware.Changes.Add(licenseId.ToString(), new AttributeChanges(licenseId.ToString(), null, software.ToString()));
                }
                changes.Classes.Add("LicenseOriginalSoftware", licenseOriginalSoftware);
            }
        }

        /// <summary>
        /// Appends one message per call and adds the caption only once. Example with caption C: the
        /// first error E1 gives "C: E1!", then E2 gives "C: E1! E2!".
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void SetValidationError(SoftwareRecord dbRecord, string errorString)
        {
            dbRecord.ValidationError = dbRecord.ValidationError ?? string.Empty;
            string caption = GRM.GetString(GetType(), "Validate.Caption");
            errorString = string.Format(" {0}!", errorString);

            if (dbRecord.ValidationError.IndexOf(caption) < 0)
            {
                errorString = string.Format("{0}:{1}", caption, errorString);
            }

            dbRecord.ValidationError += errorString;
        }
    }
}
