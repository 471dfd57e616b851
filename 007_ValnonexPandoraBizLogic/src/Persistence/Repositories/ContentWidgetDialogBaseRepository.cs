/*
 * Creates one new widget record in a type table fixed by the subclass, names it and sets one field
 * of its dialog fragment. Both public overloads pass a setter to the private Create: one sets the
 * configuration item and the other the service ID. The private Create then fetches the repository,
 * gets a new record, fills it and adds it.
 */
using System;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Creates widgets of a dialog-like type (dialogs, previews); the widget behaviours on save give them their template.</summary>
    public abstract class ContentWidgetDialogBaseRepository<TRecord> where TRecord : ContentWidgetDialogBaseRecord
    {
        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;
        private readonly string _typeName;

        protected ContentWidgetDialogBaseRepository(IGenericRecordRepositoryProvider recordRepositoryProvider, string typeName)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
            _typeName = typeName;
        }

        public TRecord Create(string name, string configurationItem) => Create(name, f => f.Entity = configurationItem);

        public TRecord Create(string name, Guid serviceId) => Create(name, f => f.Service = serviceId);

        /// <summary>
        /// The setter runs after the name is set and before Add, so the record is added with its
        /// dialog field already filled.
        /// </summary>
        private TRecord Create(string name, Action<ContentWidgetDialogFragment> source)
        {
            var repository = _recordRepositoryProvider.GetRepository<TRecord>(_typeName);
            var record = repository.GetNewRecord();
            record.ContentWidgetBase.Name = name;
            source(record.ContentWidgetDialog);
            repository.Add(record);
            return record;
        }
    }
}
