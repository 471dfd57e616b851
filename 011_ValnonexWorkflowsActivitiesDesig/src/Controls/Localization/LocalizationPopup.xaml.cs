/*
 * Shows a modal dialog for editing per-locale texts. EditLocalizations picks the starting
 * language, builds a LocalizationPopupViewModel over the given locales and texts, and attaches it
 * once the window has loaded. The OK handler runs the view model's save command and returns true
 * only if saving finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;

namespace Valnonex.Workflows.Activities.Design.Controls.Localization
{
    public partial class LocalizationPopup : EditorWindow
    {
        public LocalizationPopup()
        {
            InitializeComponent();
        }

        public LocalizationPopupViewModel ViewModel
        {
            get { return this.DataContext as LocalizationPopupViewModel; }
            set { this.DataContext = value; }
        }

        public static bool EditLocalizations(IEnumerable<int> supportedLocales, IDictionary<int, string> localizations, int defaultLanguage)
        {
            var supportedLocalesArray = supportedLocales.ToArray();
            // Falls back to the first supported locale when the default isn't supported, e.g.
            // supported {1033, 1031} with default 1036 selects 1033; an empty locale list throws
            // here.
            var selectedLanguage = Array.IndexOf(supportedLocalesArray, defaultLanguage) >= 0 ? defaultLanguage : supportedLocalesArray[0];
            var popup = new LocalizationPopup();
            var viewModel = new LocalizationPopupViewModel(supportedLocalesArray, localizations)
            {
                SelectedCulture = selectedLanguage,
                DefaultLanguage = selectedLanguage,
            };
            // The view model is attached and its images loaded only after the window has loaded.
            popup.Loaded += (sender, args) =>
            {
                popup.ViewModel = viewModel;
                popup.ViewModel.LoadImages();
            };
            // A null dialog result counts as cancelled.
            return popup.ShowDialog() ?? false;
        }

        /// <summary>
        /// Saving validates the texts; the dialog closes as confirmed only when the save went
        /// through, otherwise it stays open showing the error.
        /// </summary>
        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveCommand.Execute(null);
            if (ViewModel.SaveDataFinished)
            {
                DialogResult = true;
            }
        }
    }
}
