/*
 * Backs the support-request form: SupportRequest holds its fields and mails it. On OK this shows a
 * busy indicator while the request is sent, hands true back as the callback result and sets a true
 * dialog result only when the send succeeds; Cancel sets false.
 */
using CommunityToolkit.Mvvm.Input;
using DialogComponent;
using FenleNex.Win.SharedDependencies.Utilities.Browser;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.SupportForm.ViewModels;

public class SupportFormViewModel : SupportRequest
{
    /// <summary>
    /// By default AsyncRelayCommand cannot execute while a previous run is in progress, so a double
    /// click during the wait or the send does not mail twice.
    /// </summary>
    public IAsyncRelayCommand OkClick { get; set; }
    public ICommand CancelClick { get; set; }
    public ICommand PrivacyButtonClick { get; set; }

    private readonly DialogServiceComponent _dialogService;
    private Visibility _sendingMailVisibility = Visibility.Collapsed;

    public SupportFormViewModel(BitmapImage dialogIcon, string applicationName, SupportInfo supportInfo, DialogServiceComponent dialogService)
        : base(applicationName, supportInfo)
    {
        _dialogService = dialogService;
        DialogIcon = dialogIcon;

        OkClick = new AsyncRelayCommand(OKCloseDialogAsync);
        CancelClick = new RelayCommand(CancelCloseDialog);
        PrivacyButtonClick = new RelayCommand(GoToPrivacy);
    }

    public BitmapImage DialogIcon { get; set; }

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
        
        var success = await Send();

        // When the send fails no dialog result is set; the busy indicator is still hidden below,
        // so OK can be pressed again.
        if (success)
        {
            _dialogService.DialogCallbackResult = true;
            _dialogService.Dialog.DialogResult = true;
        }
        
        SendingMailVisibility = Visibility.Collapsed;
        
        return false;
    }

    private void CancelCloseDialog()
    {
        _dialogService.Dialog.DialogResult = false;
    }

    private void GoToPrivacy()
    {
        BrowserHelper.OpenInDefaultBrowser("https://www.vendor.example/privacy");
    }
}
