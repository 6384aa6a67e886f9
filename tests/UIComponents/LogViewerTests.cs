using FenleNex.Win.SharedDependencies.UIComponents.Components.LogViewer.ViewModels;

namespace Ixveno.Tests.UIComponents;

public class LogViewerTests : IDisposable
{
    private readonly string _logFile = Path.GetTempFileName();

    public void Dispose() => File.Delete(_logFile);

    [Fact]
    public void ReadsTheWholeLinesAddedSinceTheLastRead()
    {
        long position = 0;
        File.WriteAllText(_logFile, "first\r\nsecond\nthi");

        Assert.Equal(new[] { "first", "second" }, LogFileReader.ReadNewLines(_logFile, ref position));

        File.AppendAllText(_logFile, "rd\nfourth\n");
        Assert.Equal(new[] { "third", "fourth" }, LogFileReader.ReadNewLines(_logFile, ref position));
        Assert.Empty(LogFileReader.ReadNewLines(_logFile, ref position));
    }

    [Fact]
    public void RotatedOrTruncatedFileIsReadFromItsStart()
    {
        long position = 0;
        File.WriteAllText(_logFile, "an old line that is long\nanother old line\n");
        LogFileReader.ReadNewLines(_logFile, ref position);

        File.WriteAllText(_logFile, "new line\n");

        Assert.Equal(new[] { "new line" }, LogFileReader.ReadNewLines(_logFile, ref position));
    }
}
