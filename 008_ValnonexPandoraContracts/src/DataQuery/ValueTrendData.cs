/*
 * Derives Trend as the whole-number percentage change from PreviousValue to Value.
 */
using System;
using System.ComponentModel;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class ValueTrendData
    {
        [DefaultValue(double.NaN)]
        public double Value { get; set; }

        [DefaultValue(double.NaN)]
        public double PreviousValue { get; set; }

        public DateTime PreviousValueDate { get; set; }

        [DefaultValue(int.MinValue)]
        public int Trend
        {
            get
            {
                // NearZero compares against double.Epsilon, the smallest positive double, so only
                // an exact zero difference returns 0.
                if (NearZero(PreviousValue - Value))
                {
                    return 0;
                }

                // A zero previous value cannot be divided by, so a positive current value gives
                // 100 and any other gives -100.
                if (NearZero(PreviousValue))
                {
                    return Value > 0d ? 100 : -100;
                }

                // Example: previous 80 and current 70 give 100 * -10 / 80 = -12.5, and the int
                // cast truncates toward zero to -12.
                try
                {
                    //value trend = 100 * (actual / previous -1) => actual/previous => 100 * (actual - previous) / previous THIS CODE IS THE SAME, repeatin to remember!!!!
                    return (int)(100d * (Value - PreviousValue) / PreviousValue);
                }
                catch { return 0; }
            }
        }

        private static bool NearZero(double value)
        {
            return Math.Abs(value) < double.Epsilon;
        }
    }
}
