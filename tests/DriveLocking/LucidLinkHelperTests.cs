using DriveLocking.Helpers;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using Ixveno.Tests.Settings;

namespace Ixveno.Tests.DriveLocking;

/// <summary>
/// A script stands for the LucidLink client and prints its version.
/// </summary>
[Collection(TemporaryAppData.Collection)]
public class LucidLinkHelperTests : IDisposable
{
    private static LicenseInformation License => FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController.Instance.LicenseInformation;

    private readonly string _folder = Directory.CreateTempSubdirectory("ixveno-lucid-").FullName;

    public void Dispose()
    {
        License.DaysWithUpdates = -1;
        Directory.Delete(_folder, true);
    }

    private string Client(string script)
    {
        var path = Path.Combine(_folder, "lucid3");
        File.WriteAllText(path, "#!/bin/sh\n" + script + "\n");
        File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        return path;
    }

    [Fact]
    public async Task WithoutUpdatesOnlyVersionsUpToTheMaximumAreAllowed()
    {
        var client = Client("echo 'Client: 1.39.5, Build 835155'");
        License.DaysWithUpdates = -1;

        Assert.True(await LucidLinkHelper.IsFilespaceAllowed(client, "L:", new Version(1, 39, 6)));
        Assert.False(await LucidLinkHelper.IsFilespaceAllowed(client, "L:", new Version(1, 39, 4)));
    }

    [Fact]
    public async Task WithUpdatesEveryVersionIsAllowed()
    {
        License.DaysWithUpdates = 30;

        Assert.True(await LucidLinkHelper.IsFilespaceAllowed(Client("echo 'Client: 9.0.0, Build 1'"), "L:", new Version(1, 0)));
    }

    [Fact]
    public async Task AFailingClientIsNotAllowed()
    {
        License.DaysWithUpdates = 30;

        Assert.False(await LucidLinkHelper.IsFilespaceAllowed(Client("exit 1"), "L:", new Version(1, 0)));
    }
}
