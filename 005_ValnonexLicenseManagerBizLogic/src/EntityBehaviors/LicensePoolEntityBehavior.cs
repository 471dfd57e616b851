/*
 * Two entity behaviors hook the save lifecycle of license pool and license requirement records and
 * forward each edit to a license service. In the modifying step, each one detects changes on the
 * underlying SPS object and stores the resulting ObjectChanges in a dictionary keyed by the
 * current user's id. In the modified step, it reads that entry back and passes it on. For pools,
 * the modifying step also validates required fields, throwing if any are missing, and records
 * relation changes for org units, locations, cost centers and licenses. OnModifing must therefore
 * run before OnModified for the same user, or the dictionary lookup throws KeyNotFoundException.
 */
using JetBrains.Annotations;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.LicenseManagement;
using Valnonex.DataLayer.Persistence;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.EntityBehaviors;
using Valnonex.LicenseManager.BizLogic.Helpers;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence;
using Valnonex.Persistence;
using Valnonex.LicenseManager.BizLogic.Entites;
using Valnonex.Persistence.Contracts;
using Valnonex.WorkProcess.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.DataLayer;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Common;

namespace Valnonex.LicenseManager.BizLogic.EntityBehaviors
{
    [UsedImplicitly]
    public class LicensePoolEntityBehavior : GenericEntityBehavior<LicensePoolRecord>
    {
        #region Constructors

        [ExcludeFromCodeCoverage]
        public LicensePoolEntityBehavior([Argument(Source.Service | Source.Internal), NotNull] IDependencyResolver resolver)
        {
            _resolver = Guard.NullArgument(resolver, "resolver");
        }

        #endregion

        #region Properties

        [ExcludeFromCodeCoverage]
        protected IPandoraUserProfile UserProfile
        {
            // Resolves the profile on first use and caches it for the lifetime of this behavior
            // instance.
            get { return _userProfile ?? (_userProfile = Resolver.Get<IPandoraUserProfile>()); }
        }

        [ExcludeFromCodeCoverage]
        protected IDependencyResolver Resolver
        {
            get { return _resolver; }
        }

        #endregion

        #region Methods

        public override void OnAdding(LicensePoolRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);
            
        }

        public override void OnAdded(LicensePoolRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdded(dbRecord, context);
        }

        public override void OnModifing(LicensePoolRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModifing(dbRecord, context);
            // Stores the change set that OnModified later looks up by user id.
            CollectChanges(dbRecord, context);            
        }

        public override void OnModified(LicensePoolRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);
            // Reads the set stored during OnModifing for the current user.
            ApplyChanges(dbRecord);
        }

        #region Helpers

        [ExcludeFromCodeCoverage]
        private void CollectChanges(LicensePoolRecord dbRecord, BehaviorActionContext context)
        {
            // The record's adapter is expected to be an SPS relation adapter whose Source is the
            // original SPSObject that change detection works from.
            var dataLayerAdapter = dbRecord.Adapter as SpsDataRelationBaseAdapter<SPSObject>;
            SPSObject originalObject = dataLayerAdapter.Source as SPSObject;
            // The record as it was before the edit, whose relation lists are compared with the new
            // ones below.
            var oldValue = (context.OldValue as LicensePoolRecord).LicensePoolBase;

            // Runs before change detection, so an invalid record throws LicenseManagerException
            // and no entry is stored for the user.
            Validate(dbRecord);
            
            var objectChanges = DataLayerHelper.DetectSPSObjectChanges(originalObject);            
            // Marks the object as new only when the action is Add.
            objectChanges.IsObjectNew = (context.Action == BehaviorAction.Add);
            // Each call compares the old and new lists of one relation and records the difference
            // under the LCMLicensePoolClassBase class.
            objectChanges.AddRelationsChanges("LCMLicensePoolClassBase", "OUs", oldValue.UsageOrgUnits, dbRecord.LicensePoolBase.UsageOrgUnits);
            objectChanges.AddRelationsChanges("LCMLicensePoolClassBase", "Locations", oldValue.UsageLocations, dbRecord.LicensePoolBase.UsageLocations);
            objectChanges.AddRelationsChanges("LCMLicensePoolClassBase", "CostCenters", oldValue.UsageCostCenters, dbRecord.LicensePoolBase.UsageCostCenters);
            objectChanges.AddRelationsChanges("LCMLicensePoolClassBase", "Licenses", oldValue.Licenses, dbRecord.LicensePoolBase.Licenses);

            // If detection left the class entry without a fragment id, it is tied to the pool
            // base's Id.
            if (objectChanges.Classes.ContainsKey("LCMLicensePoolClassBase") && objectChanges.Classes["LCMLicensePoolClassBase"].FragmentID == Guid.Empty)
            {
                objectChanges.Classes["LCMLicensePoolClassBase"].FragmentID = dbRecord.LicensePoolBase.Id;
            }

            // Remove before Add replaces any earlier set for this user, because Add alone throws
            // ArgumentException on a duplicate key.
            _usersChanges.Remove(UserProfile.UserId);
            _usersChanges.Add(UserProfile.UserId, objectChanges);
        }
        [ExcludeFromCodeCoverage]
        private void Validate(LicensePoolRecord dbRecord)
        {
            // Every failed check appends a message, so all problems are reported together in one
            // exception.
            var licensePoolRecord = dbRecord.LicensePoolBase;

            //Name
            if (string.IsNullOrWhiteSpace(licensePoolRecord.Name))
            {
                SetValidationError(dbRecord, Resources.GRM.GetString(GetType(), "Validate.Error0"));
            }
            //OUs
            if (licensePoolRecord.UsageOrgUnits.Count() == 0)
            {
                SetValidationError(dbRecord, Resources.GRM.GetString(GetType(), "Validate.Error1"));
            }
            //Locations
            if (licensePoolRecord.UsageLocations.Count() == 0)
            {
                SetValidationError(dbRecord, Resources.GRM.GetString(GetType(), "Validate.Error2"));
            }
            //CostCenters
            if (licensePoolRecord.UsageCostCenters.Count() == 0)
            {
                SetValidationError(dbRecord, Resources.GRM.GetString(GetType(), "Validate.Error3"));
            }
            

            // Any non-empty text throws, including text already on the record before this call.
            if (!string.IsNullOrEmpty(dbRecord.ValidationError))
            {
                throw new LicenseManagerException(dbRecord.ValidationError, null);
            }
        }
        [ExcludeFromCodeCoverage]
        private void SetValidationError(LicensePoolRecord dbRecord, string errorString)
        {
            // Null is treated as empty so that IndexOf and the append below work.
            dbRecord.ValidationError = (dbRecord.ValidationError ?? string.Empty);
            var captionString = Resources.GRM.GetString(GetType(), "Validate.Caption");
            errorString = string.Format(" {0}!", errorString);

            // The caption is prefixed only once. For example, a missing name and no locations give
            // "caption: msg0! msg2!".
            if (dbRecord.ValidationError.IndexOf(captionString) < 0)
            {
                errorString = string.Format("{0}:{1}", captionString, errorString);
            }

            dbRecord.ValidationError += errorString;
        }
        [ExcludeFromCodeCoverage]
        private void ApplyChanges(LicensePoolRecord dbRecord)
        {
            // The indexer throws if OnModifing stored nothing for this user, and the null check
            // covers a stored null.
            var objectChanges = _usersChanges[UserProfile.UserId];

            if (objectChanges != null)
            {
                // The record's id is copied onto the change set just before it is handed to the
                // ILicense service.
                objectChanges.ObjectID = dbRecord.Id;
                ServiceProviderManager.GetService<ILicense>().ApplyLicensePoolChanges(objectChanges);
            }
        }

        #endregion

        #endregion

        #region Attributes

        protected readonly IDependencyResolver _resolver;
        private IPandoraUserProfile _userProfile = null;
        /// <summary>
        /// One pending change set per user id, written in OnModifing and read in OnModified.
        /// </summary>
        private Dictionary<Guid, ObjectChanges> _usersChanges = new Dictionary<Guid, ObjectChanges>();

        #endregion
    }

    /// <summary>
    /// Captures and forwards requirement changes the same way, without validation, and clears the
    /// user's entry on save and before a get.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseRequirementEntityBehavior : GenericEntityBehavior<LicenseRequirementRecord>
    {
        #region Properties

        protected IPandoraUserProfile UserProfile
        {
            get { return _userProfile ?? (_userProfile = Resolver.Get<IPandoraUserProfile>()); }
        }

        protected IDependencyResolver Resolver
        {
            get { return _resolver; }
        }

        #endregion

        #region Methods
                
        /// <summary>
        /// Pending change set per user id, removed again in OnSaved and OnGetting.
        /// </summary>
        private Dictionary<Guid, ObjectChanges> _usersChanges = new Dictionary<Guid, ObjectChanges>();

        public LicenseRequirementEntityBehavior([Argument(Source.Service | Source.Internal), NotNull] IDependencyResolver resolver)
        {
            _resolver = Guard.NullArgument(resolver, "resolver");
        }

        public override void OnModifing(LicenseRequirementRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModifing(dbRecord, context);
            CollectChanges(dbRecord, context);
        }

        #region Helpers

        private void CollectChanges(LicenseRequirementRecord dbRecord, BehaviorActionContext context)
        {
            var dataLayerAdapter = (dbRecord.Adapter as SpsDataRelationBaseAdapter<SPSObject>);
            SPSObject originalObject = dataLayerAdapter.Source as SPSObject;
            var objectChanges = DataLayerHelper.DetectSPSObjectChanges(originalObject);
            objectChanges.IsObjectNew = (context.Action == BehaviorAction.Add);
            // Unlike the pool behavior, the object id is set at collection time.
            objectChanges.ObjectID = dbRecord.Id;            
            // Add throws ArgumentException if an entry for this user is still present, so OnSaved
            // or OnGetting must have removed the previous one.
            _usersChanges.Add(UserProfile.UserId, objectChanges);
        }

        public override void OnModified(LicenseRequirementRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);
            ApplyChanges(dbRecord);
        }

        public override void OnSaved(LicenseRequirementRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaved(dbRecord, context);
            // Clearing the entry lets the next modification by this user add a fresh set.
            _usersChanges.Remove(UserProfile.UserId);
        }

        public override void OnGetting(Guid id, DataDescriptor descriptor)
        {
            base.OnGetting(id, descriptor);
            // Also clears any leftover entry before a record is read.
            _usersChanges.Remove(UserProfile.UserId);
        }


        private void ApplyChanges(LicenseRequirementRecord dbRecord)
        {
            var objectChanges = _usersChanges[UserProfile.UserId];

            if (objectChanges != null)
            {
                bool isReinitRequired = false;

                // Only existing objects are checked for reinitialization, and new objects always
                // pass false.
                if (!objectChanges.IsObjectNew)
                {
                    isReinitRequired = ServiceProviderManager.GetService<ILicenseDemand>().IsReinitRequired(objectChanges);
                }

                // The change set and the reinit flag are handed to the demand service's
                // asynchronous apply.
                ServiceProviderManager.GetService<ILicenseDemand>().ApplyChangesAsync(objectChanges, isReinitRequired);
            } 
        }

        #endregion

        #endregion

        #region Attributes

        protected readonly IDependencyResolver _resolver;
        private IPandoraUserProfile _userProfile = null;

        #endregion
    }
}
