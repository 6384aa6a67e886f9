using System.IO.Compression;
using Ixveno.Controls;
using log4net;

namespace Ixveno.Tests.Ixveno;

public class CollectLogsHelperTests
{
    [Fact]
    public void SupportLogsZipHoldsTheLogsTheWorkspaceFilesAndThisSessionsLog()
    {
        var appDataPath = Directory.CreateTempSubdirectory("ixveno-appdata").FullName;
        var serviceDataPath = Directory.CreateTempSubdirectory("ixveno-service").FullName;
        File.WriteAllText(Path.Combine(appDataPath, "Workspaces.json"), "{}");
        File.WriteAllText(Path.Combine(serviceDataPath, "IxvenoService.log"), "service");
        AppLogging.Configure(appDataPath, false);
        LogManager.GetLogger("Ixveno.Tests").Info("a line of this session");
        var zipPath = Path.Combine(Directory.CreateTempSubdirectory("ixveno-zip").FullName, "Ixveno Logs.zip");

        CollectLogsHelper.SaveLogsArchive(zipPath, appDataPath, serviceDataPath);

        using var zip = ZipFile.OpenRead(zipPath);
        var names = zip.Entries.Select(entry => entry.Name).ToList();
        Assert.Contains("Ixveno.log", names);
        Assert.Contains("IxvenoService.log", names);
        Assert.Contains("Workspaces.json", names);
        var sessionLog = zip.Entries.Single(entry => entry.Name.StartsWith("Ixveno_SessionLog_"));
        using var reader = new StreamReader(sessionLog.Open());
        Assert.Contains("a line of this session", reader.ReadToEnd());
        Assert.False(File.Exists(Path.Combine(appDataPath, sessionLog.Name)));
    }
}
