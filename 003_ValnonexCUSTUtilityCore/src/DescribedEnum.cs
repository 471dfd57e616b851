/*
 * Wraps a struct value, meant for enum members, so that ToString shows the member's
 * DescriptionAttribute text instead of its name. Implicit conversions let the wrapper and the raw
 * value stand in for each other. DescribedEnum looks up the public field named by the value's
 * text, and falls back to that text when there is no such field or no single description.
 * Described repeats the same logic and is marked obsolete as an error, so any use of it fails to
 * compile.
 */
using System;
using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    public struct DescribedEnum<T> where T : struct
    {
        private T _value;

        public T Value
        {
            get { return _value; }
        }

        public DescribedEnum(T value)
        {
            _value = value;
        }

        public override string ToString()
        {
            var str = _value.ToString();
            // GetField uses the ToString text, so a flags combination or an undefined value gives
            // no field and GetField returns null; the plain text is then shown.
            var field = typeof(T).GetField(str);
            if (field == null)
            {
                return str;
            }
            var attrs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Only a single attribute counts; with none, the member name is kept.
            if (attrs.Length == 1)
            {
                str = ((DescriptionAttribute)attrs[0]).Description;
            }
            return str;
        }

        public static implicit operator DescribedEnum<T>(T value)
        {
            return new DescribedEnum<T>(value);
        }

        /// <summary>
        /// A default-initialised wrapper converts back to default(T).
        /// </summary>
        public static implicit operator T(DescribedEnum<T> value)
        {
            return value._value;
        }
    }

    [Obsolete("Please use DescribedEnum", true)]
    public struct Described<T> where T : struct
    {
        private T _value;

        public T Value
        {
            get { return _value; }
        }

        public Described(T value)
        {
            _value = value;
        }

        public override string ToString()
        {
            var str = _value.ToString();
            var attrs = typeof(T).GetField(str).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attrs.Length == 1)
            {
                str = ((DescriptionAttribute)attrs[0]).Description;
            }
            return str;
        }

        public static implicit operator Described<T>(T value)
        {
            return new Described<T>(value);
        }

        public static implicit operator T(Described<T> value)
        {
            return value._value;
        }

    }
}
