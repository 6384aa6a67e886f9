/*
 * Backs the crash-report dialog: it holds the email, description and attach-logs choice that the
 * user edits. It picks the title and description texts by white-label mode and by whether a stored
 * event exists, and on OK hands the entered values back as the callback result before setting a
 * true dialog result.
 */
using CommunityToolkit.Mvvm.Input;
using DialogComponent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.Sentry.ViewModels;

public class SentryViewModel
{
    public ICommand OkClick { get; set; }
    public ICommand CancelClick { get; set; }

    private readonly DialogServiceComponent _dialogService;
    private readonly bool _storedSentryEvent;
    private readonly bool _whiteLabel;

    public SentryViewModel(BitmapImage dialogIcon, string applicationName, string email, bool storedSentryEvent, bool whiteLabel, DialogServiceComponent dialogService)
    {
        _dialogService = dialogService;
        DialogIcon = dialogIcon;
        ApplicationName = applicationName;
        Email = email;
        // Log attaching starts switched on, so the user must opt out.
        AttachLogs = true;
        _storedSentryEvent = storedSentryEvent;
        _whiteLabel = whiteLabel;

        OkClick = new RelayCommand(OKCloseDialog);
        CancelClick = new RelayCommand(CancelCloseDialog);
    }

    public BitmapImage DialogIcon { get; set; }
    public string ApplicationName { get; set; }
    public string Email { get; set; }
    public string Description { get; set; }
    public bool AttachLogs { get; set; }

    private string ErrorDescription => _whiteLabel ? Localized.WhiteLabelUnexpectedErrorDescription : Localized.UnexpectedErrorDescription;
    private string ErrorDescriptionRestart => _whiteLabel ? Localized.WhiteLabelUnexpectedErrorDescriptionRestart : Localized.UnexpectedErrorDescriptionRestart;

    /// <summary>
    /// The chosen text is a format string that receives ApplicationName as argument 0; the restart
    /// wording applies when a stored event exists.
    /// </summary>
    public string UnexpectedErrorDescription => string.Format(_storedSentryEvent ? ErrorDescriptionRestart : ErrorDescription, ApplicationName);
    public string UnexpectedErrorTitle => _whiteLabel ? Localized.WhiteLabelUnexpectedErrorTitle : Localized.UnexpectedErrorTitle;

    private void OKCloseDialog()
    {
         // AttachLogs is sent as True or False text; Description stays null if nothing was typed.
         _dialogService.DialogCallbackResult = new List<string>() { Email, Description, AttachLogs.ToString() };
        _dialogService.Dialog.DialogResult = true;
    }

    private void CancelCloseDialog()
    {
        _dialogService.Dialog.DialogResult = false;
    }
}
