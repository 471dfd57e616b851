/*
 * Backs the placeholder rich editor for one activity argument, holding the edited HTML, the editor
 * mode, and the dynamic tables found in each locale's HTML. DeserializeDynamicTablesFromLocale
 * sets CurrentLocale, strips the serialized table data out of the HTML, and files the tables in a
 * per-locale map. The other table methods then search that map, copy tables into it, or clear it.
 * Placeholder names in the HTML are checked against the activity's variables, which are loaded
 * lazily on first use by GetPlaceHolderUsedVariables or OnValidate. The view hooks in through the
 * two Action fields, and UpdateBeforeSave runs the row-height callback before saving.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor
{
    public class PlaceHolderRichEditorViewModel : ViewModelBase, IDisposable
    {
        #region - Fields -

        private PropertyValue _propertyValue;

        private ModelItem _activityModelItem;
        private ArgumentDirection _argumentDirection;

        private ObservableCollection<VariableItem> _variables;

        private string _htmlSource;

        private int _maxTextLength;

        private bool _isMultiLine;
        private bool _isFormatted;

        private string _prefix;

        /// <summary>
        /// Set only after OnValidate finds a variable for every placeholder; the HtmlSource setter
        /// clears it, so the next validation runs the check again.
        /// </summary>
        private bool _isAllPlaceHoldersExist;

        private Dictionary<Guid, DynamicTableViewModel> _dicCurrentLocaleDynamicTables;

        /// <summary>
        /// The outer key is the locale number and the inner key is the table ID; each table lives
        /// in the dictionary of the locale whose HTML it came from or was copied into.
        /// </summary>
        private Dictionary<int, Dictionary<Guid, DynamicTableViewModel>> _dicDynamicTablesInLocales;

        private readonly ResourceDescriptor _resourceDescriptor;

        #endregion

        #region - Properties -

        public bool IsDynamicTableCopyBegin { get; set; }

        public int CurrentLocale { get; set; }


        public ResourceDescriptor ResourceDescriptor
        {
            get
            {
                return _resourceDescriptor;
            }
        }

        public Dictionary<int, Dictionary<Guid, DynamicTableViewModel>> DicDynamicTablesInLocales
        {
            get { return _dicDynamicTablesInLocales; }
        }

        /// <summary>
        /// All dynamic tables with ID as a key for the current locale
        /// </summary>
        public Dictionary<Guid, DynamicTableViewModel> DicCurrentLocaleDynamicTables
        {
            get
            {

                // Reading this property has a side effect: it adds an empty dictionary for
                // CurrentLocale. Any read before DeserializeDynamicTablesFromLocale runs for that
                // locale therefore makes that method treat the locale as already parsed and skip
                // its tables.
                if (!_dicDynamicTablesInLocales.ContainsKey(CurrentLocale))
                {
                    // Create dynamic table dictionary for each new locale
                    _dicDynamicTablesInLocales.Add(CurrentLocale, new Dictionary<Guid, DynamicTableViewModel>());
                }

                return _dicDynamicTablesInLocales[CurrentLocale];
            }
        }

        public PropertyValue PropertyValue
        {
            get
            {
                return _propertyValue;
            }
            set
            {
                if (_propertyValue != value)
                {
                    _propertyValue = value;

                    RaisePropertyChanged(() => PropertyValue);
                }
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                if (_height != value)
                {
                    _height = value;

                    RaisePropertyChanged(() => Height);
                }
            }
        }

        public string Prefix
        {
            get
            {
                return _prefix;
            }
        }

        public bool IsFormatted
        {
            get { return _isFormatted; }
            set
            {
                if (_isFormatted != value)
                {
                    _isFormatted = value;

                    RaisePropertyChanged(() => IsFormatted);
                    // IsRichEditor is computed from both flags, so its change must be announced as
                    // well.
                    RaisePropertyChanged(() => IsRichEditor);
                }
            }
        }

        public bool IsRichEditor
        {
            // True only when the text is both formatted and multi-line; a single-line or
            // unformatted editor stays plain.
            get { return IsFormatted && IsMultiLine; }
        }

        public bool IsMultiLine
        {
            get { return _isMultiLine; }
            set
            {
                if (_isMultiLine != value)
                {
                    _isMultiLine = value;

                    RaisePropertyChanged(() => IsMultiLine);
                    RaisePropertyChanged(() => IsRichEditor);
                }
            }
        }

        public string PreviousHtmlSource { get; set; }

        public string HtmlSource
        {
            get { return _htmlSource; }
            set
            {
                if (_htmlSource != value)
                {
                    // PreviousHtmlSource holds the value from before the last real change; setting
                    // the same text again leaves both values untouched.
                    PreviousHtmlSource = _htmlSource;
                    _htmlSource = value;
                    // Changed text may name other variables, so the next validation checks the
                    // placeholders again.
                    _isAllPlaceHoldersExist = false;

                    RaisePropertyChanged(() => HtmlSource);
                }
            }
        }

        public ArgumentDirection ArgumentDirection
        {
            get { return _argumentDirection; }
            set
            {
                if (_argumentDirection != value)
                {
                    _argumentDirection = value;

                    RaisePropertyChanged(() => ArgumentDirection);
                }
            }
        }

        public ModelItem ActivityModelItem
        {
            get { return _activityModelItem; }
            set
            {
                if (_activityModelItem != value)
                {
                    _activityModelItem = value;

                    RaisePropertyChanged(() => ActivityModelItem);
                }
            }
        }

        #endregion

        #region - Constructors -

        public PlaceHolderRichEditorViewModel(PropertyValue propertyValue, ModelItem activityModelItem, ArgumentDirection argumentDirection, int maxTextLength, string prefix, bool isMultiLine,bool isFormated, ResourceDescriptor resourceDescriptor)
        {
            _propertyValue = propertyValue;
            _activityModelItem = activityModelItem;
            _argumentDirection = argumentDirection;
            _maxTextLength = maxTextLength;
            // These two values go through their setters and raise change notifications, while the
            // other arguments are stored straight into fields.
            IsMultiLine = isMultiLine;
            IsFormatted = isFormated;
            _prefix = prefix;

            // The variable list starts empty and is filled on first use by
            // GetPlaceHolderUsedVariables or OnValidate.
            _variables = new ObservableCollection<VariableItem>();

            _isAllPlaceHoldersExist = false;

            _dicCurrentLocaleDynamicTables = new Dictionary<Guid, DynamicTableViewModel>();
            _dicDynamicTablesInLocales = new Dictionary<int, Dictionary<Guid, DynamicTableViewModel>>();

            _resourceDescriptor = resourceDescriptor;
        }


        #endregion

        #region - Methods -

        public bool IsDynamicTableContainedInCurrentLocale(Guid id)
        {
            // Reading DicCurrentLocaleDynamicTables creates an empty entry for CurrentLocale when
            // one is missing, so this check also registers the locale.
            return DicCurrentLocaleDynamicTables != null && DicCurrentLocaleDynamicTables.ContainsKey(id);
        }

        public DynamicTableViewModel CreateDynamicTableDeepCopyFromExisting(Guid id)
        {
            // The source table may sit in any locale, but the copy always goes into the current
            // one, keyed by the copy's ID. Add throws if that locale already holds a table with
            // that ID.
            var tableViewModelSourse = FindDynamicTableVmById(id);
            var cloned = tableViewModelSourse.Clone() as DynamicTableViewModel;
            DicCurrentLocaleDynamicTables.Add(cloned.ID, cloned);

            tableViewModelSourse = cloned;

            return tableViewModelSourse;
        }

        public void ShowError(String message)
        {
            if (!String.IsNullOrEmpty(message))
            {
                SetError(message);
            }
        }

        public DynamicTableViewModel FindDynamicTableVmById(Guid id)
        {
            // Searches every locale for the ID. If no locale has it, the default pair's Value is
            // null and DynamicTableNotFoundException follows; if more than one locale has it,
            // SingleOrDefault throws InvalidOperationException.
            var dynamicTablesForLocale = DicDynamicTablesInLocales.SingleOrDefault(t => t.Value.ContainsKey(id)).Value;

            if (dynamicTablesForLocale != null)
            {
                return dynamicTablesForLocale[id];
            }

            throw new DynamicTableNotFoundException("Could not find a dynamic table for update.");
        }

        /// <summary>
        /// Find a dynamic table in custom data and deserialize to HTML Place Holder Editor
        /// It is being called for the value of IDictonary or RDO and for both cases it sets a HTML Value to View model
        /// </summary>
        public string DeserializeDynamicTablesFromLocale(Int32 locale, string html)
        {
            var res = html;

            // Set first so that the tables below land in this locale's dictionary through
            // DicCurrentLocaleDynamicTables.
            CurrentLocale = locale;

            //If locale already exists, do not parse a dynamic tables again
            if (!DicDynamicTablesInLocales.ContainsKey(locale) && !string.IsNullOrEmpty(html))
            {
                // Only the first match of RegDynamicTablesData is deserialized, while the returned
                // HTML has every match of RegReplcaeDynamicTablesData removed. When no data is
                // found, html comes back unchanged and no entry is made for the locale, so a later
                // call parses it again.
                var customData = DynamicTable.DynamicTable.RegDynamicTablesData.Match(html).Value;

                if (!string.IsNullOrEmpty(customData))
                {
                    res = DynamicTable.DynamicTable.RegReplcaeDynamicTablesData.Replace(html, String.Empty);

                    var dts = DynamicTable.DynamicTable.DeserializeCustomDataWithTables(customData);

                    dts.ForEach(m =>
                    {
                        m.RemoveTableIDFromWhereParameters();
                        var newDtmViewModel = new DynamicTableViewModel(m);

                        newDtmViewModel.UpdateAfterDesirialization();
                        // A duplicate ID among the deserialized tables makes Add throw
                        // ArgumentException.
                        DicCurrentLocaleDynamicTables.Add(newDtmViewModel.ID, newDtmViewModel);
                    });
                }
            }

            return res;
        }

        public void UpdateBeforeSave()
        {
            // Runs the view's row-height callback if one is assigned; with none assigned, the call
            // does nothing.
            if (UpdateRowHeightsBeforeSave != null)
                UpdateRowHeightsBeforeSave();
        }

        public Type GetVariableTypeByName(String name)
        {
            Type res = null;

            if (_variables != null)
            {
                // Matches names exactly and case-sensitively, unlike the case-insensitive lookups
                // below. It does not load variables, so it returns null until one of those methods
                // has filled the list. Two variables with the same name make SingleOrDefault
                // throw.
                var variable = _variables.SingleOrDefault(v => String.Equals(v.Name, name));

                if (variable != null)
                    res = variable.ReferenceItem.GetValueType();
            }

            return res;
        }

        public VariableItem ShowVariablesList()
        {
            BrowseVariables browser = (PropertyValue != null) ? VariablesEditor.CreateBrowseVariablesWindow(PropertyValue, true, false) : VariablesEditor.CreateBrowseVariablesWindow(ActivityModelItem, true, false);
            VariableItem variable = null;
            // ShowDialog returns a nullable bool; cancelling or closing without a result gives
            // false, and the method then returns null.
            if (browser.ShowDialog().GetValueOrDefault())
            {
                variable = browser.ViewModel.SelectedVariableItem;
            }

            return variable;
        }

        public ObservableCollection<VariableItem> GetPlaceHolderUsedVariables(IDictionary<int,string> localizations)
        {
            ObservableCollection<VariableItem> usedVariables = new ObservableCollection<VariableItem>();

            // Variables load only when the list is empty, so an activity with no variables
            // triggers a reload on every call.
            if (_variables.Count == 0)
                ObjectAttributeBrowseObjectViewModel.LoadVariables(ActivityModelItem, _variables, this.ArgumentDirection);

            List<string> placeholders = new List<string>();

            // When localizations are given, placeholders are gathered from every locale's HTML and
            // HtmlSource is ignored; when localizations is null, only HtmlSource is read.
            if (localizations != null)
            {
                foreach (var key in localizations.Keys)
                {
                    var localization = localizations[key];
                    var htmlplaceholders = PlaceHolderReplaceManager.GetPlaceHolderNamesFromHtml(localization);
                    if (htmlplaceholders.Count > 0)
                    {
                        placeholders.AddRange(htmlplaceholders);
                    }
                }
            }
            else
            {
                var htmlplaceholders = PlaceHolderReplaceManager.GetPlaceHolderNamesFromHtml(HtmlSource);
                if (htmlplaceholders.Count > 0)
                {
                    placeholders.AddRange(htmlplaceholders);
                }
            }
            // Grouping drops exact duplicates only. "Name" and "name" both survive here and both
            // match the same variable case-insensitively below, and the Contains check keeps that
            // variable from being added twice.
            var groupplaceholders = placeholders.GroupBy(v => v).Select(group => group.Key).ToList();

            groupplaceholders.ForEach(p =>
            {
                // Two variables whose names differ only in case would both match and make
                // SingleOrDefault throw.
                VariableItem variable = _variables.SingleOrDefault(v => String.Equals(v.Name, p, StringComparison.OrdinalIgnoreCase));

                if (variable != null)
                {
                    if (!usedVariables.Contains(variable))
                    {
                        usedVariables.Add(variable);
                    }
                }
            });

            return usedVariables;
        }

        /// <summary>
        /// Throws InvalidOperationException with one message line for each placeholder that has no
        /// matching variable, compared case-insensitively. A name that occurs several times in the
        /// placeholder list is reported once per occurrence.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            // A passed check is kept until HtmlSource changes.
            if (!_isAllPlaceHoldersExist)
            {
                StringBuilder strError = new StringBuilder();

                if (_variables.Count == 0)
                    ObjectAttributeBrowseObjectViewModel.LoadVariables(ActivityModelItem, _variables, this.ArgumentDirection);

                var placeholders = PlaceHolderReplaceManager.GetPlaceHolderNamesFromHtml(HtmlSource);

                placeholders.ForEach(p =>
                {
                    var variable = _variables.SingleOrDefault(v => String.Equals(v.Name, p, StringComparison.OrdinalIgnoreCase));

                    if (variable == null)
                    {
                        strError.AppendLine($"Variable {p} for place holder doesn't exist");
                    }
                });
                var errorString = strError.ToString();
                if (strError.Length > 0) throw new InvalidOperationException(errorString);

                // Reached only when no placeholder was missing; a failed check leaves the flag
                // false, so the check runs again next time.
                _isAllPlaceHoldersExist = true;
            }
        }

        /// <summary>
        /// Use this method to dispose all allocated memory by the view model instance
        /// </summary>
        public void Dispose()
        {
            // Clears only the locale map; the table view models are dropped from it, but nothing
            // else is released here.
            DicDynamicTablesInLocales.Clear();
        }

        #region - Actions -

        /// <summary>
        /// Assigned by the view and invoked by UpdateBeforeSave; null means there is no callback.
        /// </summary>
        public Action UpdateRowHeightsBeforeSave;

        public Action UpdateRowHeightsAfterLoad;
        #endregion

        /// <summary>
        /// Backing field for Height; the Height setter raises the change notification, but writing
        /// this field directly does not.
        /// </summary>
        public int _height;

        /// <summary>
        /// Returns all plain text variables from a bounded resource document and stored in resource descriptor
        /// </summary>
        public static IList<string> GetPlainTextVariables(ResourceDescriptorObjectReference resourceDescriptorObjectReference)
        {
            // Returns null, not an empty list, when the reference or its descriptor is missing.
            if (resourceDescriptorObjectReference == null || resourceDescriptorObjectReference.ResourceDescriptor == null)
            {
                return null;
            }

            // Reads the descriptor's Value as HTML with the same helper the editor uses for its
            // own text.
            return PlaceHolderReplaceManager.GetPlaceHolderNamesFromHtml(resourceDescriptorObjectReference.ResourceDescriptor.Value);
        }

        #endregion
    }
}
