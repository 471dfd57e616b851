/*
 * Abstract base for view models that hold one attribute value in the argument editor. Subclasses
 * supply the edit command, the emptiness check, cloning and the display title. ActivityModelItem
 * and IsValid are forwarded to the owning AttributeViewModel. Subclasses call RaiseValueChanged
 * after changing the value, so bindings on ValueTitle refresh and ValueChanged subscribers are
 * notified.
 */
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using System;
using System.Activities.Presentation.Model;
using System.Windows.Input;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    public abstract class AttributeValueBaseViewModel : ViewModelBase, ICloneable
    {
        public virtual ObjectReference ObjectReference { get; set; }

        public virtual string ValueTitle
        {
            get
            {
                return "AttributeValueBaseViewModel"; 
            }
        }

        /// <summary>
        /// Needs AttributeViewModel to be set first; if it is null, reading this property throws a
        /// NullReferenceException.
        /// </summary>
        public ModelItem ActivityModelItem
        {
            get { return AttributeViewModel.ActivityModelItem; }
        }

        public ObjectAttributeViewModel AttributeViewModel { get; set; }

        public abstract ICommand EditCommand { get; }

        public virtual bool IsVariableSelectionAllowed
        {
            get { return false; }
        }

        public abstract object Clone();

        public abstract bool IsEmpty
        {
            get;
        }

        public event EventHandler ValueChanged;

        protected void RaiseValueChanged()
        {
            // ValueTitle is announced before the event fires, so the title binding is refreshed by
            // the time handlers run.
            this.RaisePropertyChanged(() => ValueTitle);

            if (ValueChanged != null)
            {
                ValueChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Validity is stored on the owning attribute view model. With no owner, the value counts
        /// as valid and setting IsValid has no effect.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (this.AttributeViewModel != null)
                {
                    return this.AttributeViewModel.IsValid;
                }

                return true;
            }

            set
            {
                if (this.AttributeViewModel != null)
                {
                    this.AttributeViewModel.IsValid = value;
                }
            }
        }
    }
}
