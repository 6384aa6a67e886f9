using FenleNex.Win.SharedDependencies.UpdateController;
using FenleNex.Win.SharedDependencies.UpdateController.Types;
using static Ixveno.Tests.UpdateController.AppCastFolder;
using Controller = FenleNex.Win.SharedDependencies.UpdateController.UpdateController;

namespace Ixveno.Tests.UpdateController;

public class UpdateControllerTests
{
    private static readonly DateTime Y2023 = new(2023, 6, 1), Y2024 = new(2024, 6, 1), Y2025 = new(2025, 6, 1);

    private static Controller Initialized(string updates, string validation, Version minimumVersion = null, ScriptedUpdateUI ui = null, ReleaseTypeEnum releaseType = ReleaseTypeEnum.RELEASE)
    {
        var controller = new Controller();
        controller.Initialize("Ixveno", releaseType, updates, validation, PublicKey, minimumVersion ?? Older, updateUIFactory: ui);
        return controller;
    }

    [Fact]
    public async Task GetVersionsMergesTheFileAndHttpFeedsNewestFirst()
    {
        using var folder = new AppCastFolder();
        folder.WriteAppCast("updates.xml",
            ("Ixveno", Older, Y2023, "https://example.invalid/old.exe", ""),
            ("Ixveno", Newer, Y2025, "https://example.invalid/updates.exe", ""));
        folder.WriteAppCast("validation.xml",
            ("Ixveno", Running, Y2024, "https://example.invalid/running.exe", ""),
            ("Ixveno Beta", NewerBeta, Y2025, "https://example.invalid/beta.exe", ""),
            ("Ixveno restricted", Newer, Y2025, "https://example.invalid/validation.exe", ""));

        var versions = await Initialized(folder.FileUrl("updates.xml"), folder.HttpUrl + "validation.xml").GetVersions();

        Assert.Equal(new[] { NewerBeta, Newer, Running, Older }, versions.Select(x => x.Version));
        Assert.Equal("https://example.invalid/updates.exe", versions[1].DownloadUrl);
        Assert.Equal(new[] { ReleaseTypeEnum.BETA, ReleaseTypeEnum.RELEASE, ReleaseTypeEnum.RELEASE, ReleaseTypeEnum.RELEASE }, versions.Select(x => x.ReleaseType));
        Assert.Equal(Y2024.Year, versions[2].PublishDate.Year);
    }

    [Theory]
    [InlineData(false, new[] { 1 })]
    [InlineData(true, new[] { 2, 1 })]
    public void GetNewVersionsOffersNewerReleasesAndNewerBetasOnlyWhenEnabled(bool betaUpdatesEnabled, int[] newerMajors)
    {
        var versions = new List<SparkleVersionInformation>
        {
            new() { Version = NewerBeta, ReleaseType = ReleaseTypeEnum.BETA },
            new() { Version = Newer, ReleaseType = ReleaseTypeEnum.RELEASE },
            new() { Version = Running, ReleaseType = ReleaseTypeEnum.RELEASE },
            new() { Version = Older, ReleaseType = ReleaseTypeEnum.BETA },
        };

        var newer = Controller.GetNewVersions(Running, versions, betaUpdatesEnabled);

        Assert.Equal(newerMajors.Select(x => Running.Major + x), newer.Select(x => x.Version.Major));
    }

    [Theory]
    [InlineData(2025, 0, true)]   // updates until 2025 reach the running version
    [InlineData(2024, 0, false)]  // the rollback version is the older one
    [InlineData(2024, 1, true)]   // the minimum version lifts the rollback version to the running one
    public async Task EvaluateVersionsAllowsTheRunningVersionUpToTheRollbackVersion(int updatesUntilYear, int minimumIsRunning, bool allowed)
    {
        using var folder = new AppCastFolder();
        folder.WriteAppCast("updates.xml",
            ("Ixveno", Older, Y2023, "https://example.invalid/old.exe", ""),
            ("Ixveno", Running, Y2024, "https://example.invalid/running.exe", ""),
            ("Ixveno", Newer, Y2025, "https://example.invalid/new.exe", ""));
        folder.WriteAppCast("validation.xml");
        var controller = Initialized(folder.FileUrl("updates.xml"), folder.FileUrl("validation.xml"), minimumIsRunning == 1 ? Running : Older);

        var information = await controller.EvaluateVersions(null, new DateTime(updatesUntilYear, 1, 1), Array.Empty<string>());

        Assert.Equal(Running, information.RunningVersion);
        Assert.Equal(Newer, information.LatestVersion.Version);
        Assert.Equal(allowed ? Running : Older, information.RollbackVersion.Version);
        Assert.Equal(allowed, information.RunningVersionAllowedToRun);
    }

    [Fact]
    public async Task EvaluateVersionsAllowsAClosedBetaBuildWithoutTheFeeds()
    {
        var controller = Initialized("http://127.0.0.1:1/none.xml", "http://127.0.0.1:1/none.xml", releaseType: ReleaseTypeEnum.BETA);

        var information = await controller.EvaluateVersions(null, null, new[] { Running.Revision.ToString() });

        Assert.True(information.RunningVersionAllowedToRun);
    }

    [Fact]
    public async Task UnreachableFeedsGiveNoVersionsAndNoPermissionToRun()
    {
        string nowhere = $"http://127.0.0.1:{Loopback.FreePort()}/appcast.xml";
        var controller = Initialized(nowhere, nowhere);

        Assert.Empty(await controller.GetVersions());
        Assert.False(await controller.CheckForUpdateAvailable());
        Assert.False((await controller.EvaluateVersions(null, null, Array.Empty<string>())).RunningVersionAllowedToRun);
    }

    [Fact]
    public async Task AnEvaluationWithoutTheFeedsKeepsTheLastVerdict()
    {
        Controller controller;
        VersionInformation information;
        using (var folder = new AppCastFolder())
        {
            folder.WriteAppCast("updates.xml",
                ("Ixveno", Running, Y2024, "https://example.invalid/running.exe", ""),
                ("Ixveno", Newer, Y2025, "https://example.invalid/new.exe", ""));
            controller = Initialized(folder.HttpUrl + "updates.xml", folder.HttpUrl + "updates.xml");
            information = await controller.EvaluateVersions(null, null, Array.Empty<string>());
        }

        information = await controller.EvaluateVersions(information, null, Array.Empty<string>());

        Assert.True(information.RunningVersionAllowedToRun);
        Assert.Equal(Newer, information.LatestVersion.Version);
    }

    [Theory]
    [InlineData(true, "valid download")]
    [InlineData(false, "invalid download")]
    public async Task OpenUpdateDialogDownloadsTheNewestUpdateAndChecksItsSignature(bool goodSignature, string outcome)
    {
        using var folder = new AppCastFolder();
        string file = $"IxvenoSetup-{Guid.NewGuid()}.exe";
        string signature = folder.WriteUpdateFile(file, goodSignature);
        folder.WriteAppCast("updates.xml",
            ("Ixveno", Running, Y2024, folder.HttpUrl + "running.exe", ""),
            ("Ixveno", Newer, Y2025, folder.HttpUrl + file, signature));
        var ui = new ScriptedUpdateUI(installWhenDownloaded: false);

        await Initialized(folder.HttpUrl + "updates.xml", folder.HttpUrl + "updates.xml", ui: ui).OpenUpdateDialog();

        Assert.Equal(outcome, await ui.Outcome.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        Assert.Equal(Newer.ToString(), Assert.Single(ui.Offered).Version);
        string downloaded = Path.Combine(Path.GetTempPath(), file);
        Assert.Equal(goodSignature, File.Exists(downloaded));
        File.Delete(downloaded);
    }

    [Fact]
    public async Task InstallingAnUnknownKindOfFileShowsTheUnknownFormatMessage()
    {
        using var folder = new AppCastFolder();
        string file = $"IxvenoSetup-{Guid.NewGuid()}.zip";
        folder.WriteAppCast("updates.xml", ("Ixveno", Newer, Y2025, folder.FileUrl(file), folder.WriteUpdateFile(file, true)));
        var ui = new ScriptedUpdateUI(installWhenDownloaded: true);

        await Initialized(folder.FileUrl("updates.xml"), folder.FileUrl("updates.xml"), ui: ui).OpenUpdateDialog();

        Assert.Equal("unknown installer .zip", await ui.Outcome.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        File.Delete(Path.Combine(Path.GetTempPath(), file));
    }

    [Theory]
    [InlineData(true, "up to date")]
    [InlineData(false, "cannot download appcast")]
    public async Task OpenUpdateDialogWithoutANewerVersionSaysSo(bool feedExists, string outcome)
    {
        using var folder = new AppCastFolder();
        folder.WriteAppCast("updates.xml", ("Ixveno", Running, Y2024, "https://example.invalid/running.exe", ""));
        string url = feedExists ? folder.FileUrl("updates.xml") : folder.HttpUrl + "missing.xml";
        var ui = new ScriptedUpdateUI(installWhenDownloaded: false);

        await Initialized(url, url, ui: ui).OpenUpdateDialog();

        Assert.Equal(outcome, await ui.Outcome.Task.WaitAsync(TimeSpan.FromSeconds(30)));
    }
}
