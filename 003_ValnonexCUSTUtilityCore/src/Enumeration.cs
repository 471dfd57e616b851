/*
 * Class-style enumerations: each subclass declares public static fields of its own type, and
 * reflection collects them. GetValues reads those fields, drops entries marked Obsolete, and every
 * lookup by value, name or display name searches that filtered list, so obsolete members are never
 * found by lookup. Instances compare by Value, with Equals also requiring the same runtime type.
 * Name, DisplayName and CodeName derive their text from the stored name, the display name and the
 * numeric value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Valnonex.CUSTUtility.Core
{
    public abstract class Enumeration : IEnumerationBase, IComparable
    {
        public bool Obsolete { get; protected set; }

        protected readonly string _name;
        protected readonly string _displayName;

        protected Enumeration(int value, string name, string displayName = null, bool obsolete = false)
        {
            Value = value;
            _name = name;
            _displayName = displayName;
            Obsolete = obsolete;
        }


        public int Value { get; protected set; }

        public string Name => Strings.CoalesceW(_name, Value.ToString());

        public string DisplayName => Strings.CoalesceW(_displayName, _name, Value.ToString());

        /// <summary>
        /// CodeName is Name with spaces turned into underscores, so "Credit Card" gives
        /// "Credit_Card". GetValueByName undoes this in its second pass.
        /// </summary>
        public string CodeName => Strings.CoalesceW(_name, Value.ToString()).Replace(' ', '_');

        public override string ToString()
        {
            return Name;
        }


        [Obsolete(@"Please use method GetValues() instead.", true)]
        public static IEnumerable<T> GetAll<T>() where T : Enumeration, new()
        {
            var type = typeof(T);
            var fields = type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);

            foreach (var info in fields)
            {
                T instance = new T();
                var locatedValue = info.GetValue(instance) as T;

                if (locatedValue != null)
                {
                    yield return locatedValue;
                }
            }
        }

        /// <summary>
        /// DeclaredOnly reads only fields declared on T itself, not on its base classes.
        /// OfType&lt;T&gt; drops static fields of other types and null fields.
        /// </summary>
        public static List<T> GetValues<T>() where T : Enumeration
        {
            Type enumType = typeof(T);

            var fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);

            return fields.Select(f => f.GetValue(null)).OfType<T>().Where(a=>!a.Obsolete).ToList();
        }

        /// <summary>
        /// With includeObsolete false this returns the same list as GetValues&lt;T&gt;().
        /// </summary>
        public static List<T> GetValues<T>(bool includeObsolete) where T : Enumeration
        {
            Type enumType = typeof(T);

            var fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);

            return fields.Select(f => f.GetValue(null)).OfType<T>().Where(a => includeObsolete || !a.Obsolete).ToList();
        }

        public static T GetValueByValue<T>(int value) where T : Enumeration
        {
            var enums = GetValues<T>();
            
            return enums.FirstOrDefault(a => value == a.Value);
        }

        public static bool TryGetValueByValue<T>(int value, out T kind) where T : Enumeration
        {
            var enums = GetValues<T>();
            kind = enums.FirstOrDefault(a => value == a.Value);
            return kind != null;
        }

        /// <summary>
        /// The exact match is tried first. If none is found, underscores become spaces and the
        /// search runs again, so "Credit_Card" finds Name "Credit Card". A null name that finds no
        /// first-pass match throws NullReferenceException at name.Replace.
        /// </summary>
        public static T GetValueByName<T>(string name) where T : Enumeration
        {
            var enums = GetValues<T>();
            var result = enums.FirstOrDefault(a => string.Equals(name, a.Name));
            return result ?? enums.FirstOrDefault(a => string.Equals(name.Replace('_', ' '), a.Name));            
        }

        public static T GetValueByName<T>(string name, StringComparison comparison) where T : Enumeration
        {
            var enums = GetValues<T>();
            var result = enums.FirstOrDefault(a => string.Equals(name, a.Name, comparison));
            return result ?? enums.FirstOrDefault(a => string.Equals(name.Replace('_', ' '), a.Name, comparison));
        }

        /// <summary>
        /// Returns false, with kind null, when neither pass of GetValueByName finds a match.
        /// </summary>
        public static bool TryGetValueByName<T>(string name, out T kind) where T : Enumeration
        {
            kind = GetValueByName<T>(name);
            return kind != null;
        }

        public static bool TryGetValueByName<T>(string name, StringComparison comparison, out T kind) where T : Enumeration
        {
            kind = GetValueByName<T>(name, comparison);
            return kind != null;
        }


        /// <summary>
        /// Two values are equal only if they have the same runtime type and the same Value. A
        /// different subclass with the same Value is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherValue = obj as Enumeration;

            if (otherValue == null)
            {
                return false;
            }

            var typeMatches = GetType().Equals(obj.GetType());
            var valueMatches = Value.Equals(otherValue.Value);

            return typeMatches && valueMatches;
        }

        public bool ValuesEqual(Enumeration otherValue)
        {
            return Value == otherValue.Value;
        }

        /// <summary>
        /// Hashing uses Value alone, which stays consistent with Equals because equal objects
        /// always share their Value.
        /// </summary>
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// Gives the absolute gap between the two values, e.g. 7 and 3 give 4. A null argument
        /// throws.
        /// </summary>
        public static int Difference(Enumeration firstValue, Enumeration secondValue)
        {
            return Math.Abs(firstValue.Value - secondValue.Value);
        }

        public static T FromValue<T>(int value) where T : Enumeration, new()
        {
            return parse<T, int>(value, "value", item => item.Value == value);
        }

        public static T FromDisplayName<T>(string displayName) where T : Enumeration, new()
        {
            return parse<T, string>(displayName, "display name", item => item.DisplayName == displayName);
        }

        /// <summary>
        /// Searches the non-obsolete values for the first one the predicate accepts. On no match it
        /// throws ApplicationException, e.g. "'5' is not a valid value in " followed by the full
        /// name of T.
        /// </summary>
        private static T parse<T, K>(K value, string description, Func<T, bool> predicate) where T : Enumeration, new()
        {
            T matchingItem = GetValues<T>().FirstOrDefault(predicate);

            if (matchingItem == null)
            {
                var message = string.Format("'{0}' is not a valid {1} in {2}", value, description, typeof(T));
                throw new ApplicationException(message);
            }

            return matchingItem;
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-Enumeration argument, and a null argument
        /// throws NullReferenceException.
        /// </summary>
        public int CompareTo(object other) => Value.CompareTo(((Enumeration)other).Value);

        /// <summary>
        /// A null operand throws NullReferenceException, since it dereferences value.
        /// </summary>
        public static implicit operator int(Enumeration value) => value.Value;

        public static implicit operator String(Enumeration value) => value.Name;

        #region Equality

        /// <summary>
        /// These operators compare Value only and ignore type, unlike Equals. Two nulls are equal,
        /// and null differs from any instance or int.
        /// </summary>
        public static bool operator ==(Enumeration enum1, Enumeration enum2) => Equals(enum1?.Value, enum2?.Value);
        public static bool operator !=(Enumeration enum1, Enumeration enum2) => !Equals(enum1?.Value, enum2?.Value);
        public static bool operator ==(Enumeration enum1, int enum2) => Equals(enum1?.Value, enum2);
        public static bool operator ==(int enum1, Enumeration enum2) => Equals(enum1, enum2?.Value);
        public static bool operator !=(Enumeration enum1, int enum2) => !Equals(enum1?.Value, enum2);
        public static bool operator !=(int enum1, Enumeration enum2) => !Equals(enum1, enum2?.Value);

        #endregion
    }
}
