namespace FenleNex.Win.SharedDependencies.Utilities.MailService;

/// <summary>
/// One e-mail for MailService: the address a reply goes to, subject, plain-text body and the
/// paths of files to attach (null or empty for none).
/// </summary>
public class EmailMessage
{
    public string ReplyToEmail { get; }
    public string Subject { get; }
    public string Body { get; }
    public List<string> AttachmentPaths { get; }

    public EmailMessage(string replyToEmail, string subject, string body, List<string> attachmentPaths)
    {
        ReplyToEmail = replyToEmail;
        Subject = subject;
        Body = body;
        AttachmentPaths = attachmentPaths;
    }
}
