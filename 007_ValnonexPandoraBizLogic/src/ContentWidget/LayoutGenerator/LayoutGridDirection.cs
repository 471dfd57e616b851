namespace Valnonex.Pandora.BizLogic.ContentWidget.LayoutGenerator
{
    /// <summary>How the children of a grid cell are laid out.</summary>
    public enum LayoutGridDirection
    {
        None,
        Horizontal,
        Vertical
    }
}
