/*
 * Pairs a value with an optional format string and format provider. ToString picks a conversion
 * from the value's runtime type and uses a default format for that type when none was given.
 */
namespace Valnonex.CUSTUtility.Core {
    using System;
    using System.Globalization;

    /// <summary>
    /// Creates a typed object holding a value along with a specific tostring format.
    /// <br/>
    /// Ex: <code>SQL: 'SELECT ''' + Convert.ToString(0.10, CultureInfo.InvariantCulture) + ''''</code>
    /// </summary>
    public class FormattedValue<T> {
        private T _value;
        public T Value { get { return _value; } }
        private string _format = null;
        public string Format { get { return _format; } }
        private IFormatProvider _formatProvider;
        public IFormatProvider FormatProvider { get { return _formatProvider; } }

        /// <summary>
        /// An empty format is stored as null so the type defaults in ToString apply; a null
        /// provider becomes the invariant culture.
        /// </summary>
        public FormattedValue(T value, string format, IFormatProvider formatProvider = null) {
            _value = value;
            if (!string.IsNullOrEmpty(format)) _format = format;
            _formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Example: the double 0.1 with no format gives "0.10" through F2. Bool ignores the format,
        /// and types not listed, such as uint or sbyte, go through Convert.ToString with only the
        /// provider.
        /// </summary>
        public override string ToString() {
            if (_value is int ||
                    _value is long ||
                    _value is short ||
                    _value is byte)
                return Convert.ToInt64(_value).ToString(_format ?? "D1", _formatProvider);
            else if (_value is double ||
                     _value is float)
                return Convert.ToDouble(_value).ToString(_format ?? "F2", _formatProvider);
            else if (_value is decimal)
                return Convert.ToDecimal(_value).ToString(_format ?? "F2", _formatProvider);
            else if (_value is bool)
                return Convert.ToBoolean(_value).ToString(_formatProvider);
            else if (_value is DateTime)
                return Convert.ToDateTime(_value).ToString(_format ?? "yyyy-MM-dd HH:mm:ss", _formatProvider);
            else
                return Convert.ToString(_value, _formatProvider);
        }
    }
}
