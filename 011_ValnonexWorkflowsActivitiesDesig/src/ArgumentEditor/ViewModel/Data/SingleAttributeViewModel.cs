/*
 * Edits a single scalar schema attribute value in the argument editor. Depending on the
 * attribute's general type and the requested editor, it opens either a localizable text editor or
 * a variable/expression browser. The result is stored as a ResourceDescriptorObjectReference or an
 * InputVariableObjectReference. The last editor view model is kept in _viewModel. Validation
 * creates one lazily when needed, and IsValid combines its validity with the base flag. For text,
 * IsHtml and the attribute's type and length set the editor's multiline, HTML and maximum length
 * options.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Text;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Text;
using Valnonex.Workflows.Activities.Design.Converters;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    public class SingleAttributeViewModel : AttributeValueBaseViewModel, ISchemaAttributeViewModel
    {
        /// <summary>
        /// Stored only to be passed on by Clone.
        /// </summary>
        private readonly SchemaFullConfigurationItem _fullConfigurationItem;
        /// <summary>
        /// The owning data definition. IsHtml searches its attributes for a plain-text sibling.
        /// </summary>
        private readonly SchemaDataDefinition _schemaDataDefinition;
        private readonly ICommand _editCommand;
        private readonly ICommand _selectVariableCommand;
        /// <summary>
        /// The last editor view model built, either a text editor or a variable browser. It stays
        /// null until an edit or a validation creates one. IsValid and OnValidate read it.
        /// </summary>
        private object _viewModel;

        public override ICommand EditCommand
        {
            get
            {
                return this._editCommand;
            }
        }

        public ICommand SelectVariableCommand
        {
            get
            {
                return this._selectVariableCommand;
            }
        }

        public override string ValueTitle
        {
            get
            {
                // A variable reference shows its expression text. A resource descriptor shows its
                // string form, collapsed to one line with the invariant culture. Any other value,
                // or none, shows null.
                InputVariableObjectReference inputVarRef = ObjectReference as InputVariableObjectReference;
                if (inputVarRef != null)
                {
                    return inputVarRef.Expression;
                }
                else
                {
                    ResourceDescriptorObjectReference resDescRef = ObjectReference as ResourceDescriptorObjectReference;
                    if (resDescRef != null && resDescRef.ResourceDescriptor != null)
                    {
                        var val = resDescRef.ResourceDescriptor.ToString();
                        val = (string)new AttributeValueToDisplaySingleLineStringConverter().Convert(val, null, null, System.Globalization.CultureInfo.InvariantCulture);
                        return val;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        public SchemaAttribute SchemaAttribute { get; set; }

        public override bool IsVariableSelectionAllowed
        {
            get
            {
                // SchemaAttribute must be set. Variable selection is offered only when the
                // attribute's data type maps to string.
                Type type = DataTypeManager.Instance.GetGeneralType(this.SchemaAttribute.Datatype);
                return type == typeof(string);
            }
        }

        public SingleAttributeViewModel(SchemaFullConfigurationItem fullConfigurationItem,
            SchemaDataDefinition schemaDataDefinition, bool isReadOnly)
        {
            _fullConfigurationItem = fullConfigurationItem;
            _schemaDataDefinition = schemaDataDefinition;
            IsReadOnly = isReadOnly;
            _editCommand = new EditAttributeDelegateCommand(() => ShowEditorDialog());
            _selectVariableCommand = new EditAttributeDelegateCommand(() => ShowSelectVariableEditorDialog());
        }

        /// <summary>
        /// This command opens the localized text editor for string attributes and the variable
        /// browser for other types; CreateViewModel returns true on cancel, so no change is raised.
        /// </summary>
        public void ShowEditorDialog()
        {
            if (CreateViewModel(EditorType.Default))
                return;

            RaiseValueChanged();
        }

        /// <summary>
        /// This command opens the variable or expression browser for every type.
        /// </summary>
        public void ShowSelectVariableEditorDialog()
        {
            if (CreateViewModel(EditorType.VariableOrExpression))
                return;

            RaiseValueChanged();
        }

        private bool CreateViewModel(EditorType editorType)
        {
            // String attributes go to the localizable text editor only through the default editor.
            // A request for variable-or-expression sends every type, string included, to the
            // browser branch.
            Type valueType = DataTypeManager.Instance.GetGeneralType(this.SchemaAttribute.Datatype);
            if (valueType == typeof(string) && editorType == EditorType.Default)
            {
                // Edit Localized string
                

                LocalizableTextEditorViewModel vm = this.CreateLocalizableTextEditorViewModel();
                // A null descriptor from the dialog is treated as cancel.
                ResourceDescriptor resourceDescriptor = LocalizableTextEditorDialog.EditLocalization(vm);

                if (resourceDescriptor == null) //user cancelled dialog
                {
                    return true;
                }

                this.ObjectReference = new ResourceDescriptorObjectReference { ResourceDescriptor = resourceDescriptor };
            }
            else
            {
                // other variables, picklist variables are handled in PickupAttributeViewModel
                BrowseVariableExpressionViewModel vm = this.CreateBrowseVariableExpressionViewModel(valueType);
                // A false or null dialog result counts as cancel.
                if (!vm.ShowDialog().GetValueOrDefault())
                    return true;

                // The browser value is taken with an as-string cast, so a non-string value gives a
                // null Expression. Per IsEmpty, that is an empty attribute.
                this.ObjectReference = new InputVariableObjectReference { IsExpression = vm.IsExpression, Expression = vm.Value as string };
            }
            // Marks the value valid after a confirmed edit. Through the IsValid setter, this also
            // forces the new editor view model's IsValid to true.
            IsValid = true;
            return false;
        }

        private BrowseVariableExpressionViewModel CreateBrowseVariableExpressionViewModel(Type valueType)
        {
            // Preloads the browser with the current expression only when the value is already a
            // variable reference. Otherwise the browser starts empty.
            object initValue = null;
            InputVariableObjectReference varRef = ObjectReference as InputVariableObjectReference;
            if (varRef != null)
            {
                initValue = varRef.Expression;
            }

            var viewModel = new BrowseVariableExpressionViewModel(AttributeViewModel.ActivityModelItem, valueType, initValue, isReadOnly: IsReadOnly);
            this._viewModel = viewModel;
            return viewModel;
        }

        private LocalizableTextEditorViewModel CreateLocalizableTextEditorViewModel()
        {
            ResourceDescriptor resourceDescriptor;
            ResourceDescriptorObjectReference resDescRef = ObjectReference as ResourceDescriptorObjectReference;
            if (resDescRef != null && resDescRef.ResourceDescriptor != null)
            {
                // The editor receives the existing descriptor's Clone() result, or a new
                // ResourceDescriptor when no text is set yet.
                resourceDescriptor = resDescRef.ResourceDescriptor.Clone();
            }
            else
            {
                resourceDescriptor = new ResourceDescriptor();
            }


            // && binds tighter than ||, so Memo is always multiline, and VarChar or BigVarChar
            // only when longer than 255. Example: VarChar with Length 300 is multiline, and
            // VarChar with Length 100 is single-line.
            var args = new LocalizationTextEditorArgumentsAttribute()
            {
                IsLocalizable = this.SchemaAttribute.LanguageDependent,
                IsMultiline = this.SchemaAttribute.Datatype == AttributeType.Memo
                              || (this.SchemaAttribute.Datatype == AttributeType.VarChar
                                  || this.SchemaAttribute.Datatype == AttributeType.BigVarChar)
                              && this.SchemaAttribute.Length > 255,
                IsHtml = this.IsHtml
            };
            // HTML text gets no MaxLength here. VarChar and BigVarChar use the schema length, and
            // any other string-mapped type is capped at 2048.
            if (!args.IsHtml)
            {
                if (this.SchemaAttribute.Datatype == AttributeType.VarChar
                    || this.SchemaAttribute.Datatype == AttributeType.BigVarChar)
                {
                    args.MaxLength = this.SchemaAttribute.Length;
                }
                else
                {
                    args.MaxLength = 2048;
                }
            }
            args.AttributeName = AttributeViewModel.Name;
            // The workflow component id from the activity's variable manager is passed to the text
            // editor.
            var variableManager = new WorkflowVariableManager(ActivityModelItem);
            var componentId = variableManager.GetWorkflowComponentId();
            var vm = new LocalizableTextEditorViewModel(args, resourceDescriptor, componentId, ActivityModelItem, null, IsReadOnly, true);
            this._viewModel = vm;

            return vm;
        }

        private object ViewModel
        {
            get
            {
                return _viewModel;
            }
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            // When no edit has happened yet, a matching editor view model is built so the stored
            // value can still be validated. The text editor is chosen only for a string type that
            // already holds a resource descriptor. Everything else, including a string holding a
            // variable reference, gets the variable browser.
            if (ViewModel == null)
            {
                var valueType = DataTypeManager.Instance.GetGeneralType(this.SchemaAttribute.Datatype);
                if (valueType == typeof(string) && ObjectReference is ResourceDescriptorObjectReference)
                {
                    CreateLocalizableTextEditorViewModel();
                }
                else
                {
                    CreateBrowseVariableExpressionViewModel(valueType);
                }
                // A freshly built editor that is a ContentViewModel first loads its data into the
                // same visitor, then is validated below.
                if (ViewModel is ContentViewModel)
                {
                    (ViewModel as ContentViewModel).LoadData(errorMessageVisitor);
                }
            }
            if (ViewModel is ViewModelBase)
            {
                (ViewModel as ViewModelBase).Validate(errorMessageVisitor);
            }
        }

        public override bool IsValid
        {
            get
            {
                bool value = base.IsValid;
                // An existing editor view model's validity is ANDed in. Before any editor exists,
                // only the base flag counts.
                if (_viewModel is ViewModelBase)
                {
                    value &= (_viewModel as ViewModelBase).IsValid;
                }
                return value;
            }
            set
            {
                // Setting validity is pushed into the current editor view model first, so the
                // combined getter agrees with the value set.
                if (_viewModel is ViewModelBase)
                {
                    (_viewModel as ViewModelBase).IsValid = value;
                }
                base.IsValid = value;
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        private bool IsHtml
        {
            get
            {
                // attribute name ist x und es existeirt auch xHtml
                // x endet auf Html
                if (this.SchemaAttribute.Name.ToUpper().EndsWith("HTML"))
                {
                    // Drops the last four characters to get the plain-text name. Example:
                    // "DescriptionHtml" becomes "Description", and IsHtml is true if the
                    // definition has an attribute named "description" in any casing.
                    string plainTextAttributeName = this.SchemaAttribute.Name.Substring(0, this.SchemaAttribute.Name.Length - 4);

                    return this._schemaDataDefinition.Attributes.Any(
                        attribute => plainTextAttributeName.Equals(attribute.Name, StringComparison.InvariantCultureIgnoreCase));
                }
                return false;
            }
        }

        public override ObjectReference ObjectReference { get; set; }

        /// <summary>
        /// The clone gets the same configuration, definition, read-only flag, reference and
        /// SchemaAttribute. _viewModel is not copied, so the clone builds its own editor on the
        /// next edit or validation.
        /// </summary>
        public override object Clone()
        {
            var clone = new SingleAttributeViewModel(_fullConfigurationItem, _schemaDataDefinition, IsReadOnly) { ObjectReference = this.ObjectReference };
            clone.SchemaAttribute = this.SchemaAttribute;
            return clone;
        }

        public override bool IsEmpty
        {
            get
            {
                // Non-empty only for a variable reference with a non-empty expression, or a
                // resource descriptor whose string form is non-empty. Null and every other
                // reference type count as empty.
                InputVariableObjectReference inputRef = ObjectReference as InputVariableObjectReference;
                if (inputRef != null && !string.IsNullOrEmpty(inputRef.Expression))
                {
                    return false;
                }

                ResourceDescriptorObjectReference resRef = ObjectReference as ResourceDescriptorObjectReference;
                if(resRef != null && resRef.ResourceDescriptor != null && (!string.IsNullOrEmpty(resRef.ResourceDescriptor.ToString())))
                {
                    return false;
                }
                return true;
            }
        }

        private enum EditorType
        {
            Default,
            VariableOrExpression,
            LocalizableEditor
        }
    }
}
