using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using log4net;
using Newtonsoft.Json;

namespace FenleNex.Win.SharedDependencies.Utilities.MailService;

/// <summary>
/// Sends e-mail through the mail service's web API at ServerAddress, which the program sets: the
/// message goes as JSON in a POST authorised by the API key, attachments as base64.
/// </summary>
public static class MailService
{
    private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

    private static readonly HttpClient m_HttpClient = new HttpClient();

    /// <summary>
    /// The URL the messages are posted to.
    /// </summary>
    public static string ServerAddress { get; set; }

    /// <summary>
    /// True when the service accepted the message; a refusal or any failure is logged and gives
    /// false.
    /// </summary>
    public static async Task<bool> SendEmail(EmailMessage message, string from, string to, string apiKey)
    {
        try
        {
            var body = JsonConvert.SerializeObject(new
            {
                from,
                to,
                replyTo = message.ReplyToEmail,
                subject = message.Subject,
                text = message.Body,
                attachments = (message.AttachmentPaths ?? new List<string>()).Select(path => new
                {
                    filename = Path.GetFileName(path),
                    content = Convert.ToBase64String(File.ReadAllBytes(path))
                })
            });
            using var request = new HttpRequestMessage(HttpMethod.Post, ServerAddress)
            {
                Content = new StringContent(body, Encoding.UTF8, "application/json")
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            using var response = await m_HttpClient.SendAsync(request);
            if (!response.IsSuccessStatusCode)
                m_Logger.Error($"The mail service refused the message: {(int)response.StatusCode} {response.ReasonPhrase}");
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            m_Logger.Error("Sending the e-mail failed", ex);
            return false;
        }
    }
}
