/*
 * Backs the parameters editor window with an observable list of Parameter objects, add and remove
 * commands, and flags that decide which edits the view allows. Validation walks the parameters in
 * order and reports the first invalid one. Saving also rejects duplicate names before handing over
 * to the base save. Name suggestions, type lists and variables come from the assigned providers
 * and a lazily built WorkflowVariableManager, so ActivityModelItem and NamesProvider must be set
 * before the view reads them.
 */
using System;
using System.Activities;
using System.Collections;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.WPF.Controls.Commands;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    public class ParametersViewModel : ContentViewModel, ICloneable, IParameterOwnerViewModel
    {
        private readonly ObservableCollection<Parameter> _parameters;
        private ModelItem _activityModelItem;
        private readonly ModelProperty _modelProperty;
        private WorkflowVariableManager _variableManager;
        private readonly ICommand _addParameterCommand;
        private readonly ICommand _removeParametersCommand;
        private readonly WorkflowModelManager _workflowModelManager = new WorkflowModelManager();

        public ParametersViewModel(ModelProperty modelProperty)
        {
            WindowTitle = Resources.ParametersEditorTitle;
            _parameters = new ObservableCollection<Parameter>();
            _modelProperty = modelProperty;
            _addParameterCommand = new DelegateCommand(OnAddParameterExecute, OnAddParametersCanExecute);
            _removeParametersCommand = new DelegateCommand(OnRemoveParametersExecute, OnRemoveParametersCanExecute);
        }

        public string WindowTitle { get; set; }

        public ICommand RemoveParametersCommand { get { return _removeParametersCommand; } }

        public ICommand AddParameterCommand { get { return _addParameterCommand; } }

        public string PropertyName { get { return GetPropertyDisplayName(_modelProperty); } }

        public bool AllowAdd { get; set; }

        public bool AllowRemove { get; set; }

        public bool AllowEditName { get; set; }

        public bool AllowEditType { get; set; }

        public NamesProvider NamesProvider { get; set; }

        public IParameterTypesProvider ParameterTypesProvider { get; set; }

        public ParametersState InitialState { get; set; }

        /// <summary>
        /// Validates on load but shows the error only when InitialState isn't Collapsed, so a
        /// collapsed editor opens without a displayed error.
        /// </summary>
        public override void LoadData()
        {
            base.LoadData();
            var errorMessageVisitor = new ErrorMessageVisitor();

            bool isValid = Validate(errorMessageVisitor);

            if (!isValid)
            {
                if (InitialState != ParametersState.Collapsed)
                {
                    SetError(errorMessageVisitor.ToString());
                }
            }
        }

        public ObservableCollection<Parameter> Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Returns null when no activity model item is set. Otherwise it returns the In-direction
        /// variables matching variableValueType.
        /// </summary>
        public IDictionary<string, ReferenceItem> GetVariables(Type variableValueType)
        {
            return _activityModelItem != null ? VariableManager.GetVariables(ArgumentDirection.In, variableValueType, false):null;
        }

        /// <summary>
        /// Passes straight through to NamesProvider, which must be set. With EmptyNamesProvider,
        /// this returns null.
        /// </summary>
        public IList<string> ParameterNames { get { return NamesProvider.Values; } }

        public ModelItem ActivityModelItem
        {
            get
            {
                return _activityModelItem;
            }
            set
            {
                _activityModelItem = value;
            }
        }

        public Func<string> GetNewVariable { get; set; }

        /// <summary>
        /// Built on first access from the ActivityModelItem of that moment and then cached.
        /// Assigning a different ActivityModelItem later does not rebuild it.
        /// </summary>
        public WorkflowVariableManager VariableManager
        {
            get
            {
                return _variableManager ?? (_variableManager = new WorkflowVariableManager(ActivityModelItem));
            }
        }

        public WorkflowModelManager WorkflowModelManager
        {
            get { return _workflowModelManager; }
        }

        #region IParameterOwnerViewModel

        public bool IsEmpty
        {
            get { return !Parameters.Any(); }
        }

        public void Clear()
        {
            Parameters.Clear();
        }

        #endregion


        /// <summary>
        /// Copies the flags, state and model item and shares the same provider instances. Each
        /// parameter is re-created through CreateFromParameter with the clone as owner, so the two
        /// instances hold separate Parameters collections. The clone builds its own variable
        /// manager lazily.
        /// </summary>
        public object Clone()
        {
            var clone = new ParametersViewModel(_modelProperty);
            clone._activityModelItem = _activityModelItem;
            clone.InitialState = InitialState;
            clone.NamesProvider = NamesProvider;
            clone.ParameterTypesProvider = ParameterTypesProvider;
            clone.AllowAdd = AllowAdd;
            clone.AllowRemove = AllowRemove;
            clone.AllowEditName = AllowEditName;
            clone.AllowEditType = AllowEditType;

            foreach (var p in Parameters)
            {
                clone.Parameters.Add(Parameter.CreateFromParameter(p, clone));
            }
            return clone;
        }

        protected override bool OnSaveCanExecute(object obj)
        {
            return !IsReadOnly && Validate(new ErrorMessageVisitor());
        }

        /// <summary>
        /// Duplicate names are checked only here, not during validation. Grouping uses
        /// case-sensitive string equality, so Id and id count as distinct, and only the first
        /// duplicated name is reported.
        /// </summary>
        protected override void OnSaveExecute(object obj)
        {
            var duplicateName = Parameters.GroupBy(item => item.Name).Where(item => item.Count() > 1).Select(item => item.Key).FirstOrDefault();

            if (!string.IsNullOrEmpty(duplicateName))
            {
                ErrorMessage = string.Format(Resources.DuplicateParameterName, duplicateName);
                SetError(ErrorMessage);
            }
            else
                base.OnSaveExecute(obj);
        }

        /// <summary>
        /// Stops at the first invalid parameter and reports its position counting from one, so a
        /// failure in Parameters[2] is reported as parameter 3. The finally block still hands this
        /// view model to the visitor after that early return.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            try
            {
                for (var i = 0; i < Parameters.Count; i++)
                {
                    var p = Parameters[i];
                    if (!p.Validate())
                    {
                        ErrorMessage = string.Format(Resources.InvalidParameterMessage, i + 1, p.ErrorMessage);
                        return;
                    }
                }
            }
            finally
            {
                errorMessageVisitor.Accept(this);
            }
        }

        private void OnAddParameterExecute(object obj)
        {
            Parameters.Add(new Parameter(this, false));
        }

        /// <summary>
        /// Expects the command parameter to be the list of selected items. The list is copied
        /// first, because removing from Parameters can change it when it is the view's live
        /// selection.
        /// </summary>
        private void OnRemoveParametersExecute(object obj)
        {
            var removedItems = obj as IList;
            if (removedItems != null)
            {
                var lst = removedItems.Cast<Parameter>().ToList();
                lst.ForEach(item => Parameters.Remove(item));
            }
        }

        private bool OnAddParametersCanExecute(object o)
        {
            return !IsReadOnly;
        }

        /// <summary>
        /// Removal needs a non-empty selection list and a writable editor. Any other command
        /// parameter disables it.
        /// </summary>
        private bool OnRemoveParametersCanExecute(object o)
        {
            var selectedItems = o as IList;
            if (selectedItems != null && selectedItems.Count > 0)
            {
                return !IsReadOnly;
            }
            return false;
        }
    }
}
