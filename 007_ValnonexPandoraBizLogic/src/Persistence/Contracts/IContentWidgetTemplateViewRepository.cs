namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored views of content widget templates (PDRContentWidgetTemplateView).</summary>
    public interface IContentWidgetTemplateViewRepository
    {
        void UpdateViews(UpdateTemplateInfo updateInfo);
    }
}
