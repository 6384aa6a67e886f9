using System.Web;

namespace FenleNex.Win.SharedDependencies.Utilities.Formatting;

public static class HashFormatting
{
    /// <summary>
    /// Reverses the order of the two-character groups of a hexadecimal string.
    /// For example "0a1b2c" becomes "2c1b0a".
    /// </summary>
    /// <param name="input">The string to be formatted</param>
    /// <returns>Formatted string</returns>
    public static string? ReverseByteOrder(string input)
    {
        // An empty input skips the loop and returns an empty string.
        string output = string.Empty;

        if (input is null)
        {
            return null;
        }

        // Stepping back from the last pair, an odd-length input drops its first character, so
        // "abc" becomes "bc".
        for (int index = input.Length - 2; index >= 0; index -= 2)
        {
            output += input.Substring(index, 2);
        }

        return output;
    }
}
