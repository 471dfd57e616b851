/*
 * View model for a popup that edits one text in several locales. It edits, in place, the
 * localizations dictionary it is given, so the caller sees every change. Setting SelectedCulture
 * loads that locale's text into SelectedText, and setting SelectedText writes it straight back.
 * LoadImages asks the server for culture info and queues a flag icon download for each supported
 * LCID. Saving succeeds only when the default language has non-blank text, and then it raises
 * SaveDataFinished.
 */
#region

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

using Valnonex.WPF.Controls;
using Valnonex.WPF.Controls.Commands;
using Valnonex.Services.Client;
using Valnonex.Services.Client.ResourceManagement;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Clients;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;

#endregion

namespace Valnonex.Workflows.Activities.Design.Controls.Localization
{
    public class LocalizationPopupViewModel : ViewModelBase
    {
        #region Fields

        private readonly int[] _locales;
        private readonly IDictionary<int, string> _localizations;
        private int _selectedLocale;
        private string _selectedText;
        private readonly IImageResourceProvider _imageResourceProvider;
        private int _defaultLanguage;
        private readonly DelegateCommand _saveCommand;

        #endregion

        #region Properties

        #region Language dropfdown

        public RemoteResourceCollection<ImageResourceItem> Images { get; private set; }

        public Dictionary<int, ImageResourceItem> SupportedCulturesWithImages { get; set; }
        #endregion Language dropfdown

        #endregion

        #region Constructor

        public LocalizationPopupViewModel(int[] locales, IDictionary<int, string> localizations)
        {
            _saveCommand = new DelegateCommand(OnSaveExecute, OnSaveCanExecute);
            _locales = locales;
            _localizations = localizations;

            var serviceFactory = ServiceFactoryManager.Instance;
            // Icons are fetched from the server's Icons/24x24 folder into the local image folder.
            _imageResourceProvider = new RemoteImagesProvider(
                new DownloadResourceVisitor(serviceFactory),
                 serviceFactory)
            {
                ServerFolder = "Icons/24x24",
                LocalFolder = LocalPathProvider.Instance.GetImageLocalPath(string.Empty)
            };
            Images = new RemoteResourceCollection<ImageResourceItem>(_imageResourceProvider);

            SupportedCulturesWithImages = new Dictionary<int, ImageResourceItem>();
        }

        #endregion

        #region Commands

        public ICommand SaveCommand
        {
            get { return _saveCommand; }
        }

        #endregion

        #region Public Properties

        public IDictionary<int, string> Localizations
        {
            get { return _localizations; }
        }

        public IEnumerable<int> SupportedCultures
        {
            get { return _locales; }
        }

        public int SelectedCulture
        {
            get { return _selectedLocale; }
            set
            {
                _selectedLocale = value;
                // A locale with no entry shows an empty string without adding a key. Example:
                // {1033: "Save"} with 1031 selected shows "" and leaves the dictionary unchanged.
                _selectedText = _localizations.ContainsKey(_selectedLocale) ? _localizations[_selectedLocale] : string.Empty;

                // The field was set directly, bypassing the SelectedText setter, which would write
                // back into the dictionary, so the change is announced here.
                RaisePropertyChanged(() => SelectedText);
                RaisePropertyChanged(() => SelectedCulture);
            }
        }

        public string SelectedText
        {
            get { return _selectedText; }
            set
            {
                _selectedText = value;
                // Every edit is stored immediately under the current locale, and clearing the text
                // stores an empty string.
                _localizations[_selectedLocale] = _selectedText;

                RaisePropertyChanged(() => SelectedText);
                RaisePropertyChanged(() => Localizations);
            }
        }

        public int DefaultLanguage
        {
            get { return _defaultLanguage; }
            set
            {
                _defaultLanguage = value;
                RaisePropertyChanged(() => DefaultLanguage);
            }
        }

        /// <summary>
        /// Always false, so the text is treated as plain text.
        /// </summary>
        public bool IsHtml
        {
            get { return false; }
        }

        #endregion

        #region Serive calls
        public void LoadImages()
        {
            // This client is used only for the culture lookup, so an empty Guid is passed.
            VisualizationStepClient visStepClient = new VisualizationStepClient(System.Guid.Empty);
            var result = visStepClient.GetSupportedCultures(SupportedCultures.ToArray());
            // If the lookup fails, no images are added and SupportedCulturesWithImages stays
            // empty.
            if (!result.IsValid)
            {
                return;
            }

            foreach (var lcid in SupportedCultures)
            {
                var info = result.IsValid ? result.Result.FirstOrDefault(item => item.LCID == lcid) : null;

                // Example: an Image value of "de.png" gives "Icons/24x24/de.png". A culture with
                // no info or no image falls back to the white flag.
                var address = (info != null && !string.IsNullOrEmpty(info.Image))
                        ? string.Format("Icons/24x24/{0}", info.Image)
                        : "Icons/24x24/flag_white.png";

                // The local file name reuses the server-relative address under the local image
                // folder, so local copies mirror the server layout.
                var sci = new ImageResourceItem
                {
                    Address = address,
                    FileName = Path.Combine(_imageResourceProvider.LocalFolder, address),
                };

                SupportedCulturesWithImages.Add(lcid, sci);
                Images.Add(sci);
            }

            // Re-Start the download (now in the correct folders)
            Images.ScheduleDownload();
        }
        #endregion Service calls
        protected virtual void OnSaveExecute(object obj)
        {
            var errorVisitor = new ErrorMessageVisitor();
            var isValid = Validate(errorVisitor);

            if (!isValid)
            {
                // On failure the visitor's collected messages become the error, and
                // SaveDataFinished stays unchanged.
                SetError(errorVisitor.ToString());
            }
            else
            {
                // The private setter is raised by name so a bound view can react to a successful
                // save.
                SaveDataFinished = true;
                RaisePropertyChanged("SaveDataFinished");
            }
        }

        public bool SaveDataFinished { get; private set; }

        protected virtual bool OnSaveCanExecute(object obj)
        {
            // A read-only popup never enables Save, whatever the validation result.
            if (IsReadOnly) return false;
            // Full validation runs each time the command state is queried. Its side effect of
            // writing SelectedText into the dictionary happens then too.
            return Validate(new ErrorMessageVisitor());
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            try
            {
                // The text being edited is written into the dictionary first, so the check below
                // sees it.
                _localizations[SelectedCulture] = SelectedText;

                var msgDefault = false;

                // A missing key, or text that trims to empty, is an error. Example: default 1033
                // with {1033: "  "} yields Resources.RequiredValue.
                if (!_localizations.ContainsKey(_defaultLanguage))
                {
                    msgDefault = true;
                }
                else
                {
                    if (string.IsNullOrEmpty(_localizations[_defaultLanguage].Trim()))
                    {
                        msgDefault = true;
                    }
                }

                if (msgDefault)
                {
                    ErrorMessage = Resources.RequiredValue;
                }
            }
            catch (System.InvalidOperationException ex)
            {
                // The exception's message is reported as the validation error.
                ErrorMessage = ex.Message;
            }
            finally
            {
                // Runs even after an exception, so the visitor always collects this view model's
                // error state.
                errorMessageVisitor.Accept(this);
            }
        }
    }
}
