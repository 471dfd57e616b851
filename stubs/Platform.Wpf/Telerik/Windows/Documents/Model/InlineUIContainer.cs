// Stand-in for the Telerik UI for WPF library.
using System.Windows;
namespace Telerik.Windows.Documents.Model
{
    public class InlineUIContainer : Inline
    {
        public InlineUIContainer()
        {
        }

        public InlineUIContainer(UIElement uiElement, Size size)
        {
            UiElement = uiElement;
            Width = size.Width;
            Height = size.Height;
        }

        public UIElement UiElement { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public virtual InlineUIContainer CreateNewElementInstance() => new InlineUIContainer();

        public virtual void CopyPropertiesFrom(DocumentElement fromElement)
        {
            if (fromElement is InlineUIContainer other)
            {
                UiElement = other.UiElement;
                Width = other.Width;
                Height = other.Height;
            }
        }
    }
}
