using System.Net;
using System.Runtime.CompilerServices;
using AvidManager;
using CommandAutomation;
using Ixveno.Pages;
using Ixveno.Tests.Settings;
using LicenseServer;
using Resources.Types;
using Settings;
using Controller = FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;

namespace Ixveno.Tests.Ixveno;

/// <summary>
/// The start's licence paths against the refusing stand-in licence server, started on a free
/// loopback port that the License setting points at.
/// </summary>
[Collection(TemporaryAppData.Collection)]
public class StartupLicenceTests : IDisposable
{
    private readonly HttpListener _server;

    public StartupLicenceTests()
    {
        int port = Loopback.FreePort();
        _server = RefusingLicenseServer.Start(port);
        var license = SettingProvider.Instance.GetSetting("License");
        license.SetValue(LicenseActivationMode.SelfHostedLicenseServer, "Type");
        license.SetValue("127.0.0.1", "LocalServerAddress");
        license.SetValue((ushort)port, "LocalServerPort");
    }

    public void Dispose()
    {
        _server.Stop();
    }

    [Fact]
    public async Task ARefusedCheckAtStartLeadsToTheUnlicensedPage()
    {
        await Controller.Instance.CheckLicense();

        Assert.Equal(ApplicationPage.Unlicensed, LicenseStateProcessorHelper.GetPage(AvidStatus.VALID, Controller.Instance.LicenseInformation));
    }

    [Fact]
    public async Task TheLicenceErrorsRetryLeasesAFloatingLicenceAndChecksAnyOther()
    {
        var licenseType = SettingProvider.Instance.GetSetting("LicenseType");
        licenseType.SetValue(LicenceTypeEnum.Floating);
        try
        {
            Assert.Equal(ApplicationPage.LicenseError, await LicenseStateProcessorHelper.RetryLicenseAsync());
            Assert.Equal(LicenseError.NoLeasesLeft, Controller.Instance.LicenseInformation.Error);
        }
        finally
        {
            licenseType.DeleteValue();
        }

        Assert.Null(await LicenseStateProcessorHelper.RetryLicenseAsync());
        Assert.Equal(LicenseError.None, Controller.Instance.LicenseInformation.Error);
    }

    [Fact]
    public async Task AutomationActivateAndDeactivateReachTheLicenceController()
    {
        // The headless mode's delegates, without its tray-less start (which needs WPF).
        var startup = (StartupHeadless)RuntimeHelpers.GetUninitializedObject(typeof(StartupHeadless));
        startup.ConnectCommandAutomation();

        Assert.False(await CommandAutomationProvider.Instance.ActivateLicenseDelegate("ABCD-1234"));
        Assert.Equal(LicenseError.ActivateProjectLicenseFailed, Controller.Instance.LicenseInformation.Error);
        Assert.Equal(ApplicationPage.LicenseError, LicenseStateProcessorHelper.GetErrorPage(Controller.Instance.LicenseInformation.Error));

        Controller.Instance.LicenseInformation.LicenseState = LicenseState.Licensed;
        try
        {
            Assert.False(await CommandAutomationProvider.Instance.DeactivateLicenseDelegate());
            Assert.Equal(LicenseError.MissingLicenseInfo, Controller.Instance.LicenseInformation.Error);
        }
        finally
        {
            Controller.Instance.LicenseInformation.LicenseState = LicenseState.NotActivated;
        }
    }
}
