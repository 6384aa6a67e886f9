/*
 * Backs the support-request form: it fills in email and name from the licence, recomputes
 * ValidForm on every edit, and on OK mails the request through MailService. Sending shows a busy
 * indicator, can wait up to a minute for attachments signalled through SupportInfo, builds a
 * plain-text body, and sets a true dialog result only when the send succeeds; Cancel sets false.
 */
using CommunityToolkit.Mvvm.Input;
using DialogComponent;
using FenleNex.Win.SharedDependencies.Utilities.Browser;
using FenleNex.Win.SharedDependencies.Utilities.MailService;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.SupportForm.ViewModels;

public class SupportFormViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// By default AsyncRelayCommand cannot execute while a previous run is in progress, so a double
    /// click during the wait or the send does not mail twice.
    /// </summary>
    public IAsyncRelayCommand OkClick { get; set; }
    public ICommand CancelClick { get; set; }
    public ICommand PrivacyButtonClick { get; set; }

    private readonly DialogServiceComponent _dialogService;
    private Visibility _sendingMailVisibility = Visibility.Collapsed;
    private SupportInfo _supportInfo;
    private bool _validForm = false;
    private string _userName;
    private string _email;
    private string _description;

    public SupportFormViewModel(BitmapImage dialogIcon, string applicationName, SupportInfo supportInfo, DialogServiceComponent dialogService)
    {
        _dialogService = dialogService;
        DialogIcon = dialogIcon;
        ApplicationName = applicationName;
        _supportInfo = supportInfo;
        // Assigning through the properties runs the validity check, so even with both fields
        // filled in the form stays invalid until a description is entered.
        Email = _supportInfo.LicenseEmail;
        UserName = _supportInfo.LicenseName;

        OkClick = new AsyncRelayCommand(OKCloseDialogAsync);
        CancelClick = new RelayCommand(CancelCloseDialog);
        PrivacyButtonClick = new RelayCommand(GoToPrivacy);
    }

    public BitmapImage DialogIcon { get; set; }
    public string ApplicationName { get; set; }

    public string UserName
    {
        get => _userName;
        set
        {
            _userName = value;
            checkValidForm();
        }
    }

    public string Email
    {
        get => _email;
        set
        {
            _email = value;
            checkValidForm();
        }
    }

    public string Description
    {
        get => _description;
        set
        {
            _description = value;
            checkValidForm();
        }
    }

    public bool ValidForm
    {
        get => _validForm;
        set
        {
            _validForm = value;
            // Only ValidForm and SendingMailVisibility raise PropertyChanged; edits to name, email
            // and description reach the view only through this flag.
            OnPropertyChanged("ValidForm");
        }
    }

    public Visibility SendingMailVisibility
    {
        get => _sendingMailVisibility;
        set
        {
            _sendingMailVisibility = value;
            OnPropertyChanged("SendingMailVisibility");
        }
    }

    private async Task<bool> OKCloseDialogAsync()
    {
        // show sending mail ... 
        SendingMailVisibility = Visibility.Visible;
        
        // Becomes true only when attachments were expected, none were present on OK, and none
        // arrived during the wait; it adds a note to the body.
        var attachmentTimeoutOccurred = false;
        
        if (_supportInfo.WaitForAttachments)
        {
            // Only wait for email attachment if not already received
            if (_supportInfo.AttachmentLocations == null || _supportInfo.AttachmentLocations.Count == 0)
            {
                var timeout = TimeSpan.FromMinutes(1);
                // The blocking Wait runs on a pool thread so the UI thread can still render the
                // busy indicator; it returns true once the AttachmentLocations setter sets the
                // event, or false after one minute.
                var received = await Task.Run(() => _supportInfo.AttachmentsReadyEvent.Wait(timeout));

                // Check if we got attachments after the wait completes
                if (!received)
                {
                    // Double-check if attachments arrived even after timeout
                    if (_supportInfo.AttachmentLocations == null || _supportInfo.AttachmentLocations.Count == 0)
                    {
                        attachmentTimeoutOccurred = true;
                    }
                }
            }
        }
        
        var bodyText = CreateMailBody(attachmentTimeoutOccurred);
        // AttachmentLocations is passed as is, so it may be null or empty when attachments were
        // not awaited or never came.
        var message = new EmailMessage(Email, "User Support Request", bodyText, _supportInfo.AttachmentLocations);
        var success = await MailService.SendEmail(message, _supportInfo.SupportFromAddress, _supportInfo.SupportToAddress, _supportInfo.SupportApiKey);

        // When the send fails no dialog result is set; the busy indicator is still hidden below,
        // so OK can be pressed again.
        if (success)
            _dialogService.Dialog.DialogResult = true;
        
        SendingMailVisibility = Visibility.Collapsed;
        
        return false;
    }

    private string CreateMailBody(bool attachmentTimeoutOccurred = false)
    {
        // The lines come in a fixed order: name and version, OS, licence key, updates date,
        // reply-to address, user name, then the message; for example, name App and version 2.1
        // open the body with App 2.1.
        var text = $"{ApplicationName} {_supportInfo.AppVersion}\n" +
            $"Windows Version {Environment.OSVersion}\n\n" +
            $"License: {_supportInfo.LicenseKey}\n" +
            $"UpdatesUntil: {_supportInfo.UpdatesUntil}\n\n" +
            $"Reply To: {Email}\n" +
            $"User name: {UserName}\n" +
            $"User message: {Description}";
        
        if (attachmentTimeoutOccurred)
        {
            text += $"\n\nNote: Attachments were expected but not received within the timeout period.";
        }
        
        return text;
    }

    private void CancelCloseDialog()
    {
        _dialogService.Dialog.DialogResult = false;
    }

    private void checkValidForm()
    {
        // IsNullOrEmpty accepts whitespace, so a single space in each field already makes the form
        // valid.
        if (string.IsNullOrEmpty(_userName) ||
            string.IsNullOrEmpty(_email) ||
            string.IsNullOrEmpty(_description))
        {
            ValidForm = false;
            return;
        }

        ValidForm = true;
    }

    private void GoToPrivacy()
    {
        BrowserHelper.OpenInDefaultBrowser("https://www.vendor.example/privacy");
    }

    protected void OnPropertyChanged([CallerMemberName]string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
