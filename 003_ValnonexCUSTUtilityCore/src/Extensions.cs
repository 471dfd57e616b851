using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Set of useful extension methods for strings and "xml nodes" implemented with other usefull C# classes.
    /// <para> Copy this file into your C# project. All methods are implemented as extension methods but there is
    ///  some tiny overhead to call them, what makes the development comfortable.
    /// </para>
    /// </summary>
    public static partial class Extensions
    {
        #region string extensions
        /// <summary>
        /// Joins the given decimals with the separator and encloses each value with the quote character.
        /// <para>Example: </para>
        /// Array.ConvertAll(state.Split(";#", StringSplitOptions.RemoveEmptyEntries), decimal.Parse).JoinQuoted(",", '\'');
        /// </summary>
        public static string JoinQuoted(this IEnumerable<decimal> list, string separator, char quote, string format = null,
                                        IFormatProvider provider = null)
        {
            // Each value is formatted with the invariant culture unless a provider is given. For
            // example, [1.5, 2] joined with "," and '\'' gives "'1.5','2'".
            return string.Join(separator, list.Select(a => quote + a.ToString(format, provider ?? CultureInfo.InvariantCulture) + quote));
        }

        /// <summary>
        /// Returns NULL if the value is null or white space. Otherwise the value.
        /// </summary>
        public static string EmptyToNull(this string value)
        {
            // Whitespace-only text also becomes null.
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        /// <summary>
        /// Returns TRUE when it is NOT null nor empty.
        /// </summary>
        public static bool IsNotEmpty(this string value)
        {
            return string.IsNullOrWhiteSpace(value) == false;
        }

        /// <summary>
        /// Escapes these lines as html strings (HttpUtility.HtmlEncode) and returns these lines concatenated by the linebreak string.
        /// </summary>
        public static string JoinAsHtml(this IEnumerable<string> lines, string linebreak = "<br/>")
        {
            // Each line is encoded before joining, so the line break stays markup while "<" inside
            // a line becomes "&lt;".
            return Join(lines.Select(HttpUtility.HtmlEncode), linebreak, StringSplitOptions.None);
        }

        /// <summary>
        ///     Returns the starting index of a string in an array, if found. If the value could not be found -1 is returned. <see cref="StringComparison" /> is now supported!
        /// </summary>
        /// <param name="source">Array of strings</param>
        /// <param name="value">Value to find</param>
        public static int IndexOf(this string[] source, string value, StringComparison comparison)
        {
            // The array is copied into a list so that FindIndex can apply the chosen comparison.
            return source.ToList().FindIndex(a => string.Equals(a, value, comparison));
        }

        /// <summary>
        ///     Returns the starting index of a string in an array, if found. If the value could not be found -1 is returned. <see cref="StringComparison" /> is now supported!
        /// </summary>
        /// <param name="source">Array of strings</param>
        /// <param name="value">Value to find</param>
        public static int IndexOf(this List<string> source, string value, StringComparison comparison)
        {
            return source.FindIndex(a => string.Equals(a, value, comparison));
        }

        /// <summary>
        /// Converts hexadecimal string to byte array.
        /// </summary>
        public static byte[] HexToByteArray(this string hex)
        {
            // Reads the string in pairs from the even positions, so "0AFF" becomes {0x0A, 0xFF}.
            // An odd length makes the last Substring throw, and a null string throws before
            // anything is read.
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }

        /// <summary>
        /// Converts a byte array to a hexadecimal string.
        /// </summary>
        public static string ToHexString(this byte[] data, StringCase stringCase = StringCase.UpperCase)
        {
            // A null or empty array gives null rather than an empty string, so callers must handle
            // null.
            if (data == null || data.Length == 0)
                return null;

            // Each byte yields exactly two characters, so the capacity is set once up front.
            var result = new StringBuilder(data.Length * 2);
            string hexAlphabet = stringCase == StringCase.UpperCase ? "0123456789ABCDEF" : "0123456789abcdef";

            foreach (byte b in data)
            {
                // The high four bits pick the first digit and the low four bits the second. For
                // example, 0xAF appends 'A' and then 'F', or 'a' and 'f' in lower case.
                result.Append(hexAlphabet[b >> 4]);
                result.Append(hexAlphabet[b & 0xF]);
            }

            return result.ToString();
        }

        public static int IndexOfAny(this string value, params char[] anyOf)
        {
            // This binds to the instance method string.IndexOfAny(char[]), which takes precedence
            // over this extension, so the call does not recurse.
            return value.IndexOfAny(anyOf);
        }

        /// <summary>
        /// DEPRECATED: Serializes the given item, extension to xml serialization, extension to object.Serialize. This serializer is not used by default, you must use this method directly!
        /// </summary>
        [Obsolete("Please use SerializeXml() instead.")]
        public static string Serialize(this object item, string defaultNamespace = null, bool indent = true, bool omitXmlDeclaration = true)
        {
            if (item == null) return "";

            XmlSerializer serializer = string.IsNullOrWhiteSpace(defaultNamespace)
                                         ? new XmlSerializer(item.GetType())
                                         : new XmlSerializer(item.GetType(), defaultNamespace);

            StringBuilder sb = new();
            using (XmlWriter writer = CommonUtils.XmlWriterWithEncoding(sb, new XmlWriterSettings { Indent = indent, OmitXmlDeclaration = omitXmlDeclaration }))
            {
                serializer.Serialize(writer, item);
                writer.Flush();
            }
            // The serializer writes an empty default namespace declaration on elements outside the
            // default namespace. Removing the text " xmlns=\"\"" keeps the output free of those
            // declarations.
            return sb.ToString().Replace(" xmlns=\"\"", "");
        }

        /// <summary>
        /// Serializes an object to xml code, extension to C# xml serialization.
        /// </summary>
        public static GenericResult<string> SerializeXml(this object item, string defaultNamespace = null, bool indent = true, bool omitXmlDeclaration = true)
        {
            // A null item yields a result whose value is null, and no serializer is ever built.
            if (item == null)
                return new GenericResult<string>(null);
            try
            {
                // Mapping the empty prefix to the default namespace, or to "" when there is none,
                // stops the serializer from adding its standard xsi and xsd declarations to the
                // root element.
                XmlSerializerNamespaces ns = new();
                ns.Add(string.Empty, defaultNamespace ?? "");

                XmlSerializer serializer = string.IsNullOrWhiteSpace(defaultNamespace)
                                             ? new XmlSerializer(item.GetType())
                                             : new XmlSerializer(item.GetType(), defaultNamespace);

                StringBuilder sb = new();
                using (XmlWriter writer = CommonUtils.XmlWriterWithEncoding(sb, new XmlWriterSettings { Indent = indent, OmitXmlDeclaration = omitXmlDeclaration }))
                {
                    serializer.Serialize(writer, item, ns);
                    writer.Flush();
                }

                // The same empty-namespace removal as in Serialize is applied here.
                return new GenericResult<string>(sb.ToString().Replace(" xmlns=\"\"", ""));
            }
            catch (Exception x)
            {
                // Any serializer or writer exception is returned inside the result and never
                // rethrown.
                return new GenericResult<string>(x, "Object could not be serialízed.");
            }
        }

        /// <summary>
        /// Deserializes a string to an object of type T, extension to C# xml serialization.
        /// </summary>
        public static GenericResult<T> DeserializeXml<T>(this string source)
        {
            // On failure the returned value is default(T), and the exception is attached to the
            // result.
            T retorno = default;
            // The serializer is built outside the try block, so an exception from its constructor
            // is not caught here.
            XmlSerializer deserializer = new(typeof(T));

            try
            {
                using (TextReader reader = new StringReader(source))
                {
                    retorno = (T)deserializer.Deserialize(reader);
                }
            }
            catch (Exception x)
            {
                // This reports failure but still carries the default value, so callers must check
                // the flag rather than test the value for null.
                return new GenericResult<T>(false, retorno, "Source could not be deserialízed.") { Exception = x };
            }

            return new GenericResult<T>(retorno);
        }

        /// <summary>
        /// Deserializes a string to an object of type T, extension to C# xml serialization.
        /// </summary>
        public static GenericResult<T> DeserializeXml<T>(this string source, string defaultNamespace)
        {
            T retorno = default;

            // A blank namespace falls back to the serializer without a default namespace, the same
            // as the one-argument overload.
            XmlSerializer deserializer = string.IsNullOrWhiteSpace(defaultNamespace) ? new XmlSerializer(typeof(T))
                                                                                      : new XmlSerializer(typeof(T), defaultNamespace);
            try
            {
                using (TextReader reader = new StringReader(source))
                {
                    retorno = (T)deserializer.Deserialize(reader);
                }
            }
            catch (Exception x)
            {
                return new GenericResult<T>(false, retorno, "Source could not be deserialízed.") { Exception = x };
            }

            return new GenericResult<T>(retorno);
        }

        /// <summary>
        /// Adds the given args to the list instantiated through <see cref="Convert.ToString(object, System.IFormatProvider)" /> invariant culture info.
        /// </summary>
        /// <param name="strings">List of string to append to</param>
        /// <param name="args">Any object, which will be converted by Convert.ToString</param>
        public static void Add(this List<string> strings, params object[] args)
        {
            // Values are converted with the invariant culture, so 1.5 is added as "1.5" whatever
            // the thread culture is. A null argument becomes an empty string.
            strings.AddRange(args.Select(o => Convert.ToString(o, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Adds the given args to the list instantiated through <see cref="Convert.ToString(object, System.IFormatProvider)" /> with specified format provider (ex. CultureInfo.InvariantCulture). see <see cref="CultureInfo.InvariantCulture" />
        /// </summary>
        /// <param name="strings">List of string to append to</param>
        /// <param name="formatProvider">The format provider</param>
        /// <param name="args">Any object, which will be converted by Convert.ToString</param>
        public static void Add(this List<string> strings, IFormatProvider formatProvider, params object[] args)
        {
            strings.AddRange(args.Select(o => Convert.ToString(o, formatProvider)));
        }

        /// <summary>
        /// Returns the instantiated object of the specified type 
        /// </summary>
        public static T1 Add<T1>(this List<T1> list) where T1 : new()
        {
            // The new item is added to the list before it is returned, so callers fill it in
            // place.
            T1 item = new();
            list.Add(item);
            return item;
        }

        /// <summary>
        /// Returns the given list. Adds the given item either at the end of the list or to a specified index.
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <param name="list">List to add the item to</param>
        /// <param name="index">Index to add the item or NULL for last index</param>
        /// <param name="item">Item to add</param>
        public static List<T1> Add<T1>(this List<T1> list, int? index, T1 item)
        {
            // A null index appends the item. Otherwise the index must be between 0 and Count, or
            // Insert throws.
            if (index == null)
                list.Add(item);
            else
                list.Insert(index.Value, item);
            return list;
        }

        /// <summary>
        /// Adds the given args to the list instantiated through string.Format.
        /// </summary>
        /// <param name="strings">List of string to append to</param>
        /// <param name="format">String Format</param>
        /// <param name="args">Any object, which will be converted by Convert.ToString</param>
        public static void AddFormat(this List<string> strings, string format, params object[] args)
        {
            strings.Add(string.Format(format, args));
        }

        /// <summary>
        /// Adds the given value to the given list, if the condition is TRUE. Performance enhanced.
        /// </summary>
        public static void AddIf(this List<string> strings, bool condition, string value)
        {
            if (!condition) return;
            strings.Add(value);
        }

        /// <summary>
        /// Same as bool.Parse but with default value on failure
        /// </summary>
        /// <param name="value">string.ToBool()</param>
        /// <param name="defaultValue">Value used when the string cannot be parsed</param>
        public static bool ToBool(this string value, bool defaultValue, IFormatProvider formatProvider = null)
        {
            // The text "true" or "false" is tried first, in any letter case. Failing that, an
            // integer counts as true only when it is greater than zero, so "5" gives true and "0"
            // or "-1" give false. Anything else returns the default value.
            return bool.TryParse(value, out var result) ? result : (int.TryParse(value, NumberStyles.Any, formatProvider ?? CultureInfo.InvariantCulture, out var i) ? i > 0 : defaultValue);
        }

        /// <summary>
        /// Same as int.Parse but with default value on failure
        /// </summary>
        /// <param name="value">string.ToInt()</param>
        /// <param name="defaultValue">Value used when the string cannot be parsed</param>
        public static int ToInt(this string value, int defaultValue, IFormatProvider formatProvider = null)
        {
            // NumberStyles.Any accepts thousands separators, a leading or trailing sign, and
            // parentheses. Under the invariant culture, "(1,234)" parses as -1234. A value with a
            // fractional part fails int parsing and returns the default value.
            return int.TryParse(value, NumberStyles.Any, formatProvider ?? CultureInfo.InvariantCulture, out var result) ? result : defaultValue;
        }

        /// <summary>
        /// Same as double.Parse but with default value on failure
        /// </summary>
        /// <param name="value">string.ToDouble()</param>
        /// <param name="defaultValue">Value used when the string cannot be parsed</param>
        public static double ToDouble(this string value, double defaultValue, IFormatProvider formatProvider = null)
        {
            // NumberStyles.Any together with the invariant culture means "1.5" parses but "1,5" is
            // read as 15, because the comma is taken as a thousands separator.
            return double.TryParse(value, NumberStyles.Any, formatProvider ?? CultureInfo.InvariantCulture, out var result) ? result : defaultValue;
        }

        /// <summary>
        /// Same as float.Parse but with default value on failure
        /// </summary>
        /// <param name="value">string.ToDouble()</param>
        /// <param name="defaultValue">Value used when the string cannot be parsed</param>
        public static float ToFloat(this string value, float defaultValue, IFormatProvider formatProvider = null)
        {
            return float.TryParse(value, NumberStyles.Any, formatProvider ?? CultureInfo.InvariantCulture, out var result) ? result : defaultValue;
        }

        /// <summary>
        /// Same as int.Parse but returns NULL on failure
        /// </summary>
        /// <param name="value">string.ToInt()</param>
        public static int? ToNullableInt(this string value, IFormatProvider formatProvider = null)
        {
            // Null, empty or unparsable text all give null, so callers cannot tell these cases
            // apart.
            return int.TryParse(value, NumberStyles.Any, formatProvider ?? CultureInfo.InvariantCulture, out var result) ? result : (int?)null;
        }

        /// <summary>
        /// Same as double.Parse but returns NULL on failure.
        /// </summary>
        /// <param name="value">string.ToDouble()</param>
        public static double? ToNullableDouble(this string value, IFormatProvider formatProvider = null)
        {
            return double.TryParse(value, NumberStyles.Any, formatProvider ?? CultureInfo.InvariantCulture, out var result) ? result : (double?)null;
        }

        /// <summary>
        /// Same as float.Parse but returns NULL on failure.
        /// </summary>
        /// <param name="value">string.ToDouble()</param>
        public static float? ToNullableFloat(this string value, IFormatProvider formatProvider = null)
        {
            return float.TryParse(value, NumberStyles.Any, formatProvider ?? CultureInfo.InvariantCulture, out var result) ? result : (float?)null;
        }

        internal static string StripQuotes(this string s)
        {
            // A string must be longer than one character, so a lone quote mark is returned
            // unchanged. "\"ab\"" becomes "ab", and "\"\"" becomes an empty string.
            return s.Length > 1 && s.EndsWith("\"") && s.StartsWith("\"") ? s.Substring(1, s.Length - 2) : s;
        }

        /// <summary>
        /// Checks if string contains a e-mail address. Indicates with boolean result value. Optional you can add blacklisted mail adresses to the end of the parameter list. Asterisk character protection is available with "*@".
        /// </summary>
        [Obsolete("Please use IsValidMailAddress() instead.")]
        public static GenericResult<MailAddress, bool> IsValidEmail(this string email, params string[] blackList)
        {
            // Entries are trimmed and blank entries are dropped. An entry "*@host" is reduced to
            // "host", so one list can match both the host and the whole address.
            List<string> blackListAdjusted = blackList.Select(a => Strings.Trim(a)).Where(a => string.IsNullOrWhiteSpace(a) == false)
                                                      .Select(a => a.StartsWith("*@") ? a.Substring(2) : a).ToList();
            try
            {
                email = Strings.Trim(email);
                if (string.IsNullOrWhiteSpace(email))
                    return new GenericResult<MailAddress, bool>(false, null, false, "The mail address cannot be empty.");

                // MailAddress throws on malformed input. The catch below turns that into a failed
                // result.
                var adr = new MailAddress(email);
                // The check uses the length of the raw parameter list, not the adjusted list.
                if (blackList.Length > 0 && adr.Host.InOic(blackListAdjusted))
                    return new GenericResult<MailAddress, bool>(true, adr, true, "The mail host '" + adr.Host + "' has been blacklisted.");
                if (blackList.Length > 0 && adr.Address.InOic(blackListAdjusted))
                    return new GenericResult<MailAddress, bool>(true, adr, true, "The mail address '" + adr.Address + "' has been blacklisted.");

                return new GenericResult<MailAddress, bool>(adr, false);
            }
            catch (Exception x)
            {
                return new GenericResult<MailAddress, bool>(x, "The mail address could not be parsed.");
            }
        }

        /// <summary>
        /// Checks if string contains a e-mail address and indicates with boolean value. Optional you can add blacklisted mail adresses to the end of the parameter list. Asterisk character protection is available with "*@".
        /// </summary>
        public static GenericResult<MarkedMailAddress> IsValidMailAddress(this string email, params string[] blackList)
        {
            // The same blacklist normalization as in IsValidEmail applies, so "*@host" and "host"
            // have the same effect.
            List<string> blackListAdjusted = blackList.Select(a => Strings.Trim(a)).Where(a => string.IsNullOrWhiteSpace(a) == false)
                                                      .Select(a => a.StartsWith("*@") ? a.Substring(2) : a).ToList();
            try
            {
                email = Strings.Trim(email);
                if (string.IsNullOrWhiteSpace(email)) return new GenericResult<MarkedMailAddress>(false, null, "The mail address cannot be empty.");
                // A display-name form such as "Name <user@host>" is accepted, and the display name
                // is kept separately.
                var tmp      = new MailAddress(email);
                var retorno = new MarkedMailAddress { Address = tmp.Address, Host = tmp.Host, User = tmp.User, DisplayName = tmp.DisplayName };
                // The host is checked before the full address, so when both are listed, the host
                // message is the one returned.
                retorno.Blacklisted = retorno.Host.InOic(blackListAdjusted);
                // A blacklisted address still counts as success. Only the Blacklisted flag and the
                // message mark it.
                if (retorno.Blacklisted)
                    return new GenericResult<MarkedMailAddress>(true, retorno, "The mail host '" + retorno.Host + "' has been blacklisted.");
                // The flag is overwritten here. Reaching the final return means neither the host
                // nor the address matched.
                retorno.Blacklisted = retorno.Address.InOic(blackListAdjusted);
                if (retorno.Blacklisted)
                    return new GenericResult<MarkedMailAddress>(true, retorno, "The mail address '" + retorno.Address + "' has been blacklisted.");
                return new GenericResult<MarkedMailAddress>(retorno);
            }
            catch (Exception x)
            {
                return new GenericResult<MarkedMailAddress>(x, "The mail address could not be parsed.");
            }
        }

        /// <summary>
        /// Escapes the characters $, |, =, ;, ~, \, /, #, @, &amp; and " of the given string as $XX (XX hex code). If encodeSpaces is true it escapes also the spaces.
        /// </summary>
        public static string EncodeCX(string s, bool encodeSpaces = false)
        {
            var       sb = new StringBuilder();
            foreach (var c in s)
            {
                // '$' is itself escaped, so a literal '$' never reaches the output and decoding
                // stays unambiguous. All escaped characters are below 0x80, so each escape is
                // always exactly "$" plus two lower-case hex digits. For example, '@' becomes
                // "$40" and ';' becomes "$3b".
                if (In(c, '$', '|', '=', ';', '~', '\\', '/', '#', '@', '&', '"') || (encodeSpaces && c == ' '))
                    sb.Append("$" + ((int)c).ToString("x2"));
                else
                    sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Decodes the given string with $XX notation. (XX hex character)
        /// </summary>
        public static string DecodeCX(string s)
        {
            var sb    = new StringBuilder(s.Length);
            // Hex digits are matched in either case. Any "$XX" sequence is decoded, including ones
            // that EncodeCX would never produce.
            var regex = new Regex("[$][0-9a-f][0-9a-f]", RegexOptions.IgnoreCase);
            var index = 0;
            while (index < s.Length)
            {
                // The search restarts after the last escape, so "a$3bb" yields "a;b" and the
                // trailing "b" is copied unchanged.
                var match = regex.Match(s, index);
                if (match.Success)
                {
                    var matchIndex = match.Index;
                    sb.Append(s.Substring(index, matchIndex - index));
                    var strCode = s.Substring(matchIndex + 1, 2);
                    // Skips the '$' and its two hex digits.
                    index = matchIndex + 3;
                    var code = int.Parse(strCode, NumberStyles.HexNumber);
                    sb.Append(char.ConvertFromUtf32(code));
                }
                else
                {
                    // No further escape exists, so the rest of the string is copied as it is.
                    sb.Append(s.Substring(index));
                    index = s.Length;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Replaces the given search pattern with the new replacement string using the specified comparison.
        /// </summary>
        public static string Replace(this string value, string searchPattern, string replacement, StringComparison comparison)
        {
            var options = RegexOptions.None;
            // Ordinal and CurrentCulture leave the options as None, which makes the match
            // case-sensitive.
            switch (comparison)
            {
                case StringComparison.CurrentCultureIgnoreCase:
                    options = RegexOptions.IgnoreCase;
                    break;
                case StringComparison.InvariantCulture:
                    options = RegexOptions.CultureInvariant;
                    break;
                case StringComparison.InvariantCultureIgnoreCase:
                    options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
                    break;
                case StringComparison.OrdinalIgnoreCase:
                    options = RegexOptions.IgnoreCase;
                    break;
            }

            // searchPattern and replacement are passed as a regular expression and a substitution
            // pattern. Characters such as '.', '(' and '$' therefore keep their regex meaning and
            // are not matched literally.
            return Regex.Replace(value, searchPattern, replacement, options);
        }

        /// <summary>
        /// Removes the value from the beginning of the given value when existing, using the given comparison.
        /// </summary>
        /// <param name="value">Value to remove prefix</param>
        /// <param name="search">The string to search (prefix)</param>
        /// <param name="comparison">StringComparison mode</param>
        public static string RemoveStart(this string value, string search, StringComparison comparison)
        {
            // With an empty search the value is returned unchanged, even when it is null.
            if (string.IsNullOrEmpty(search))
                return value;
            // A null value never matches a non-empty search, so null is returned unchanged.
            return (value ?? "").StartsWith(search, comparison) ? (value ?? "").Substring(search.Length) : value;
        }

        /// <summary>
        /// Removes the value from the end of the given value when existing. (This is the default method of the c# string, except it is not case sensitive)
        /// </summary>
        /// <param name="value">Value to remove suffix</param>
        /// <param name="search">The string to search (suffix)</param>
        /// <param name="comparison">StringComparison mode (on default "OrdinalIgnoreCase")</param>
        public static string RemoveEnd(this string value, string search, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
        {
            if (string.IsNullOrEmpty(search))
                return value;
            // The matched suffix is cut by its length, so "Report.XML" with ".xml" gives "Report"
            // under the default ignore-case comparison.
            return (value ?? "").EndsWith(search, comparison) ? (value ?? "").Substring(0, (value ?? "").Length - search.Length) : value;
        }

        /// <summary>
        /// Clips the string to given length. If stringClip is set to ellipse then "..." is added at the end and the string
        /// is 3 characters shorter.
        /// </summary>
        public static string Clip(this string value, int length, StringClip stringClip = StringClip.Truncate)
        {
            var ellipse = stringClip == StringClip.Ellipse;
            // Values are clipped only when the length is greater than 3. With Ellipse, "abcdefgh"
            // clipped to 6 keeps 3 characters plus "...", giving "abc...", which is exactly 6
            // characters.
            return length > 3 && (value ?? "").Length > length
                       ? Strings.Substring(value, 0, length - (ellipse ? 3 : 0)) + (ellipse ? "..." : "")
                       : value;
        }

        /// <summary>
        /// Replaces break tags "br /", "br/" and "br" from given html in string and replaces them with system new line symbol.
        /// </summary>
        public static string RemoveBreakTagsFromHtml(this string s)
        {
            var breakTags = new[] { "<br />", "<br/>", "<br>" };
            // Each tag is used as a regex pattern, matched in any letter case, so "<BR>" is
            // replaced too. Only these three exact spellings are recognized.
            return breakTags.Aggregate(s, (current, b) => Regex.Replace(current, b, Environment.NewLine, RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// Repeats the string the given times.
        /// </summary>
        public static string Repeat(this string value, int count)
        {
            // The capacity is the final length. A count of 0 gives an empty string, and a negative
            // count throws.
            return new StringBuilder(value.Length * count).Insert(0, value, count).ToString();
        }

        /// <summary>
        /// Encloses the given string at the left and right side with the given character.
        /// </summary>
        public static string Enclose(this string value, char c, int count = 1)
        {
            // The same run of count characters is placed on both sides. For example, "x" enclosed
            // with '*' and a count of 2 gives "**x**".
            return new string(c, count) + value + new string(c, count);
        }

        public static HashSet<int> GetIntHashSet(this string values)
        {
            // Commas and spaces both act as separators.
            return GetIntHashSet(values, ',', ' ');
        }

        public static HashSet<int> GetIntHashSet(this string values, params char[] splittingValues)
        {
            var list  = new HashSet<int>();
            // Empty tokens are skipped. Tokens that are not integers are dropped without error,
            // and repeated numbers collapse, so "1, 2,x,2" gives {1, 2}.
            var parts = Strings.Split(values ?? "", StringSplitOptions.RemoveEmptyEntries, splittingValues);
            foreach (var s in parts)
                if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i))
                    list.Add(i);

            return list;
        }

        public static HashSet<Guid> GetGuidHashSet(string values)
        {
            return GetGuidHashSet(values, ',', ' ');
        }

        public static HashSet<Guid> GetGuidHashSet(string values, params char[] splittingValues)
        {
            var list  = new HashSet<Guid>();
            // Tokens that are not GUIDs are dropped without error, and duplicate GUIDs are stored
            // once.
            var parts = Strings.Split(values ?? "", StringSplitOptions.RemoveEmptyEntries, splittingValues);
            foreach (var s in parts)
                if (Guid.TryParse(s, out var g))
                    list.Add(g);

            return list;
        }

        public static GenericResult CheckUrl(this string url, out string absoluteUri)
        {
            absoluteUri = null;
            // Only absolute http or https links pass. On failure, absoluteUri stays null.
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme.In(StringComparison.OrdinalIgnoreCase, Uri.UriSchemeHttp, Uri.UriSchemeHttps))
            {
                absoluteUri = uri.AbsoluteUri;
                return new GenericResult(true);
            }

            return new GenericResult(false, "URL is invalid");
        }

        public static GenericResult CheckUrl(this string url, UriKind kind, out string absoluteUri, params string[] schemes)
        {
            // An empty scheme list falls back to http and https.
            if (schemes.Length < 1)
                schemes = new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps };
            absoluteUri = null;
            if (Uri.TryCreate(url, kind, out var uri) && uri.Scheme.In(StringComparison.OrdinalIgnoreCase, schemes))
            {
                absoluteUri = uri.AbsoluteUri;
                return new GenericResult(true);
            }

            return new GenericResult(false, "URL is invalid");
        }

        /// <summary>
        /// Returns TRUE if the string contains the specified character. It also assigns the found position.
        /// </summary>
        public static bool IndexOf(this string value, char character, out int position)
        {
            // position is -1 when the character is not found.
            return (position = value.IndexOf(character)) >= 0;
        }

        /// <summary>
        /// Returns TRUE if the value contains the specified string. It also assigns the found position.
        /// </summary>
        public static bool IndexOf(this string value, string seek, out int position)
        {
            return (position = value.IndexOf(seek, StringComparison.Ordinal)) >= 0;
        }

        /// <summary>
        /// Returns TRUE if the value contains the specified string with defined comparison mode. It also assigns the found position.
        /// </summary>
        public static bool IndexOf(this string value, string seek, StringComparison comparison, out int position)
        {
            return (position = value.IndexOf(seek, comparison)) >= 0;
        }

        public static void AppendLine(this StringBuilder sb, string format, params object[] args)
        {
            // Without arguments the format string is appended literally, so braces in it do not
            // cause a format exception.
            if (args.Length == 0) sb.Append(format);
            else
                sb.AppendFormat(format, args);
            sb.AppendLine();
        }

        public static void AppendLine(this StringBuilder sb, IFormatProvider provider, string format, params object[] args)
        {
            sb.AppendFormat(provider, format, args);
            sb.AppendLine();
        }

        public static void AppendLines(this StringBuilder sb, params string[] args)
        {
            foreach (var s in args)
                sb.AppendLine(s);
        }

        public static void AppendLines(this StringBuilder sb, bool keepEmptyLines, params string[] args)
        {
            foreach (var s in args)
                if (string.IsNullOrWhiteSpace(s) == false | keepEmptyLines)
                    sb.AppendLine(s);
        }

        /// <summary>
        /// Formats all lines and throws errors if cannot format all properly. Example: AppendFormatLines(lines, "Id", "User", "Notes");
        /// </summary>
        public static void AppendFormatLines(this StringBuilder sb, IEnumerable<string> lines, params object[] args)
        {
            // Every line is formatted with the same arguments. A placeholder index beyond the
            // argument count throws a FormatException.
            foreach (var s in lines)
                sb.AppendLine(string.Format(s, args));
        }

        public static List<string> FormatAll(this IEnumerable<string> lines, params object[] args)
        {
            return lines.Select(a => string.Format(a, args)).ToList();
        }

        public static void WriteLines(this TextWriter writer, params string[] args)
        {
            foreach (var s in args)
                writer.WriteLine(s);
        }

        public static bool TryGetAttribute(this XmlElement node, string attributeName, out string value)
        {
            value = node.GetAttribute(attributeName);
            // GetAttribute returns an empty string for a missing attribute, so a missing attribute
            // and an empty one both return false.
            return !string.IsNullOrEmpty(value);
        }

        public static bool TryGetAttribute(this XmlElement node, string attributeName, string namespaceUri, out string value)
        {
            value = node.GetAttribute(attributeName, namespaceUri);
            return !string.IsNullOrEmpty(value);
        }
        #endregion string extensions

        #region Data Extensions
        public static bool IsNullOrEmpty(this DataTable table)
        {
            // A table with columns but no rows also counts as empty.
            return table == null || table.Rows.Count < 1;
        }

        public static bool HasColumn(this DataTable table, string columnName)
        {
            return table.Columns.Contains(columnName);
        }

        public static bool ContainsValue(this DataRow row, string columnName)
        {
            // The column's existence is checked first, because IsNull throws for an unknown column
            // name.
            return row.Table.Columns.Contains(columnName) && row.IsNull(columnName) == false;
        }

        public static string GetString(this DataRow row, string columnName, string defaultValue = null, IFormatProvider formatProvider = null)
        {
            // DBNull gives the default value. Other values are converted with the invariant
            // culture unless a provider is given.
            return row.IsNull(columnName) ? defaultValue : Convert.ToString(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static string GetStringCoalesce(this DataRow row, string columnName, IFormatProvider formatProvider = null, params string[] coalesceValues)
        {
            var list  = coalesceValues.ToList();
            var value = row.IsNull(columnName) ? null : Convert.ToString(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
            // The column value is placed ahead of the fallback values, so it is considered first.
            list.Insert(0, value);
            return Strings.CoalesceW(list);
        }

        public static string GetString(this DataRow row, DataColumn column, string defaultValue = null, IFormatProvider formatProvider = null)
        {
            return row.IsNull(column) ? defaultValue : Convert.ToString(row[column], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static int GetInteger(this DataRow row, string columnName, int defaultValue = 0, IFormatProvider formatProvider = null)
        {
            // Convert.ToInt32 rounds fractional values to the nearest even integer, so 2.5 gives
            // 2. It throws on text that is not a number or on values that overflow.
            return row.IsNull(columnName) ? defaultValue : Convert.ToInt32(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static int GetInteger(this DataRow row, DataColumn column, int defaultValue = 0, IFormatProvider formatProvider = null)
        {
            return row.IsNull(column) ? defaultValue : Convert.ToInt32(row[column], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static long GetLong(this DataRow row, string columnName, long defaultValue = 0L, IFormatProvider formatProvider = null)
        {
            return row.IsNull(columnName) ? defaultValue : Convert.ToInt64(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static long GetLong(this DataRow row, DataColumn column, long defaultValue = 0L, IFormatProvider formatProvider = null)
        {
            return row.IsNull(column) ? defaultValue : Convert.ToInt64(row[column], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static bool GetBool(this DataRow row, string columnName, bool defaultValue = false, IFormatProvider formatProvider = null)
        {
            // A string column must contain "True" or "False". Numeric values convert as nonzero
            // equals true.
            return row.IsNull(columnName) ? defaultValue : Convert.ToBoolean(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static bool GetBool(this DataRow row, DataColumn column, bool defaultValue = false, IFormatProvider formatProvider = null)
        {
            return row.IsNull(column) ? defaultValue : Convert.ToBoolean(row[column], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static decimal GetDecimal(this DataRow row, string columnName, decimal defaultValue = 0m, IFormatProvider formatProvider = null)
        {
            return row.IsNull(columnName) ? defaultValue : Convert.ToDecimal(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static decimal GetDecimal(this DataRow row, DataColumn column, decimal defaultValue = 0m, IFormatProvider formatProvider = null)
        {
            return row.IsNull(column) ? defaultValue : Convert.ToDecimal(row[column], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static double GetDouble(this DataRow row, string columnName, double defaultValue = 0d, IFormatProvider formatProvider = null)
        {
            return row.IsNull(columnName) ? defaultValue : Convert.ToDouble(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static double GetDouble(this DataRow row, DataColumn column, double defaultValue = 0d, IFormatProvider formatProvider = null)
        {
            return row.IsNull(column) ? defaultValue : Convert.ToDouble(row[column], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static Guid GetGuid(this DataRow row, string columnName)
        {
            return GetGuid(row, columnName, Guid.Empty);
        }

        public static Guid GetGuid(this DataRow row, DataColumn column)
        {
            return GetGuid(row, column, Guid.Empty);
        }

        public static Guid GetGuid(this DataRow row, string columnName, Guid defaultValue)
        {
            if (row.IsNull(columnName)) return defaultValue;
            // Column types other than Guid and string also return the default value.
            var retorno = defaultValue;
            try
            {
                // TryParse writes Guid.Empty into retorno when it fails, so the default value must
                // be reassigned afterwards.
                if (row[columnName] is Guid) retorno = (Guid)row[columnName];
                else if (row[columnName] is string && Guid.TryParse((string)row[columnName], out retorno) == false) retorno = defaultValue;
            }
            catch (Exception)
            {
                // Any exception while reading the row, such as an unknown column, falls back to
                // the default value.
                retorno = defaultValue;
            }

            return retorno;
        }

        public static Guid GetGuid(this DataRow row, DataColumn column, Guid defaultValue)
        {
            if (row.IsNull(column)) return defaultValue;
            var retorno = defaultValue;
            try
            {
                if (row[column] is Guid) retorno = (Guid)row[column];
                else if (row[column] is string && Guid.TryParse((string)row[column], out retorno) == false) retorno = defaultValue;
            }
            catch (Exception)
            {
                retorno = defaultValue;
            }

            return retorno;
        }

        public static DateTime GetDateTime(this DataRow row, string columnName, IFormatProvider formatProvider = null)
        {
            // DBNull maps to DateTime.MinValue, so callers must treat that value as "no date".
            return row.IsNull(columnName) ? DateTime.MinValue : Convert.ToDateTime(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static DateTime GetDateTime(this DataRow row, DataColumn column, IFormatProvider formatProvider = null)
        {
            return row.IsNull(column) ? DateTime.MinValue : Convert.ToDateTime(row[column], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static DateTime GetDateTime(this DataRow row, string columnName, DateTime defaultValue, IFormatProvider formatProvider = null)
        {
            return row.IsNull(columnName) ? defaultValue : Convert.ToDateTime(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static DateTime GetDateTime(this DataRow row, DataColumn column, DateTime defaultValue, IFormatProvider formatProvider = null)
        {
            return row.IsNull(column) ? defaultValue : Convert.ToDateTime(row[column], formatProvider ?? CultureInfo.InvariantCulture);
        }

        public static bool IsString(this DataRow row, string columnName, out string result)
        {
            if (row.IsNull(columnName))
            {
                result = null;
                return false;
            }

            // A null column returns false with a null result. Any other value, even an empty
            // string, returns true.
            result = Convert.ToString(row[columnName], CultureInfo.InvariantCulture);
            return true;
        }

        public static bool IsStringFilled(this DataRow row, string columnName, out string result)
        {
            if (row.IsNull(columnName))
            {
                result = null;
                return false;
            }

            result = Convert.ToString(row[columnName], CultureInfo.InvariantCulture);
            // The result is assigned even when the method returns false for whitespace, so callers
            // may still read it.
            return string.IsNullOrWhiteSpace(result) == false;
        }

        /// <summary>
        /// Converts a Nullable DateTime to a MySql compatible string expression.
        /// </summary>
        /// <param name="time">DateTime to convert (Nullable)</param>
        /// <returns>Literal expression with invariant culture info</returns>
        public static string ToMysql(this DateTime? time)
        {
            // For example, 2020-01-02 03:04:05 becomes STR_TO_DATE('2020-01-02 03:04:05',
            // '%Y-%m-%d %H:%i:%s'). A null value becomes the unquoted NULL literal.
            return time == null ? "NULL" : "STR_TO_DATE('" + time.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "', '%Y-%m-%d %H:%i:%s')";
        }

        public static byte[] GetBlob(this DataRow row, string columnName)
        {
            // DBNull gives an empty array rather than null. A column that is not byte[] makes the
            // cast throw.
            return row.IsNull(columnName) ? Array.Empty<byte>() : (byte[])row[columnName];
        }

        public static byte[] GetBlob(this DataRow row, DataColumn column)
        {
            return row.IsNull(column) ? Array.Empty<byte>() : (byte[])row[column];
        }
        #endregion Data Extensions
    }
}
