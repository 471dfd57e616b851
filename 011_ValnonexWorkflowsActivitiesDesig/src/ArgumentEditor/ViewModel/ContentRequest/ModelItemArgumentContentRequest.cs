/*
 * Three request types, each deriving from the previous one, add context for editor view models.
 * The first adds the activity model item, the second the property name and display name, and the
 * third the property type. Each level has two constructors: one without initial content, and one
 * that passes content down the chain to ArgumentContentRequest. The values each level adds can
 * only be set at construction.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest
{
    /// <summary>
    /// A content request that also knows the activity whose property is being edited.
    /// </summary>
    public class ModelItemArgumentContentRequest<K, T> : ArgumentContentRequest<K, T>
    {
        /// <summary>
        /// Content is left unset here. The editor arguments, array flag and read-only flag are
        /// passed up unchanged.
        /// </summary>
        public ModelItemArgumentContentRequest(K editorArguments, bool isResultValueArray, ModelItem activityModelItem, bool isReadOnly = false)
            : base(editorArguments, isResultValueArray, isReadOnly)
        {
            // The model item is stored as given without a null check. Consumers such as
            // ObjectAttributeBrowseObjectViewModel skip loading and checking variables when it is
            // null.
            ActivityModelItem = activityModelItem;
        }

        public ModelItemArgumentContentRequest(IList<T> content, K editorArguments, bool isResultValueArray, ModelItem activityModelItem, bool isReadOnly = false)
            : base(content, editorArguments, isResultValueArray, isReadOnly)
        {
            ActivityModelItem = activityModelItem;
        }

        public ModelItem ActivityModelItem { get; }
    }

    /// <summary>
    /// Adds the edited property's name and display name.
    /// </summary>
    public class PropertyNameContentRequest<K, T> : ModelItemArgumentContentRequest<K, T>
    {
        /// <summary>
        /// Name and display name are optional here, so callers may create a request without them.
        /// </summary>
        public PropertyNameContentRequest(K editorArguments, bool isResultValueArray, ModelItem activityModelItem, string propertyName = null, string propertyDisplayName = null, bool isReadOnly = false)
            : base(editorArguments, isResultValueArray, activityModelItem, isReadOnly)
        {
            PropertyName = propertyName;
            PropertyDisplayName = propertyDisplayName;
        }

        /// <summary>
        /// Unlike the other overload, propertyName and propertyDisplayName have no defaults. A call
        /// that passes content must supply both, though null is accepted.
        /// </summary>
        public PropertyNameContentRequest(IList<T> content, K editorArguments, bool isResultValueArray, ModelItem activityModelItem, string propertyName, string propertyDisplayName, bool isReadOnly = false)
            : base(content, editorArguments, isResultValueArray, activityModelItem, isReadOnly)
        {
            PropertyName = propertyName;
            PropertyDisplayName = propertyDisplayName;
        }

        public string PropertyName { get; }

        public string PropertyDisplayName { get; }
    }

    /// <summary>
    /// Adds the edited property's type, so variable lists can be filtered by it.
    /// </summary>
    public class PropertyTypeContentRequest<K, T> : PropertyNameContentRequest<K, T>
    {
        /// <summary>
        /// Both overloads take the property type positionally. It is stored without a check, so it
        /// can be null.
        /// </summary>
        public PropertyTypeContentRequest(K editorArguments, bool isResultValueArray, ModelItem activityModelItem, string propertyName, string propertyDisplayName, System.Type propertyType, bool isReadOnly = false)
            : base(editorArguments, isResultValueArray, activityModelItem, propertyName, propertyDisplayName, isReadOnly)
        {
            PropertyType = propertyType;
        }

        public PropertyTypeContentRequest(IList<T> content, K editorArguments, bool isResultValueArray, ModelItem activityModelItem, string propertyName, string propertyDisplayName, System.Type propertyType, bool isReadOnly = false)
            : base(content, editorArguments, isResultValueArray, activityModelItem, propertyName, propertyDisplayName, isReadOnly)
        {
            PropertyType = propertyType;
        }

        public System.Type PropertyType { get; }
    }
}
