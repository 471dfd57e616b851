using System;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Creates previews (type PDRContentWidgetTypeObjectDetails); the widget behaviours on save give them their template.</summary>
    public class ContentWidgetObjectDetailsRepository : IContentWidgetObjectDetailsRepository
    {
        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;

        public ContentWidgetObjectDetailsRepository(IGenericRecordRepositoryProvider recordRepositoryProvider)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
        }

        public ContentWidgetObjectDetailsRecord Create(string name, string configurationItem) => Create(name, f => f.Entity = configurationItem);

        public ContentWidgetObjectDetailsRecord Create(string name, Guid serviceId) => Create(name, f => f.Service = serviceId);

        private ContentWidgetObjectDetailsRecord Create(string name, Action<ContentWidgetDialogFragment> source)
        {
            var repository = _recordRepositoryProvider.GetRepository<ContentWidgetObjectDetailsRecord>("PDRContentWidgetTypeObjectDetails");
            var record = repository.GetNewRecord();
            record.ContentWidgetBase.Name = name;
            source(record.ContentWidgetDialog);
            repository.Add(record);
            return record;
        }
    }
}
