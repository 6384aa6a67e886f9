using System.Net;
using FenleNex.Win.SharedDependencies.Utilities.MailService;
using Newtonsoft.Json.Linq;

namespace Ixveno.Tests.Utilities;

public class MailServiceTests
{
    [Fact]
    public async Task SendEmailPostsTheMessageToTheServerAddress()
    {
        var port = Loopback.FreePort();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        MailService.ServerAddress = $"http://127.0.0.1:{port}/send";
        var attachment = Path.GetTempFileName();
        File.WriteAllText(attachment, "log");

        var sending = MailService.SendEmail(new EmailMessage("user@mail.example", "Subject", "Body", new List<string> { attachment }), "from@mail.example", "to@mail.example", "api-key");
        var context = await listener.GetContextAsync();
        var body = JObject.Parse(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
        var authorization = context.Request.Headers["Authorization"];
        context.Response.StatusCode = 200;
        context.Response.Close();
        var accepted = await sending;

        var refusing = MailService.SendEmail(new EmailMessage("user@mail.example", "Subject", "Body", null), "from@mail.example", "to@mail.example", "bad-key");
        context = await listener.GetContextAsync();
        context.Response.StatusCode = 401;
        context.Response.Close();
        File.Delete(attachment);

        Assert.True(accepted);
        Assert.False(await refusing);
        Assert.Equal("Bearer api-key", authorization);
        Assert.Equal("from@mail.example", (string)body["from"]);
        Assert.Equal("to@mail.example", (string)body["to"]);
        Assert.Equal("user@mail.example", (string)body["replyTo"]);
        Assert.Equal("Subject", (string)body["subject"]);
        Assert.Equal("Body", (string)body["text"]);
        Assert.Equal(Convert.ToBase64String("log"u8.ToArray()), (string)body["attachments"]![0]!["content"]);
    }
}
