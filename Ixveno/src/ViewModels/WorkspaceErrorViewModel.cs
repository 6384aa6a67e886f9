/*
 * Backs a popup that explains a workspace error. The constructor reads the workspace manager's
 * current error code once and picks a localized title and description for it.
 */
using Ixveno.Helpers;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Workspaces;
using LocalizationRes = Localization.Localized;

namespace Ixveno.ViewModels
{
    public class WorkspaceErrorViewModel : ViewModelBase
    {
        public ICommand ClosePopupClick
        {
            get;
            set;
        }

        /// <summary>
        /// Set only in the constructor and without change notification, so a later change to the
        /// error code is not reflected in an existing instance.
        /// </summary>
        public string ErrorPageTitle { get; set; }
        public string ErrorPageDescription { get; set; }

        public WorkspaceErrorViewModel()
        {
            ClosePopupClick = new RelayCommand(ClosePopup);
            // Runs during construction, so both texts are already set when the view first reads
            // them.
            DisplayError();
        }

        private void DisplayError()
        {
            // Five codes have texts; any other code reaches the default branch and leaves both
            // title and description null.
            switch (WorkspaceManager.Instance.ErrorCode)
            {
                case WorkspaceErrorCode.MountPointWorkspace:
                    ErrorPageTitle = LocalizationRes.WorkspaceErrorMountPointWorkspaceTitle;
                    ErrorPageDescription = LocalizationRes.WorkspaceErrorMountPointWorkspaceDescription;
                    break;
                case WorkspaceErrorCode.NoAvailableDriveLetter:
                    ErrorPageTitle = LocalizationRes.WorkspaceErrorNoAvailableDriveLetterTitle;
                    ErrorPageDescription = LocalizationRes.WorkspaceErrorNoAvailableDriveLetterDescription;
                    break;
                case WorkspaceErrorCode.UNCPath:
                    ErrorPageTitle = LocalizationRes.WorkspaceErrorUNCPathTitle;
                    ErrorPageDescription = LocalizationRes.WorkspaceErrorUNCPathDescription;
                    break;
                case WorkspaceErrorCode.NoPropertiesForParentDrive:
                    ErrorPageTitle = LocalizationRes.WorkspaceErrorNoPropertiesForParentDriveTitle;
                    ErrorPageDescription = LocalizationRes.WorkspaceErrorNoPropertiesForParentDriveDescription;
                    break;
                case WorkspaceErrorCode.WorkspaceOutOfSupport:
                    ErrorPageTitle = LocalizationRes.WorkspaceErrorOutOfSupportTitle;
                    ErrorPageDescription = LocalizationRes.WorkspaceErrorOutOfSupportDescription;
                    break;
                default:
                    break;
            }
        }

        private void ClosePopup()
        {
            NavigationProvider.Instance.ClosePopup();
        }
    }
}
