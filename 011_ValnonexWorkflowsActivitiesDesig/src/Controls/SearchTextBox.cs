/*
 * Both text changes and the Enter key go through RaiseSearchEvent, so any ancestor element can
 * handle searching with one handler, whichever of the two triggered it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valnonex.Workflows.Activities.Design.Controls
{
    /// <summary>
    /// Text box that raises Search when the user presses Enter or the text changes.
    /// </summary>
    public class SearchTextBox : TextBox
    {
        /// <summary>
        /// Bubble routing lets handlers on ancestors receive the event, not only handlers on the
        /// box itself; the CLR event below only wraps AddHandler and RemoveHandler on this key.
        /// </summary>
        public static readonly RoutedEvent SearchEvent =
            EventManager.RegisterRoutedEvent(nameof(Search), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        public event RoutedEventHandler Search
        {
            add => AddHandler(SearchEvent, value);
            remove => RemoveHandler(SearchEvent, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            RaiseSearchEvent();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
                RaiseSearchEvent();
        }

        private void RaiseSearchEvent()
        {
            RaiseEvent(new RoutedEventArgs(SearchEvent, this));
        }
    }
}
