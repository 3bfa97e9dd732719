using System;
using System.Globalization;

namespace Big
{
    /// <summary>
    /// mantissa·10^exponent with the mantissa in [1, 10) (0 for zero), so values go far past double.
    /// </summary>
    [Serializable]
    public struct BigDouble : IEquatable<BigDouble>, IComparable<BigDouble>
    {
        /// <summary>
        /// Every zero is built through create and ends here, so Equals and CompareTo see a single
        /// zero.
        /// </summary>
        public static readonly BigDouble ZERO = new BigDouble(0, 0L);

        public readonly double mantissa;
        public readonly long exponent;

        private BigDouble(double mantissa, long exponent)
        {
            this.mantissa = mantissa;
            this.exponent = exponent;
        }

        public BigDouble(double value)
        {
            this = create(value, 0);
        }

        public static BigDouble create(double mantissa, long exponent)
        {
            if (mantissa == 0)
                return ZERO;
            // Log10 can land one off near powers of ten, so the checks below pull the mantissa
            // back into [1, 10). For example, create(1234, 2) gives a shift of 3, a mantissa of
            // 1.234 and an exponent of 5.
            int shift = (int)Math.Floor(Math.Log10(Math.Abs(mantissa)));
            mantissa = shift >= 0 ? mantissa / Math.Pow(10, shift) : mantissa * Math.Pow(10, -shift);
            if (Math.Abs(mantissa) >= 10)
            {
                mantissa /= 10;
                shift++;
            }
            else if (Math.Abs(mantissa) < 1)
            {
                mantissa *= 10;
                shift--;
            }
            return new BigDouble(mantissa, exponent + shift);
        }

        /// <summary>Reads what ToString() writes: a double, or "&lt;mantissa&gt;e&lt;exponent&gt;" beyond double.</summary>
        public static BigDouble Parse(string s)
        {
            // ToString("R") writes large doubles as "1E+20". That form also takes the create
            // branch, and long.Parse accepts the "+20".
            int e = s.IndexOfAny(new[] { 'e', 'E' });
            return e < 0
                ? double.Parse(s, CultureInfo.InvariantCulture)
                : create(double.Parse(s.Substring(0, e), CultureInfo.InvariantCulture), long.Parse(s.Substring(e + 1), CultureInfo.InvariantCulture));
        }

        public static implicit operator BigDouble(double value)
        {
            return create(value, 0);
        }

        public static BigDouble operator +(BigDouble a, BigDouble b)
        {
            if (a.mantissa == 0)
                return b;
            if (b.mantissa == 0)
                return a;
            if (a.exponent < b.exponent)
                (a, b) = (b, a);
            long shift = a.exponent - b.exponent;
            // Past 17 digits of difference, b is below a's double precision. So 1e20 + 5 is
            // returned as 1e20 itself.
            return shift > 17 ? a : create(a.mantissa + b.mantissa / Math.Pow(10, shift), a.exponent);
        }

        public static BigDouble operator -(BigDouble a, BigDouble b)
        {
            // Subtraction is addition with b's mantissa negated.
            return a + create(-b.mantissa, b.exponent);
        }

        public static BigDouble operator *(BigDouble a, BigDouble b)
        {
            // The product of two mantissas lies in [1, 100), and create renormalises it. For
            // example, 5e3 × 4e2 gives 20 at exponent 5, which becomes 2e6.
            return create(a.mantissa * b.mantissa, a.exponent + b.exponent);
        }

        public static BigDouble operator /(BigDouble a, BigDouble b)
        {
            return create(a.mantissa / b.mantissa, a.exponent - b.exponent);
        }

        public static BigDouble Pow(BigDouble value, double power)
        {
            if (value.mantissa == 0 || power == 0)
                return power == 0 ? 1 : ZERO;
            // The power works on logs and splits the result into a whole exponent and a fractional
            // mantissa. For example, (2e3)² has a log of 6.602, which gives 10^0.602 ≈ 4 at
            // exponent 6, that is 4e6.
            double log = (Math.Log10(Math.Abs(value.mantissa)) + value.exponent) * power;
            double e = Math.Floor(log);
            // A negative base keeps its sign only for odd whole powers.
            double sign = value.mantissa < 0 && Math.Abs(power % 2) == 1 ? -1 : 1;
            return create(sign * Math.Pow(10, log - e), (long)e);
        }

        public static BigDouble Max(BigDouble a, BigDouble b)
        {
            return a >= b ? a : b;
        }

        public static BigDouble Min(BigDouble a, BigDouble b)
        {
            return a <= b ? a : b;
        }

        public int CompareTo(BigDouble other)
        {
            // When either value is zero or the signs differ, the signed mantissa alone orders
            // them. With the same sign, a larger exponent means larger for positives and smaller
            // for negatives.
            if (mantissa == 0 || other.mantissa == 0 || (mantissa > 0) != (other.mantissa > 0))
                return mantissa.CompareTo(other.mantissa);
            if (exponent != other.exponent)
                return mantissa > 0 ? exponent.CompareTo(other.exponent) : other.exponent.CompareTo(exponent);
            return mantissa.CompareTo(other.mantissa);
        }

        public static bool operator ==(BigDouble a, BigDouble b) => a.Equals(b);
        public static bool operator !=(BigDouble a, BigDouble b) => !a.Equals(b);
        public static bool operator <(BigDouble a, BigDouble b) => a.CompareTo(b) < 0;
        public static bool operator >(BigDouble a, BigDouble b) => a.CompareTo(b) > 0;
        public static bool operator <=(BigDouble a, BigDouble b) => a.CompareTo(b) <= 0;
        public static bool operator >=(BigDouble a, BigDouble b) => a.CompareTo(b) >= 0;

        /// <summary>
        /// Equality compares the fields exactly, so it depends on both values having been
        /// normalised the same way.
        /// </summary>
        public bool Equals(BigDouble other) => mantissa == other.mantissa && exponent == other.exponent;
        public override bool Equals(object obj) => obj is BigDouble other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(mantissa, exponent);

        /// <summary>Whole numbers below 10^15 hold no fraction worth keeping, so the decimal helpers leave them.</summary>
        private bool HasFraction => exponent < 15;

        /// <summary>Within a tiny tolerance of a whole number it is that number: 1.15·10² is 115, not 114.99….</summary>
        private double ToDouble()
        {
            // Dividing by 10^n avoids the inexact factor 10^-n for negative exponents.
            double value = exponent < 0 ? mantissa / Math.Pow(10, -exponent) : mantissa * Math.Pow(10, exponent);
            double whole = Math.Round(value);
            // The tolerance is relative: 1e-14 of the value's size.
            return Math.Abs(value - whole) <= Math.Abs(value) * 1e-14 ? whole : value;
        }

        /// <summary>Floors to the given number of decimals (through decimal, so 0.29 stays 0.29).</summary>
        public BigDouble Floor(int decimals)
        {
            if (!HasFraction)
                return this;
            // Decimal keeps the scaling exact: in double, 0.29 × 100 floors to 28, while in
            // decimal it gives 29.
            decimal scale = (decimal)Math.Pow(10, decimals);
            // HasFraction keeps the value below 10^15, inside decimal's range for the cast.
            return (double)(Math.Floor((decimal)ToDouble() * scale) / scale);
        }

        /// <summary>Rounds to a whole number when below the threshold; the default 0 rounds every value.</summary>
        public BigDouble RoundSmall(int threshold = 0)
        {
            // With a nonzero threshold, values at or above it come back unchanged.
            if (!HasFraction || (threshold != 0 && this >= threshold))
                return this;
            // Midpoints round away from zero, so 2.5 gives 3 rather than banker's 2.
            return (double)Math.Round((decimal)ToDouble(), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The value is clamped before the cast, because casting an out-of-range double to an
        /// integer has no defined result.
        /// </summary>
        public int ToInt() => (int)Math.Clamp(ToDouble(), int.MinValue, int.MaxValue);
        public long ToLong() => (long)Math.Clamp(ToDouble(), long.MinValue, long.MaxValue);
        public float ToFloat() => (float)ToDouble();

        public string ToString(int decimals)
        {
            string format = "F" + decimals;
            // From 10^15 upward the text switches to "<mantissa>e<exponent>" with the requested
            // decimals.
            return HasFraction
                ? ToDouble().ToString(format, CultureInfo.InvariantCulture)
                : mantissa.ToString(format, CultureInfo.InvariantCulture) + "e" + exponent;
        }

        public override string ToString()
        {
            // Below an exponent of 300 in magnitude the value fits a double. Parse reads back
            // either form.
            return Math.Abs(exponent) < 300
                ? ToDouble().ToString("R", CultureInfo.InvariantCulture)
                : mantissa.ToString("R", CultureInfo.InvariantCulture) + "e" + exponent;
        }
    }
}
