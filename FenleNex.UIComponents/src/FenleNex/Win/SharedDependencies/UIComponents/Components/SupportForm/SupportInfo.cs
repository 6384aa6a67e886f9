/*
 * Carries the version, licence details, mail settings and attachment paths that the support form
 * sends; assigning a non-empty attachment list sets AttachmentsReadyEvent, which the form waits on
 * when WaitForAttachments is true.
 */
using System.Threading;
using System.Collections.Generic;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.SupportForm;

public class SupportInfo
{
    public string AppVersion { get; set; }
    public string LicenseKey { get; set; }
    public string UpdatesUntil { get; set; }
    public string LicenseEmail { get; set; }
    public string LicenseName { get; set; }

    private List<string> _attachmentLocations;

    public List<string> AttachmentLocations
    {
        get => _attachmentLocations;
        set
        {
            _attachmentLocations = value;

            // A null or empty list leaves the event unset, so a waiting send keeps waiting until
            // its timeout.
            if (_attachmentLocations != null && _attachmentLocations.Count > 0)
            {
                AttachmentsReadyEvent?.Set();
            }
        }
    }

    public string SupportFromAddress { get; set; }
    public string SupportToAddress { get; set; }
    public string SupportApiKey { get; set; }
    public bool WaitForAttachments { get; set; } = false;
    public ManualResetEventSlim AttachmentsReadyEvent { get; set; } = new ManualResetEventSlim(false);
}
