using System;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Creates dialogs (type PDRContentWidgetTypeDialog); the widget behaviours on save give them their template.</summary>
    public class ContentWidgetDialogRepository : IContentWidgetDialogRepository
    {
        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;

        public ContentWidgetDialogRepository(IGenericRecordRepositoryProvider recordRepositoryProvider)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
        }

        public ContentWidgetDialogRecord Create(string name, string configurationItem) => Create(name, f => f.Entity = configurationItem);

        public ContentWidgetDialogRecord Create(string name, Guid serviceId) => Create(name, f => f.Service = serviceId);

        private ContentWidgetDialogRecord Create(string name, Action<ContentWidgetDialogFragment> source)
        {
            var repository = _recordRepositoryProvider.GetRepository<ContentWidgetDialogRecord>("PDRContentWidgetTypeDialog");
            var record = repository.GetNewRecord();
            record.ContentWidgetBase.Name = name;
            source(record.ContentWidgetDialog);
            repository.Add(record);
            return record;
        }
    }
}
