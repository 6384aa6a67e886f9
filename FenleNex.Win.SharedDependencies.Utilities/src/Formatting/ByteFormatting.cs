using System.Globalization;
using System.Text;

namespace FenleNex.Win.SharedDependencies.Utilities.Formatting;

public static partial class ByteFormatting
{
    #region Public methods

    /// <summary>
    /// Converts amount of bytes to human readable format.
    /// </summary>
    /// <param name="bytes">Amount of bytes to be converted</param>
    /// <returns>Human readable string of given bytes</returns>
    public static string ToHumanReadable(long bytes)
    {
        // Thresholds are decimal while divisors are binary, so 1,500,000 bytes shows as about 1.43
        // MB and 1,001 bytes as about 0.98 KB.
        if (bytes > 1000000000)
            return ConvertToString(bytes / Math.Pow(1024, 3), I18N._.File_Size_GB);

        if (bytes > 1000000)
            return ConvertToString(bytes / Math.Pow(1024, 2), I18N._.File_Size_MB);

        if (bytes > 1000)
            return ConvertToString(bytes / Math.Pow(1024, 1), I18N._.File_Size_KB);

        // Negative counts fail every earlier test and yield an empty string.
        if (bytes < 0)
            return string.Empty;

        return ConvertToString(bytes, I18N._.File_Size_B);
    }

    /// <summary>
    /// Converts a string value to human readable format.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The human readable string.</returns>
    public static string ToHumanReadableByte(string value)
    {
        var sb = new StringBuilder();
        var s = value.Length > 4 ? value.Substring(0, 4) : value;

        // Units come from the digit count of the text, not its value. The KB branch shows the whole
        // value in thousands; the MB, GB and TB branches show only its first four digits, scaled to
        // the unit, so "1234567" shows as 1.234 MB. From four digits on, text that is not a number
        // throws.
        switch (value.Length)
        {
            // Also catches an empty string, which shows as just the space and unit.
            case <= 3 or 0:
                sb.Append(value);
                sb.Append(' ');
                sb.Append(I18N._.File_Size_B);
                break;
            case <= 6:
                sb.Append((Decimal.Parse(value) / 1000).ToString(CultureInfo.CurrentUICulture));
                sb.Append(' ');
                sb.Append(I18N._.File_Size_KB);
                break;
            case <= 9:
                sb.Append((Decimal.Parse(s) / (decimal)Math.Pow(10, 10 - value.Length)).ToString(CultureInfo.CurrentUICulture));
                sb.Append(' ');
                sb.Append(I18N._.File_Size_MB);
                break;
            case <= 12:
                sb.Append((Decimal.Parse(s) / (decimal)Math.Pow(10, 13 - value.Length)).ToString(CultureInfo.CurrentUICulture));
                sb.Append(' ');
                sb.Append(I18N._.File_Size_GB);
                break;
            default:
                sb.Append((Decimal.Parse(s) / (decimal)Math.Pow(10, 16 - value.Length)).ToString(CultureInfo.CurrentUICulture));
                sb.Append(' ');
                sb.Append(I18N._.File_Size_TB);
                break;
        }

        return sb.ToString();
    }

    #endregion
}
