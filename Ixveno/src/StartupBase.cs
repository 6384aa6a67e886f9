/*
 * What the three modes share: the tray icon, the ixveno:// commands handed to this mode, the count
 * of available updates, the licence check at start (with the first lease of a floating licence) and
 * handing every licence change to the mode's licence-state processor. The subclasses say how each
 * mode shows licence errors, trial activation, activation and deactivation.
 */
using AvidManager;
using CommandAutomation;
using DriveLocking;
using DriveLocking.Interfaces;
using H.NotifyIcon;
using Ixveno.Dialogs;
using Ixveno.Startup.LisenseStateProcessor;
using log4net;
using Resources.Types;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.UpdateController;
using FenleNex.Win.SharedDependencies.UpdateController.Interfaces;
using FenleNex.Win.SharedDependencies.UpdateController.UI.WPF;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using NetSparkleUpdater.Enums;
using System.Reflection;
using Workspaces;
using Workspaces.Interfaces;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Ixveno;

public abstract class StartupBase(BitmapImage appLogo, ILicenseStateProcessor licenseStateProcessor) : IStartup
{
    private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// The program's update feeds (released versions, and the versions a licence is checked
    /// against) and the key that signs the update files.
    /// </summary>
    private const string APPCAST_UPDATES = "https://updates.ixveno.example/appcast.xml";
    private const string APPCAST_VALIDATION = "https://updates.ixveno.example/appcast-validation.xml";
    private const string UPDATE_PUBLIC_KEY = "";

    protected TaskbarIcon? _trayIcon;
    protected AvidStatus _avidStatus;

    public async Task InitializeAsync()
    {
        ConfigureTrayIcon();
        ConnectCommandAutomation();
        ConfigureMainWindow();

        await CountAvailableUpdatesAsync();

        LicenseController.Instance.ShowLicenseError += LicenseController_ShowLicenseError;
        await LicenseController.Instance.CheckLicense();
        // From here on every granted activation, lease or trial is processed as it comes, the
        // first lease of a floating licence included.
        LicenseController.Instance.LicenseChangedEvent += LicenseController_LicenseChangedEvent;
        _avidStatus = AvidCheck.AvidVersionCheck();
        await ProcessLicenseTypeAsync();
        OnStartupChecked();
    }

    protected virtual void ConfigureTrayIcon()
    {
        _trayIcon = new TaskbarIcon { IconSource = appLogo, ToolTipText = "Ixveno" };
        // false: the default puts the process into efficiency mode on Windows 11.
        _trayIcon.ForceCreate(false);
        Application.Current.Exit += (_, _) => _trayIcon?.Dispose();
    }

    /// <summary>
    /// The main window of the UI mode; the other modes have none.
    /// </summary>
    protected virtual void ConfigureMainWindow()
    {
    }

    /// <summary>
    /// Hands the ixveno:// commands to this mode. Quit and restart need no delegate: without
    /// CloseApplicationDelegate the automation shuts the application down (and starts it anew) itself.
    /// Called on the UI thread: the commands of a second start come through the pipe, on a pool
    /// thread, and the delegates below do their work on the UI thread.
    /// </summary>
    internal void ConnectCommandAutomation()
    {
        var automation = CommandAutomationProvider.Instance;
        var uiThread = SynchronizationContext.Current;
        automation.CrashApplicationDelegate = CrashApplication;
        automation.ProcessOnTrialActivateDelegate = ProcessOnTrialActivate;
        automation.ActivateLicenseDelegate = key => OnUIThread(uiThread, () => ActivateLicenseAsync(key));
        automation.DeactivateLicenseDelegate = () => OnUIThread(uiThread, DeactivateLicenseAsync);
        automation.UpdateDelegate = () => OnUIThread(uiThread, WpfDialogs.ShowUpdateDialog);
        automation.AddWorkspaceDelegate = path => OnUIThread(uiThread, () => WorkspaceHelpers.CreateDirectoryWorkspace(path));
        automation.RemoveWorkspaceDelegate = path => OnUIThread(uiThread, () => WithWorkspace(path, WorkspaceManager.Instance.Remove));
        automation.DisableWorkspaceDelegate = path => OnUIThread(uiThread, () => WithWorkspace(path, WorkspaceManager.Instance.Disable));
    }

    private static T OnUIThread<T>(SynchronizationContext? uiThread, Func<T> work)
    {
        if (uiThread == null)
        {
            return work();
        }
        T result = default!;
        uiThread.Send(_ => result = work(), null);
        return result;
    }

    private static void OnUIThread(SynchronizationContext? uiThread, Action work)
    {
        OnUIThread(uiThread, () => { work(); return true; });
    }

    /// <summary>
    /// Runs the action on the workspace of the items list whose folder is the path.
    /// </summary>
    private static void WithWorkspace(string path, Action<IWorkspace> action)
    {
        var workspace = ItemsProvider.Instance.GetItems().OfType<ILockableWorkspace>().Select(item => item.Workspace)
            .FirstOrDefault(workspace => string.Equals(Path.TrimEndingDirectorySeparator(workspace.Path), Path.TrimEndingDirectorySeparator(path), StringComparison.OrdinalIgnoreCase));
        if (workspace == null)
        {
            m_Logger.Warn($"No workspace at {path}");
            return;
        }
        action(workspace);
    }

    private void CrashApplication()
    {
        throw new Exception("Test Crash");
    }

    private async Task CountAvailableUpdatesAsync()
    {
        UpdateController.Instance.Initialize("Ixveno", SettingProvider.Instance.AppReleaseType, APPCAST_UPDATES, APPCAST_VALIDATION, UPDATE_PUBLIC_KEY,
            new Version(0, 0), null, new WPFUpdateUIFactory("Ixveno", UIDefines.AppLogo), SecurityMode.OnlyVerifySoftwareDownloads,
            Path.Combine(SettingProvider.Instance.AppDataPath, "WebView2"));
        await CountAvailableUpdatesAsync(UpdateController.Instance);
    }

    /// <summary>
    /// Counts the updates the feeds offer, when setting CheckForUpdatesOnStartupEnabled asks for it.
    /// </summary>
    internal static async Task CountAvailableUpdatesAsync(IUpdateController updateController)
    {
        if (!SettingProvider.Instance.GetSetting("CheckForUpdatesOnStartupEnabled").GetValue<bool>())
        {
            return;
        }
        var versions = await updateController.GetVersions();
        SettingProvider.Instance.AvailableUpdatesCount = UpdateController.GetNewVersions(SettingProvider.Instance.ApplicationVersion, versions, SettingProvider.Instance.GetSetting("BetaUpdatesEnabled").GetValue<bool>()).Count;
    }

    /// <summary>
    /// Tells the mode that the licence is checked and SettingProvider.AvailableUpdatesCount holds
    /// the count of available updates.
    /// </summary>
    protected virtual void OnStartupChecked()
    {
    }

    private async Task ProcessLicenseTypeAsync()
    {
        var licenseType = SettingProvider.Instance.GetSetting("LicenseType").GetValue<LicenceTypeEnum>() == LicenceTypeEnum.Floating;
        // The first time we license it is in unlicensed (2) state. After that we should note the license type

        // This is the first time licensing
        if (licenseType && LicenseController.Instance.LicenseInformation.LicenseState.In(LicenseState.NotActivated))
        {
            m_Logger.Debug("Unlicensed and license type is floating");
            if (!await LicenseController.Instance.ActivateLicense())
            {
                // The processor shows NoActivationsLeft for SlotsInUse and the error otherwise; a
                // granted lease raises LicenseChangedEvent, which processes the new state.
                await ProcessOnLicenseChangeAsync();
            }
        }
        // This is only relevant when application crashed and the next time it starts and we are in this state
        else if (licenseType && LicenseController.Instance.LicenseInformation.LicenseActive)
        {
            m_Logger.Debug("Licensed and license type is floating: the application has crashed or license type has changed");
            if (!LicenseController.Instance.LicenseInformation.FloatingLicense)
            {
                SettingProvider.Instance.GetSetting("LicenseType").DeleteValue();
            }
            await ProcessOnLicenseChangeAsync();
        }
        else if (!licenseType && LicenseController.Instance.LicenseInformation.LicenseActive)
        {
            m_Logger.Debug("Licensed and license type is standard");
            await ProcessOnLicenseChangeAsync();
        }
        else
        {
            await ProcessOnLicenseChangeAsync();
        }
    }

    protected Task ProcessOnLicenseChangeAsync()
    {
        return licenseStateProcessor.ProcessOnLicenseChangeAsync(_avidStatus, LicenseController.Instance.LicenseInformation);
    }

    protected abstract bool LicenseController_ShowLicenseError(object @object, string productKey);

    protected abstract void LicenseController_LicenseChangedEvent(object? sender, EventArgs e);

    protected abstract void ProcessOnTrialActivate();

    protected abstract Task<bool> ActivateLicenseAsync(string key);

    protected abstract Task<bool> DeactivateLicenseAsync();
}
