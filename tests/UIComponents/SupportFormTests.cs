using System.Net;
using System.Net.Sockets;
using FenleNex.Win.SharedDependencies.UIComponents.Components.SupportForm;
using FenleNex.Win.SharedDependencies.Utilities.MailService;
using Newtonsoft.Json.Linq;

namespace Ixveno.Tests.UIComponents;

/// <summary>
/// MailService.ServerAddress is shared, so the sending test runs alone.
/// </summary>
[CollectionDefinition(nameof(SupportFormTests), DisableParallelization = true)]
public class SupportFormCollection
{
}

[Collection(nameof(SupportFormTests))]
public class SupportFormTests
{
    private static SupportInfo Info() => new SupportInfo
    {
        AppVersion = "2.1.0",
        LicenseKey = "KEY-1",
        UpdatesUntil = "2030-01-01",
        LicenseEmail = "user@mail.example",
        LicenseName = "User",
        SupportFromAddress = "app@mail.example",
        SupportToAddress = "support@mail.example",
        SupportApiKey = "api-key"
    };

    [Fact]
    public void FormIsValidOnlyWithNameEmailAndDescription()
    {
        var form = new SupportRequest("App", Info());
        Assert.False(form.ValidForm);

        form.Description = "It stopped";
        Assert.True(form.ValidForm);

        form.Email = "";
        Assert.False(form.ValidForm);
    }

    [Fact]
    public async Task SendMailsTheRequestThroughMailService()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        MailService.ServerAddress = $"http://127.0.0.1:{port}/send";
        var form = new SupportRequest("App", Info()) { Description = "It stopped" };

        var sending = form.Send();
        var context = await listener.GetContextAsync();
        var body = JObject.Parse(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
        context.Response.StatusCode = 200;
        context.Response.Close();

        Assert.True(await sending);
        Assert.Equal("support@mail.example", (string)body["to"]);
        Assert.Equal("user@mail.example", (string)body["replyTo"]);
        var text = (string)body["text"];
        Assert.StartsWith("App 2.1.0\n", text);
        Assert.Contains("License: KEY-1\nUpdatesUntil: 2030-01-01", text);
        Assert.EndsWith("Reply To: user@mail.example\nUser name: User\nUser message: It stopped", text);
    }
}
