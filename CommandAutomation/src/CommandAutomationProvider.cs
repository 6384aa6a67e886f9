using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using CommandAutomation;
using Newtonsoft.Json.Linq;
using FenleNex.Win.SharedDependencies.Utilities.ProcessCommunication;
using Newtonsoft.Json;
using System.Timers;
using Timer = System.Timers.Timer;
using Settings;
using Resources.Types;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using Sentry;

namespace CommandAutomation
{
	public partial class CommandAutomationProvider
	{
		#region
		private static readonly log4net.ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Each user-facing step is logged here as well as to the class logger, usually with
		/// shorter wording.
		/// </summary>
		private static readonly log4net.ILog m_CallbackLogger = LogManager.GetLogger("CallbackLogger");
		#endregion
		#region Private Static Fields
		private static CommandAutomationProvider m_CommandAutomation = null;
		private static NamedPipe<string> m_ArgumentsPipe;
		#endregion
		#region Private Constants
		private const string ACTIONS = "ACTIONS";
		private const string JSON = "JSON";
		private const string QUIT = "QUIT";
		private const string RESTART = "RESTART";
		private const string CRASH = "CRASH";
		private const string EXCEPTION = "EXCEPTION";
		private const string DEBUG = "DEBUG";
		private const string SHOW = "SHOW";
		private const string ACTIVATE_TRIAL = "ACTIVATE-TRIAL";
		private const string ACTIVATE = "ACTIVATE";
		private const string DEACTIVATE = "DEACTIVATE";
		private const string ADD_WORKSPACE = "ADD-WORKSPACE";
		private const string REMOVE_WORKSPACE = "REMOVE-WORKSPACE";
		private const string DISABLE_WORKSPACE = "DISABLE-WORKSPACE";
		private const string LICENSEACTIVATION = "LICENSEACTIVATION";
		private const string UPDATE = "UPDATE";
		#endregion
		#region Public Properties
		/// <summary>
		/// Created on first access; the constructor opens the argument pipe, so reading Instance
		/// also starts listening for requests from other processes.
		/// </summary>
		public static CommandAutomationProvider Instance
		{
			get
			{
				if (m_CommandAutomation == null)
				{
					m_CommandAutomation = new CommandAutomationProvider();
				}
				return m_CommandAutomation;
			}
		}
		#endregion Public Properties
		#region Public Fields (12)

		/// <summary>
		/// When this is null and the StartupType setting is Silent, ProcessCommands stops before
		/// license, update and workspace commands and leaves them queued.
		/// </summary>
		public DependencyObject Owner;

		/// <summary>
		/// Receives false to quit and true to restart; when it is unset, the provider shuts the WPF
		/// application down itself.
		/// </summary>
		public Action<bool> CloseApplicationDelegate;

		public Action CrashApplicationDelegate;

		public Action ActivateWindowDelegate;

		public Action ProcessOnTrialActivateDelegate;

		public Func<string, Task<bool>> ActivateLicenseDelegate;

		public Func<Task<bool>> DeactivateLicenseDelegate;

		public Action UpdateDelegate;

		public Action<string> AddWorkspaceDelegate;

		public Action<string> RemoveWorkspaceDelegate;

		public Action<string> DisableWorkspaceDelegate;
		public bool trialActivated = false;
		#endregion Public Fields
		#region Private Fields (2)
		/// <summary>
		/// Queue shared by the pipe callback and the public methods; every access here goes through
		/// lock(m_Commands).
		/// </summary>
		private List<Command> m_Commands;
		/// <summary>
		/// Fires 1000 ms after CrashApplication starts it; the handler stops it, so it fires once
		/// per start.
		/// </summary>
		private Timer m_CrashTimer = new Timer(1000);
		#endregion Private Fields

		#region Constructors (1)
		/// <summary>
		/// The pipe handler is attached before Start; each request then reaches
		/// ArgumentsPipe_OnRequest, which queues the URL and processes it at once.
		/// SendArgumentsToRunningInstance sends on the same pipe name.
		/// </summary>
		public CommandAutomationProvider()
		{
			m_Commands = new List<Command>();
			m_CrashTimer.Elapsed += CrashTimer_Elapsed;
			m_ArgumentsPipe = new NamedPipe<string>("Ixveno");
			m_ArgumentsPipe.OnRequest += ArgumentsPipe_OnRequest;
			m_ArgumentsPipe.Start();
		}
		#endregion
		/// <summary>
		/// Runs on a timer thread, so the crash delegate is queued to the UI dispatcher; with no
		/// delegate the exception is thrown on the timer thread instead.
		/// </summary>
		private void CrashTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			m_CrashTimer.Stop();
			if (CrashApplicationDelegate != null)
			{
				System.Windows.Application.Current?.Dispatcher.BeginInvoke(() =>
				{
					this.CrashApplicationDelegate();
				});
			}
			else
			{
				throw new Exception("Test Crash");
			}
		}
		#region Public Methods (1)
		public void AddCommands(string arguments, bool addToStart = false)
		{
			lock (m_Commands)
			{
				if (!String.IsNullOrWhiteSpace(arguments))
				{
					string schema = "ixveno://";
					if (!arguments.StartsWith(schema, StringComparison.InvariantCultureIgnoreCase))
					{
						m_Logger.Error($"Arguments '{arguments}' not supported.");
						m_CallbackLogger.Error($"Arguments '{arguments}' not supported.");
						return;
					}

					// StripQuery keeps query values, such as a license key, out of both logs.
					m_Logger.Info($"Arguments passed: {StripQuery(arguments)}");
					m_CallbackLogger.Info($"Arguments passed: {StripQuery(arguments)}");
					arguments = arguments.Substring(schema.Length);
					string commandText = arguments.TrimEnd('/');
					NameValueCollection parameters = null;

					if (arguments.IndexOf("/?") > 0)
					{
						commandText = arguments.Substring(0, arguments.IndexOf("/?"));
						parameters = HttpUtility.ParseQueryString(arguments.Substring(arguments.IndexOf('?'), arguments.Length - arguments.IndexOf('?')));
					}
					else if (arguments.IndexOf('?') > 0)
					{
						commandText = arguments.Substring(0, arguments.IndexOf('?'));
						parameters = HttpUtility.ParseQueryString(arguments.Substring(arguments.IndexOf('?'), arguments.Length - arguments.IndexOf('?')));
					}

					AddCommands(commandText, parameters);
				}
			}
		}
		#endregion
		/// <summary>
		/// Matches the command name case-insensitively via ToUpperInvariant. ACTIONS commands are
		/// inserted at the front, so they run before anything already queued; every other command
		/// is appended.
		/// </summary>
		private void AddCommands(string command, NameValueCollection parameters)
		{
			switch (command.ToUpperInvariant())
			{
				case ACTIONS:
					m_Commands.InsertRange(0, GetCommandsFromActionsJson(parameters));
					break;
				case QUIT:
					m_Commands.Add(new Quit());
					break;
				case RESTART:
					m_Commands.Add(new Restart());
					break;
				case CRASH:
					m_Commands.Add(new SentryCrash());
					break;
				case EXCEPTION:
					m_Commands.Add(new SentryException());
					break;
				case DEBUG:
					m_Commands.Add(new EnableDebugLogging());
					break;
				case SHOW:
					m_Commands.Add(new ShowWindow());
					break;
				case ACTIVATE_TRIAL:
					// Takes the first query value whatever its key, so '?email=X' and '?a=X' both
					// give X; with no query string parameters is null and this throws out of
					// AddCommands.
					string email = parameters[0];
					m_Commands.Add(new ActivateTrial() { email = email });
					break;
				case ACTIVATE:
					m_Commands.Add(new ActivateLicense(parameters));
					break;
				case DEACTIVATE:
					m_Commands.Add(new DeactivateLicense());
					break;
				case LICENSEACTIVATION:
					m_Commands.Add(new LicenseActivation(parameters));
					break;
				case UPDATE:
					m_Commands.Add(new Update());
					break;
				case ADD_WORKSPACE:
					// Same first-value rule as the trial email above; the same holds for the
					// remove and disable cases.
					string addWorkspacePath = parameters[0];
					m_Commands.Add(new AddWorkspace() { path = addWorkspacePath });
					break;
				case REMOVE_WORKSPACE:
					string removeWorkspacePath = parameters[0];
					m_Commands.Add(new RemoveWorkspace() { path = removeWorkspacePath });
					break;
				case DISABLE_WORKSPACE:
					string disableWorkspacePath = parameters[0];
					m_Commands.Add(new DisableWorkspace() { path = disableWorkspacePath });
					break;
				default:
					m_Logger.Error($"Unable to process unknown command: '{command}'");
					m_CallbackLogger.Error($"Unable to process unknown command: '{command}'");
					break;
			}
		}

		/// <summary>
		/// Any failure, such as no query, no JSON key, invalid JSON or an empty object in the
		/// array, is logged and yields an empty list, so the whole batch is dropped rather than
		/// partly queued.
		/// </summary>
		private List<Command> GetCommandsFromActionsJson(NameValueCollection parameters)
		{
			string json = String.Empty;
			try
			{
				json = parameters.Get(JSON);
				return GetCommandsFromJson(json);
			}
			catch (Exception e)
			{
				m_Logger.Error($"Error adding commands from actions json: '{json}'. Error: {e.Message}");
			}

			return new List<Command>();
		}

		#region Public Methods (2)
		/// <summary>
		/// Returns firstInstance as left by the last command handled: Quit, Restart, SentryCrash
		/// and SentryException set it false; EnableDebugLogging, ShowWindow and LicenseActivation
		/// set it true; other commands leave it unchanged, and an empty queue returns true.
		/// Example: [ShowWindow, Quit] returns false, while [Quit, ShowWindow] returns true.
		/// </summary>
		public bool ProcessCommands()
		{
			bool firstInstance = true;
			lock (m_Commands)
			{

				foreach (var command in m_Commands)
				{
					try
					{
						if (command is Quit)
						{
							QuitApplication();
							firstInstance = false;
						}
						else if (command is Restart)
						{
							RestartApplication();
							firstInstance = false;
						}
						else if (command is SentryCrash)
						{
							CrashApplication();
							firstInstance = false;
						}
						else if (command is SentryException)
						{
							ThrowException();
							firstInstance = false;
						}
						else if (command is EnableDebugLogging)
						{
							SetDebugLoggingEnabled();
							firstInstance = true;
						}
						else if (command is ShowWindow)
						{
							ShowMainWindow();
							firstInstance = true;
						}
						else if (command is LicenseActivation)
						{
							LicenseActivation(command as LicenseActivation);
							firstInstance = true;
						}
						else
						{
							// Commands past this point need an Owner or a non-silent startup;
							// break ends the loop, leaving this command and every later one
							// unprocessed and still queued for a later call.
							if(Owner == null && SettingProvider.Instance.GetSetting("StartupType").GetValue<StartupTypeEnum>() == StartupTypeEnum.Silent)
							{
								break;
							}
							if (command is ActivateTrial)
							{
								ActivateTrial(command as ActivateTrial);
							}
							else if (command is ActivateLicense)
							{
								ActivateLicense(command as ActivateLicense);
							}
							else if (command is DeactivateLicense)
							{
								DeactivateLicense();
							}
							else if (command is Update)
							{
								Update();
							}
							else if (command is AddWorkspace)
							{
								AddWorkspace(command as AddWorkspace);
							}
							else if (command is RemoveWorkspace)
							{
								RemoveWorkspace(command as RemoveWorkspace);
							}
							else if (command is DisableWorkspace)
							{
								DisableWorkspace(command as DisableWorkspace);
							}
						}
						// Reached only when no exception escaped, so a failed command stays queued
						// and is retried on the next call. The async void handlers return at their
						// first await, so they count as processed before their work finishes.
						command.Processed = true;
					}
					catch (Exception ex)
					{
						m_Logger.Error($"Exception occured while processing commands. Error: {ex.Message}");
						m_CallbackLogger.Error($"Exception occured while processing commands. Error: {ex.Message}");
						SentrySdk.CaptureException(ex);
					}
				}

				// Removal happens after the loop because a List can't be modified while foreach is
				// enumerating it.
				m_Commands.RemoveAll((command) => command == null || command.Processed);
			}
			return firstInstance;
		}

		/// <summary>
		/// Both calls take the queue lock, so this pipe callback does not interleave with other
		/// callers of AddCommands or ProcessCommands.
		/// </summary>
		private void ArgumentsPipe_OnRequest(string arguments)
		{
			m_Logger.Info($"Received '{StripQuery(arguments)}' on ArgumentsPipe");
			this.AddCommands(arguments);
			this.ProcessCommands();
		}
		#endregion

		/// <summary>
		/// Used by a second process to forward its URL to the listening instance; any exception is
		/// only logged.
		/// </summary>
		public static void SendArgumentsToRunningInstance(string arguments)
		{
			m_Logger.Info($"Passing '{StripQuery(arguments)}' on ArgumentsPipe to running instance");
			try
			{
				NamedPipe<string>.Send("Ixveno", arguments);
			}
			catch (Exception ex)
			{
				m_Logger.Error($"Exception occured while sending arguments to running Ixveno instance. Error: {ex.Message}");
			}
		}

		private static string StripQuery(string arguments)
		{
			if (String.IsNullOrEmpty(arguments))
			{
				return arguments;
			}
			int queryIndex = arguments.IndexOf('?');
			return queryIndex >= 0 ? arguments.Substring(0, queryIndex) : arguments;
		}

		private void QuitApplication()
		{
			m_Logger.Info($"Shutdown Ixveno");
			m_CallbackLogger.Info($"Shutdown Ixveno");
			if (CloseApplicationDelegate != null)
			{
				CloseApplicationDelegate.Invoke(false);
			}
			else
			{
				// Invoke blocks until Shutdown has run on the UI thread; if Application.Current is
				// null, the null-conditional skips the whole call, argument included.
				System.Windows.Application.Current?.Dispatcher.Invoke(new Action(System.Windows.Application.Current.Shutdown));
			}
		}

		private void RestartApplication()
		{
			m_Logger.Info($"Restart Ixveno");
			m_CallbackLogger.Info($"Restart Ixveno");
			if (CloseApplicationDelegate != null)
			{
				CloseApplicationDelegate.Invoke(true);
			}
			else
			{
				// Starts a new copy of this executable with the argument 'restart' before shutting
				// the current one down.
				Process restartProcess = new Process();
				restartProcess.StartInfo.FileName = Environment.ProcessPath;
				restartProcess.StartInfo.Arguments = "restart";
				restartProcess.Start();

				System.Windows.Application.Current?.Dispatcher.Invoke(new Action(System.Windows.Application.Current.Shutdown));
			}
		}

		private void CrashApplication()
		{
			m_Logger.Info($"Ixveno Test Crash");
			m_CallbackLogger.Info($"Ixveno Test Crash");
			// Only starts the timer, so this command is marked processed and removed before the
			// crash happens a second later.
			m_CrashTimer.Start();
		}

		private void ThrowException()
		{
			m_Logger.Info($"Ixveno Test Exception");
			m_CallbackLogger.Info($"Ixveno Test Exception");
			// Reports a test exception to Sentry without throwing it, so the application keeps
			// running.
			SentrySdk.CaptureException(new Exception("Test Exception"));
		}

		private void ShowMainWindow()
		{
			m_Logger.Info($"Activating Window");
			m_CallbackLogger.Info($"Activating Window");
			if (this.ActivateWindowDelegate != null)
			{
				System.Windows.Application.Current?.Dispatcher.BeginInvoke(() =>
				{
					this.ActivateWindowDelegate();
				});
			}
		}

		private void LicenseActivation(LicenseActivation licenseActivation)
		{
			m_Logger.Info($"Setting license activation through API");
			m_CallbackLogger.Info($"Setting license activation");

			// mode is lower-cased with the current culture; a null mode throws, which
			// ProcessCommands catches and logs, leaving the command queued.
			switch (licenseActivation.mode.ToLower())
			{
				case "remote":
					// Resets License Endpoint to Remote License Server
					SettingProvider.Instance.GetSetting("License").DeleteValue("Type");
					SettingProvider.Instance.GetSetting("License").DeleteValue("LocalServerAddress");
					SettingProvider.Instance.GetSetting("License").DeleteValue("LocalServerPort");

					RestartApplication();
					return;
				case "local":
					// The port must parse as a ushort (0–65535): '8080' passes, while '70000' or
					// an empty ipAddress falls through to the warning without touching any
					// setting.
					if (!String.IsNullOrEmpty(licenseActivation.ipAddress) && ushort.TryParse(licenseActivation.port, out ushort _port))
					{
						SettingProvider.Instance.GetSetting("License").SetValue(LicenseActivationMode.SelfHostedLicenseServer, "Type");
						SettingProvider.Instance.GetSetting("License").SetValue(licenseActivation.ipAddress, "LocalServerAddress");
						SettingProvider.Instance.GetSetting("License").SetValue(_port, "LocalServerPort");

						// Each successful mode restarts the application and returns before the
						// warning.
						RestartApplication();
						return;
					}
					break;
			}
			m_Logger.Warn($"Unsupported license activation mode: {licenseActivation.mode}");
		}

		/// <summary>
		/// async void: at the await, control returns to ProcessCommands, so exceptions from
		/// LicenseController after that point bypass its catch. The delegate is queued to the
		/// dispatcher only after activation finishes. The email is the first query value; a trial
		/// built from JSON has none.
		/// </summary>
		private async void ActivateTrial(ActivateTrial activateTrial)
		{
			await LicenseController.Instance.ActivateTrial(activateTrial.email, false, true);
			if (ProcessOnTrialActivateDelegate != null)
			{
				System.Windows.Application.Current?.Dispatcher.BeginInvoke(() =>
				{
					this.ProcessOnTrialActivateDelegate();
				});
			}
		}

		/// <summary>
		/// Logging happens only after the awaited delegate completes; with no delegate assigned,
		/// nothing happens.
		/// </summary>
		private async void ActivateLicense(ActivateLicense activateLicense)
		{
			if (this.ActivateLicenseDelegate != null)
			{
				await this.ActivateLicenseDelegate(activateLicense.key);
				m_Logger.Info($"Activating license through api");
				m_CallbackLogger.Info($"Activating license");
			}
		}

		private async void DeactivateLicense()
		{
			if (this.DeactivateLicenseDelegate != null)
			{
				await this.DeactivateLicenseDelegate();
				m_Logger.Info($"Deactivating license through api");
				m_CallbackLogger.Info($"Deactivating license");
			}
		}

		/// <summary>
		/// Runs the delegate directly on the calling thread, without going through the dispatcher
		/// as ShowMainWindow does.
		/// </summary>
		private void Update()
		{
			if (this.UpdateDelegate != null)
			{
				this.UpdateDelegate();
				m_Logger.Info($"Checking for updates through api");
				m_CallbackLogger.Info($"Checking for updates");
			}
		}

		private async void AddWorkspace(AddWorkspace addWorkspace)
		{
			if (this.AddWorkspaceDelegate != null)
			{
				this.AddWorkspaceDelegate(addWorkspace.path);
				m_Logger.Info($"Adding workspace through api");
				m_CallbackLogger.Info($"Adding workspace");
			}
		}

		/// <summary>
		/// Like AddWorkspace and DisableWorkspace, this calls its delegate on the current thread
		/// and logs only when the delegate is assigned.
		/// </summary>
		private void RemoveWorkspace(RemoveWorkspace removeWorkspace)
		{
			if (this.RemoveWorkspaceDelegate != null)
			{
				this.RemoveWorkspaceDelegate(removeWorkspace.path);
				m_Logger.Info($"Removing workspace through api");
				m_CallbackLogger.Info($"Removing workspace");
			}
		}

		private void DisableWorkspace(DisableWorkspace disableWorkspace)
		{
			if (this.DisableWorkspaceDelegate != null)
			{
				this.DisableWorkspaceDelegate(disableWorkspace.path);
				m_Logger.Info($"Disabling workspace through api");
				m_CallbackLogger.Info($"Disabling workspace");
			}
		}

		/// <summary>
		/// Expects a JSON array: elements that are not objects are skipped by
		/// Children&lt;JObject&gt;, and objects with an unrecognized first property are dropped.
		/// Example: '[{"show":{}},{"x":1},{"quit":0}]' gives [ShowWindow, Quit]. Invalid JSON or a
		/// non-array top level throws to the caller.
		/// </summary>
		public static List<Command> GetCommandsFromJson(string json)
		{
			List<Command> result = new List<Command>();
			JArray j_arr = JArray.Parse(json);
			var jobjects = j_arr.Children<JObject>();
			foreach (var jobject in jobjects)
			{
				Command command = ConvertToCommand(jobject);
				if (command != null)
				{
					result.Add(command);
				}
			}
			return result;
		}

		/// <summary>
		/// Only the first property name is read, and it is compared case-insensitively; an empty
		/// object throws ArgumentOutOfRangeException at the [0] index. Seven names are recognized,
		/// so license, update and workspace commands cannot come from JSON.
		/// </summary>
		private static Command ConvertToCommand(JObject job)
		{
			var name = job.Properties().ToList()[0].Name.ToLowerInvariant();
			if (name.Equals(RESTART, StringComparison.InvariantCultureIgnoreCase))
			{
				return new Restart();
			}
			else if (name.Equals(QUIT, StringComparison.InvariantCultureIgnoreCase))
			{
				return new Quit();
			}
			else if (name.Equals(CRASH, StringComparison.InvariantCultureIgnoreCase))
			{
				return new SentryCrash();
			}
			else if (name.Equals(EXCEPTION, StringComparison.InvariantCultureIgnoreCase))
			{
				return new SentryException();
			}
			else if (name.Equals(DEBUG, StringComparison.InvariantCultureIgnoreCase))
			{
				// For DEBUG and SHOW, the property's value is deserialized into the command, so {}
				// gives a default command.
				return job.First.First.ToObject<EnableDebugLogging>();
			}
			else if (name.Equals(SHOW, StringComparison.InvariantCultureIgnoreCase))
			{
				return job.First.First.ToObject<ShowWindow>();
			}
			else if (name.Equals(ACTIVATE_TRIAL, StringComparison.InvariantCultureIgnoreCase))
			{
				// The trial command is created without an email.
				return new ActivateTrial();
			}
			return null;
		}
	}
}
