/*
 * Keeps the Empirum web service in step with assignment groups that are added, changed or removed
 * through a dialog in the service store. The add and modify hooks first normalise the record with
 * ProcessDbRecord and then check it with ValidateDbRecord. After a save, the record is mapped to a
 * UEMAssignmentGroupDomain. The group is then created or updated in Empirum through named actions,
 * its device and software relations are added or removed, and its distribution commands are set. A
 * status-driven activate or deactivate action comes last, before rollout progress is recalculated
 * on a background task. The relation IDs come from the dialog's raw JSON and are turned into
 * object IDs through service-store lookups.
 */
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.Behaviors;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.BizLogic.Add;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Common.Managers;
using Valnonex.UEMConsole.Contracts.Entities;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Valnonex.UEMConsole.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Valnonex.UEMConsole.BizLogic.Services.Empirum;
using Valnonex.UEMConsole.Contracts.Services.Empirum;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.AssignmentGroup;
using Newtonsoft.Json.Linq;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore.RolloutProgress;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore.RolloutProgress;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.Pandora.Contracts;
using Valnonex.UEMConsole.Domain.Models.Enums;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups.Enums;

namespace Valnonex.UEMConsole.BizLogic.Behaviours
{
    /// <summary>
    /// Validation and process behaviours.
    /// Update Assignment groups on Empirum WebSvc.
    /// </summary>
    public class UEMAssignmentGroupBehaviour : CommonSolutionBuilderBehavior<UEMGroupAssignmentType>
    {
        /// <summary>
        /// Kept alongside the base class's DependencyResolver; the constructor rejects a null
        /// resolver before any service is built.
        /// </summary>
        private IDependencyResolver _dependencyResolver = null;
        private IEmpirumAssignmentGroupService _empirumAssignmentService = null;
        private IEmpirumEndpointService _empirumEndpointService = null;
        private IEmpirumDeviceService _empirumDeviceService = null;
        private IServiceStoreDeviceService _serviceStoreDeviceService = null;

        private IServiceStoreSoftwareService _serviceStoreSoftwareService = null;
        private IServiceStoreAssignmentGroupService _serviceStoreAssignmentGroupService = null;

        private IEmpirumSoftwareService _empirumSoftwareService = null;
        /// <summary>
        /// Runs every Empirum call in this class by action name; each call passes the group's
        /// ObjectID and sometimes a JSON array of object IDs.
        /// </summary>
        private IActionsFactory _empirumAssignmentGroupsActionProvider = null;

        /// <summary>
        /// These three rollout-progress services are only used by CallculateRolloutProgress, always
        /// in the order they are declared.
        /// </summary>
        private IServiceStoreDeviceRolloutProgressPerAssignmentGroupService _serviceStoreDeviceRolloutProgressPerAssignmentGroupService = null;
        private IServiceStoreGroupRolloutProgressGeneralService _serviceStoreGroupRolloutProgressGeneralService = null;
        private IServiceStoreObjectRolloutProgressPerAssignmentGroupService _serviceStoreObjectRolloutProgressPerAssignmentGroupService = null;

        /// <summary>
        /// Runs once, before the first instance is made or any static member is used, so every
        /// AutoMapperConfig.Map call below finds its mappings set up.
        /// </summary>
        static UEMAssignmentGroupBehaviour()
        {
            AutoMapperConfig.Init();
        }

        public UEMAssignmentGroupBehaviour(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
            _dependencyResolver = Guard.NullArgument(dependencyResolver, "dependencyResolver");
            // Some services are built directly from the resolver and others are resolved from the
            // base class's DependencyResolver; both kinds are fixed for the life of the behaviour.
            _empirumAssignmentService = new EmpirumAssignmentGroupService(dependencyResolver);
            _empirumEndpointService = DependencyResolver.Get<IEmpirumEndpointService>();
            _empirumDeviceService = DependencyResolver.Get<IEmpirumDeviceService>();
            _serviceStoreDeviceService = new ServiceStoreDeviceService(dependencyResolver);

            _serviceStoreSoftwareService = DependencyResolver.Get<IServiceStoreSoftwareService>();
            _empirumSoftwareService = DependencyResolver.Get<IEmpirumSoftwareService>();
            _serviceStoreAssignmentGroupService = new ServiceStoreAssignmentGroupService(dependencyResolver);

            _empirumAssignmentGroupsActionProvider = new EmpirumAssignmentGroupsActionsProvider(dependencyResolver);

            _serviceStoreDeviceRolloutProgressPerAssignmentGroupService = new ServiceStoreDeviceRolloutProgressPerAssignmentGroupService();
            // The general progress service is given the same per-device instance that
            // CallculateRolloutProgress calls just before it, so both work on one shared object.
            _serviceStoreGroupRolloutProgressGeneralService = new ServiceStoreGroupRolloutProgressGeneralService(_serviceStoreDeviceRolloutProgressPerAssignmentGroupService);
            _serviceStoreObjectRolloutProgressPerAssignmentGroupService = new ServiceStoreObjectRolloutProgressPerAssignmentGroupService();
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so a value can sit inside a quoted SQL literal; null
            // becomes empty. For example, a'b becomes a''b.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Reads the IDs of newly related computers from the dialog JSON and returns the matching
        /// devices' ObjectIDs, or null when none were added.
        /// </summary>
        private IEnumerable<string> GetAddedDevicesIds(BehaviorActionContext context)
        {
            var currentContext = context as DialogActionContext;
            JObject jObject = JObject.Parse(currentContext.RawData);
            // Values<string>() returns each entry of the AddedRelations array as text. These are
            // service-store IDs, not Empirum object IDs.
            var oDataIds = jObject.SelectToken("UEMGroupAssignmentClass.Computers.AddedRelations").Values<string>();
            // Returns null instead of an empty sequence. AssignDevices and the activation checks
            // treat null and empty the same way.
            if (oDataIds.Count() == 0) return null;

            // With IDs 7 and 9 this builds [ID] in ('7','9'), and each ID is quote-escaped first.
            var clause = string.Format("[ID] in ({0})", string.Join(",", oDataIds.Select(id => "'" + EscapeSqlValue(id) + "'")));           
            var devices = _serviceStoreDeviceService.GetByWhereExpression(clause);

            // IDs with no matching device row are left out, so the result can be shorter than the
            // input.
            return devices.Select(x => x.ObjectID.ToString());           
        }

        /// <summary>
        /// Same lookup as GetAddedDevicesIds, but reads RemovedRelations so the devices can be
        /// unassigned.
        /// </summary>
        private IEnumerable<string> GetRemovedDevicesIds(BehaviorActionContext context)
        {
            var currentContext = context as DialogActionContext;
            JObject jObject = JObject.Parse(currentContext.RawData);
            var oDataIds = jObject.SelectToken("UEMGroupAssignmentClass.Computers.RemovedRelations").Values<string>();
            if (oDataIds.Count() == 0) return null;

            var clause = string.Format("[ID] in ({0})", string.Join(",", oDataIds.Select(id => "'" + EscapeSqlValue(id) + "'")));
            var devices = _serviceStoreDeviceService.GetByWhereExpression(clause);

            return devices.Select(x => x.ObjectID.ToString());
        }

        /// <summary>
        /// Same lookup pattern for services: the IDs are resolved against the software service, and
        /// the software ObjectIDs are returned.
        /// </summary>
        private IEnumerable<string> GetAddedServicesIds(BehaviorActionContext context)
        {
            var currentContext = context as DialogActionContext;
            JObject jObject = JObject.Parse(currentContext.RawData);
            var oDataIds = jObject.SelectToken("UEMGroupAssignmentClass.Services.AddedRelations").Values<string>();
            if (oDataIds.Count() == 0) return null;

            var clause = string.Format("[ID] in ({0})", string.Join(",", oDataIds.Select(id => "'" + EscapeSqlValue(id) + "'")));
            var softwares = _serviceStoreSoftwareService.GetByWhereExpression(clause);

            return softwares.Select(x => x.ObjectID.ToString());
        }

        /// <summary>
        /// Returns the ObjectIDs of services removed from the group in the dialog, or null when
        /// none were removed.
        /// </summary>
        private IEnumerable<string> GetRemovedServicesIds(BehaviorActionContext context)
        {
            var currentContext = context as DialogActionContext;
            JObject jObject = JObject.Parse(currentContext.RawData);
            var oDataIds = jObject.SelectToken("UEMGroupAssignmentClass.Services.RemovedRelations").Values<string>();
            if (oDataIds.Count() == 0) return null;

            var clause = string.Format("[ID] in ({0})", string.Join(",", oDataIds.Select(id => "'" + EscapeSqlValue(id) + "'")));
            var softwares = _serviceStoreSoftwareService.GetByWhereExpression(clause);

            return softwares.Select(x => x.ObjectID.ToString());
        }

        private void InsertAssignmentGroupToEmpirum(UEMAssignmentGroupDomain group)
        {
            _empirumAssignmentGroupsActionProvider.ExecuteAction("insert-assignment-group", new[] { group.ObjectID });
        }

        private void UpdateAssignmentGroupOnEmpirum(UEMAssignmentGroupDomain group)
        {
            _empirumAssignmentGroupsActionProvider.ExecuteAction("update-assignment-group", new[] { group.ObjectID });
        }

        private void DeleteAssignmentGroupFromEmpirum(UEMAssignmentGroupDomain group)
        {
            _empirumAssignmentGroupsActionProvider.ExecuteAction("delete-assignment-group", new[] { group.ObjectID });
        }

        /// <summary>
        /// Skips the Empirum call when nothing was added. Otherwise it sends the device ObjectIDs
        /// as a JSON array, for example ["id1","id2"].
        /// </summary>
        private void AssignDevices(UEMAssignmentGroupDomain group, IEnumerable<string> devicesIds)
        {
            if(devicesIds == null || devicesIds.Count() == 0)
            {
                return;
            }
            _empirumAssignmentGroupsActionProvider.ExecuteAction("assign-devices-to-assignment-groups", new[] { group.ObjectID }, JsonConvert.SerializeObject(devicesIds));
        }

        private void UnassignDevices(UEMAssignmentGroupDomain group, IEnumerable<string> devicesIds)
        {
            if (devicesIds == null || devicesIds.Count() == 0) return;

            _empirumAssignmentGroupsActionProvider.ExecuteAction("unassign-devices-from-assignment-groups", new[] { group.ObjectID }, JsonConvert.SerializeObject(devicesIds));
        }

        /// <summary>
        /// Sends the software ObjectIDs as a JSON array; a null or empty list causes no call.
        /// </summary>
        private void AssignSoftwares(UEMAssignmentGroupDomain group, IEnumerable<string> softwaresIds)
        {
            if (softwaresIds == null || softwaresIds.Count() == 0)
            {
                return;
            }

            _empirumAssignmentGroupsActionProvider.ExecuteAction("assign-softwares-to-assignment-groups", new[] { group.ObjectID }, JsonConvert.SerializeObject(softwaresIds));
        }

        private void UnassignSoftwares(UEMAssignmentGroupDomain group, IEnumerable<string> softwaresIds)
        {
            if (softwaresIds == null || softwaresIds.Count() == 0)
            {
                return;
            }
            
            _empirumAssignmentGroupsActionProvider.ExecuteAction("unassign-softwares-from-assignment-groups", new[] { group.ObjectID }, JsonConvert.SerializeObject(softwaresIds));
        }

        /// <summary>
        /// Called after the relation changes in both OnAdded and OnModified, so the commands are
        /// set once the group's devices and software are current.
        /// </summary>
        private void SetDistributionCommand(UEMAssignmentGroupDomain group)
        {
            _empirumAssignmentGroupsActionProvider.ExecuteAction("set-distribution-commands-for-assignment-groups", new[] { group.ObjectID });
        }

        /// <summary>
        /// Throws a translated PandoraException on the first rule that fails. Because
        /// ProcessDbRecord has already run, an Immediately start or Indefinitely end is null here
        /// and skips its checks.
        /// </summary>
        private void ValidateDbRecord(UEMGroupAssignmentType dbRecord)
        {
            // A specific start date must not be in the past (UTC). A null start is allowed.
            if(dbRecord.UEMGroupDistributionOptions.RolloutStartmode == (int)UEMAssignmentGroupRolloutStartmodeDomain.SpecificDate &&
                dbRecord.UEMGroupDistributionOptions.RolloutStart != null && dbRecord.UEMGroupDistributionOptions.RolloutStart < DateTime.UtcNow)
            {
                throw new PandoraException(TranslationManager.GetTranslation(Common.Models.Enums.TranslationKey.AssignmentGroupWrongRolloutStartDate));
            }

            if (dbRecord.UEMGroupDistributionOptions.RolloutEndmode == (int)UEMAssignmentGroupRolloutEndmodeDomain.SpecificDate &&
                 dbRecord.UEMGroupDistributionOptions.RolloutEnd != null && dbRecord.UEMGroupDistributionOptions.RolloutEnd < DateTime.UtcNow)
            {
                throw new PandoraException(TranslationManager.GetTranslation(Common.Models.Enums.TranslationKey.AssignmentGroupWrongRolloutEndDate));
            }

            // Nullable comparison is false when either side is null. So a set end with an empty
            // start passes, while an end equal to or before the start throws.
            if (dbRecord.UEMGroupDistributionOptions.RolloutEnd != null &&
                dbRecord.UEMGroupDistributionOptions.RolloutEnd <= dbRecord.UEMGroupDistributionOptions.RolloutStart)
            {
                throw new PandoraException(TranslationManager.GetTranslation(Common.Models.Enums.TranslationKey.AssignmentGroup_RolloutStartEnd));
            }

            // When postponing is enabled, a count must be positive and a date must be in the
            // future. A null count or date passes its own check, but not both at once; all three
            // cases report the same message.
            if (dbRecord.UEMGroupDistributionOptions.UserCanPostpone == (int)UEMAssignmentGroupPostponeOptionDomain.Enabled)
            {
                if (dbRecord.UEMGroupDistributionOptions.RevokeCount <= 0)
                {
                    throw new PandoraException(TranslationManager.GetTranslation(Common.Models.Enums.TranslationKey.AssignmentGroup_UserCanPostpone_RevokeCount));
                }

                if (dbRecord.UEMGroupDistributionOptions.RevokeDate <= DateTime.UtcNow)
                {
                    throw new PandoraException(TranslationManager.GetTranslation(Common.Models.Enums.TranslationKey.AssignmentGroup_UserCanPostpone_RevokeCount));
                }

                if (dbRecord.UEMGroupDistributionOptions.RevokeCount == null && dbRecord.UEMGroupDistributionOptions.RevokeDate == null)
                {
                    throw new PandoraException(TranslationManager.GetTranslation(Common.Models.Enums.TranslationKey.AssignmentGroup_UserCanPostpone_RevokeCount));
                }
            }

            // Name uniqueness ignores the record itself. For name X and Id 5 the clause reads
            // [Name] = 'X' AND [Expression-ObjectID] <> '5'.
            var clause = string.Format("[Name] = '{0}' AND [Expression-ObjectID] <> '{1}'",
                EscapeSqlValue(dbRecord.UEMGroupAssignmentClass.Name),
                dbRecord.Id);

            var groups = _serviceStoreAssignmentGroupService.GetByWhereExpression(clause);
            if(groups.Count() > 0)
            {
                throw new PandoraException(TranslationManager.GetTranslation(Common.Models.Enums.TranslationKey.AssignmentGroupValidationNameExistMessage));
            }
        }

        /// <summary>
        /// Stamps the change time and clears fields the chosen modes make meaningless, so that
        /// stale dates or postpone limits are neither validated nor stored.
        /// </summary>
        private void ProcessDbRecord(UEMGroupAssignmentType dbRecord)
        {
            dbRecord.UEMGroupAssignmentClass.LastChanged = DateTime.UtcNow;

            if (dbRecord.UEMGroupDistributionOptions.RolloutStartmode == (int)UEMAssignmentGroupRolloutStartmodeDomain.Immediately)
            {
                dbRecord.UEMGroupDistributionOptions.RolloutStart = null;
            }

            if (dbRecord.UEMGroupDistributionOptions.RolloutEndmode == (int)UEMAssignmentGroupRolloutEndmodeDomain.Indefinitely)
            {
                dbRecord.UEMGroupDistributionOptions.RolloutEnd = null;
            }

            if (dbRecord.UEMGroupDistributionOptions.UserCanPostpone == (int)UEMAssignmentGroupPostponeOptionDomain.Disabled)
            {
                dbRecord.UEMGroupDistributionOptions.RevokeDate = null;
                dbRecord.UEMGroupDistributionOptions.RevokeCount = null;
            }
        }

        /// <summary>
        /// Normalisation runs before validation, so the checks see the values that will be saved. A
        /// validation error stops the add before the base hook runs.
        /// </summary>
        public override void OnAdding(UEMGroupAssignmentType dbRecord, BehaviorActionContext context)
        {
            ProcessDbRecord(dbRecord);
            ValidateDbRecord(dbRecord);
            base.OnAdding(dbRecord, context);
        }

        /// <summary>
        /// Runs after the record is saved: the group is created in Empirum before devices and
        /// software are assigned to it, because those actions refer to the group's ObjectID.
        /// </summary>
        public override void OnAdded(UEMGroupAssignmentType dbRecord, BehaviorActionContext context)
        {
            var group = new UEMAssignmentGroupDomain();
            group = AutoMapperConfig.Map<UEMGroupAssignmentType, UEMAssignmentGroupDomain>(dbRecord);            

            // Both ID lists are read from the dialog JSON before any Empirum action runs.
            var devicesIds = GetAddedDevicesIds(context);
            var servicesIds = GetAddedServicesIds(context);

            InsertAssignmentGroupToEmpirum(group);
            AssignDevices(group, devicesIds);
            AssignSoftwares(group, servicesIds);

            SetDistributionCommand(group);
            // Activation comes after the distribution commands are set and before the base hook.
            ProcessActionOnAdded(dbRecord, context);
            base.OnAdded(dbRecord, context);

            // Started last and not awaited, so OnAdded returns while the recalculation may still
            // be running.
            CallculateRolloutProgress(group);
        }

        /// <summary>
        /// Queues the three recalculations for this one group on the task pool. The returned task
        /// is discarded, so its exceptions never reach the caller.
        /// </summary>
        private void CallculateRolloutProgress(UEMAssignmentGroupDomain assignmentDomain)
        {
            var _ = Task.Factory.StartNew(() => {
                var groupId = assignmentDomain.ObjectID;
                _serviceStoreDeviceRolloutProgressPerAssignmentGroupService.CalculateByGroups(new List<Guid> { groupId });
                _serviceStoreGroupRolloutProgressGeneralService.Calculate(new List<Guid> { groupId });
                _serviceStoreObjectRolloutProgressPerAssignmentGroupService.CalculateByGroups(new List<Guid> { groupId });
            });
        }

        /// <summary>
        /// Same normalise-then-validate order as OnAdding, applied to the modified record before it
        /// is saved.
        /// </summary>
        public override void OnModifing(UEMGroupAssignmentType dbRecord, BehaviorActionContext context)
        {
            ProcessDbRecord(dbRecord);
            ValidateDbRecord(dbRecord);
            base.OnModifing(dbRecord, context);
        }

        /// <summary>
        /// Empirum sync needs the dialog's raw JSON for relation changes, so it only runs for a
        /// DialogActionContext. The base hook runs in every case.
        /// </summary>
        public override void OnModified(UEMGroupAssignmentType dbRecord, BehaviorActionContext context)
        {
            if (context is DialogActionContext)
            {
                var group = new UEMAssignmentGroupDomain();
                group = AutoMapperConfig.Map<UEMGroupAssignmentType, UEMAssignmentGroupDomain>(dbRecord);
              
                var devicesIds = GetAddedDevicesIds(context);
                var servicesIds = GetAddedServicesIds(context);

                var removedDevicesIds = GetRemovedDevicesIds(context);
                var removedServicesIds = GetRemovedServicesIds(context);

                // The group's own settings are updated first, and then relations are added and
                // removed for devices and then for software.
                UpdateAssignmentGroupOnEmpirum(group);
                AssignDevices(group, devicesIds);
                UnassignDevices(group, removedDevicesIds);

                AssignSoftwares(group, servicesIds);
                UnassignSoftwares(group, removedServicesIds);

                SetDistributionCommand(group);
                // Decides on activation or deactivation by comparing with the old record, after
                // the relations and commands are in place.
                ProcessActionOnModifed(dbRecord, context);

                CallculateRolloutProgress(group);
            }
            base.OnModified(dbRecord, context);
        }

        /// <summary>
        /// Deletes the group in Empirum and clears its service-store relations before the base
        /// removal runs.
        /// </summary>
        public override void OnRemoving(UEMGroupAssignmentType dbRecord, BehaviorActionContext context)
        {
            var group = new UEMAssignmentGroupDomain();
            group = AutoMapperConfig.Map<UEMGroupAssignmentType, UEMAssignmentGroupDomain>(dbRecord);
            DeleteAssignmentGroupFromEmpirum(group);
            _serviceStoreAssignmentGroupService.CleanRelations(group);
            base.OnRemoving(dbRecord, context);
        }

        /// <summary>
        /// After an add, the group is activated only when it was saved as ReadyForActivation and
        /// has a non-empty ObjectID.
        /// </summary>
        private void ProcessActionOnAdded(UEMGroupAssignmentType dbRecord, BehaviorActionContext context)
        {
            var group = new UEMAssignmentGroupDomain();
            group = AutoMapperConfig.Map<UEMGroupAssignmentType, UEMAssignmentGroupDomain>(dbRecord);

            if (group.Status == UEMAssignmentGroupStatusDomain.ReadyForActivation && group.ObjectID != Guid.Empty)
            {
                _empirumAssignmentGroupsActionProvider.ExecuteAction("activate-assignment-groups", new[] { group.ObjectID });
            }
        }
        
        /// <summary>
        /// Chooses at most one Empirum action from the old record (context.OldValue) and the new
        /// one, then runs it. InEditing to ReadyForActivation activates, and ReadyForActivation to
        /// InEditing deactivates. A group that stays ReadyForActivation is activated again only
        /// when its schedule, relations or commands changed; any other change runs no action.
        /// </summary>
        private void ProcessActionOnModifed(UEMGroupAssignmentType dbRecord, BehaviorActionContext context)
        {
            var groupDomain = new UEMAssignmentGroupDomain();

            AutoMapperConfig.Map(dbRecord, groupDomain);

            var oldValue = context.OldValue as UEMGroupAssignmentType;

            var oldAssignmentClass = oldValue.UEMGroupAssignmentClass;
            var oldDistributionOptions = oldValue.UEMGroupDistributionOptions;

            // Runs the four relation lookups again. Any non-empty list counts as a relation change
            // when the group stays ready.
            var devicesIds = GetAddedDevicesIds(context);
            var servicesIds = GetAddedServicesIds(context);
            var removedDevicesIds = GetRemovedDevicesIds(context);
            var removedServicesIds = GetRemovedServicesIds(context);

            string actionName = null;
            
            // actionName stays null unless a rule below sets it, and a null actionName means no
            // Empirum call.
            if (oldValue != null && groupDomain.ObjectID != Guid.Empty)
            {
                if (oldAssignmentClass.Status == (int)UEMAssignmentGroupStatusDomain.InEditing && groupDomain.Status == UEMAssignmentGroupStatusDomain.ReadyForActivation)
                {
                    actionName = "activate-assignment-groups";

                }
                else if (oldAssignmentClass.Status == (int)UEMAssignmentGroupStatusDomain.ReadyForActivation && groupDomain.Status == UEMAssignmentGroupStatusDomain.InEditing)
                {
                    // move to InEditing state can be done only by deactivation
                    actionName = "deactivate-assignment-groups";
                }
                else if (groupDomain.Status == UEMAssignmentGroupStatusDomain.ReadyForActivation)
                {
                    // group must be activated if important settings are changed

                    //edit rollout Start
                    if (!groupDomain.DistributionOptions.Scheduler.RolloutStartValueUTC.Equals(oldDistributionOptions.RolloutStart))
                    {
                        // The start, end and mode checks each set the same activate action, so the
                        // else-if chaining only changes which check matches, not the result.
                        // Example: an old end of 10:00 and a new end of 11:00 lead to activation.
                        actionName = "activate-assignment-groups";
                    }

                    //edit rollout End
                    if (!groupDomain.DistributionOptions.Scheduler.RolloutEndValueUTC.Equals(oldDistributionOptions.RolloutEnd))
                    {
                        actionName = "activate-assignment-groups";
                    }
                    else if ((int)groupDomain.DistributionOptions.Scheduler.RolloutStartMode != oldDistributionOptions.RolloutStartmode)
                    {
                        actionName = "activate-assignment-groups";
                    }

                    //edit rollout End
                    if ((int)groupDomain.DistributionOptions.Scheduler.RolloutEndMode != oldDistributionOptions.RolloutEndmode)
                    {
                        actionName = "activate-assignment-groups";
                    }
                    else if ((devicesIds != null && devicesIds.Count() > 0) ||
                        (servicesIds != null && servicesIds.Count() > 0) ||
                        (removedDevicesIds != null && removedDevicesIds.Count() > 0) ||
                        (removedServicesIds != null && removedServicesIds.Count() > 0)
                        )
                    {
                        // Any added or removed device or software, with the end mode unchanged,
                        // also triggers activation.
                        actionName = "activate-assignment-groups";
                    }
                    else if (oldDistributionOptions.Commands != (int)groupDomain.DistributionOptions.Commands)
                    {
                        // A change to the distribution commands value, with nothing else matched,
                        // also leads to activation.
                        actionName = "activate-assignment-groups";
                    }
                      
                }

                if (!string.IsNullOrEmpty(actionName))
                {
                    // Runs the chosen action for this group only, by its ObjectID.
                    _empirumAssignmentGroupsActionProvider.ExecuteAction(actionName, new[] { groupDomain.ObjectID });
                }
            }
        }

    }
}
