/*
 * Pairs a value with a display title for list entries; it does not override equality, so two items
 * compare by reference.
 */
namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel
{
    public class ListItem<T>
    {
        /// <summary>
        /// Value
        /// </summary>
        public T Value
        {
            get; set;
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get; set;
        }

        /// <summary>
        /// Konstructor
        /// </summary>
        public ListItem(T value, string title)
        {
            Value = value;
            Title = title;
        }
    }
}
