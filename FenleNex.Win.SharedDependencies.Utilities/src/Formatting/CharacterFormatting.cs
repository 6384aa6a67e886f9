using FenleNex.Win.SharedDependencies.Utilities.StringExtensions;

namespace FenleNex.Win.SharedDependencies.Utilities.Formatting;

public static partial class CharacterFormatting
{
    #region Public methods

    /// <summary>
    /// Remove pointed and trims value.
    /// </summary>
    public static string RemovePointedTrimmed(this string value)
    {
        // Trailing periods are removed after whitespace, so "name. " becomes "name" while "name ."
        // keeps its inner space as "name ".
        return value.Trim().TrimEnd('.');
    }

    /// <summary>
    /// Trims value.
    /// </summary>
    public static string Trimmed(this string value)
    {
        return value.Trim();
    }

    /// <summary>
    /// Removes white space before and at the end of a string value.
    /// </summary>
    /// <param name="path">The string value.</param>
    /// <param name="keepPointAtTheEnd">Is period at the end of the value important.</param>
    /// <returns>The trimmed string.</returns>
    public static string RemoveSpaceAndTrim(this string path, bool keepPointAtTheEnd = false)
    {
        var pathClean = path.Trim();
        return keepPointAtTheEnd
            ? pathClean
            : pathClean.TrimEnd('.');
    }

    /// <summary>
    /// Cut the file name to specified length.
    /// </summary>
    /// <param name="directoryName">Directory name.</param>
    /// <param name="defaultFileName">Default file name.</param>
    /// <param name="cutLength">Length to cut the name to.</param>
    /// <returns>The cut name.</returns>
    public static string CutFileName(this string directoryName, string defaultFileName, int cutLength)
    {
        // Shortening walks up to parent folders until the path with the default file name appended
        // fits.
        if (directoryName.Length <= cutLength) return directoryName;

        do
        {
            // Null when the path runs out of parents, which fails on the next check.
            directoryName = Path.GetDirectoryName(directoryName)!;
        } while (Path.Combine(directoryName, defaultFileName).Length > cutLength);

        return Path.Combine(directoryName, defaultFileName);
    }

    /// <summary>
    /// Replaces forward slashes in the string and removes invalid path characters.
    /// </summary>
    /// <param name="value">The string value.</param>
    /// <param name="replaceWith">With what to replace the forward slash.</param>
    /// <returns>The formatted string.</returns>
    public static string RemoveInvalidPathCharactersExceptBackSlash(this string value, string replaceWith = "-")
    {
        // Backslashes are untouched so the value can still hold nested folders.
        var str = value.Replace("/", replaceWith, StringComparison.InvariantCultureIgnoreCase);
        return StringHelper.ReplaceAny(str, StringComparison.InvariantCultureIgnoreCase, string.Empty, ForbiddenFileCharactersExceptWildCard);
    }

    #endregion
}
