/*
 * Supplies attachment content by opening the named file on first request and returning that same
 * stream on later calls.
 */
using Sentry;

namespace FenleNex.Win.SharedDependencies.Utilities.SentryHelper;

public class SentryAttachment(string fileName) : IAttachmentContent
{
    public string FileName = fileName;

    protected Stream? _stream;

    public virtual Stream GetStream()
    {
        // FileMode.Open throws if the file does not exist.
        _stream ??= new FileStream(FileName, FileMode.Open);

        return _stream;
    }
}
