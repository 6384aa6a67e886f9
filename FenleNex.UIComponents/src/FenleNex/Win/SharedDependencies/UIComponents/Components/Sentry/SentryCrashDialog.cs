/*
 * Shows the crash-report dialog through a new dialog service that pairs SentryView with
 * SentryViewModel and passes no title or icon; the trailing arguments match that view model's
 * constructor, in order.
 */
using DialogComponent;
using FenleNex.Win.SharedDependencies.UIComponents.Components.Sentry.ViewModels;
using FenleNex.Win.SharedDependencies.UIComponents.Components.Sentry.Views;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.Sentry;

public class SentryCrashDialog
{
    public static List<string> Show(BitmapImage applicationLogo, string applicationName, string email, bool storedSentryEvent, Window owner, bool whiteLabel = false)
    {
        IDialogServiceComponent dialogService = new DialogServiceComponent();

        dialogService.RegisterDialog<SentryView, SentryViewModel>();

        List<string> details = null;
        dialogService.ShowDialog<SentryViewModel>((result) =>
        {
            // Only a string list is kept, as built on OK: email, description, then the attach-logs
            // flag as text; any other result leaves null.
            if (result is List<string> list)
            {
                details = list;
            }
        }, null, null, owner, applicationLogo, applicationName, email, storedSentryEvent, whiteLabel);

        return details;
    }
}
