using System;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Linq.Expressions;

using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.Controls;

using talnerex.SPS.Instrumentation;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base
{
    /// <summary>
    /// base class for a view model for activity argument editors within the
    /// activity designer.
    /// </summary>
    [Serializable]
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private static ILogger _log = LoggerManager.GetLog();
        private bool _isValid = true;
        private bool _isReadOnly;
        private string _errorMessage;

        public ErrorMessageVisitor _errorMessageVisitor;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
            }
        }

        /// <summary>
        /// Each call starts a new visitor and clears ErrorMessage, so the result depends only on
        /// what OnValidate sets this time. IsValid is left unchanged.
        /// </summary>
        public bool Validate()
        {
            // Initialize
            _errorMessageVisitor = new ErrorMessageVisitor();

            ErrorMessage = null;
            OnValidate(_errorMessageVisitor);

            return string.IsNullOrEmpty(ErrorMessage);
        }

        public virtual bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                // Only real changes raise the event, so setting the same value notifies no one.
                if (_isValid != value)
                {
                    _isValid = value;
                    RaisePropertyChanged("IsValid");
                }
            }
        }

        /// <summary>
        /// Uses the caller's visitor so several editors can collect messages into one.
        /// </summary>
        public bool Validate(ErrorMessageVisitor errorMessageVisitor)
        {
            _errorMessageVisitor = errorMessageVisitor;

            // Cleared first so a message from an earlier run cannot mark this run as failed.
            ErrorMessage = null;
            // Reset first as well, so IsValid returns to true once the input is valid; OnValidate
            // and this run's ErrorMessage may still set it to false.
            IsValid = true;
            OnValidate(_errorMessageVisitor);


            if (string.IsNullOrEmpty(ErrorMessage) == false)
            {
                IsValid = false;
            }
            // The return value comes from the visitor's text, not ErrorMessage, so messages added
            // by other editors sharing the visitor also make this false.
            return string.IsNullOrEmpty(_errorMessageVisitor.ToString());
        }

        protected virtual void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            // To be overridden by custom view models of argument editors.
        }

        protected void SetNoError()
        {
            InformationHandler.Instance.Publish(null);
        }

        protected void SetError(string errorMessage)
        {
            _log.Error(errorMessage);

            InformationBarViewModel infoEvent = new InformationBarViewModel();
            infoEvent.DisplayError = true;
            infoEvent.InfoType = InformationTypeEnum.Error;
            infoEvent.InformationShortMessage = errorMessage;

            InformationHandler.Instance.Publish(infoEvent);
        }

        /// <summary>
        /// raises this object's <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">the property that has a new value.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps it from becoming null if the last subscriber
            // leaves between the check and the call.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <typeparam name="T">the property's value type that has a new value.</typeparam>
        /// <param name="property">a lambda expression for the property that has a new value.</param>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            // With no subscribers, an unsupported expression returns quietly instead of throwing.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                var memberExpression = property.Body as MemberExpression;
                if (memberExpression == null)
                {
                    throw new NotSupportedException("Invalid expression passed. Only property member should be selected.");
                }

                // For example, () => IsReadOnly raises "IsReadOnly".
                propertyChanged(this, new PropertyChangedEventArgs(memberExpression.Member.Name));
            }
        }

        #region IsReadOnly

        /// <summary>
        /// Indicates whether the argument view model is read only.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    RaisePropertyChanged(() => IsReadOnly);
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets display name for the specified model property.
        /// </summary>
        /// <param name="modelProperty">Model property.</param>
        /// <returns>The display name if specified; the property name otherwise.</returns>
        protected string GetPropertyDisplayName(ModelProperty modelProperty)
        {
            // A null property gives null, not an empty name.
            if (modelProperty == null)
            {
                return null;
            }

            var displayNameAttribute = modelProperty.Attributes[typeof(DisplayNameAttribute)];
            var displayName = string.Empty;

            if (displayNameAttribute != null)
            {
                displayName = ((DisplayNameAttribute)displayNameAttribute).DisplayName;
            }

            // A missing or empty display name falls back to the property's own name.
            return string.IsNullOrEmpty(displayName) ? modelProperty.Name : displayName;
        }
    }
}
