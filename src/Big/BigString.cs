using System;
using System.Globalization;

namespace Big
{
    /// <summary>
    /// Short-scale text for big numbers: plain below 1000, then K, M, B, T, then aa, ab … zz, then e-notation;
    /// the digits are truncated, never rounded up ("1.50K", "2.00M").
    /// </summary>
    public static class BigString
    {
        private static readonly string[] Units = { "K", "M", "B", "T" };

        public static string ToString(BigDouble value, int decimals = 0)
        {
            if (value < 0)
                return "-" + ToString(0 - value, decimals);
            if (value < 1000)
                return value.Floor(decimals).ToString(decimals);
            long tier = value.exponent / 3;
            decimal scale = (decimal)Math.Pow(10, decimals);
            decimal digits = Math.Floor((decimal)(value.mantissa * Math.Pow(10, value.exponent % 3)) * scale) / scale;
            string text = digits.ToString("F" + decimals, CultureInfo.InvariantCulture);
            if (tier <= Units.Length)
                return text + Units[tier - 1];
            long letters = tier - Units.Length - 1;
            if (letters < 26 * 26)
                return text + (char)('a' + letters / 26) + (char)('a' + letters % 26);
            return value.mantissa.ToString("F" + decimals, CultureInfo.InvariantCulture) + "e" + value.exponent;
        }
    }
}
