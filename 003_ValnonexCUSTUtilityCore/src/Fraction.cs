using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Represents a fraction (decimal or common fraction numeral.)
    /// </summary>
    [Serializable]
    [XmlRoot("Fraction")]
    public struct Fraction : IXmlSerializable
    {
        /// <summary>
        /// Gets or sets whether expressions with fraction operands automatically get reduced (canceled) after evaluation. If this property contains <c>false</c>, results may fortunately be presented as non-reduced fractions.
        /// </summary>
        /// <remarks>Cancellation is checked at the end of each operation. A limit of maximum 5 decimal places will be written if the "canceled" numerator or denominator gets a remainder. If there are more than 5 decimal places, this method will exit and yield a non-canceled fraction.</remarks>
        public static bool CancelResults = true;

        /// <summary>
        /// Gets or sets the numerator component of the fraction.
        /// </summary>
        [XmlAttribute("N")]
        public double Numerator;

        /// <summary>
        /// Gets or sets the denominator component of the fraction.
        /// </summary>
        [XmlAttribute("D")]
        public double Denominator;

        /// <summary>
        /// Initializes a new instance of the <see cref="Fraction" /> class.
        /// </summary>
        /// <param name="numerator">The <see cref="Numerator" /> component of the fraction.</param>
        /// <param name="denominator">The <see cref="Denominator" /> component of the fraction.</param>
        public Fraction(double numerator = 1.0, double denominator = 1.0)
        {
            #region Set starting values ...

            Numerator = numerator;
            Denominator = denominator;

            #endregion
        }

        /// <summary>
        /// Gets or sets the decimal value which is represented either as fraction or a value. Setting the value clears out the denominator as the fraction is represented as a value.
        /// </summary>
        /// <value>The value of the fraction..</value>
        public double Value
        {
            // A zero Denominator yields Infinity or NaN rather than an exception, because this is
            // double division.
            get => Numerator / Denominator;
            set
            {
                // Setting the value discards the fraction form: 0.75 is stored as 0.75/1, not 3/4.
                Numerator = value;
                Denominator = 1d;
            }
        }

        /// <summary>
        /// Gets the fraction where the numerator and denominator are absolute numbers.
        /// </summary>
        /// <value>The fraction with absolute numerator and denominator.</value>
        public Fraction Abs => new Fraction(Math.Abs(Numerator), Math.Abs(Denominator));

        /// <summary>
        /// Tries to parse a fraction from the specified string. The string contains the decimal value, followed by a slash (or colon) and then by another decimal value.
        /// </summary>
        /// <param name="s">The string to be parsed.</param>
        /// <param name="numberStyles">The number styles allowed in the value.</param>
        /// <param name="formatProvider">The format provider which supplies culture (and other) info.</param>
        /// <param name="fraction">Out parameter that takes on the fractional value (valid only if returned value is true).</param>
        /// <returns>Boolean value indicating whether the parsing was successful.</returns>
        public static bool TryParse(string s, NumberStyles numberStyles, IFormatProvider formatProvider, out Fraction fraction)
        {
            #region Initialize ...

            // On failure the out value stays 0/1, so callers get zero rather than an undefined
            // fraction.
            fraction = new Fraction(0, 1);
            bool success = false;

            #endregion

            if (!string.IsNullOrEmpty(s))
            {
                double d;
                // Empty entries are removed, so "3//4" parses like "3/4" and a leading "/4" is
                // read as the single value 4.
                string[] split = s.Split(new[] {'/', ':'}, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < split.Length; i++) split[i] = split[i].Trim();

                // A single part is a plain number and keeps Denominator 1.
                if (split.Length == 1)
                {
                    success = double.TryParse(split[0], numberStyles, formatProvider, out d);
                    if (success)
                    {
                        fraction.Numerator = d;
                    }
                }
                else if (split.Length > 1)
                {
                    // Only the first two parts are read; any text after a second separator, as in
                    // "1/2/3", is ignored.
                    double num = 0, denom = 1;

                    // A zero denominator counts as a parse failure, so a successfully parsed
                    // fraction never has Denominator 0.
                    success = double.TryParse(split[0], numberStyles, formatProvider, out num)
                              && double.TryParse(split[1], numberStyles, formatProvider, out denom)
                              && denom != 0;

                    if (success)
                    {
                        fraction.Numerator = num;
                        fraction.Denominator = denom;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Tries to parse a fraction from the specified string and convert it into a decimal value. The string contains the decimal value, followed by a slash (or colon) and then by another decimal value.
        /// </summary>
        /// <param name="s">The string to be parsed.</param>
        /// <param name="numberStyles">The number styles allowed in the value.</param>
        /// <param name="provider">The format provider which supplies culture (and other) info.</param>
        /// <param name="d">Out parameter that takes on the value of the fraction (valid only if returned value is true).</param>
        /// <returns>Boolean value indicating whether the parsing was successful.</returns>
        public static bool TryParseDouble(string s, NumberStyles numberStyles, IFormatProvider provider, out double d)
        {
            #region Initialize ...

            d = 0;
            Fraction fraction;

            #endregion

            bool success = TryParse(s, numberStyles, provider, out fraction);
            if (success) d = fraction.Value;
            return success;
        }

        /// <summary>
        /// Cancels the numerator and denominator of the fraction.
        /// </summary>
        /// <returns>Boolean indicating whether the fraction has been canceled.</returns>
        public bool Cancel()
        {
            #region Initialize ...

            bool done = false;

            // Converting to decimal throws OverflowException for NaN, Infinity or magnitudes
            // beyond decimal range.
            decimal num, denom;
            try
            {
                num = new decimal(Numerator);
                denom = new decimal(Denominator);
            }
            catch (OverflowException)
            {
                return done;
            }

            #endregion

            #region If any given decimals, write as many as 5 fractional digits ...

            int x = 0;
            // Each pass multiplies by 10.0 to shift one decimal digit into the integer part, at
            // most 5 times; 0.5/1.25 becomes 50/125 after 2 passes.
            while ((num - Math.Truncate(num) != 0 || denom - Math.Truncate(denom) != 0) && x < 5)
            {
                // 100 with scale 1 is 10.0, so this is a multiplication by ten.
                num *= new decimal(100, 0, 0, false, 1);
                denom *= new decimal(100, 0, 0, false, 1);
                x++;
            }

            #endregion

            #region No fractions, test truncated nums and denoms for common dividers ...

            // If a fractional part survives 5 shifts, the fraction is left unchanged and false is
            // returned.
            if (num - Math.Truncate(num) == 0 && denom - Math.Truncate(denom) == 0)
            {
                // Scaled values beyond int range are left uncanceled, since casting them to int
                // would throw; the 5 shifts can reach that for inputs above roughly 21,000.
                if (Math.Abs(num) > int.MaxValue || Math.Abs(denom) > int.MaxValue) return done;
                int x1 = Math.Abs((int) Math.Truncate(num));
                int y1 = Math.Abs((int) Math.Truncate(denom));
                // A zero on either side would loop forever in the subtraction below, so the
                // fraction is left untouched.
                if (x1 == 0 || y1 == 0) return done;

                // Euclid's algorithm by repeated subtraction; once x1 equals y1 both hold the
                // greatest common divisor, e.g. 50 and 125 end at 25.
                while (x1 != y1)
                {
                    if (x1 > y1)
                    {
                        x1 -= y1;
                    }
                    else
                    {
                        y1 -= x1;
                    }
                }

                // Dividing by the divisor keeps the original signs, so 50/125 becomes 2/5 and -6/4
                // becomes -3/2.
                Numerator = (double) (num / x1);
                Denominator = (double) (denom / x1);
                done = true;
            }

            #endregion

            return done;
        }

        public override string ToString()
        {
            return $"{Numerator}/{Denominator}";
        }

        /// <summary>
        /// Returns a fraction as a string according to the specified numeric format provider.
        /// </summary>
        /// <param name="provider">The numeric format provider.</param>
        /// <returns>The fraction as a string.</returns>
        public string ToString(IFormatProvider provider)
        {
            // The denominator is shown only when it differs from 1, so 3/1 prints as "3".
            return Numerator.ToString(provider) + (Math.Abs(Denominator - 1d) > double.Epsilon ? "/" + Denominator.ToString(provider) : "");
        }

        public string ToString(string format)
        {
            return Numerator.ToString(format) + (Math.Abs(Denominator - 1d) > double.Epsilon ? "/" + Denominator.ToString(format) : "");
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return Numerator.ToString(format, provider) + (Math.Abs(Denominator - 1d) > double.Epsilon ? "/" + Denominator.ToString(format, provider) : "");
        }

        #region Operators ...

        /// <summary>
        /// Whole numbers and decimals convert to n/1 so they can be mixed with fractions in the
        /// operators below.
        /// </summary>
        public static implicit operator Fraction(double d) => new Fraction(d, 1);

        public static implicit operator Fraction(float f) => new Fraction(f, 1);

        public static implicit operator Fraction(int i) => new Fraction(i, 1);

        public static Fraction operator *(Fraction f1, Fraction f2)
        {
            Fraction result = new Fraction(f1.Numerator * f2.Numerator, f1.Denominator * f2.Denominator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator /(Fraction f1, Fraction f2)
        {
            // Division multiplies by the reciprocal; a zero numerator in f2 leaves a zero
            // denominator with no exception.
            Fraction result = new Fraction(f1.Numerator * f2.Denominator, f1.Denominator * f2.Numerator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator *(Fraction f, double v)
        {
            Fraction result = new Fraction(f.Numerator * v, f.Denominator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator /(Fraction f, double v)
        {
            // The scalar divides the numerator in place, which can introduce decimals that Cancel
            // then tries to remove.
            Fraction result = new Fraction(f.Numerator / v, f.Denominator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator /(double v, Fraction f)
        {
            // v / (n/d) is written as (v*d)/n.
            Fraction result = new Fraction(v * f.Denominator, f.Numerator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator *(double v, Fraction f)
        {
            Fraction result = new Fraction(f.Numerator * v, f.Denominator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator +(Fraction f1, Fraction f2)
        {
            // Cross-multiplication without first finding a common denominator: 1/2 + 1/3 = (3 +
            // 2)/6 = 5/6.
            Fraction result = new Fraction(f1.Numerator * f2.Denominator + f2.Numerator * f1.Denominator, f1.Denominator * f2.Denominator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator +(Fraction f, double v)
        {
            // The scalar is scaled by the denominator: 1/4 + 2 = (1 + 8)/4 = 9/4.
            Fraction result = new Fraction(f.Numerator + v * f.Denominator, f.Denominator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator +(double v, Fraction f)
        {
            Fraction result = new Fraction(f.Numerator + v * f.Denominator, f.Denominator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator -(Fraction f1, Fraction f2)
        {
            Fraction result = new Fraction(f1.Numerator * f2.Denominator - f2.Numerator * f1.Denominator, f1.Denominator * f2.Denominator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator -(Fraction f, double v)
        {
            Fraction result = new Fraction(f.Numerator - v * f.Denominator, f.Denominator);
            if (CancelResults) result.Cancel();
            return result;
        }

        public static Fraction operator -(double v, Fraction f)
        {
            Fraction result = new Fraction(v * f.Denominator - f.Numerator, f.Denominator);
            if (CancelResults) result.Cancel();
            return result;
        }

        #endregion

        #region XML Serialization ...

        /// <summary>
        /// Returns an XML schema for the serializable object.
        /// </summary>
        /// <returns>XML schema (non-existing for this object.)</returns>
        public XmlSchema GetSchema() => null;

        /// <summary>
        /// Reads the XML serialized variable from the specified XML reader.
        /// </summary>
        /// <param name="reader">The XML reader.</param>
        public void ReadXml(XmlReader reader)
        {
            // Attributes are matched by name without regard to case, so both short and long
            // spellings are read; unknown attributes are skipped.
            while (reader.MoveToNextAttribute())
            {
                if (reader.Name.In(StringComparison.InvariantCultureIgnoreCase, "N", "Num", "Numer", "Numerator"))
                {
                    // A value that fails to parse leaves the field at 0, which for the denominator
                    // gives an undefined Value.
                    double.TryParse(reader.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out Numerator);
                }
                else if (reader.Name.In(StringComparison.InvariantCultureIgnoreCase, "D", "Den", "Denom", "Denominator"))
                {
                    double.TryParse(reader.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out Denominator);
                }
            }

            reader.MoveToElement();
            reader.Skip();
        }
        /// <summary>
        /// Writes the XML serialized variable to the specified XML writer.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            // Invariant culture keeps the decimal separator a dot, so ReadXml can read the value
            // back on any machine culture.
            writer.WriteAttributeString("N", Numerator.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("D", Denominator.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
