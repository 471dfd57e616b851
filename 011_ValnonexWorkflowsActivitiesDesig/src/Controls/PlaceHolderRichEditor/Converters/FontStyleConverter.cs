/*
 * Converts a WPF FontStyle to a bool that is true only for italic, and converts a bool back to
 * Italic or Normal, so an italic toggle can bind to a text style.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.Converters
{

    /// <summary>
    /// Convert between bool and FontStyles.Italic
    /// </summary>
    public class FontStyleConverter : IValueConverter
    {
        #region - IValueConverter Members -

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            // Because of the exact-type check, null or a value of any other type gives false
            // instead of throwing a cast exception.
            if ((value != null) && (value.GetType() == typeof(FontStyle)))
            {
                FontStyle font = (FontStyle) value;
                result = (font == FontStyles.Italic);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FontStyle result = FontStyles.Normal;
            // Null or a non-bool value falls back to Normal, so the bound style is reset rather
            // than left as it was.
            if ((value != null) && (value.GetType() == typeof(bool)))
            {
                bool italic = (bool) value;
                result = italic ? FontStyles.Italic : FontStyles.Normal;
            }

            return result;
        }

        #endregion
    }
}
