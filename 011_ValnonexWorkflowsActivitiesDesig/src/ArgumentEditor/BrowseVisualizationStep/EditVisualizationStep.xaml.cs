/*
 * A modal dialog for editing a localized visualization step. EditVisualStep opens it over a given
 * view model, and the caller gets that view model back only when the user confirms with OK. The
 * view model is kept as the window's DataContext rather than in a separate field. The image picker
 * gets its remote images provider once the window has loaded, built from the shared service
 * factory.
 */
using System.Windows;
using Valnonex.Services.Client;
using Valnonex.WPF.Controls;
using Valnonex.WPF.Controls.ImagePicker;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.VisualizationStep;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseVisualizationStep
{
    /// <summary>
    /// Interaction logic for EditVisualizationStep.xaml
    /// </summary>
    public partial class EditVisualizationStep : EditorWindow
    {
        public EditVisualizationStep()
        {
            // The factory is captured before InitializeComponent and reused by the Loaded handler
            // below.
            var serviceFactory = ServiceFactoryManager.Instance;
            this.InitializeComponent();
            this.Loaded += (e, a) =>
                {
                    this.ImagePicker.ImagesProvider = new RemoteImagesProvider(new Valnonex.Services.Client.ResourceManagement.DownloadResourceVisitor(serviceFactory), serviceFactory);
                };
        }

        public LocalizedVisualizationStep ViewModel
        {
            get
            {
                return this.DataContext as LocalizedVisualizationStep;
            }

            set
            {
                // A null assignment is ignored, so the previous DataContext stays in place.
                if (value != null)
                {
                    this.DataContext = value;
                }
            }
        }

        public string LocalFolder
        {
            get { return LocalPathProvider.Instance.GetImageLocalPath(string.Empty); }
        }

        public static LocalizedVisualizationStep EditVisualStep(LocalizedVisualizationStep value)
        {
            var editor = new EditVisualizationStep { ViewModel = value };
            var result = editor.ShowDialog();

            // ShowDialog yields null or false when the window closes without OK, and both map to
            // null here; on OK the same instance that was passed in is returned.
            return result.HasValue && result.Value ? editor.ViewModel : null;
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a modal window closes it and makes ShowDialog return
            // true.
            this.DialogResult = true;
        }
    }
}
