using System.Windows;
using Telerik.Windows.Documents.Model;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor
{
    /// <summary>
    /// Inline UI container (a placeholder label) that survives copy and paste: the copy gets the
    /// same element and size instead of an empty container.
    /// </summary>
    public class CopyableInlineUIContainer : InlineUIContainer
    {
        public CopyableInlineUIContainer()
        {
        }

        public CopyableInlineUIContainer(UIElement uiElement, Size size)
            : base(uiElement, size)
        {
        }

        public override InlineUIContainer CreateNewElementInstance()
        {
            return new CopyableInlineUIContainer();
        }
    }

    /// <summary>
    /// The container in a dynamic table's data row; its label's Tag holds "TableID_" plus the
    /// table id, which identifies the table when the document has no table tags.
    /// </summary>
    public class DynamicCellInlineUIContainer : CopyableInlineUIContainer
    {
        public DynamicCellInlineUIContainer()
        {
        }

        public DynamicCellInlineUIContainer(UIElement uiElement, Size size)
            : base(uiElement, size)
        {
        }

        public override InlineUIContainer CreateNewElementInstance()
        {
            return new DynamicCellInlineUIContainer();
        }
    }

    public class DynamicTableNotFoundException : System.Exception
    {
        public DynamicTableNotFoundException(string message)
            : base(message)
        {
        }
    }
}
