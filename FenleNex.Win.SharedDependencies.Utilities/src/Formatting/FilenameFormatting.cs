using log4net;
using System.Text;


namespace FenleNex.Win.SharedDependencies.Utilities.Formatting;

public static class FilenameFormatting
{
    private static readonly ILog m_Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Returns the full path of the file, numbering the filename until no file with that path exists.
    /// </summary>
    public static string GetUniqueFilePath(string path, string filename)
    {
        string full = Path.Combine(path, filename);
        int count = 1;

        // Between this check and the caller creating the file, another process may take the same
        // name.
        while (File.Exists(full))
        {
            // Numbering starts from the original filename each pass, so "a.txt" tries "a (1).txt",
            // then "a (2).txt", never "a (1) (2).txt".
            string name = Path.GetFileNameWithoutExtension(filename);
            string extension = Path.GetExtension(filename);

            full = Path.Combine(path, $"{name} ({count}){extension}");
            count++;
        }

        return full;
    }

    /// <summary>
    /// Returns the full path of the file, numbering the filename until the supplied check reports it as free.
    /// When no check is supplied the file system is used.
    /// </summary>
    public static string GetUniqueFilePath(string path, string filename, Func<string, bool>? exists)
    {
        string full = Path.Combine(path, filename);
        int count = 1;

        // A null check falls back to the file system, matching the two-argument overload.
        if (exists is null)
        {
            exists = File.Exists;
        }

        // The loop ends only when the check returns false, so a check that always reports taken
        // never returns.
        while (exists(full))
        {
            string name = Path.GetFileNameWithoutExtension(filename);
            string extension = Path.GetExtension(filename);

            full = Path.Combine(path, $"{name} ({count}){extension}");
            count++;
        }

        return full;
    }

    public static string PadToTwoDigits(int number)
    {
        StringBuilder builder = new StringBuilder();

        // Negative numbers also get the prefix, so -5 becomes "0-5"; 100 stays "100".
        if (number < 10)
        {
            builder.Append('0');
        }

        builder.Append(number);

        return builder.ToString();
    }
}
