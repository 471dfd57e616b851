using System;
using Valnonex.Pandora.Persistence.Contracts.Entities;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored document template widgets (PDRContentWidgetTypeEmail).</summary>
    public interface IContentWidgetDocumentTemplateRepository
    {
        /// <summary>The document template widget with the object ID (RecordNotFoundException when there is none).</summary>
        ContentWidgetDocumentTemplateRecord GetById(Guid id);
    }
}
