namespace Valnonex.Pandora.BizLogic.ContentWidget.LayoutGenerator
{
    /// <summary>Whether a grid row or cell takes the free space (Flex) or only its content's size (FixedSize).</summary>
    public enum LayoutGridFlex
    {
        Flex,
        FixedSize
    }
}
