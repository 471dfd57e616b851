/*
 * Supplies the display-format choices for a dynamic table column, each a format string paired with
 * an example text, according to the column's .NET data type. A static constructor builds three
 * shared lists once: date-time patterns, numeric patterns and currency patterns.
 * GetDynamicColumnFormats returns the list for a type, and FindFormat looks up one entry in that
 * same list by its format string. Both choose the list by the same rules: DateTime selects the
 * date-time list, while decimal, float and double select either the currency or the numeric list,
 * depending on whether the attribute type is Currency.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable
{
    public class DynamicColumnFormatProvider
    {
        #region - Fields -

        /// <summary>
        /// These lists are static and are returned as they are, so every provider instance and
        /// every caller shares them; adding or removing items changes the choices everywhere.
        /// </summary>
        private static ObservableCollection<DynamicColumnFormatViewModel> _dateTimeFormats;
        private static ObservableCollection<DynamicColumnFormatViewModel> _decimalFormats;
        private static ObservableCollection<DynamicColumnFormatViewModel> _currencyFormats;
        private Type _dataFormatType;

        #endregion

        #region - Constructor -

        public DynamicColumnFormatProvider()
        {
            _dataFormatType = typeof(object);
        }

        public DynamicColumnFormatProvider(Type dataFormatType)
        {
            _dataFormatType = dataFormatType;
        }

        static DynamicColumnFormatProvider()
        {
            _dateTimeFormats = new ObservableCollection<DynamicColumnFormatViewModel>();
            _decimalFormats = new ObservableCollection<DynamicColumnFormatViewModel>();

            _dateTimeFormats.Add(new DynamicColumnFormatViewModel("d", "Example: 6/15/2008"));
            _dateTimeFormats.Add(new DynamicColumnFormatViewModel("D", "Example: Sunday, June 15, 2008"));
            _dateTimeFormats.Add(new DynamicColumnFormatViewModel("f", "Example: Sunday, June 15, 2008 9:15 PM"));
            _dateTimeFormats.Add(new DynamicColumnFormatViewModel("F", "Example: Sunday, June 15, 2008 9:15:07 PM"));
            _dateTimeFormats.Add(new DynamicColumnFormatViewModel("g", "Example: 6/15/2008 9:15 PM"));
            _dateTimeFormats.Add(new DynamicColumnFormatViewModel("G", "Example: 6/15/2008 9:15:07 PM"));

            _decimalFormats = new ObservableCollection<DynamicColumnFormatViewModel>();
            _decimalFormats.Add(new DynamicColumnFormatViewModel("C", $"Example: 123.456 (en-US) -> $123.46{Environment.NewLine}123.456 (fr-FR) -> 123,46 €"));
            _decimalFormats.Add(new DynamicColumnFormatViewModel("D", "Example: 1234 -> 1234"));
            _decimalFormats.Add(new DynamicColumnFormatViewModel("F", "Example: 1234.567 (en-US) -> 1234.57"));
            _decimalFormats.Add(new DynamicColumnFormatViewModel("P", "Example: 1 (en-US) -> 100.00 %"));

            _currencyFormats = new ObservableCollection<DynamicColumnFormatViewModel>();
            _currencyFormats.Add(new DynamicColumnFormatViewModel("C", "Example: 12.34 -> 12.34"));
            _currencyFormats.Add(new DynamicColumnFormatViewModel("CC", "Example: 123.45 -> 123.45 EUR"));
        }

        #endregion

        /// <summary>
        /// Example: FindFormat(typeof(double), AttributeType.Currency, "CC") returns the "CC"
        /// entry. The same call with any other attribute type searches the numeric list instead,
        /// finds no "CC", and Single throws InvalidOperationException.
        /// </summary>
        public static DynamicColumnFormatViewModel FindFormat(Type dataFormatType, AttributeType attributeType, string format)
        {
            ObservableCollection<DynamicColumnFormatViewModel> formats = null;

            if (dataFormatType == typeof(DateTime))
            {
                formats = _dateTimeFormats;
            }

            if (dataFormatType == typeof(decimal) || dataFormatType == typeof(float) || dataFormatType == typeof(double))
            {
                formats = attributeType == AttributeType.Currency ? _currencyFormats : _decimalFormats;
            }

            if (formats != null)
            {
                // The match is case-sensitive, so "d" and "D" are different date formats; Single
                // throws when no entry matches or when more than one does.
                return formats.Single(f => string.Equals(f.Format, format, StringComparison.InvariantCulture));
            }

            // Types other than DateTime, decimal, float and double, including int, always end
            // here.
            throw new InvalidOperationException($"Couldn't find a valid format for type: {dataFormatType} by format: {format}");
        }

        public ObservableCollection<DynamicColumnFormatViewModel> GetDynamicColumnFormats(Type dataFormatType, AttributeType attributeType)
        {
            // The type passed in replaces the one given to the constructor.
            _dataFormatType = dataFormatType;

            if (_dataFormatType == typeof(DateTime))
            {
                return _dateTimeFormats;
            }

            if (_dataFormatType == typeof(decimal) || _dataFormatType == typeof(float) || _dataFormatType == typeof(double))
            {
                return attributeType == AttributeType.Currency ? _currencyFormats : _decimalFormats;
            }

            // Other types get a fresh empty collection rather than a shared one, so a caller's
            // edits to it affect nothing else.
            return new ObservableCollection<DynamicColumnFormatViewModel>();
        }

    }
}
