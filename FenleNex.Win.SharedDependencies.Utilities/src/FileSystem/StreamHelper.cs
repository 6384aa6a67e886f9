/*
 * Builds FileStream instances whose FileOptions and sharing are chosen from boolean switches,
 * including the unbuffered flag that FileOptions does not name.
 */
using System.IO;
using System.Reflection;
using log4net;

namespace FenleNex.Win.SharedDependencies.Utilities.FileSystem;

public static class StreamHelper
{
    private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Passed as a raw FileOptions value. With it set, the file system bypasses its cache, which
    /// generally requires sector-aligned buffer sizes and offsets.
    /// </summary>
    private const FileOptions m_FileFlagNoBuffering = (FileOptions)0x20000000;

    public static FileStream OpenFile(string path, FileMode mode, FileAccess access)
    {
        return new FileStream(path, mode, access);
    }

    public static FileStream OpenReadStream(string path, int bufferSize, bool noBuffering, bool shareDelete, bool synchronousIfBuffered, bool synchronous)
    {
        // Caching is off when noBuffering is set, and also whenever shareDelete is set:
        // noBuffering false with shareDelete true still opens unbuffered.
        bool buffered;
        if (noBuffering)
        {
            buffered = false;
        }
        else
        {
            buffered = !shareDelete;
        }

        bool asynchronous;
        // Synchronous I/O is forced only for a buffered stream with synchronousIfBuffered set;
        // otherwise synchronous decides. For example, a buffered stream with synchronousIfBuffered
        // true and synchronous false still opens synchronously.
        if (synchronousIfBuffered && !shareDelete && buffered)
        {
            asynchronous = false;
        }
        else
        {
            asynchronous = !synchronous;
        }

        FileOptions options = FileOptions.SequentialScan
            | (buffered ? FileOptions.None : m_FileFlagNoBuffering)
            | (asynchronous ? FileOptions.Asynchronous : FileOptions.None);
        // Other handles may read, and may delete only when shareDelete is set; writers are always
        // refused.
        FileShare share = FileShare.Read | (shareDelete ? FileShare.Delete : FileShare.None);
        return new FileStream(path, FileMode.Open, FileAccess.Read, share, bufferSize, options);
    }

    public static FileStream OpenWriteStream(string path, int bufferSize, bool writeThrough, bool buffered, bool asynchronous, bool randomAccess, bool create)
    {
        FileOptions options = (writeThrough ? FileOptions.WriteThrough : FileOptions.None)
            | (buffered ? FileOptions.None : m_FileFlagNoBuffering)
            | (asynchronous ? FileOptions.Asynchronous : FileOptions.None)
            | (randomAccess ? FileOptions.None : FileOptions.SequentialScan);

        // Random access needs ReadWrite and drops the SequentialScan hint; FileShare.None below
        // keeps the file exclusive while it is open.
        FileAccess access;
        if (randomAccess)
        {
            access = FileAccess.ReadWrite;
        }
        else
        {
            access = FileAccess.Write;
        }

        FileMode mode;
        // Create truncates an existing file or creates a new one; Open requires the file to exist
        // and throws otherwise.
        if (create)
        {
            mode = FileMode.Create;
        }
        else
        {
            mode = FileMode.Open;
        }

        return new FileStream(path, mode, access, FileShare.None, bufferSize, options);
    }
}
