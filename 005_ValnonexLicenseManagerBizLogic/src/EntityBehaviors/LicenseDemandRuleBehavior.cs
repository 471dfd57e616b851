/*
 * Keeps license demand rules consistent as they are edited, saved and deleted. Before a change is
 * stored, OnModifing clears the settings that do not fit the rule's mode and runs Validate, which
 * gathers every error into the record and then throws. After a save, the rule's demand creation is
 * switched on or off. Before a delete, the rule service is told to process the deletion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.LicenseManagement;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Entites;
using Valnonex.LicenseManager.BizLogic.Helpers;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Resources;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.SPS.DataLayer;

namespace Valnonex.LicenseManager.BizLogic.EntityBehaviors
{
    [ExcludeFromCodeCoverage]
    public class LicenseDemandRuleBehavior : GenericEntityBehavior<LicenseDemandRuleRecord>
    {
        protected IDependencyResolver DependencyResolver { get; private set; }

        public LicenseDemandRuleBehavior(IDependencyResolver dependencyResolver)
        {
            DependencyResolver = Valnonex.Common.Guard.NullArgument(dependencyResolver, "dependencyResolver");
        }

        /// <summary>
        /// The order matters. Settings are cleared first, so lists that were emptied here cannot
        /// trigger validation errors.
        /// </summary>
        public override void OnModifing(LicenseDemandRuleRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModifing(dbRecord, context);
            // The two modes exclude each other. A rule with a data query drops its software
            // relations, its combine flag and its effective statuses. A rule without one drops its
            // query schema type.
            if (dbRecord.LicenseDemandRuleBase.DataQuery != Guid.Empty)
            {
                dbRecord.LicenseDemandRuleBase.ClearRelations("BaseSoftware");
                dbRecord.LicenseDemandRuleBase.ClearRelations("FilterBySoftware");
                dbRecord.LicenseDemandRuleBase.CombineCondition = false;
                dbRecord.LicenseDemandRuleBase.EffectiveStatuses = string.Empty;
            }
            else
            {
                dbRecord.LicenseDemandRuleBase.QuerySchemaType = string.Empty;
            }
            Validate(dbRecord);
        }

        public override void OnModified(LicenseDemandRuleRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);

            // Demand creation is activated only when the action is Delta. Every other action
            // passes false.
            var isActive = context.Action == BehaviorAction.Delta;
            ServiceProviderManager.GetService<ILicenseDemandRule>().ActivateDemandCreationAsync(dbRecord.Id, isActive);
        }
        public override void OnRemoving(LicenseDemandRuleRecord dbRecord, BehaviorActionContext context)
        {
            // Runs before the base removal, so the rule record still exists while its demands are
            // processed.
            ServiceProviderManager.GetService<ILicenseDemandRule>().ProcessDeleteDemandRule(dbRecord.Id);
            base.OnRemoving(dbRecord, context);
        }

        /// <summary>
        /// All three checks run before anything is thrown, so one exception can report several
        /// problems. The exception carries whatever ValidationError holds, including any text that
        /// was already there.
        /// </summary>
        private void Validate(LicenseDemandRuleRecord dbRecord)
        {
            LicenseDemandRuleBaseFragment licenseDemandRule = dbRecord.LicenseDemandRuleBase;
            List<Guid> baseSoftwares = licenseDemandRule.BaseSoftware.ToList();
            List<Guid> filterBySoftware = licenseDemandRule.FilterBySoftware.ToList();
            // The first error needs both conditions. The target must be among the base software,
            // and it must have the same license model as the rule.
            if (baseSoftwares.Contains(licenseDemandRule.TargetSoftware)
                && CheckEqualSoftwareLicenseModel(licenseDemandRule.TargetSoftware, licenseDemandRule.LicenseModel))
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error1"));
            }
            if (filterBySoftware.Contains(licenseDemandRule.TargetSoftware))
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error2"));
            }
            // Any software that appears in both the base list and the filter list is an error.
            if (baseSoftwares.Intersect(filterBySoftware).Count() > 0)
            {
                SetValidationError(dbRecord, GRM.GetString(GetType(), "Validate.Error3"));
            }
            if (!string.IsNullOrEmpty(dbRecord.ValidationError))
            {
                throw new LicenseManagerException(dbRecord.ValidationError);
            }
        }

        /// <summary>
        /// Appends one error, adding the caption only once. For example, starting from null and
        /// adding E1 and then E2 gives "Caption: E1!" and then "Caption: E1! E2!".
        /// </summary>
        private void SetValidationError(LicenseDemandRuleRecord dbRecord, string errorString)
        {
            dbRecord.ValidationError = dbRecord.ValidationError ?? string.Empty;
            string ErrorCaption = GRM.GetString(GetType(), "Validate.Caption");
            errorString = string.Format(" {0}!", errorString);
            if (dbRecord.ValidationError.IndexOf(ErrorCaption) < 0)
            {
                errorString = string.Format("{0}:{1}", ErrorCaption, errorString);
            }
            dbRecord.ValidationError += errorString;
        }

        /// <summary>
        /// Loads only the LicenseModel attribute of the software with this ID. Rows[0] assumes the
        /// row exists. A missing or unparsable value becomes Guid.Empty, which matches only an
        /// empty licenseModelId.
        /// </summary>
        private bool CheckEqualSoftwareLicenseModel(Guid softwareId, Guid licenseModelId)
        {
            string softwareClassName = "SPSSoftwareClassBase";
            FragmentRequestBase request = new FragmentRequestBase(softwareClassName, ColumnSelectOption.SingleAttribute, "LicenseModel");
            request.Where = string.Format("ID='{0}'", softwareId);
            request.SuppressSecurityColumns = true;
            request.SuppressTypeIDHelperColumn = true;
            request.Load();

            var row = request.DataSet.Tables[0].Rows[0];
            Guid licenseModel = ConvertHelper.ParseGuid(row["LicenseModel"], Guid.Empty);
            return licenseModel == licenseModelId;
        }
    }
}
