/*
 * Typed content view model whose item list lives in a ContentRequestBase passed to the
 * constructor. Content reads and writes go straight through to that request, and setting it raises
 * a property notification followed by the ContentChanged event. LoadData runs the base load, then
 * validates any non-empty content and marks it obsolete on failure. IsValidatedOnLoad stays true
 * for the whole load so validation code can detect it. Clear marks content obsolete, swaps in an
 * empty list and calls a hook for clearing selections.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.WPF.Controls.Commands;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base
{
    public class ContentViewModel<T> : ContentViewModel
    {
        private readonly ContentRequestBase<T> _contentRequest;
        private bool _isValidatedOnLoad;

        public event ContentChangedNotification<T> ContentChanged;

        public ContentViewModel(ContentRequestBase<T> contentRequest)
            : base()
        {
            // A null request is accepted here; it only fails, with ArgumentNullException, when
            // ContentRequest is first read.
            _contentRequest = contentRequest;
        }
        
        protected void OnContentChanged()
        {
            if (ContentChanged != null)
            {
                ContentChanged(Content);
            }
        }

        public bool IsValidatedOnLoad
        {
            get { return _isValidatedOnLoad; }
        }

        public override void LoadData(ErrorMessageVisitor errorMessageVisitor)
        {
            // The flag is true only between here and the reset below; an exception from the load
            // or from Validate skips the reset.
            _isValidatedOnLoad = true;
            base.LoadData(errorMessageVisitor);

            // Null or empty content skips validation, so a fresh, empty editor is never flagged
            // obsolete.
            if (Content != null && Content.Any())
            {
                ErrorMessage = null;
                // This overload leaves the messages in the caller's visitor, while the
                // parameterless overload reports them through SetError.
                var ok = Validate(errorMessageVisitor);
                if (!ok)
                {
                    // IsContentObsolete is only ever set to true in this class, never back to
                    // false.
                    IsContentObsolete = true;
                }
            }
            
            _isValidatedOnLoad = false;
        }

        public override void LoadData()
        {
            _isValidatedOnLoad = true;
            base.LoadData();

            if (Content != null && Content.Any())
            {
                ErrorMessage = null;
                var errorMessageVisitor = new ErrorMessageVisitor();
                var ok = Validate(errorMessageVisitor);
                if (!ok)
                {
                    IsContentObsolete = true;
                    SetError(errorMessageVisitor.ToString());
                }
            }
            
            _isValidatedOnLoad = false;
        }

        public virtual IList<T> Content
        {
            get { return ContentRequest.Content; }
            set
            {
                ContentRequest.Content = value;
                RaisePropertyChanged(() => Content);
                // Notification order: the property change first, then ContentChanged with the list
                // read back from the request.
                OnContentChanged();
            }
        }

        protected ContentRequestBase<T> ContentRequest
        {
            get
            {
                if (_contentRequest == null)
                {
                    throw new System.ArgumentNullException("ContentRequest");
                }

                return _contentRequest;
            }
        }

        public bool IsResultValueArray
        {
            get { return ContentRequest.IsResultValueArray; }
        }

        private bool _isContentObsolete;

        public bool IsContentObsolete
        {
            get { return _isContentObsolete; }
            protected set
            {
                _isContentObsolete = value;
                RaisePropertyChanged(() => IsContentObsolete);
            }
        }

        protected override void OnClearExecute(object obj)
        {
            IsContentObsolete = true;
            // Assigning through the Content setter rather than the request means listeners get
            // both the notification and ContentChanged.
            Content = new List<T>();
            ClearSelectedObjectsCollection();
        }

        protected override bool OnClearCanExecute(object obj)
        {
            if (IsReadOnly)
                return false;
            // Clear is enabled only when at least one item exists; null content or an empty list
            // disables it.
            if (Content != null && Content.Any())
            {
                return true;
            }

            return false;
        }

        protected virtual void ClearSelectedObjectsCollection()
        {

        }
    }
}
