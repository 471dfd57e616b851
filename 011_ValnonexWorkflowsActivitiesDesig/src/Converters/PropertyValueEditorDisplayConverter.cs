using System;
using System.Globalization;
using System.Windows.Data;

namespace Valnonex.Workflows.Activities.Design.Converters
{
    /// <summary>
    /// Used by the inline templates: turns a property value into text with the display converter of
    /// the property's editor (values[0] is the value, values[1] the editor).
    /// </summary>
    public class PropertyValueEditorDisplayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object value = values.Length > 0 ? values[0] : null;
            IValueConverter converter = values.Length > 1 && values[1] is BaseDialogPropertyValueEditor editor ? editor.DisplayValueConverter : null;
            object display = converter != null ? converter.Convert(value, typeof(string), parameter, culture) : value;
            return display?.ToString() ?? string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
