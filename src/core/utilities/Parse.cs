/*
 * String-to-number and string-to-bool converters that differ in how they fail: one returns 0, the
 * others throw.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace core.utilities
{
    public static class Parse
    {
        public static int IntParseFast(string value)
        {
            var intResult = 0;
            // TryParse leaves 0 on failure, so invalid or null text yields 0 instead of an
            // exception.
            int.TryParse(value, out intResult);

            return intResult;
        }

        public static bool StringToBool(string value)
        {
            // "0" gives false, any other integer gives true, and non-numeric text throws
            // FormatException.
            return Convert.ToBoolean(Convert.ToInt32(value));
        }

        public static int StringToInt(string value)
        {
            return int.Parse(value);
        }

        public static float StringToFloat(string value)
        {
            // Commas become dots before invariant parsing, so "1,5" and "1.5" both give 1.5.
            return float.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
        }
    }
}
