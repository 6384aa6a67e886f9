using System.Security.Principal;

namespace FenleNex.Win.SharedDependencies.Utilities.Formatting;

public static class StringFormatting
{
    /// <summary>
    /// Truncates if the source string is longer than 'length'
    /// 
    /// If the source string is:
    /// Thequickbrownfoxjumpedoverthelazydog
    /// 
    /// And the expected length is:
    /// 40
    /// </summary>
    public static string TruncateStringIfTooLong(string source, int length)
    {
        // Null and empty inputs come back unchanged.
        if (string.IsNullOrEmpty(source))
        {
            return source;
        }

        // A negative length makes Substring throw when the source is non-empty.
        return source.Length > length ?
            source.Substring(0, length) :
            source;
    }
}
