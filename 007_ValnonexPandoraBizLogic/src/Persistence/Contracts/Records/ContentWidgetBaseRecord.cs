namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Common part of every content widget record (PDRContentWidgetClassBase).</summary>
    public abstract class ContentWidgetBaseRecord : PandoraRecord
    {
        public ContentWidgetFragment ContentWidgetBase => Adapter?.GetFragment<ContentWidgetFragment>();
    }

    /// <summary>Common part of the dialog-like content widget records (PDRContentWidgetClassDialog).</summary>
    public abstract class ContentWidgetDialogBaseRecord : ContentWidgetBaseRecord
    {
        public ContentWidgetDialogFragment ContentWidgetDialog => Adapter?.GetFragment<ContentWidgetDialogFragment>();
    }
}
