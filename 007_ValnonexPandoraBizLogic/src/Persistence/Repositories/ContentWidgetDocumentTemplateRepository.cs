/*
 * Loads one document template record by ID from the email type table. When the repository returns
 * null, it throws a RecordNotFoundException naming that table and the ID.
 */
using System;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    public class ContentWidgetDocumentTemplateRepository : IContentWidgetDocumentTemplateRepository
    {
        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;

        public ContentWidgetDocumentTemplateRepository(IGenericRecordRepositoryProvider recordRepositoryProvider)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
        }

        /// <summary>
        /// Nothing is cached, so each call fetches the repository and the record anew.
        /// </summary>
        public ContentWidgetDocumentTemplateRecord GetById(Guid id) =>
            _recordRepositoryProvider.GetRepository<ContentWidgetDocumentTemplateRecord>("PDRContentWidgetTypeEmail").Get(id)
            ?? throw new RecordNotFoundException("PDRContentWidgetTypeEmail", id);
    }
}
