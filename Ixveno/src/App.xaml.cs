/*
 * The program's start. One instance runs: a second start hands its ixveno:// arguments to the first
 * through the automation pipe and exits (a start with "restart", made by ixveno://restart, waits for
 * the instance that is closing). The first sets up logging and Sentry, has the background service
 * started and the files swapped, starts the mode that setting StartupType names and then processes
 * its own arguments. At exit bin locking stops and the service swaps the files back.
 */
using System.Reflection;
using System.Threading;
using System.Windows;
using CommandAutomation;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Resources.Types;
using Sentry;
using Service;
using Settings;

namespace Ixveno
{
    public partial class App : Application
    {
        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Mutex? _singleInstance;
        private IDisposable? _sentry;

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string arguments = string.Join(" ", e.Args);
            _singleInstance = new Mutex(false, "Ixveno.SingleInstance");
            if (!WaitForSingleInstance(e.Args.Contains("restart")))
            {
                _singleInstance = null;
                CommandAutomationProvider.SendArgumentsToRunningInstance(arguments);
                Shutdown();
                return;
            }

            AppLogging.Configure(SettingProvider.Instance.AppDataPath, SettingProvider.Instance.GetSetting("DebugLoggingEnabled").GetValue<bool>());
            m_Logger.Info($"Ixveno {SettingProvider.Instance.ApplicationVersion} starting");
            // An empty DSN leaves Sentry off.
            _sentry = SentrySdk.Init(options => options.Dsn = SettingProvider.Instance.GetSetting("SentryDsn").GetValue<string>() ?? string.Empty);

            await ServiceProvider.Instance.StartServiceAsync();
            await ServiceProvider.Instance.SwapFilesOnStartupAsync();

            CommandAutomationProvider.Instance.AddCommands(arguments);
            var startupType = SettingProvider.Instance.GetSetting("StartupType").GetValue<StartupTypeEnum>();
            IStartup startup = StartupFactory.Create(startupType, UIDefines.AppTrayIcon);
            await startup.InitializeAsync();
            CommandAutomationProvider.Instance.ProcessCommands();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (_singleInstance != null)
            {
                m_Logger.Info("Ixveno exiting");
                LicenseStateProcessorHelper.StopBinLocking(false);
                ServiceProvider.Instance.SwapFilesOnExit();
                _sentry?.Dispose();
                _singleInstance.ReleaseMutex();
            }
            base.OnExit(e);
        }

        private bool WaitForSingleInstance(bool restart)
        {
            try
            {
                return _singleInstance!.WaitOne(restart ? TimeSpan.FromSeconds(30) : TimeSpan.Zero);
            }
            catch (AbandonedMutexException)
            {
                // The instance that held it ended without releasing it.
                return true;
            }
        }
    }

    /// <summary>
    /// log4net for the program: Ixveno.log in the app data folder, the session's events in the
    /// "MemoryAppender" that the support logs read, and the "CallbackLogger" of the automation in
    /// Callback.log.
    /// </summary>
    public static class AppLogging
    {
        private const string PATTERN = "%date [%thread] %-5level %logger - %message%newline";

        public static void Configure(string logFolder, bool debugLoggingEnabled)
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();

            var memoryAppender = new MemoryAppender { Name = "MemoryAppender", Layout = Layout() };
            memoryAppender.ActivateOptions();
            hierarchy.Root.AddAppender(FileAppender(logFolder, "Ixveno.log"));
            hierarchy.Root.AddAppender(memoryAppender);
            hierarchy.Root.Level = debugLoggingEnabled ? Level.Debug : Level.Info;

            var callbackLogger = (Logger)hierarchy.GetLogger("CallbackLogger");
            callbackLogger.Additivity = false;
            callbackLogger.AddAppender(FileAppender(logFolder, "Callback.log"));

            hierarchy.Configured = true;
        }

        private static PatternLayout Layout()
        {
            var layout = new PatternLayout(PATTERN);
            layout.ActivateOptions();
            return layout;
        }

        private static RollingFileAppender FileAppender(string logFolder, string fileName)
        {
            var appender = new RollingFileAppender
            {
                Name = fileName,
                File = Path.Combine(logFolder, fileName),
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaximumFileSize = "10MB",
                MaxSizeRollBackups = 5,
                StaticLogFileName = true,
                // Opened for each write, so the support logs can copy the file while the program runs.
                LockingModel = new FileAppender.MinimalLock(),
                Layout = Layout()
            };
            appender.ActivateOptions();
            return appender;
        }
    }
}
