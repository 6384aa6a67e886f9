/*
 * Shows the support-request form through a new dialog service that pairs SupportFormView with
 * SupportFormViewModel; the logo, application name and support info match that view model's first
 * constructor parameters, in order.
 */
using DialogComponent;
using FenleNex.Win.SharedDependencies.UIComponents.Components.SupportForm.Views;
using FenleNex.Win.SharedDependencies.UIComponents.Components.SupportForm.ViewModels;
using System.Windows.Media.Imaging;
using System.Windows;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.SupportForm;

public class SupportFormDialog
{
    public static object ShowDialog(BitmapImage appLogo, string applicationName, SupportInfo supportInfo, string dialogTitle, BitmapImage dialogIcon, Window owner)
    {
        IDialogServiceComponent dialogService = new DialogServiceComponent();

        dialogService.RegisterDialog<SupportFormView, SupportFormViewModel>();

        // Stays null unless the result callback has run by the time ShowDialog returns.
        object dialogResult = null;
        dialogService.ShowDialog<SupportFormViewModel>((result) =>
        {
            dialogResult = result;
        }, dialogTitle, dialogIcon, owner, appLogo, applicationName, supportInfo);

        return dialogResult;
    }
}
