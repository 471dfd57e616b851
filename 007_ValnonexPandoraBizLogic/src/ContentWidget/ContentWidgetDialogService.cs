/*
 * Serves the dialog content widget: it builds a blank record for a new dialog, saves posted JSON
 * back to the store, and computes and applies merge changes. GetNewData and UpdateData both look
 * up the dialog widget first, and that lookup resolves the shared common widget service into
 * _widgetCommon, which later ownership calls need. GetNewData runs inside a UI transaction and
 * fills in OU, cost centre and location from the current user and their roles. UpdateData reads
 * flags from the JSON, checks the visibility condition, adds or modifies the record through
 * DoUpdateInternal, limits the returned fields and clears template or application caches when
 * those definitions change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Json;
using talnerex.SPS.BizLayer.Objects;
using Valnonex.Contracts.Common.Security;
using Valnonex.DataLayer.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Dialog;
using Newtonsoft.Json;
using Valnonex.Persistence.Contracts;
using Newtonsoft.Json.Linq;
using DbRecord = Valnonex.Persistence.Contracts.DbRecord;
using DataTable = System.Data.DataTable;
using Valnonex.DataLayer.Persistence;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public class ContentWidgetDialogService : IContentWidgetDialogService
    {
        private readonly IGenericRecordRepositoryProvider _repositoryProvider;
        private readonly IContentWidgetTemplateService _templateService;
        /// <summary>
        /// Name of the fragment that holds the ownership columns; ownership attributes and defaults
        /// are only applied when the repository has this fragment.
        /// </summary>
        private const string BaseFragment = "SPSCommonClassBase";
        /// <summary>
        /// Not readonly and not injected: it is resolved on first use, so it stays null until
        /// GetWidgetGetDataInfo or ApplyChanges has run.
        /// </summary>
        private IContentWidgetCommonService _widgetCommon;
        private readonly IDependencyResolver _resolver;
        private readonly IPandoraUserProfile _userProfile;
        private readonly IMergeService _mergeService;
        private readonly ISchemaService _schemaService;
        private readonly IApplicationService _applicationService;

        public ContentWidgetDialogService(IGenericRecordRepositoryProvider repositoryProvider,
            IContentWidgetTemplateService templateService, IMergeService mergeService, IPandoraUserProfile userProfile,
            IDependencyResolver resolver, ISchemaService schemaService, IApplicationService applicationService)
        {
            _repositoryProvider = repositoryProvider;
            _templateService = templateService;
            _userProfile = userProfile;
            _resolver = resolver;
            _mergeService = mergeService;
            _schemaService = schemaService;
            _applicationService = applicationService;
        }

        /// <summary>
        /// Builds an unsaved record for the dialog's entity, shaped by the dialog template's data
        /// descriptor, and returns it inside a UI transaction.
        /// </summary>
        public MinimalEntity GetNewData(Guid dialogId, string parameters, Dictionary<string, object> context)
        {
            var widgetData = GetWidgetGetDataInfo(dialogId);
           
            var dbProvider = _resolver.Get<IDbProvider>();
            return dbProvider.RunInUiTransaction(() =>
            {
                var repo = _repositoryProvider.GetRepository<DbRecord>(widgetData.Entity);
                var dataDescriptor = _templateService.GetDataInfo(widgetData.Template.Id, widgetData.Entity, null);
                // The parameters string loses its first and last character, so "(a=1)" becomes
                // "a=1"; a null or empty string becomes null.
                var data = repo.GetNewMinimalEntity(dataDescriptor, new DialogActionContext(dialogId)
                {
                    WidgetType = ContentWidgetType.Dialog, 
                    Context = context, 
                    EntityName = widgetData.Entity, 
                    IsNewObject = true, 
                    Data = widgetData,
                    Parameters = string.IsNullOrEmpty(parameters)? null : parameters.Substring(1, parameters.Length - 2)
                });
                data.SuppressIdColumn = true;

                if (dataDescriptor != null)
                {
                    // Ownership handling only runs when the template produced a descriptor.
                    dataDescriptor.LoadLocalization = true;
                    if ((repo as SpsRepository<DbRecord>)?.HasFragment(BaseFragment) == true)
                    {
                        // _widgetCommon is already set here because GetWidgetGetDataInfo ran at
                        // the top of the method.
                        _widgetCommon.AddOwnershipRequiredAttributes(dataDescriptor);

                        SetOwnershipData(data.Entity.Adapter.GetFragment(BaseFragment), widgetData.Entity);
                    }
                }

                return data;
            });
        }

        /// <summary>
        /// Fills OU, CostCenter and Location on the new record's common fragment. It starts from
        /// the user's own values and switches to a role's value when the user's own value is not
        /// allowed by any role. It does nothing for an empty user id or an unknown user.
        /// </summary>
        private void SetOwnershipData(DbFragment commonClass, string entityName)
        {
            var userId = _userProfile.UserId;
            if (userId == Guid.Empty)
                return;

            var dbProvider = _resolver.Get<IDbProvider>();

            // Reads the user's ownership columns, passing the global org unit, cost centre and
            // location IDs as the defaults for each column.
            var rows = dbProvider.GetUnsecureData("SPSUserClassBase",
                $"T(SPSCommonClassBase).OU as OU, T(SPSCommonClassBase).CostCenter as CostCenter, T(SPSCommonClassBase).Location as Location",
                $"ID = '{userId}'",
                r => new {
                    OU = r["OU"].ParseGuid(CommonDimensions.GlobalOrgUnitID),
                    CostCenter = r["CostCenter"].ParseGuid(CommonDimensions.GlobalCostCenterID),
                    Location = r["Location"].ParseGuid(CommonDimensions.GlobalLocationID)
                });

            if (rows.Length == 0)
                return;

            var ownership = rows[0];

            // Only roles of this user that grant insert on this entity type are read, so the
            // fallback values come from roles that may create it.
            var typeId = _schemaService.GetTypeIdByName(entityName);
            var roleRows = dbProvider.GetUnsecureData("SPSScRoleClassBase", "[Expression-ObjectID] as RoleId, T(SPSSecurityClassRole).CostCenterRule.ID as CC, T(PLSCRuleDimensionOU).OU as OU, T(PLSCRuleDimensionLocation).Location as Location",
                $"T(SPSSecurityClassRole).Members.ID = '{userId}' AND Exists(SubQuery(PLSCTypeRule as r, r.ID, r.UsedInTypeSPSSecurityTypeRole = base.[Expression-ObjectID] AND r.Type = '{typeId}' AND r.Insert = 1))",
                r => new
                {
                    OU = r["OU"].ParseGuid(Guid.Empty),
                    CC = r["CC"].ParseGuid(Guid.Empty),
                    Location = r["Location"].ParseGuid(Guid.Empty)
                });

            // Example: the user's OU is A and the roles give OUs [Empty, B]. A is not among them,
            // so B, the first non-empty one, is used. With no role rows at all, A is kept. The
            // next two lines apply the same rule to cost centre and location.
            var ou = Array.Exists(roleRows, r => r.OU == ownership.OU) ? ownership.OU : (Array.Find(roleRows, r => r.OU != Guid.Empty)?.OU ?? ownership.OU);
            var cc = Array.Exists(roleRows, r => r.CC == ownership.CostCenter) ? ownership.CostCenter : (Array.Find(roleRows, r => r.CC != Guid.Empty)?.CC ?? ownership.CostCenter);
            var location = Array.Exists(roleRows, r => r.Location == ownership.Location) ? ownership.Location : (Array.Find(roleRows, r => r.Location != Guid.Empty)?.Location ?? ownership.Location);

            commonClass.Adapter.SetValue("OU", ou);
            commonClass.Adapter.SetValue("CostCenter", cc);
            commonClass.Adapter.SetValue("Location", location);
        }

        /// <summary>
        /// Returns the dialog widget for the id, resolving the common service on first call. It
        /// throws DialogIsNotFound when the widget is missing or is not a dialog.
        /// </summary>
        private ContentWidgetDialog GetWidgetGetDataInfo(Guid widgetDialogId)
        {
            if(_widgetCommon == null)
                _widgetCommon = _resolver.Get<IContentWidgetCommonService>();
            var widget = _widgetCommon.GetWidget(widgetDialogId) as ContentWidgetDialog;
            if (widget == null)
            {
                throw new PandoraException("DialogIsNotFound",
                    @"Dialog is not found");
            }

            return widget;
        }

        /// <summary>
        /// Saves posted dialog JSON as a new or existing record and returns a reduced view of the
        /// saved record. Flags inside the JSON decide whether it is new and whether all cultures
        /// are loaded.
        /// </summary>
        public MinimalEntity UpdateData(Guid dialogId, string data, Dictionary<string, object> context)
        {
            var widgetData = GetWidgetGetDataInfo(dialogId);
            var repo = _repositoryProvider.GetRepository<DbRecord>(widgetData.Entity);
            var dataDescriptor = _templateService.GetDataInfo(widgetData.Template.Id, widgetData.Entity, null);
            var jsonObj = JObject.Parse(data);
            bool isNewRecord = false;
            JToken isNew;
            // Sys-IsNew is read from its string form; a missing key or an unparsable value leaves
            // isNewRecord false.
            if (jsonObj.TryGetValue("Sys-IsNew", out isNew))
            {
                bool.TryParse(((JValue) isNew).Value.ToString(), out isNewRecord);
            }

            // Ownership attributes are required when the dialog shows ownership, or when an
            // existing record's repository has the common fragment.
            if (widgetData.ShowOwnership
                || !isNewRecord && repo as SpsRepository<DbRecord> != null && (repo as SpsRepository<DbRecord>).HasFragment(BaseFragment))
            {
                _widgetCommon.AddOwnershipRequiredAttributes(dataDescriptor);
            }

            JToken fullObj;
            // When Sys-AllCulturesLoaded is true, both the descriptor and the repository handle
            // every culture and not just the current one.
            if (jsonObj.TryGetValue("Sys-AllCulturesLoaded", out fullObj))
            {
                bool isFull;
                bool.TryParse(((JValue) fullObj).Value.ToString(), out isFull);
                dataDescriptor.LoadLocalization = isFull;
                repo.LoadCultures = isFull;
            }
            var objectId = Guid.Empty;
            JToken idObj;
            // The ID must be a Guid string; without it objectId stays Guid.Empty, which a new
            // record then takes as its identity.
            if (jsonObj.TryGetValue("ID", out idObj))
            {
                objectId = new Guid(((JValue) idObj).Value as string);
            }

            var minimalEntityData = new JObjectMinimalEntity(jsonObj, dataDescriptor) { ExcludeDisplayStrings = true };
            // New records, admins and dialogs without a visibility condition pass. Any other case
            // requires the object to match the condition in the entity's main class.
            var isAuthorized = isNewRecord || _userProfile.IsAdmin || string.IsNullOrEmpty(widgetData.VisibilityCondition)
                || (!string.IsNullOrEmpty(widgetData.VisibilityCondition) && repo.DataExists(_schemaService.GetType(widgetData.Entity).MainClass.InternalName, objectId, widgetData.VisibilityCondition, true));

            if (!isAuthorized)
            {
                throw new PandoraException(true, "NoDialogDataAccess", "You do not have sufficient permissions");
            }

            var fLicenceProtectingForUpgrade = new Guid("7097acb1-d98a-c398-3ac6-08d920347f57");
            DbRecord entityData;
            // Dialogs saved by condition, and the one fixed dialog id above, run the update inside
            // a business-logic security context that is disposed as soon as the update ends.
            if (widgetData.VisibleByCondition || dialogId.Equals(fLicenceProtectingForUpgrade))
            {
                using (_resolver.Get<IBizLogicSecurityContext>())
                {
                    entityData = DoUpdateInternal(isNewRecord, minimalEntityData, repo, dialogId, data, widgetData, context, objectId);
                }
            }
            else
            {
                entityData = DoUpdateInternal(isNewRecord, minimalEntityData, repo, dialogId, data, widgetData, context, objectId);
            }

            // A null result means the record was not found, which is reported as deleted.
            if (entityData == null)
            {
                throw new PandoraException(true, "ObjectIsDeleted", "The object you try to open is deleted");
            }

            
            var dbRecordMinimalEntity = new DbRecordMinimalEntity(entityData, dataDescriptor)
            {
                // we need to at least return the name, timestamp and id for all saves and for new records also the different localizable names
                AllowedData = new[] { "Sys-TimeStamp", "ID", "Sys-Name", "Sys-IsNew", "Sys-DisplayName", "Sys-Entity" }
            };
            
            // Child names are merged into the allowed fields, and Union drops duplicates.
            if (dataDescriptor.Children != null)
                dbRecordMinimalEntity.AllowedData = dbRecordMinimalEntity.AllowedData.Union(dataDescriptor.Children.Select(child => child.Name)).ToArray();

            // When the saved record is itself a widget definition, objectId is that widget, and
            // its template is removed from the cache so later lookups reload it.
            switch (widgetData.Entity)
            {
                case "PDRContentWidgetTypeList":
                case "PDRContentWidgetTypeDialog":
                case "PDRContentWidgetTypeWizard":
                case "PDRContentWidgetTypeObjectDetails":
                case "PDRContentWidgetTypeLandingPage":
                {
                    var widgetToRemoveFromCache = _widgetCommon.GetWidget(objectId);
                    var templateGuidToRemoveFromCache = widgetToRemoveFromCache?.Template.Id;
                    if (templateGuidToRemoveFromCache != null)
                    {
                        _templateService.RemoveTemplateFromCache((Guid)templateGuidToRemoveFromCache);
                    }
                }
                    break;
                // Saving an application definition clears the application cache.
                case "PDRApplicationType":
                    _applicationService.ClearCache();
                    break;
            }

            return dbRecordMinimalEntity;
        }

        /// <summary>
        /// Returns the field-level differences between the old and new data of mergeInfo for the
        /// named type; full is passed through to the merge service.
        /// </summary>
        public MergeEntity[] GetChanges(string typeName, MergeInfo mergeInfo, bool full = false)
        {
            Valnonex.Common.Guard.NullArgument(mergeInfo, "mergeInfo");

            return _mergeService.GetChanges(typeName, mergeInfo.OldData, mergeInfo.NewData, full).ToArray();
        }

        /// <summary>
        /// Loads the widget's current, non-archived data for the object and applies the given merge
        /// entities to it in place before returning it.
        /// </summary>
        public MinimalEntity ApplyChanges(Guid widgetId, Guid objectId, string alias, bool loadLocalization, IEnumerable<MergeEntity> mergeEntities)
        {
            if (_widgetCommon == null)
                _widgetCommon = _resolver.Get<IContentWidgetCommonService>();

            var data = _widgetCommon.GetData(widgetId, objectId, alias, archived: false, loadLocalization: loadLocalization, context: null);
            _mergeService.ApplyChanges(data, mergeEntities);

            return data;
        }

        /// <summary>
        /// Reverses every transformation the empty record declares on the JSON, in declaration
        /// order. With no transformations the input string is returned untouched.
        /// </summary>
        private static string TransformDataBack(string minimalData, ITransformable emptyRecord)
        {
            if (emptyRecord.Transformations.Count == 0)
                return minimalData;

            var jsonObj = JObject.Parse(minimalData);
            foreach (var transformation in emptyRecord.Transformations)
            {
                transformation.TransformBack(jsonObj);
            }

            return jsonObj.ToString();
        }

        public DbFragment GetNewFragment(string fragmentName)
        {
            return _repositoryProvider.GetNewFragment(fragmentName);
        }

        /// <summary>
        /// Wraps a saved DbRecord so that only the fields in AllowedData go back to the client.
        /// </summary>
        internal class DbRecordMinimalEntity : MinimalEntity
        {
            public DbRecordMinimalEntity(object entity, DataDescriptor dataDescriptor)
                : base(entity, dataDescriptor)
            {

            }

            public override DataTable GeDataTable(string tableName)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Wraps the posted JObject so it is serialised through the data descriptor, without
        /// display strings, before being mapped onto a record.
        /// </summary>
        internal class JObjectMinimalEntity : MinimalEntity
        {
            public JObjectMinimalEntity(object entity, DataDescriptor dataDescriptor)
                : base(entity, dataDescriptor)
            {
            }

            public override DataTable GeDataTable(string tableName)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Writes the posted data to the repository and returns the resulting record. A new record
        /// is added, and an existing one is loaded, changed and modified.
        /// </summary>
        private static DbRecord DoUpdateInternal(bool isNewRecord, JObjectMinimalEntity minimalEntityData,
            IRecordRepository<DbRecord> repo, Guid dialogId, string data, ContentWidgetDialog widgetData,
            Dictionary<string, object> context, Guid objectId)
        {
            // A fresh record is created only to supply the list of transformations to reverse.
            var minimalData = TransformDataBack(minimalEntityData.ToJson(), repo.GetNewRecord());

            DbRecord entityData;
            var actionContext = new DialogActionContext(dialogId, data) {Data = widgetData, Context = context};
            if (isNewRecord)
            {
                entityData = repo.GetNewRecord();
                // Mapping is deferred until the record's adapter is connected inside Add, so the
                // JSON is applied to a connected record.
                entityData.OnAdapterConnected = new Action<DbRecord>(r => r.MapFromJson(minimalData));
                // The new record takes the id sent by the client rather than a generated one.
                entityData.ChangeCurrentIdentity(objectId);
                repo.Add(ref entityData, actionContext);
            }
            else
            {
                entityData = repo.Get(objectId);
                // The old values are copied before MapFromJson overwrites the record, so the
                // action context holds the state from before the change.
                actionContext.OldValue = repo.GetNewRecord();
                actionContext.OldValue.Adapter = entityData.Adapter.Copy();
                entityData.MapFromJson(minimalData);
                repo.Modify(ref entityData, actionContext);
            }

            return entityData;
        }
    }
}
