using System.Collections.Generic;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest
{
    /// <summary>
    /// Carries the values an editor dialog starts with and returns, and whether the edited
    /// property holds one value or a list.
    /// </summary>
    public class ContentRequestBase<T>
    {
        public ContentRequestBase(bool isResultValueArray, bool isReadOnly = false)
            : this(null, isResultValueArray, isReadOnly)
        {
        }

        public ContentRequestBase(IList<T> content, bool isResultValueArray, bool isReadOnly = false)
        {
            Content = content;
            IsResultValueArray = isResultValueArray;
            IsReadOnly = isReadOnly;
        }

        public IList<T> Content { get; set; }

        public bool IsResultValueArray { get; }

        public bool IsReadOnly { get; set; }
    }

    public delegate void ContentChangedNotification<T>(IList<T> content);
}
