/*
 * Modal window for editing text through a TextEditorViewModel. When the window loads, it copies
 * the view model's read-only flag onto the document control, and its button closes the window with
 * a true dialog result.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Text;
using System.Windows;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Text
{
    /// <summary>
    /// Interaction logic for TextEditor.xaml
    /// </summary>
    public partial class TextEditor : EditorWindow
    {
        public TextEditor()
        {
            InitializeComponent();
        }

        public TextEditor( TextEditorViewModel viewModel )
        {
            InitializeComponent( );
            ViewModel = viewModel;

            Loaded += TextEditor_Loaded;
        }

        private void TextEditor_Loaded( object sender, RoutedEventArgs e )
        {
            // The flag is applied once at load, so later changes to IsReadOnly are not reflected
            // here.
            EditorDocument.IsReadOnly = ViewModel.IsReadOnly;
        }

        private void Button_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = true;
        }

        public TextEditorViewModel ViewModel
        {
            // This direct cast throws if DataContext holds another type, while a null DataContext
            // yields null.
            get { return ( TextEditorViewModel )DataContext; }
            set { DataContext = value; }
        }
    }
}
