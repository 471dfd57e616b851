using System;
using System.Collections.Generic;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema;
using System.IO;
using System.Runtime.Serialization;


namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
{
    /// <summary>
    /// Definiert Parameter für den RelatedObjectSelector
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class RelatedObjectEditorArgumentsAttribute : EditorRequiredArgumentsAttribute
    {
        /// <summary>
        /// BaseCI über den die Relation definiert wird
        /// </summary>
        private SchemaObjectDescriptor _baseCI;
        public SchemaObjectDescriptor BaseCI { 
            get { return _baseCI; }
            // The event field starts with an empty handler, so Invoke never hits null; every
            // assignment raises it, even when the value is unchanged.
            set { _baseCI = value; BaseCiChanged.Invoke(this, EventArgs.Empty);  } 
        }

        /// <summary>
        /// gibt es die vordefinierten CIs die eine Relation haben
        /// z.B Person ist Relation vom BaseCI person
        /// </summary>
        public List<SchemaObjectDescriptor> TargetCIs
        {
            get;
            set;
        }

        /// <summary>
        /// Mehrfachauswahl möglich?
        /// </summary>
        public bool MultiSelect
        {
            get;
            set;
        }

        ///<summary>
        /// Ob das Objekt statisch ist
        /// </summary>
        public bool AllowStatic
        {
            get;
            set;
        }

        /// <summary>
        ///  Ob das Objekt dynamisch sein kann
        /// </summary>
        public bool AllowDynamic
        {
            get;
            set;
        }

        /// <summary>
        /// Ob das Objekt variable sein kann
        /// </summary>
        public bool AllowVariable
        {
            get;
            set;
        }

        /// <summary>
        /// Ob alternativ ein Ausdruck eingegeben werden kann (True/False)
        /// </summary>
        public bool AllowExpression
        {
            get;
            set;
        }

        /// <summary>
        /// Der Vue Filter auf das Objekt der auf das Query Result angewendet wird
        /// </summary>
        public string Filter
        {
            get;
            set;
        }

        /// <summary>
        /// Ob ein CIAttribute zur Auswahl steht
        /// </summary>
        public bool AllowAttribute
        {
            get;
            set;
        }

        /// <summary>
        /// Ob die Ableitungen ausgeblendet werden sollen
        /// </summary>
        public bool HideRelatons
        {
            get;
            set;
        }

        /// <summary>
        /// Ob die Ansicht Datendefinition angezeigt werden soll
        /// </summary>
        public bool ShowRelatedDataDefinitions
        {
            get;
            set;
        }

        public bool HideDisplayExpression
        {
            get;
            set;
        }

        public bool IsDynamicReletedObjectsEnabled
        {
            get;
            set;
        }

        public bool IsDynamicAddExpressionEnabled
        {
            get;
            set;
        }

        public IEnumerable<IDynamicTreeViewItemViewModel> InitialSelectedObjects
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to true, so a where expression is allowed unless a caller turns it off.
        /// </summary>
        private bool _allowWhereExpression = true;
        public bool AllowWhereExpression
        {
            get
            {
                return _allowWhereExpression;
            }
            set
            {
                _allowWhereExpression = value;
            }
        }

        /// <summary>
        /// zeigt auf das Variable/Expression von denn man ableiten kann
        /// </summary>
        public string ParentExpression { get; set; }

        /// <summary>
        /// Gibt es das CIobjekt in der gegebenen Targetbasis
        /// </summary>
        public bool TargetCIEqualsToBaseCI { get; set; }

        /// <summary>
        /// The parameterless form enables static, dynamic, variable and expression input and
        /// related data definitions; MultiSelect, AllowAttribute and the hide flags stay false.
        /// </summary>
        public RelatedObjectEditorArgumentsAttribute()
        {
            AllowStatic = true;
            AllowDynamic = true;
            AllowVariable = true;
            AllowExpression = true;
            IsDynamicReletedObjectsEnabled = true;
            IsDynamicAddExpressionEnabled = true;
            ShowRelatedDataDefinitions = true;
        }

        /// <summary>
        /// The two dynamic flags are always set to true here and cannot be passed in; the optional
        /// parameters keep where expressions and data definitions on by default.
        /// </summary>
        public RelatedObjectEditorArgumentsAttribute(SchemaObjectDescriptor baseCI, List<SchemaObjectDescriptor> targetCIs, bool multiSelect, bool allowStatic, bool allowDynamic, bool allowVariable, bool allowExpression, string filter, bool allowAttribute = false, bool allowWhereExpression = true, string parentExpression = null, bool showRelatedDataDefinitions = true)
        {
            IsDynamicReletedObjectsEnabled = true;
            IsDynamicAddExpressionEnabled = true;
            BaseCI = baseCI;
            TargetCIs = targetCIs;
            MultiSelect = multiSelect;
            AllowStatic = allowStatic;
            AllowDynamic = allowDynamic;
            AllowVariable = allowVariable;
            AllowExpression = allowExpression;
            Filter = filter;
            ParentExpression = parentExpression;
            AllowAttribute = allowAttribute;
            AllowWhereExpression = allowWhereExpression;
            ShowRelatedDataDefinitions = showRelatedDataDefinitions;
        }


        /// <summary>
        /// The short form the metadata classes use: base type, target types and multi-select, then
        /// whether variables and expressions are allowed; static and dynamic picks stay allowed
        /// unless turned off by name.
        /// </summary>
        public RelatedObjectEditorArgumentsAttribute(SchemaObjectDescriptor requestContext, List<SchemaObjectDescriptor> possibleReferenceTypes, bool multiSelect, bool allowVariable = true, bool isScriptable = true, bool allowStatic = true, bool allowDynamic = true)
            : this(requestContext, possibleReferenceTypes, multiSelect, allowStatic, allowDynamic, allowVariable, isScriptable, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelatedObjectEditorArgumentsAttribute" /> class with the properties of
        /// the specified source Object, Makes a deep copy of the object
        /// </summary>
        /// <param name="copiedObject">The object to initialize all properties of this class against.</param>
        public RelatedObjectEditorArgumentsAttribute(RelatedObjectEditorArgumentsAttribute copiedObject)
        {
            // BaseCI is shared by reference, not cloned, and assigning it raises BaseCiChanged on
            // the new instance.
            BaseCI = copiedObject.BaseCI;

            // When the source list is null, TargetCIs stays null on the copy as well.
            if (copiedObject.TargetCIs != null)
            {
                // Only the target list is deep-copied, so editing the copy's targets leaves the
                // source untouched.
                TargetCIs = CloneList(copiedObject.TargetCIs);
            }

            MultiSelect = copiedObject.MultiSelect;
            AllowStatic = copiedObject.AllowStatic;
            AllowDynamic = copiedObject.AllowDynamic;
            AllowVariable = copiedObject.AllowVariable;
            AllowExpression = copiedObject.AllowExpression;
            Filter = copiedObject.Filter;

            AllowAttribute = copiedObject.AllowAttribute;
            ParentExpression = copiedObject.ParentExpression;
            AllowWhereExpression = copiedObject.AllowWhereExpression;
            // IsMandatory is copied here although the parameterised constructor never sets it.
            IsMandatory = copiedObject.IsMandatory;

            IsDynamicAddExpressionEnabled = copiedObject.IsDynamicAddExpressionEnabled;
            IsDynamicReletedObjectsEnabled = copiedObject.IsDynamicReletedObjectsEnabled;

            // The initial selection is shared with the source, not duplicated.
            InitialSelectedObjects = copiedObject.InitialSelectedObjects;
            ShowRelatedDataDefinitions = copiedObject.ShowRelatedDataDefinitions;
            HideRelatons = copiedObject.HideRelatons;
            HideDisplayExpression = copiedObject.HideDisplayExpression;
            TargetCIEqualsToBaseCI = copiedObject.TargetCIEqualsToBaseCI;
            PropertyValueChangingHandler = copiedObject.PropertyValueChangingHandler;
            PropertyValueChangedHandler = copiedObject.PropertyValueChangedHandler;
        }

        /// <summary>
        /// event wird aufgerufen wenn BaseCI geändert wird
        /// </summary>
        public event EventHandler BaseCiChanged = (sender, args) => { };

        public PropertyValueChangingDelegate PropertyValueChangingHandler { get; set; }
        public PropertyValueChangedDelegate PropertyValueChangedHandler { get; set; }


        /// <summary>
        /// Creates a deep copy of a list
        /// </summary>
        /// <param name="oldList">List to copy</param>
        /// <returns>Deep-copied list</returns>
        static List<T> CloneList<T>(List<T> oldList)
        {
            // Deep copy by serializing to memory and reading back, so T must be serializable by
            // DataContractSerializer or this throws.
            DataContractSerializer serializer = new DataContractSerializer(typeof(List<T>));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, oldList);
                // Rewind so ReadObject starts at the beginning of what was just written.
                stream.Position = 0;
                return (List<T>)serializer.ReadObject(stream);
            }
        }
    }
}
