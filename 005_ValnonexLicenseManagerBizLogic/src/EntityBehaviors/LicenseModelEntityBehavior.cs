/*
 * Validates license models and forwards their detected changes to the software service. OnAdding
 * and OnModifing check the count expression. OnModifing then stores the model's detected changes
 * under a key built from the user id and the record id, and OnModified reads that entry to ask
 * ISoftware whether a reinit is needed and to apply the changes. OnSaved and OnGetting drop the
 * entry. Removal is refused with an exception while license demand still uses the model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Common;
using Valnonex.Contracts.LicenseManagement;
using Valnonex.Hosting.Contracts;
using Valnonex.DataLayer.Persistence;
using Valnonex.LicenseManager.BizLogic.Entites;
using Valnonex.LicenseManager.BizLogic.Helpers;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Resources;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.LicenseDemand;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.DataLayer;

namespace Valnonex.LicenseManager.BizLogic.EntityBehaviors
{
    /// <summary>
    ///     The license model behavior
    /// </summary>
    public class LicenseModelEntityBehavior : GenericEntityBehavior<LicenseModelRecord>
    {
        protected IDependencyResolver DependencyResolver { get; private set; }

        private Dictionary<string, ObjectChanges> _usersChanges = new Dictionary<string, ObjectChanges>();
        private IPandoraUserProfile _userProfile;

        [ExcludeFromCodeCoverage]
        public LicenseModelEntityBehavior(IDependencyResolver dependencyResolver)
        {
            DependencyResolver = dependencyResolver.NullArgument("dependencyResolver");
        }

        [ExcludeFromCodeCoverage]
        protected IPandoraUserProfile UserProfile => _userProfile ?? (_userProfile = DependencyResolver.Get<IPandoraUserProfile>());

        public override void OnAdding(LicenseModelRecord dbRecord, BehaviorActionContext context)
        {
            Validate(dbRecord);
            base.OnAdding(dbRecord, context);
        }

        public override void OnModifing(LicenseModelRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModifing(dbRecord, context);

            // Validate clears this key's entry in its finally block, so it must run before the Add
            // below.
            Validate(dbRecord);

            var adapter = dbRecord.Adapter as SpsDataRelationBaseAdapter<SPSObject>;
            ObjectChanges dataChanges = (adapter.Source as SPSObject).DetectSPSObjectChanges();

            // Dictionary.Add throws on an existing key; the removal inside Validate just before
            // keeps a leftover entry from causing that.
            _usersChanges.Add(CurrentKey(dbRecord), dataChanges);            
        }

        public override void OnModified(LicenseModelRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);

            // The indexer throws when OnModifing stored nothing for this user and record.
            ObjectChanges dataChanges = _usersChanges[CurrentKey(dbRecord)];
            bool isReinitRequired = ServiceProviderManager.GetService<ISoftware>().IsLicenseModelReinitRequired(dataChanges);

            ServiceProviderManager.GetService<ISoftware>().ApplyLicenseModelChanges(dataChanges, isReinitRequired);
        }

        public override void OnSaved(LicenseModelRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaved(dbRecord, context);
            _usersChanges.Remove(CurrentKey(dbRecord));
        }

        public override void OnGetting(Guid id, DataDescriptor descriptor)
        {
            base.OnGetting(id, descriptor);
            _usersChanges.Remove(CurrentKey(id));
        }

        public override void OnRemoving(
            LicenseModelRecord dbRecord,
            BehaviorActionContext context)
        {
            // Deleting a model that license demand still references is blocked before the base
            // removal runs.
            var isInUse = LicenseDemandManager.Instance.IsLicenseModelUsed(dbRecord.LicenseModelBase.Id);
            if (isInUse)
            {
                throw new LicenseManagerException(GRM.GetString(GetType(), "OnDelete.Error1"), null);
            }

            base.OnRemoving(dbRecord, context);
        }

        [ExcludeFromCodeCoverage]
        private void Validate(LicenseModelRecord dbRecord)
        {
            // The finally block clears the pending entry even when CheckCountExpression throws, so
            // a rejected model leaves no change set behind.
            try
            {
                string countExpression = dbRecord.LicenseModelBase.CountExpression;

                if (!string.IsNullOrEmpty(countExpression))
                {
                    DataLayerHelper.CheckCountExpression(countExpression);
                }
            }
            finally
            {
                _usersChanges.Remove(CurrentKey(dbRecord));
            }
        }

        [ExcludeFromCodeCoverage]
        private string CurrentKey(Guid id) => UserProfile.UserId + id.ToString();

        [ExcludeFromCodeCoverage]
        private string CurrentKey(DbRecord record) => CurrentKey(record.Id);
    }
}
