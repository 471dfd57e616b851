/*
 * Converts a WPF FontWeight to a bool that is true only for Bold, and converts a bool back to Bold
 * or Normal, so a bold toggle can bind to a text weight.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.Converters
{

    /// <summary>
    /// Convert between bool and FontWeights.Bold
    /// </summary>
    public class FontWeightConverter : IValueConverter
    {
        #region - IValueConverter Members -

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            if ((value != null) && (value.GetType() == typeof(FontWeight)))
            {
                var font = (FontWeight) value;
                // Other heavy weights such as SemiBold or Black compare unequal to Bold and give
                // false.
                result = (font == FontWeights.Bold);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FontWeight result = FontWeights.Normal;
            // Null or any non-bool value yields Normal, so an unset binding clears bold.
            if ((value != null) && (value.GetType() == typeof(bool)))
            {
                bool bold = (bool) value;
                result = bold ? FontWeights.Bold : FontWeights.Normal;
            }

            return result;
        }

        #endregion
    }
}
