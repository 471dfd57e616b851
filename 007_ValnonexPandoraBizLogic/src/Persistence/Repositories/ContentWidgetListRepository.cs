/*
 * Creates a list widget record over a data query. It stores the name, query ID, configuration item
 * and classification definition, then adds the record to the list type's repository and returns
 * it.
 */
using System;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Creates lists (dataset views, type PDRContentWidgetTypeList) over a data query; the widget behaviours on save give them their template.</summary>
    public class ContentWidgetListRepository : IContentWidgetListRepository
    {
        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;

        public ContentWidgetListRepository(IGenericRecordRepositoryProvider recordRepositoryProvider)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
        }

        public ContentWidgetListRecord Create(string name, Guid dataQueryId, string configurationItem, string classificationDefinition)
        {
            var repository = _recordRepositoryProvider.GetRepository<ContentWidgetListRecord>("PDRContentWidgetTypeList");
            var record = repository.GetNewRecord();
            record.ContentWidgetBase.Name = name;
            record.ContentWidgetList.DataQuery = dataQueryId;
            // The configuration item is stored as SchemaTypes, which ContentWidgetRepository
            // splits on commas into entity names; the classification definition is stored as
            // EntityClass.
            record.ContentWidgetList.SchemaTypes = configurationItem;
            record.ContentWidgetList.EntityClass = classificationDefinition;
            // the new list opens in its grid view
            record.ContentWidgetList.GridViewEnabled = true;
            // DefaultView stores the enum's integer value. It matches the GridViewEnabled flag set
            // just above, so the default view is one that is switched on.
            record.ContentWidgetList.DefaultView = (int)ContentWidgetType.Grid;
            repository.Add(record);
            return record;
        }
    }
}
