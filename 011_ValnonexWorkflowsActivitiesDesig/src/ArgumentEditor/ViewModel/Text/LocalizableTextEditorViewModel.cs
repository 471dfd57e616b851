/*
 * Backs a property editor for an activity text argument that can hold one text per culture, keyed
 * by LCID, with rich HTML and dynamic tables. GetLocalizations loads the stored resource through a
 * LocalizationClient, or only the descriptor value when the argument is not localizable, then
 * fills the culture list with icons and deserializes each text. SelectedCulture and HtmlSource
 * then swap the shown text and write it back into the shared _localizations dictionary, keeping
 * the embedded PlaceHolderRichEditorViewModel in step. On save, an empty default-language text is
 * filled from another culture, dynamic tables are serialized back into the texts, and the
 * descriptor and the remote resource are updated. Placeholder variables are then registered in the
 * activity's InternalArguments dictionary. Validation stays off until GetLocalizations has run to
 * its end.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Clients;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.View;
using Valnonex.Common;
using Valnonex.Common.Html;
using Valnonex.Services.Client;
using Valnonex.Services.Client.ResourceManagement;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel;
using Valnonex.WPF.Controls;
using DynamicTable = Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.DynamicTable;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Text
{
    /// <summary>
    /// LocalizableTextEditorViewModel
    /// </summary>
    public class LocalizableTextEditorViewModel : ContentViewModel
    {
        /// <summary>
        /// The localization text editor arguments
        /// </summary>
        private readonly LocalizationTextEditorArgumentsAttribute _arguments;
        /// <summary>
        /// The workflow model manager
        /// </summary>
        private readonly WorkflowModelManager _workflowModelManager = new WorkflowModelManager();
        /// <summary>
        /// Descriptor that supplies the initial text and is rewritten with processed HTML and plain
        /// text on validate and save.
        /// </summary>
        private readonly ResourceDescriptor _resDescriptor;
        /// <summary>
        /// Starts true so OnValidate does nothing past the base call until GetLocalizations
        /// finishes; the early return on a failed fetch leaves it true.
        /// </summary>
        private bool _skipValidation = true;
        private readonly LocalizationClient _client;
        /// <summary>
        /// Resource set by GetLocalizations; UpdateLocalizations writes its entity and per-culture
        /// entries back, so it must be loaded before a localized save.
        /// </summary>
        private LocalizedResource<StringResource, StringResourceLocalization> _xamlLocalization;
        private ObservableCollection<int> _supportedCultures;

        /// <summary>
        /// The localizations
        /// </summary>
        private IDictionary<int, string> _localizations;

        /// <summary>
        /// LCID whose text is shown; it is 0 until a culture is selected, which the HtmlSource
        /// setter treats as no culture unless 0 is also the default.
        /// </summary>
        private int _selectedCulture;
        private ObservableCollection<PlaceHolderItem> _placeHolderItems;
        private ModelItem _activityModelItem;
        private  PropertyValue _propertyValue;
        /// <summary>
        /// HtmlSource
        /// </summary>
        private string _htmlSource;
        private PlaceHolderRichEditorViewModel _placeHolderViewModel;
        /// <summary>
        /// When true, OnSaveExecute rebuilds InternalArguments only for an HTML editor passed with
        /// text.
        /// </summary>
        private bool _skipInternalArgumentsProcessing;
        public RemoteResourceCollection<ImageResourceItem> Images { get; private set; }
        private IImageResourceProvider _imageResourceProvider;
      
        /// <summary>
        /// Maps each supported LCID to its icon item; Add throws if an LCID repeats, including when
        /// GetLocalizations runs a second time.
        /// </summary>
        public Dictionary<int, ImageResourceItem> SupportedCulturesWithImages { get; set; }
        /// <summary>
        /// LCID of the default culture taken from the server headers; it stays 0 when none is
        /// marked default and keys the entry that feeds the descriptor value.
        /// </summary>
        private int _defaultLanguage;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizableTextEditorViewModel" /> class.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <param name="resDescriptor">The resource descriptor.</param>
        /// <param name="componentID"></param>
        public LocalizableTextEditorViewModel(
            LocalizationTextEditorArgumentsAttribute arguments,
            ResourceDescriptor resDescriptor,
            Guid componentID,
            ModelItem activityModelItem,
            PropertyValue propertyValue,
            bool isReadOnly,
            bool skipInternalArgumentsProcessing)
        {
            _activityModelItem = activityModelItem;
            _arguments = arguments;
            _resDescriptor = resDescriptor;
            // IsHtml is copied onto the descriptor before the rich editor view model receives it
            // below.
            _resDescriptor.IsHtml = arguments.IsHtml;
            IsReadOnly = isReadOnly;
            _skipInternalArgumentsProcessing = skipInternalArgumentsProcessing;
            // A descriptor without a key gets a fresh one here, before the client is built,
            // because the client is addressed by the key string.
            if (_resDescriptor.Key == Guid.Empty)
            {
                _resDescriptor.Key = Guid.NewGuid();
            }
            // The client is tied to this component and resource key, and every later fetch and
            // update goes through it.
            _client = new LocalizationClient(componentID, _resDescriptor.Key.ToString());
            PropertyValue = propertyValue;
            // MaxLength reads _arguments, which is why _arguments is assigned above before this
            // call.
            PlaceHolderViewModel = new PlaceHolderRichEditorViewModel(
                PropertyValue,
                activityModelItem,
                ArgumentDirection.InOut,
                MaxLength,
                arguments.Prefix,
                _arguments.IsMultiline,
                _arguments.IsHtml,
                _resDescriptor);
            PlaceHolderViewModel.IsReadOnly = IsReadOnly;
            // Stays empty until GetLocalizations adds the cultures returned by the server.
            _supportedCultures = new ObservableCollection<int>();

            IServiceFactoryProvider serviceProvider =
                Services.ServiceFactoryManager.Instance;
            // Icons come from the server folder set below into the local image path;
            // GetLocalizations builds every icon address under the same server folder.
            _imageResourceProvider = new RemoteImagesProvider(new DownloadResourceVisitor(serviceProvider),serviceProvider);
            _imageResourceProvider.ServerFolder = "Icons/24x24";
            _imageResourceProvider.LocalFolder = LocalPathProvider.Instance.GetImageLocalPath(string.Empty);
            Images = new RemoteResourceCollection<ImageResourceItem>(_imageResourceProvider);
            SupportedCulturesWithImages = new Dictionary<int, ImageResourceItem>();
        }

        public PlaceHolderRichEditorViewModel PlaceHolderViewModel
        {
            get { return _placeHolderViewModel; }
            set
            {
                _placeHolderViewModel = value;
                RaisePropertyChanged(() => PlaceHolderViewModel);
            }
        }

        /// <summary>
        /// Gets or sets the HTML source.
        /// </summary>
        /// <value>The HTML source.</value>
        public string HtmlSource
        {
            get { return _htmlSource; }
            set
            {
                if (_htmlSource != value)
                {
                    _htmlSource = value;
                    // Edits are written back to the dictionary once a culture is selected (greater
                    // than 0) or when the selected culture is the default language; otherwise they
                    // stay in _htmlSource alone.
                    if (_localizations != null && (_selectedCulture > 0 || _selectedCulture == _defaultLanguage))
                    {
                        _localizations[_selectedCulture] = _htmlSource;
                    }

                    // The rich editor receives the new text whether or not it was stored in the
                    // dictionary.
                    PlaceHolderViewModel.HtmlSource = _htmlSource;

                    RaisePropertyChanged(() => HtmlSource);
                    // Localizations is raised too because the entry of the selected culture may
                    // have just changed.
                    RaisePropertyChanged(() => Localizations);
                }
            }
        }

        public ObservableCollection<PlaceHolderItem> PlaceHolderItems
        {
            get
            {
                return _placeHolderItems;
            }

            set
            {
                _placeHolderItems = value;
                RaisePropertyChanged(() => PlaceHolderItems);
            }
        }

        /// <summary>
        /// Gets the max length.
        /// </summary>
        /// <value>The max length.</value>
        public int MaxLength 
        { 
            get { return _arguments != null ? _arguments.MaxLength : 0; } 
        }

        /// <summary>
        /// Gets a value indicating whether this instance is localizable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is localizable; otherwise, <c>false</c>.
        /// </value>
        public bool IsLocalizable 
        { 
            get { return _arguments != null && _arguments.IsLocalizable; } 
        }

        public bool IsMultiline
        {
            get { return _arguments != null && _arguments.IsMultiline; }
        }

        /// <summary>
        /// Gets a value indicating whether [allow formatting].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow formatting]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowFormatting 
        { 
            get { return _arguments != null && _arguments.AllowFormatting; } 
        }

        public string AttributeName 
        {
            get
            {
                return _arguments != null ? _arguments.AttributeName : string.Empty;
            }
        }
 
        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        public ResourceDescriptor ResourceDescriptor 
        {
            get
            {
                return _resDescriptor;
            }
        }

        public ObservableCollection<int> SupportedCultures
        {
            get
            {
                return _supportedCultures;
            }
        }

        /// <summary>
        /// Gets the localizations.
        /// </summary>
        /// <value>The localizations.</value>
        public IDictionary<int, string> Localizations
        {
            get { return _localizations; }
        }

        public PropertyValue PropertyValue
        {
            get { return _propertyValue; }
            set
            {
                if (!ReferenceEquals(_propertyValue, value))
                {
                    _propertyValue = value;
                    RaisePropertyChanged(() => PropertyValue);
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected culture.
        /// </summary>
        /// <value>The selected culture.</value>
        public int SelectedCulture
        {
            get { return _selectedCulture; }
            set
            {
                _selectedCulture = value;
                if (_localizations != null)
                {
                    PlaceHolderViewModel.CurrentLocale = _selectedCulture;
                    // Assigns the field rather than HtmlSource, so switching culture loads text
                    // without writing anything back; a culture with no entry shows an empty string
                    // and no key is added.
                    _htmlSource = _localizations.ContainsKey(_selectedCulture) ? _localizations[_selectedCulture] : string.Empty;
                    PlaceHolderViewModel.HtmlSource = _htmlSource;
                }

                // These notifications go out even when _localizations is null and no text was
                // swapped.
                RaisePropertyChanged(() => SelectedCulture);
                RaisePropertyChanged(() => HtmlSource);
                RaisePropertyChanged(() => Localizations);

                // After each switch the row heights are refreshed and an empty message is passed
                // to ShowError; the delegate may be null, hence the conditional call.
                PlaceHolderViewModel.UpdateRowHeightsAfterLoad?.Invoke();
                PlaceHolderViewModel.ShowError(string.Empty);
            }
        }

        public ModelItem ActivityModelItem => _activityModelItem;

        public int DefaultLanguage
        {
            get { return _defaultLanguage; }
            set
            {
                _defaultLanguage = value;
                RaisePropertyChanged(() => DefaultLanguage);
            }
        }

        public bool IsHtml => _arguments.IsHtml;

        internal void GetLocalizations()
        {
            if (IsLocalizable)
            {
                // On a failed fetch the descriptor value is shown under DefaultLanguage,
                // _localizations stays null so saves take the non-localized path of
                // UpdateLocalizations, and _skipValidation stays true.
                ServiceResult<LocalizedResource<StringResource, StringResourceLocalization>> localizationResponse = _client.GetLocalization();
                if (!localizationResponse.IsValid)
                {
                    HtmlSource = PlaceHolderViewModel.DeserializeDynamicTablesFromLocale(DefaultLanguage, _resDescriptor.Value);
                    return;
                }
                _xamlLocalization = localizationResponse.Result;

                var languages = _xamlLocalization.ResourceLocalizations.SupportedCultures;
                if (languages != null)
                {
                    // Headers are requested for the returned cultures to find the default culture
                    // and each culture's icon.
                    var headerResponse = _client.GetSupportedCultures(languages.ToArray());
                    // The first header flagged default sets DefaultLanguage; with an invalid
                    // response or no default the earlier value, 0 on a first load, remains.
                    if (headerResponse.IsValid && headerResponse.Result.Any(item => item.IsDefault))
                    {
                        DefaultLanguage = headerResponse.Result.First(item => item.IsDefault).LCID;
                    }
                    foreach (int lcid in languages)
                    {
                        SupportedCultures.Add(lcid);

                        SupportedCultureInfo header = headerResponse.IsValid ? headerResponse.Result.FirstOrDefault(item => item.LCID == lcid) : null;
                        // A header with image name flag.png gives Icons/24x24/flag.png; a missing
                        // header or empty name falls back to the white flag icon.
                        var imageAddress = header != null && !string.IsNullOrEmpty(header.Image) ? $"Icons/24x24/{header.Image}" : "Icons/24x24/flag_white.png";
                        var imageItem = new ImageResourceItem
                        {
                            Address = imageAddress,
                            FileName = System.IO.Path.Combine(_imageResourceProvider.LocalFolder, imageAddress),
                        };
                        SupportedCulturesWithImages.Add(lcid, imageItem);
                        Images.Add(imageItem);
                    }
                }
                
                // Downloads are scheduled once, after every icon has been queued.
                Images.ScheduleDownload();

                // Texts keyed by culture LCID; ToDictionary throws if the server returns the same
                // culture twice.
                _localizations = _xamlLocalization.ResourceLocalizations.ToDictionary(it => it.Culture, it => it.Localization.Value);
                if (_localizations == null)
                {
                    _localizations = new Dictionary<int, string>();
                    _localizations[_defaultLanguage] = _resDescriptor.Value;
                }
                else if (!_localizations.ContainsKey(_defaultLanguage) ||
                         (_localizations.ContainsKey(_defaultLanguage) && string.IsNullOrEmpty(_localizations[_defaultLanguage])))
                {
                    // A missing or empty default entry is filled from the descriptor value; with
                    // entries {1031: empty, 1033: text} and default 1031, entry 1031 takes the
                    // descriptor value. This guarantees the default key exists for the read below
                    // and for UpdateLocalizations.
                    _localizations[_defaultLanguage] = _resDescriptor.Value;
                }
                // Each stored text is deserialized with its own LCID before any of them reaches
                // the editor.
                DeserialiseLoadedLocalizations();

                // The default text is shown first, then SelectedCulture sets the editor locale and
                // reloads that same entry from the dictionary.
                HtmlSource = _localizations[_defaultLanguage];
                SelectedCulture = _defaultLanguage;
            }
            else
            {
                // Without localization the descriptor value is the only text; it is deserialized
                // under DefaultLanguage, which is 0 unless set earlier.
                string xml = _resDescriptor.Value;
                string html = PlaceHolderViewModel.DeserializeDynamicTablesFromLocale(DefaultLanguage, xml);
                HtmlSource = html;
            }
            // Validation is enabled only once loading has finished.
            _skipValidation = false;
        }

        protected override void OnClearExecute(object obj)
        {
            if (ResourceDescriptor == null)
                return;
            // Going through the setter clears the editor and, when a culture is selected, stores
            // null for it; the loop below then blanks every entry.
            HtmlSource = null;
            if (_localizations != null)
            {
                // Keys are copied first because values are written while looping; entries are
                // blanked, not removed, so the culture list is unchanged.
                foreach (int key in _localizations.Keys.ToList())
                {
                    _localizations[key] = string.Empty;
                }
            }
            if (_resDescriptor != null)
            {
                _resDescriptor.PlainText = null;
                _resDescriptor.Value = null;
            }
        }

        protected override bool OnClearCanExecute(object obj)
        {
            if (IsReadOnly)
            {
                return false;
            }
            // Clear stays enabled while any culture entry exists, even if all entries are empty,
            // so after a localized clear it remains available.
            return !String.IsNullOrEmpty(HtmlSource) || ((_localizations != null) && (_localizations.Count > 0));
        }

        private void DeserialiseLoadedLocalizations()
        {
            // Keys are copied so each entry can be replaced by its deserialized form during the
            // loop.
            var keys = _localizations.Keys.ToList();
            foreach (int key in keys)
            {
                string localization = _localizations[key];
                string html = PlaceHolderViewModel.DeserializeDynamicTablesFromLocale(key, localization);
                _localizations[key] = html;
            }
        }

        internal void FillInternalVariables()
        {
            // The activity must expose an InternalArguments dictionary; without it this throws,
            // and OnSaveExecute stops before disposing the editor.
            ModelProperty internalArgumentsProperty = PlaceHolderViewModel.ActivityModelItem.Properties["InternalArguments"];
            if (internalArgumentsProperty == null || internalArgumentsProperty.Dictionary == null)
            {
                throw new Exception("The edited activity does not have 'InternalArguments' property of the IDictionary<string, InArgument> type");
            }

            // Clear previous items
            if (_arguments.Prefix != null)
            {
                // Every key starting with the prefix is removed first so variables no longer used
                // do not remain; with a null prefix nothing is removed, as StartsWith rejects
                // null.
                List<string> previousItems = internalArgumentsProperty.Dictionary.Keys
                                                .Select(item => item.ToString())
                                                .Where(item => item.StartsWith(_arguments.Prefix))
                                                .ToList();
                previousItems.ForEach(item => internalArgumentsProperty.Dictionary.Remove(item));
            }

            // Variables are collected from the texts of all cultures, not only the selected one.
            ObservableCollection<VariableItem> variables = PlaceHolderViewModel.GetPlaceHolderUsedVariables(_localizations);
          
            foreach (VariableItem variableItem in variables)
            {
                // The key is prefix plus variable name, so prefix Msg_ and variable Amount give
                // Msg_Amount; a name found twice keeps its first argument.
                InArgument valueObject = _workflowModelManager.GetInArgumentInstanceByVariable(variableItem.Name, variableItem.ReferenceItem.GetValueType());
                string key = _arguments.Prefix + variableItem.Name;
                // Add references of placeHolder used variables
                if (!internalArgumentsProperty.Dictionary.ContainsKey(key))
                {
                    internalArgumentsProperty.Dictionary.Add(key, valueObject);
                }
            }

            // add variables from dynamic tables
            List<string> queryExpressions = internalArgumentsProperty.Dictionary.Keys
                                                .Select(item => item.ToString())
                                                .Where(item => item.StartsWith(string.Format("{0}{1}", _arguments.Prefix, "WhereExpression")))
                                                .ToList();
            // Old query arguments, keyed as prefix plus WhereExpression, are dropped before the
            // tables add theirs again.
            queryExpressions.ForEach(item => internalArgumentsProperty.Dictionary.Remove(item));

            // Tables of every locale are walked; each where-parameter is stored under the table's
            // own ParametersPrefix plus its name, and the first table that uses a key keeps it.
            foreach (int key in PlaceHolderViewModel.DicDynamicTablesInLocales.Keys)
            {
                Dictionary<Guid, DynamicTableViewModel> tablesByLcid = PlaceHolderViewModel.DicDynamicTablesInLocales[key];
                foreach (Guid tableGuid in tablesByLcid.Keys)
                {
                    DynamicTableViewModel dynamicTable = tablesByLcid[tableGuid];
                    foreach (ObjectExpressionParameter expressionParam in dynamicTable.ObjectWhereExpression.Parameters)
                    {
                        InArgument valueObject = _workflowModelManager.GetInArgumentInstanceByVariable(expressionParam.VariableName, expressionParam.VariableType);
                        string queryArgument = string.Format("{0}{1}", 
                                                             dynamicTable.ObjectWhereExpression.ParametersPrefix, 
                                                             expressionParam.Name);

                        if (!internalArgumentsProperty.Dictionary.ContainsKey(queryArgument))
                        {
                            internalArgumentsProperty.Dictionary.Add(queryArgument, valueObject);
                        }
                    }
                }
            }
        }

        internal void UpdateLocalizations()
        {
            // A non-null _localizations means the localized load succeeded, so _xamlLocalization
            // is set and the default key exists.
            if (_localizations != null)
            {
                // The descriptor is set from the default text before
                // SerializeDynamicTablesByLocales appends table data to the dictionary texts.
                InitResourceDescriptorValue(_resDescriptor, IsLocalizable ? _localizations[_defaultLanguage] : _htmlSource);
                // The entity key and value are copied from the descriptor after it has been
                // processed.
                _xamlLocalization.Entity.Key = _resDescriptor.Key.ToString();
                _xamlLocalization.Entity.Value = _resDescriptor.Value;

                ResourceLocalizationCollection<StringResourceLocalization> localizations = _xamlLocalization.ResourceLocalizations;

                // Appends serialized tables to each culture text in the dictionary, so the loop
                // below sends texts with table data.
                SerializeDynamicTablesByLocales();

                foreach (int lcid in _localizations.Keys)
                {
	                // Existing culture entries are updated in place and missing ones appended;
	                // entries the dictionary does not hold are left as they are.
	                ResourceLocalization<StringResourceLocalization> localization = localizations
	                    .FirstOrDefault(it => it.Culture == lcid);

                    if (localization != null)
                    {
                        localization.Localization.Value = _localizations[lcid];
                    }
                    else
                    {
                        localizations.Add(
                            new ResourceLocalization<StringResourceLocalization>
                            {
                                Culture = lcid,
                                Localization = new StringResourceLocalization
                                {
                                    Value = _localizations[lcid],
                                }
                            });
                    }
                }

                // The whole updated resource is sent in one call.
                _client.UpdateLocalization();
            }
            else
            {
                // Without localization, tables of the default locale are appended only to
                // non-empty HTML; with no tables the helper returns empty and the text stays as it
                // is. The field is changed directly, so no change notification is raised.
                if (!String.IsNullOrEmpty(_htmlSource))
                {
                    // check if need to add serialized variables
                    string serializedDynamicTables = GetSerializedDynamicTablesByDefaultLocale(_defaultLanguage);
                    if (!String.IsNullOrEmpty(serializedDynamicTables))
                    {
                        _htmlSource += serializedDynamicTables;
                    }
                }
                InitResourceDescriptorValue(_resDescriptor, _htmlSource);
            }
        }

        /// <summary>
        /// Stores the value, then for non-empty text derives plain text and rewrites the value on a
        /// separate STA thread; Join blocks the caller until that thread ends, so PlainText and
        /// Value can be read right after the call.
        /// </summary>
        public static void InitResourceDescriptorValue(ResourceDescriptor resDescriptor, string value)
        {
            resDescriptor.Value = value;
            if (!String.IsNullOrEmpty(resDescriptor.Value))
            {
                // Do CPU-intensive work on a separate thread.
                var thread = new Thread(() =>
                {
                    // Translate Editor html-source to Safe html    => delete CSS-Styles, unused or unsafe DOM-Attributes  
                    string safeHtml = RichEditorTranslator.TranslateToSafeHtml(resDescriptor.Value);
                                        
                    // Translate RAD-Html to real-html for plain text editor 
                    // => reverse wrapping of <p> tags becaused of set line height css to 0
                    string radHtml = RichEditorTranslator.TranslateRadHtmlToHtmlForPlainText(safeHtml);
                    // Plain text is derived from the value as passed in, before the CSS and
                    // custom-data rewrites below change it.
                    resDescriptor.PlainText = HtmlConverter.ConvertHtmlToPlainText(radHtml);

                    if (DynamicTable.RegDynamicTablesData.IsMatch(resDescriptor.Value ?? string.Empty))
                    {

                        // Only the first matched dynamic-table block is kept; it is re-appended in
                        // CustomData tags after the CSS rewrite of the remaining HTML, so table
                        // data always ends the value.
                        var match = DynamicTable.RegDynamicTablesData.Match(resDescriptor.Value ?? string.Empty);
                        string customData = match.Value;

                        // Remove custom data from descriptor value
                        resDescriptor.Value = DynamicTable.ReplaceCustomData(resDescriptor.Value);

                        // Add data binding link spans instead
                        resDescriptor.Value = RichEditorTranslator.MoveCssInlineWithoutStyles(resDescriptor.Value);

                        // Add custom data for dynamic tables at the end of descriptor value
                        resDescriptor.Value += "<CustomData>" + customData + "</CustomData>";
                    }
                    else
                    {
                        // Move all inline css attributes to a style 
                        resDescriptor.Value = RichEditorTranslator.MoveCssInlineWithoutStyles(resDescriptor.Value);
                    }
                });

                // Set the apartment state
                thread.SetApartmentState(ApartmentState.STA);
                // Start the thread.
                thread.Start();
                thread.Join();
            }
        }

        /// <summary>
        /// Returns empty when the locale has no tables; otherwise it returns the table models
        /// serialized and wrapped in CustomData tags, the same wrapping InitResourceDescriptorValue
        /// keeps at the end of a value.
        /// </summary>
        private string GetSerializedDynamicTablesByDefaultLocale(int key)
        {
            string result = String.Empty;
            if (PlaceHolderViewModel.DicDynamicTablesInLocales.ContainsKey(key) && PlaceHolderViewModel.DicDynamicTablesInLocales[key].Count > 0)
            {
                List<DynamicTable> dynamicTables = PlaceHolderViewModel.DicDynamicTablesInLocales[key]
                        .Select(d => d.Value.Model).ToList();

                // save default query parameters to table model 
                // because they could be changed in primary language parameter controls
                // and parameters of other secondary tables should be fixed too
                dynamicTables.ForEach(t => t.MakeWhereParametersUnique());

                string serializedTables = SerializationManager.SerializeToString(dynamicTables);
                result = String.Format("{0}{1}{2}", "<CustomData>", serializedTables, "</CustomData>");
            }
            return result;
        }

        private void SerializeDynamicTablesByLocales()
        {
            if (IsLocalizable)
            {
                // Each locale that has a table entry must also be a key of _localizations, or the
                // indexer throws; locales with empty text get no table data.
                foreach (int key in PlaceHolderViewModel.DicDynamicTablesInLocales.Keys)
                {
                    string localizationData = _localizations[key];
                    if (!String.IsNullOrEmpty(localizationData))
                    {
                        string serializedTables = GetSerializedDynamicTablesByDefaultLocale(key);
                        if (!String.IsNullOrEmpty(serializedTables))
                        {
                            _localizations[key] = String.Format("{0}{1}", localizationData, serializedTables);
                        }
                    }
                }
            }
        }

        protected override void OnSaveExecute(object obj)
        {
            // Update String descriptor
            // Set Plain Text
            if (_localizations != null && _localizations.ContainsKey(_defaultLanguage))
            {
                // A fresh descriptor tests the default text so _resDescriptor is left alone when
                // that text has content.
                var r = new ResourceDescriptor();

                // updating ResourceDescriptor.IsHtml - set it to true if the result value is with HTML format
                r.IsHtml = _arguments.IsHtml;
                
                InitResourceDescriptorValue(r, _localizations[_defaultLanguage]);
                if (string.IsNullOrEmpty(r.ToString()))
                {
                    string defaultLocale = string.Empty;
                    // unsing default value if the user has not type anything too, but types into other locales
                    foreach (int localeKey in _localizations.Keys)
                    {
                        // Each candidate is processed into _resDescriptor itself, overwriting it;
                        // UpdateLocalizations rewrites it from the default text afterwards. If no
                        // other culture has text, the default becomes an empty string.
                        InitResourceDescriptorValue(_resDescriptor, _localizations[localeKey]);
                        if (!string.IsNullOrEmpty(ResourceDescriptor.ToString()) && (_defaultLanguage != localeKey))
                        {
                            defaultLocale = _localizations[localeKey];
                            break;
                        }
                    }

                    _localizations[_defaultLanguage] = defaultLocale;
                }
            }

            // The editor is updated before the texts are serialized and sent.
            PlaceHolderViewModel.UpdateBeforeSave();

            UpdateLocalizations();

            // Set InternalPlaceHolderVariables
            bool needFillProcessing = _arguments.IsHtml && !String.IsNullOrEmpty((obj as LocalizableTextEditorViewModel)?.HtmlSource);
            // Internal arguments are rebuilt unless skipping was requested; an HTML editor passed
            // as obj with text forces the rebuild even then.
            if (!_skipInternalArgumentsProcessing || needFillProcessing)
            {
                FillInternalVariables();
            }

            // Disposed only after FillInternalVariables, which still reads the editor's tables and
            // variables.
            PlaceHolderViewModel.Dispose();

            base.OnSaveExecute(obj);
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            // check variable arguments validation
            // messages are prepeared in ValidationMessageManager
            base.OnValidate(errorMessageVisitor);


            // checking in case value is set and there is no html validation
            // therefore plainText is not prepared
            // set to true in OnVaidate of validation is not needed
            // and values are set in OnSaveExecute
            if (_skipValidation)
                 return;

            try
            {
                // The descriptor is reprocessed from the default text when localized, otherwise
                // from _htmlSource, so its string form reflects the current edits.
                if (ResourceDescriptor != null)
                {
                    if (_localizations != null && _localizations.ContainsKey(_defaultLanguage))
                    {
                        InitResourceDescriptorValue(_resDescriptor, IsLocalizable ? _localizations[_defaultLanguage] : _htmlSource);
                    }
                    else
                    {
                        InitResourceDescriptorValue(_resDescriptor, _htmlSource);
                    }
                }

                if (_arguments.IsMandatory)
                {
                    bool hasError = false;
                    if (ResourceDescriptor == null)
                    {
                        hasError = true;
                    }
                    else
                    {
                        // A mandatory value fails when its string form is empty or whitespace; the
                        // return skips the editor's own validation, but finally still reports to
                        // the visitor.
                        string resStr = ResourceDescriptor.ToString().Trim();
                        if (String.IsNullOrEmpty(resStr))
                        {
                            hasError = true;
                        }
                    }

                    if (hasError)
                    {
                        ErrorMessage = Resources.RequiredValue;
                        return;
                    }
                }

                if (PlaceHolderViewModel != null)
                {
                    PlaceHolderViewModel.Validate(errorMessageVisitor);
                }
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException becomes an error message; other exceptions
                // propagate after the visitor has been called.
                ErrorMessage = ex.Message;
            }
            finally
            {
                errorMessageVisitor.Accept(this);
            }
        }
    }
}
