/*
 * Backs a prompt to update to a version at or above AvidCheck's minimum. The description inserts
 * the application name and that formatted minimum version, and the button opens a fixed download
 * page in the default browser.
 */
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using AvidManager;
using Microsoft.VisualStudio.PlatformUI;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;

namespace Ixveno.ViewModels
{
    public class UpdateMediaComposerViewModel : ViewModelBase
    {
        public ICommand UpdateMediaComposerClick
        { get; set; }

        public string Description
        {
            get
            {
                return string.Format(Localization.Localized.UpdateMediaComposerDescription, SharedSettings.ApplicationName, AvidCheck.AVID_ALLOWED_VERSION_MIN.FormatVersion());
            }
        }

        public UpdateMediaComposerViewModel()
        {
            // Uses DelegateCommand from the platform UI library, unlike the RelayCommand used by
            // the other view models here.
            UpdateMediaComposerClick = new DelegateCommand(UpdateMediaComposer);
        }

        private void UpdateMediaComposer()
        {
            FileFolderHelper.ShowUrlInWindowsDefaultBrowser("https://www.avid.com/media-composer/learn-and-support#Downloads");
        }
    }
}
