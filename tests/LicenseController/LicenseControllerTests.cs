using System.ComponentModel;
using System.Net;
using System.Text;
using FenleNex.Win.SharedDependencies.LicenseController;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using LicenseServer;
using Settings;
using Ixveno.Tests.Settings;
using Controller = FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController;

namespace Ixveno.Tests.LicenseController;

/// <summary>
/// The licence controller against the refusing stand-in server, started on a free loopback port that
/// the License setting points at.
/// </summary>
[Collection(TemporaryAppData.Collection)]
public class LicenseControllerTests : IDisposable
{
    private readonly int _port = Loopback.FreePort();
    private readonly HttpListener _server;
    private int _licenseChangedCount;

    public LicenseControllerTests()
    {
        _server = RefusingLicenseServer.Start(_port);
        PointLicenseSettingAt(_port);
        Controller.Instance.LicenseChangedEvent += CountLicenseChanged;
    }

    public void Dispose()
    {
        Controller.Instance.LicenseChangedEvent -= CountLicenseChanged;
        _server.Stop();
    }

    [Fact]
    public async Task CheckLicense_Refused_LeavesTheMachineNotActivatedAndTellsTheChange()
    {
        await Controller.Instance.CheckLicense();

        Assert.Equal(LicenseState.NotActivated, Controller.Instance.LicenseInformation.LicenseState);
        Assert.Equal(LicenseError.None, Controller.Instance.LicenseInformation.Error);
        Assert.Equal(1, _licenseChangedCount);
    }

    [Fact]
    public async Task ActivateLicense_WithKey_IsRefusedWithTheKeysError()
    {
        var changed = new List<string>();
        PropertyChangedEventHandler record = (sender, e) => changed.Add(e.PropertyName);
        Controller.Instance.LicenseInformationChanged += record;

        Assert.False(await Controller.Instance.ActivateLicense("ABCD-1234"));
        Controller.Instance.LicenseInformationChanged -= record;

        Assert.Equal(LicenseError.ActivateProjectLicenseFailed, Controller.Instance.LicenseInformation.Error);
        Assert.Contains(nameof(LicenseInformation.Error), changed);
        Assert.Equal(LicenseState.NotActivated, Controller.Instance.LicenseInformation.LicenseState);
        Assert.Equal(0, _licenseChangedCount);
    }

    [Fact]
    public async Task ActivateLicense_Lease_IsRefusedWithNoLeasesLeft()
    {
        Assert.False(await Controller.Instance.ActivateLicense());

        Assert.Equal(LicenseError.NoLeasesLeft, Controller.Instance.LicenseInformation.Error);
        Assert.False(Controller.Instance.LicenseInformation.FloatingLicense);
    }

    [Fact]
    public async Task DeactivateLicense_IsRefusedWithAnError()
    {
        Assert.False(await Controller.Instance.DeactivateLicense(true, true));

        Assert.Equal(LicenseError.MissingLicenseInfo, Controller.Instance.LicenseInformation.Error);
        Assert.Equal(0, _licenseChangedCount);
    }

    [Fact]
    public async Task RequestTrialMail_IsRefused()
    {
        Assert.False(await Controller.Instance.RequestTrialMail(new Dictionary<string, string> { ["email"] = "someone@example.com" }));

        Assert.Equal(LicenseError.General, Controller.Instance.LicenseInformation.Error);
    }

    [Fact]
    public async Task ActivateTrial_IsRefusedWithAnErrorAndNoTrial()
    {
        await Controller.Instance.ActivateTrial("someone@example.com", false, true);

        Assert.Equal(LicenseError.General, Controller.Instance.LicenseInformation.Error);
        Assert.NotEqual(LicenseState.TrialActive, Controller.Instance.LicenseInformation.LicenseState);
        Assert.Equal(0, _licenseChangedCount);
    }

    [Fact]
    public void LicenseServerAddress_IsTheSelfHostedServerOfTheSettingElseTheLicensingAddress()
    {
        Assert.Equal($"http://127.0.0.1:{_port}/", Controller.Instance.LicenseServerAddress);

        SettingProvider.Instance.GetSetting("License").SetValue("::1", "LocalServerAddress");

        Assert.Equal($"http://[::1]:{_port}/", Controller.Instance.LicenseServerAddress);

        SettingProvider.Instance.GetSetting("License").DeleteValue("Type");

        Assert.Equal(LicenseServerClient.LICENSE_SERVER_ADDRESS, Controller.Instance.LicenseServerAddress);
    }

    [Fact]
    public async Task CheckLicense_ServerUnreachable_ReportsNoInternetThroughShowLicenseError()
    {
        PointLicenseSettingAt(Loopback.FreePort());
        bool shown = false;
        ShowLicenseErrorEventHandler show = (sender, productKey) => shown = true;
        Controller.Instance.ShowLicenseError += show;

        await Controller.Instance.CheckLicense();
        Controller.Instance.ShowLicenseError -= show;

        Assert.Equal(LicenseError.NoInternet, Controller.Instance.LicenseInformation.Error);
        Assert.Equal(LicenseState.NotActivated, Controller.Instance.LicenseInformation.LicenseState);
        Assert.True(shown);
    }

    [Fact]
    public async Task Grant_WithoutTheLicensingSignature_IsRefused()
    {
        int port = Loopback.FreePort();
        using var forger = new HttpListener();
        forger.Prefixes.Add($"http://127.0.0.1:{port}/");
        forger.Start();
        _ = Task.Run(async () =>
        {
            var context = await forger.GetContextAsync();
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{\"granted\":true,\"license\":\"{\\\"licenseState\\\":\\\"Licensed\\\",\\\"pro\\\":true}\",\"signature\":\"AAAA\"}"));
            context.Response.Close();
        });
        PointLicenseSettingAt(port);

        Assert.False(await Controller.Instance.ActivateLicense("ABCD-1234"));

        Assert.Equal(LicenseError.LicenseServerError, Controller.Instance.LicenseInformation.Error);
        Assert.NotEqual(LicenseState.Licensed, Controller.Instance.LicenseInformation.LicenseState);
        Assert.False(Controller.Instance.LicenseInformation.Pro);
    }

    private void CountLicenseChanged(object sender, EventArgs e) => Interlocked.Increment(ref _licenseChangedCount);

    private static void PointLicenseSettingAt(int port)
    {
        var license = SettingProvider.Instance.GetSetting("License");
        license.SetValue(LicenseActivationMode.SelfHostedLicenseServer, "Type");
        license.SetValue("127.0.0.1", "LocalServerAddress");
        license.SetValue((ushort)port, "LocalServerPort");
    }
}
