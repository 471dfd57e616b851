/*
 * Builds the UI objects for one data entity from a single GenerateUiInfo request: a data query
 * (new or existing), a list view over it, and, if requested, a preview, a dialog and a navigation
 * item that points at the view. GenerateUi runs the generators in a fixed order, and each one adds
 * an ObjectInfo to a shared dictionary keyed by ObjectType. It then applies the requested audience
 * and clears the widget cache. Whether the entity is a configuration item or a service decides
 * which identifiers go to the repositories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.BizLogic.Help;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
	public class UiManager : IUiManager
	{
		private readonly IDataQueryService dataQueryService;
		private readonly IDataQueryRepository dataQueryRepository;
		private readonly IContentWidgetListRepository contentWidgetListRepository;
		private readonly IContentWidgetObjectDetailsRepository contentWidgetObjectDetailsRepository;
		private readonly IContentWidgetDialogRepository contentWidgetDialogRepository;
		private readonly INavigationRepository navigationRepository;
		private readonly IServiceManager serviceManager;
		private readonly ILayoutGeneratorService layoutGeneratorService;
		private readonly ISchemaService schemaService;
		private readonly IContentWidgetCommonService contentWidgetCommonService;
		private readonly IAudienceManager audienceManager;
		public UiManager(
			IDataQueryService dataQueryService,
			IDataQueryRepository dataQueryRepository,
			IContentWidgetListRepository contentWidgetListRepository,
			IContentWidgetObjectDetailsRepository contentWidgetObjectDetailsRepository,
			IContentWidgetDialogRepository contentWidgetDialogRepository,
			INavigationRepository navigationRepository,
			IServiceManager serviceManager,
			ILayoutGeneratorService layoutGeneratorService,
			ISchemaService schemaService,
			IContentWidgetCommonService contentWidgetCommonService,
			IAudienceManager audienceManager)
		{
			this.dataQueryService = dataQueryService;
			this.dataQueryRepository = dataQueryRepository;
			this.contentWidgetListRepository = contentWidgetListRepository;
			this.contentWidgetObjectDetailsRepository = contentWidgetObjectDetailsRepository;
			this.contentWidgetDialogRepository = contentWidgetDialogRepository;
			this.navigationRepository = navigationRepository;
			this.serviceManager = serviceManager;
			this.layoutGeneratorService = layoutGeneratorService;
			this.schemaService = schemaService;
			this.contentWidgetCommonService = contentWidgetCommonService;
			this.audienceManager = audienceManager;
		}

		/// <summary>
		/// Keys of the result dictionary built per call; Dictionary.Add throws on a repeated key,
		/// so each kind of object can be produced at most once per GenerateUi call.
		/// </summary>
		private enum ObjectType
		{
			DataQuery,
			DatasetView,
			Dialog,
			Preview,
			Navigation
		};

		public ObjectInfo[] GenerateUi(GenerateUiInfo uiInfo)
		{
			var objectInfoList = new Dictionary<ObjectType, ObjectInfo>();
			// Only the exact lowercase string "ci" selects the configuration-item path; any other
			// value, null included, is treated as a service and uses ServiceId.
			var isCi = uiInfo.DataEntityType == "ci";
			// Must run first, because the list view id it returns (the ContentWidgetBase id, not
			// the record id) is the target the navigation item is created for.
			var dataSetViewId = GenerateDataQueryAndDatasetView(uiInfo, isCi, objectInfoList);
			GeneratePreview(uiInfo, isCi, objectInfoList);
			GenerateDialog(uiInfo, isCi, objectInfoList);
			GenerateNavigationItem(uiInfo, dataSetViewId, objectInfoList);
			// The audience is applied by ObjectId to every created object except the list view.
			// When an existing data query is reused there is no DataQuery entry, so only the
			// preview, dialog and navigation item, if present, are updated.
			SetAudience(uiInfo.Audience, objectInfoList.Where(kv => kv.Key != ObjectType.DatasetView).Select(s => s.Value.ObjectId).ToArray());
			this.contentWidgetCommonService.ClearWidgetsCache();
			
			return objectInfoList.Values.ToArray();
		}

		/// <summary>
		/// Each title is read from the same schema entity type that the matching generator uses for
		/// naming.
		/// </summary>
		public UiDisplayNames GetDisplayNames()
		{
			return new UiDisplayNames
			{
				DataQuery = this.schemaService.GetEntityStructure("PDRDataQueryType").Title,
				DatasetView = this.schemaService.GetEntityStructure("PDRContentWidgetTypeList").Title,
				NavigationItem = this.schemaService.GetEntityStructure("PDRNavigationItemType").Title,
				Preview = this.schemaService.GetEntityStructure("PDRContentWidgetTypeObjectDetails").Title,
				Dialog = this.schemaService.GetEntityStructure("PDRContentWidgetTypeDialog").Title,
			};
		}

		private void SetAudience(AudienceInfo audienceInfo, Guid[] objectIds)
		{
            var info = new UpdateAudienceInfo
            {
                ObjectIds = objectIds,
                Audience = audienceInfo
            };
            this.audienceManager.UpdateAudience(info);
		}

		private void GenerateNavigationItem(GenerateUiInfo uiInfo, Guid datasetViewId, IDictionary<ObjectType, ObjectInfo> objectInfoList)
		{
			if (!uiInfo.DisplayInNavigationTree)
			{
				return;
			}
			// A null or empty NavigationTitle falls back to the UI name.
			var title = !string.IsNullOrEmpty(uiInfo.NavigationTitle) ? uiInfo.NavigationTitle : uiInfo.Name;
			// Only "child" creates the item under ParentNavigationId; any other value creates a
			// root item in ApplicationId.
			var record = uiInfo.NavigationType == "child"
				? this.navigationRepository.CreateChild(title, datasetViewId, uiInfo.ParentNavigationId, uiInfo.NavigationIcon)
				: this.navigationRepository.CreateRoot(title, datasetViewId, uiInfo.ApplicationId, uiInfo.NavigationIcon);

			// Id holds the navigation fragment id and ObjectId holds the record id; the widget
			// generators split their ids the same way, with ContentWidgetBase.
			objectInfoList.Add(ObjectType.Navigation, new ObjectInfo
			{
				Id = record.NavigationItemFragment.Id,
				ObjectId = record.Id,
				EntityClassName = "PDRNavigationItemClassBase",
				DisplayName = this.schemaService.GetEntityStructure("PDRNavigationItemType").Title
			});
		}

		private void GenerateDialog(GenerateUiInfo uiInfo, bool isCi, Dictionary<ObjectType, ObjectInfo> objectInfoList)
		{
			if (!uiInfo.CreateDialog)
			{
				return;
			}
			var configType = this.schemaService.GetEntityStructure("PDRContentWidgetTypeDialog").Title;
			// Example: Name "Orders" with a dialog title "Dialog" gives "Orders Dialog".
			var dialogName = $"{uiInfo.Name} {configType}";
			var dialogRecord = isCi
				? this.contentWidgetDialogRepository.Create(dialogName, uiInfo.ConfigurationItem)
				: this.contentWidgetDialogRepository.Create(dialogName, uiInfo.ServiceId);

			// The layout is generated after the record exists, because it is tied to the new
			// record's Id.
			this.layoutGeneratorService.GenerateDialogLayout(uiInfo, dialogRecord.Id);
			objectInfoList.Add(ObjectType.Dialog, new ObjectInfo
			{
				Id = dialogRecord.ContentWidgetBase.Id,
				ObjectId = dialogRecord.Id,
				EntityClassName = "PDRContentWidgetClassBase",
				DisplayName = configType
			});

		}

		private void GeneratePreview(GenerateUiInfo uiInfo, bool isCi, Dictionary<ObjectType, ObjectInfo> objectInfoList)
		{
			if (!uiInfo.CreatePreview)
			{
				return;
			}
			var configType = this.schemaService.GetEntityStructure("PDRContentWidgetTypeObjectDetails").Title;
			var previewName = $"{uiInfo.Name} {configType}";
			var detailsRecord = isCi
				? this.contentWidgetObjectDetailsRepository.Create(previewName, uiInfo.ConfigurationItem)
				: this.contentWidgetObjectDetailsRepository.Create(previewName, uiInfo.ServiceId);

			this.layoutGeneratorService.GeneratePreviewLayout(uiInfo, detailsRecord.Id);
			objectInfoList.Add(ObjectType.Preview, new ObjectInfo
			{
				Id = detailsRecord.ContentWidgetBase.Id,
				ObjectId = detailsRecord.Id,
				EntityClassName = "PDRContentWidgetClassBase",
				DisplayName = configType
			});
		}

		/// <summary>
		/// Returns the list view's ContentWidgetBase id. For CI entities, the classification
		/// definition passed to the view is either the request's DataDefinition (new query) or the
		/// class name stored for the existing query; for services it stays null.
		/// </summary>
		private Guid GenerateDataQueryAndDatasetView(GenerateUiInfo uiInfo, bool isCi, IDictionary<ObjectType, ObjectInfo> objectInfoList)
		{
			Guid dataQueryId;
			string classificationDefinition = null;
			
			if (uiInfo.DataQueryType == "new")
			{
				if (isCi)
				{
					classificationDefinition = uiInfo.DataDefinition;
					var objectInfo = this.dataQueryService.Create(uiInfo.Name, classificationDefinition);
					objectInfoList.Add(ObjectType.DataQuery, objectInfo);
				}
				else
				{
					// The service's list operation supplies the id the new query is built on,
					// together with the requested SubCollection.
					var listOperation = ServiceUtils.GetListOperation(this.serviceManager.GetService(uiInfo.ServiceId), null);
					var objectInfo = this.dataQueryService.Create(uiInfo.Name, listOperation.Id, uiInfo.SubCollection);
					objectInfoList.Add(ObjectType.DataQuery, objectInfo);
				}

				// The new query's id is read back from the ObjectInfo just added, so both branches
				// above must add a DataQuery entry.
				dataQueryId = objectInfoList[ObjectType.DataQuery].Id;
			}
			else
			{
				// Any DataQueryType other than "new" reuses DataQueryId, and no DataQuery object
				// is added to the result.
				dataQueryId = uiInfo.DataQueryId;
				if (isCi)
				{
					classificationDefinition = this.dataQueryRepository.GetClassNameById(dataQueryId);
				}
			}
			var datasetName = this.schemaService.GetEntityStructure("PDRContentWidgetTypeList").Title;
			var viewName = $"{uiInfo.Name} {datasetName}";
			// ConfigurationItem is passed only for CI entities; services get null.
			var view = this.contentWidgetListRepository.Create(viewName, dataQueryId, isCi ? uiInfo.ConfigurationItem : null, classificationDefinition);
			var datasetViewId = view.ContentWidgetBase.Id;

			objectInfoList.Add(ObjectType.DatasetView, new ObjectInfo
			{
				Id = datasetViewId,
				EntityClassName = "PDRContentWidgetClassBase",
				ObjectId = view.Id,
				DisplayName = datasetName
			});
			return datasetViewId;
		}
	}
}
