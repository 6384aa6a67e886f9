/*
 * Holds the app-wide navigation state: which page fills the main view and which page fills the
 * popup area. Callers pass an ApplicationPage value to Navigate or NavigatePopup. That method
 * builds or reuses a page and assigns it to CurrentPage or Popup, and the setters raise
 * PropertyChanged so bound views swap their content. A few pages are kept in fields and reused,
 * while the rest are created anew on every visit. Values with no case of their own fall back to a
 * shared empty page.
 */
using Ixveno.Pages;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ixveno.Helpers;

public class NavigationProvider : INotifyPropertyChanged
{
    /// <summary>
    /// Cached pages are built on their first visit and handed back on later visits, so any state
    /// they hold survives leaving and returning.
    /// </summary>
    private BinLockingActivatedPage? _binLockingActivatedPage;
    private BinLockingNoVolumesPage? _binLockingNoVolumesPage;
    private NoContentPage? _noContentPage;
    private LicenseProcessingPage? _licenseProcessingPage;
    private BinLockingErrorPage? _binLockingErrorPage;
    /// <summary>
    /// Backing fields for the two navigation slots; each stays null until the first navigation to
    /// it.
    /// </summary>
    private BasePage? _currentPage;
    private BasePage? _popup;

    /// <summary>
    /// Page shown in the main view. The setter compares references, so assigning the page already
    /// shown, such as a cached page navigated to twice, raises no change notification.
    /// </summary>
    public BasePage? CurrentPage
    {
        get
        {
            return this._currentPage;
        }
        set
        {
            if (this._currentPage != value)
            {
                this._currentPage = value;
                this.OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Page shown in the popup area, with the same reference check as CurrentPage.
    /// </summary>
    public BasePage? Popup
    {
        get
        {
            return this._popup;
        }
        set
        {
            if (this._popup != value)
            {
                this._popup = value;
                this.OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Lazily created single instance shared by the whole app.
    /// </summary>
    private static NavigationProvider? _navigationProvider;
    /// <summary>
    /// Private, so the only instance is the one handed out by Instance.
    /// </summary>
    private NavigationProvider()
    {

    }

    /// <summary>
    /// Creates the instance on first access and returns that same one on every later access.
    /// </summary>
    public static NavigationProvider Instance
    {
        get
        {
            if (_navigationProvider == null){
                _navigationProvider = new NavigationProvider();
            }
            return _navigationProvider;
        }
    }

    /// <summary>
    /// Maps a page value to a page for the main view. Pages without a cache field are built new
    /// each time and start from a clean state; for example, two calls with UpdateIxveno give two
    /// distinct pages and two change notifications.
    /// </summary>
    public void Navigate(ApplicationPage page)
    {
        switch (page)
        {
            case ApplicationPage.LicenseError:
                {
                    CurrentPage = new LicenseErrorPage();
                    break;
                }
            case ApplicationPage.Unlicensed:
                {
                    CurrentPage = new UnlicensedPage();
                    break;
                }
            case ApplicationPage.BinLockingActivated:
                {
                    // ??= builds the page only while the field is still null, so second and later
                    // visits reuse the first instance.
                    _binLockingActivatedPage ??= new BinLockingActivatedPage();
                    CurrentPage = _binLockingActivatedPage;
                    break;
                }
            case ApplicationPage.UpdateIxveno:
                {
                    CurrentPage = new UpdateIxvenoPage();
                    break;
                }
            case ApplicationPage.UpdateMediaComposer:
                {
                    CurrentPage = new UpdateMediaComposerPage();
                    break;
                }
            case ApplicationPage.MissingMediaComposer:
                {
                    CurrentPage = new MissingMediaComposerPage();
                    break;
                }
            case ApplicationPage.UnsupportedMediaComposer:
                {
                    CurrentPage = new UnsupportedMediaComposerPage();
                    break;
                }
            case ApplicationPage.BinLockingNoVolumes:
                {
                    _binLockingNoVolumesPage ??= new BinLockingNoVolumesPage();
                    CurrentPage = _binLockingNoVolumesPage;
                    break;
                }
            case ApplicationPage.NoActivationsLeft:
                {
                    CurrentPage = new NoActivationsLeftPage();
                    break;
                }
            case ApplicationPage.ExpiredProjectLicense:
                {
                    CurrentPage = new ExpiredProjectLicensePage();
                    break;
                }
            case ApplicationPage.LicenseProcessing:
                {
                    _licenseProcessingPage ??= new LicenseProcessingPage();
                    CurrentPage = _licenseProcessingPage;
                    break;
                }
            case ApplicationPage.IncompatibleVersion:
                {
                    CurrentPage = new IncompatibleVersionPage();
                    break;
                }
            case ApplicationPage.InvalidLicenseInfo:
                {
                    CurrentPage = new InvalidLicenseInfoPage();
                    break;
                }
            case ApplicationPage.BinLockingError:
            {
                _binLockingErrorPage ??= new BinLockingErrorPage();
                CurrentPage = _binLockingErrorPage;
                break;
            }
            case ApplicationPage.WorkspaceImportScanning:
            {
                CurrentPage = new WorkspaceImportScanningPage();
                break;
            }
            case ApplicationPage.WorkspaceImportList:
            {
                CurrentPage = new WorkspaceImportListPage();
                break;
            }
            case ApplicationPage.WorkspaceImportAdding:
            {
                CurrentPage = new WorkspaceImportAddingPage();
                break;
            }
            // Any value without a case here, including popup-only values such as Trial, shows the
            // shared empty page.
            default:
                {
                    _noContentPage ??= new NoContentPage();
                    CurrentPage = _noContentPage;
                    break;
                }
        }
    }

    /// <summary>
    /// Maps a page value to a page for the popup area, following the same build-or-reuse rules as
    /// Navigate.
    /// </summary>
    public void NavigatePopup(ApplicationPage page)
    {
        switch (page)
        {
            case ApplicationPage.Licensed:
                {
                    Popup = new LicensedPage();
                    break;
                }
            case ApplicationPage.LicenseDeactivate:
                {
                    Popup = new DeactivateLicensePage();
                    break;
                }
            case ApplicationPage.TrialRequest:
                {
                    Popup = new TrialRequestPage();
                    break;
                }
            case ApplicationPage.Trial:
                {
                    Popup = new TrialPage();
                    break;
                }
            case ApplicationPage.TrialExpired:
                {
                    Popup = new TrialExpiredPage();
                    break;
                }
            case ApplicationPage.NoContent:
                {
                    // Reuses the same empty page instance cached for the main view's fallback.
                    _noContentPage ??= new NoContentPage();
                    Popup = _noContentPage;
                    break;
                }
            case ApplicationPage.WorkspaceError:
            {
                Popup = new WorkspaceErrorPage();
                break;
            }
            case ApplicationPage.PaidUpdate:
            {
                Popup = new PaidUpdatePage();
                break;
            }
            case ApplicationPage.CreateWorkspaceGroup:
            {
                Popup = new CreateWorkspaceGroupPage();
                break;
            }
            case ApplicationPage.RenameWorkspaceGroup:
            {
                Popup = new RenameWorkspaceGroupPage();
                break;
            }
            case ApplicationPage.RemoveWorkspaceGroup:
            {
                Popup = new RemoveWorkspaceGroupPage();
                break;
            }
            default:
                {
                    _noContentPage ??= new NoContentPage();
                    Popup = _noContentPage;
                    break;
                }
        }
    }

    /// <summary>
    /// Hides the popup by showing an empty page. A fresh instance never matches the current
    /// reference, so the setter always raises PropertyChanged.
    /// </summary>
    public void ClosePopup()
    {
        Popup = new NoContentPage();
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so the setters report "CurrentPage"
    /// or "Popup" without passing it.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
