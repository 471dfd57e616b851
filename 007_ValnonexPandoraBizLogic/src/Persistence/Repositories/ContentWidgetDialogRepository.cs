/*
 * Binds the shared dialog-creating logic to the dialog type table, so Create here makes dialog
 * records; it adds no behaviour of its own.
 */
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Creates dialogs (type PDRContentWidgetTypeDialog).</summary>
    public class ContentWidgetDialogRepository : ContentWidgetDialogBaseRepository<ContentWidgetDialogRecord>, IContentWidgetDialogRepository
    {
        public ContentWidgetDialogRepository(IGenericRecordRepositoryProvider recordRepositoryProvider) : base(recordRepositoryProvider, "PDRContentWidgetTypeDialog")
        {
        }
    }
}
