/*
 * Serves fixed UTF-8 bytes from memory instead of opening the given path, and reuses that stream
 * on later calls.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.SentryHelper;

public class SentryTestAttachment(string outputPath) : SentryAttachment(outputPath)
{
    public override Stream GetStream()
    {
        byte[] charBuffer = "char buffer"u8.ToArray();

        _stream ??= new MemoryStream(charBuffer);

        return _stream;
    }
}
