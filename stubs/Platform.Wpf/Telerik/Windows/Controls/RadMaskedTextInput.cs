// Stand-in for the Telerik UI for WPF library.
using System.Windows;
using System.Windows.Controls;
namespace Telerik.Windows.Controls
{
    public class RadMaskedTextInput : Control
    {
        public static readonly RoutedEvent ValueChangingEvent = EventManager.RegisterRoutedEvent(nameof(ValueChanging), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadMaskedTextInput));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(string), typeof(RadMaskedTextInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Value { get => (string)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        /// <summary>
        /// Nothing in this stub raises ValueChanging, while Telerik raises it before the value
        /// changes.
        /// </summary>
        public event RoutedEventHandler ValueChanging
        {
            add => AddHandler(ValueChangingEvent, value);
            remove => RemoveHandler(ValueChangingEvent, value);
        }
    }
}
