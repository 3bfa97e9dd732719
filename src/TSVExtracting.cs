using System;
using System.Globalization;

/// <summary>
/// Typed columns of a TSV row. A missing column or a value that does not parse goes to the error
/// handler, which gets the raw value (null when the column is missing).
/// </summary>
public static class TSVExtracting
{
    /// <summary>An error handler that fails with the whole row in the message.</summary>
    public static Func<string, T> toError<T>(this string[] row)
    {
        return raw => throw new FormatException("Cannot read " + typeof(T).Name + " from '" + raw + "' in row: " + string.Join("\t", row));
    }

    public static bool nonEmpty(this string[] row, int index)
    {
        return index < row.Length && row[index] != "";
    }

    public static T asCustom<T>(this string[] row, int index, Func<string, T> parser, Func<string, T> onError)
    {
        string raw = index < row.Length ? row[index] : null;
        if (raw != null)
        {
            try
            {
                return parser(raw);
            }
            catch (Exception)
            {
            }
        }
        return onError(raw);
    }

    public static T asEnum<T>(this string[] row, int index, Func<string, T> onError) where T : struct
    {
        return row.asCustom(index, raw => Enum.IsDefined(typeof(T), raw) ? Enum.Parse<T>(raw) : throw new FormatException(), onError);
    }

    public static float asFloat(this string[] row, int index, Func<string, float> onError)
    {
        return row.asCustom(index, raw => float.Parse(raw, CultureInfo.InvariantCulture), onError);
    }

    public static int asInt(this string[] row, int index, Func<string, int> onError)
    {
        return row.asCustom(index, raw => int.Parse(raw, CultureInfo.InvariantCulture), onError);
    }
}
