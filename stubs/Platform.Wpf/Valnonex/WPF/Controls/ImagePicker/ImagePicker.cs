// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System.Windows;
using System.Windows.Controls;
using Valnonex.Services.Client.ResourceManagement;
namespace Valnonex.WPF.Controls.ImagePicker
{
    /// <summary>Lets the user pick an image file name from the provider's images.</summary>
    public class ImagePicker : Control
    {
        public static readonly DependencyProperty SelectedImageProperty = DependencyProperty.Register(nameof(SelectedImage), typeof(string), typeof(ImagePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string SelectedImage { get => (string)GetValue(SelectedImageProperty); set => SetValue(SelectedImageProperty, value); }

        public IImageResourceProvider ImagesProvider { get; set; }
    }
}
