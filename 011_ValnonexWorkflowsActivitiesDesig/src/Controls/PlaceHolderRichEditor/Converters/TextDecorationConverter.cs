/*
 * Converts a TextDecorationCollection to a bool that is true for underline, and converts a bool
 * back to the Underline collection or null, so an underline toggle can bind to text decorations.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.Converters
{

    /// <summary>
    /// Convert between bool and TextDecorations.Underline
    /// </summary>
    public class TextDecorationConverter : IValueConverter
    {
        #region - IValueConverter Members -

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            if ((value != null) && (value.GetType() == typeof(TextDecorationCollection)))
            {
                TextDecorationCollection textDecorations = (TextDecorationCollection) value;
                // The match uses ==, so a collection holding underline together with another
                // decoration, such as strikethrough, gives false.
                result = (textDecorations == TextDecorations.Underline);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TextDecorationCollection result = null;
            if ((value != null) && (value.GetType() == typeof(bool)))
            {
                bool underline = (bool) value;
                // False, null or a non-bool value returns null rather than an empty collection.
                result = underline ? TextDecorations.Underline : null;
            }

            return result;
        }
        #endregion
    }
}
