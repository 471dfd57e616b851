/*
 * Binds the shared dialog-creating logic to the object-details type table, so Create here makes
 * preview records with a name and either a configuration item or a service.
 */
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Creates previews (type PDRContentWidgetTypeObjectDetails).</summary>
    public class ContentWidgetObjectDetailsRepository : ContentWidgetDialogBaseRepository<ContentWidgetObjectDetailsRecord>, IContentWidgetObjectDetailsRepository
    {
        public ContentWidgetObjectDetailsRepository(IGenericRecordRepositoryProvider recordRepositoryProvider) : base(recordRepositoryProvider, "PDRContentWidgetTypeObjectDetails")
        {
        }
    }
}
