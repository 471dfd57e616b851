/*
 * Gathers the error messages of view models into one text, and defines a content view model keyed
 * by an editor-argument type. Accept records each non-empty message once, in first-seen order.
 * ToString joins the recorded messages with newlines and caches the result.
 * ArgumentContentViewModel reads its editor arguments and read-only flag from its content request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.WPF.Controls.Commands;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base
{
    public class ErrorMessageVisitor
    {
        /// <summary>
        /// Messages only ever get added, and duplicates are refused, so the list's count changes
        /// exactly when its content does.
        /// </summary>
        private List<string> _errors = new List<String>();
        private StringBuilder _errorMessage = new StringBuilder();
        private int _count;

        public void Accept(ViewModelBase viewModel)
        {
            if (!string.IsNullOrEmpty(viewModel.ErrorMessage)
                && !_errors.Contains(viewModel.ErrorMessage))
            {
                _errors.Add(viewModel.ErrorMessage);
            }
        }

        public override string ToString()
        {
            // A matching count means the cached text is current. For example, after two Accepts
            // with "A" and "B", the text is "A" newline "B".
            if (_count == _errors.Count)
            {
                return _errorMessage.ToString();
            }
            else
            {
                _count = _errors.Count;
                bool firstElement = true;
                _errorMessage.Clear();
                foreach (var error in _errors)
                {
                    if (firstElement)
                    {
                        firstElement = false;
                    }
                    else
                    {
                        _errorMessage.Append(Environment.NewLine);
                    }
                    _errorMessage.Append(error);
                }
                return _errorMessage.ToString();
            }
        }

    }

    public class ArgumentContentViewModel<K, T> : ContentViewModel<T>
    {
        public ArgumentContentViewModel(ArgumentContentRequest<K, T> argumentContentRequest)
            : base(argumentContentRequest)
        {
        }

        public K EditorArguments
        {
            get
            {
                return ((ArgumentContentRequest<K, T>) ContentRequest).EditorArguments;
            }
        }

        public override bool IsReadOnly
        {
            get { return ContentRequest.IsReadOnly; }
        }
    }
}
