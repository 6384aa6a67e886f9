/*
 * Reports whether the background service is installed and running, starts it within a timeout, and
 * asks it over a named pipe to swap files for the current user at startup and at exit. One lazily
 * created instance keeps the startup reply in ServiceSwappedFiles. Each swap makes a new pipe
 * client, connects with a request identifier, sends the user's SID string and reads back a bool.
 * The client is always closed afterwards, and failures are logged rather than thrown.
 */
using log4net;
using FenleNex.Win.SharedDependencies.Utilities.NamedPipes;
using FenleNex.Win.SharedDependencies.Utilities.Service;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Service
{
    public class ServiceProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// Only SwapFilesOnStartupAsync assigns this. It stays false until a startup reply arrives,
        /// and it keeps its earlier value if that call fails.
        /// </summary>
        public bool ServiceSwappedFiles { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private static readonly ILog m_Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each read queries the service anew and caches nothing. An installed service that is not
        /// running maps to ERROR.
        /// </summary>
        public ServiceState ServiceState {
            get {
                if (ServiceHelper.ServiceExists("IxvenoService")) {
                    if (ServiceHelper.IsServiceRunning("IxvenoService")) {
                        m_Logger.Debug($"'IxvenoService' started");
                        return ServiceState.STARTED;
                    } else {
                        m_Logger.Debug($"'IxvenoService' not started");
                        return ServiceState.ERROR;
                    }
                } else {
                    m_Logger.Debug($"'IxvenoService' is not installed");
                    return ServiceState.NOT_INSTALLED;
                }
            }
        }

        // Timeout when waiting for service to start
        private readonly int m_ServiceTimeout = 15000;

        private static ServiceProvider m_serviceProvider = null;
        private ServiceProvider()
        {

        }

        /// <summary>
        /// The instance is created on the first read and the same one is returned after that.
        /// </summary>
        public static ServiceProvider Instance
        {
            get
            {
                if (m_serviceProvider == null) {
                    m_serviceProvider = new ServiceProvider();
                }
                return m_serviceProvider;
            }
        }



        public async Task SwapFilesOnStartupAsync()
        {
            PipeClient client = new PipeClient("IxvenoService");

            try {
                string identifier = "SwapFilesOnStartup";
                m_Logger.Debug($"Client 'IxvenoService' waiting for connection");
                await client.ConnectAsync(identifier);
                m_Logger.Debug($"Connection established with message of type: '{identifier}'");
                // The SID is sent only after the connection succeeds, so the service can tell
                // which user's files to swap.
                await client.SendMessageAsync<string>(GetSid());
                bool response = await client.ReceiveMessageAsync<bool>();
                ServiceSwappedFiles = response;
                m_Logger.Debug($"Client recieved message: '{response}'");
            } catch (Exception ex) {
                m_Logger.Error($"Exception occured in SwapFilesOnStartupAsync. Message: {ex.Message}");
            } finally {
                client.Close();
                m_Logger.Debug($"Client 'IxvenoService' closed connection");
            }
        }



        /// <summary>
        /// This is the blocking counterpart of the startup swap and holds the caller until the
        /// service replies. Its reply is only logged, not stored.
        /// </summary>
        public void SwapFilesOnExit()
        {
            PipeClient client = new PipeClient("IxvenoService");

            try {
                string identifier = "SwapFilesOnExit";
                m_Logger.Debug($"Client 'IxvenoService' waiting for connection");
                client.Connect(identifier);
                m_Logger.Debug($"Connection established with message of type: '{identifier}'");
                client.SendMessage<string>(GetSid());
                bool response = client.ReceiveMessage<bool>();
                m_Logger.Debug($"Client recieved message: '{response}'");
            } catch (Exception ex) {
                m_Logger.Error($"Exception occured in SwapFilesOnExit. Message: {ex.Message}");
            } finally {
                client.Close();
                m_Logger.Debug($"Client 'IxvenoService' closed connection");
            }
        }

        /// <summary>
        /// Waits up to m_ServiceTimeout (15000). Errors are only logged, so a caller learns the
        /// outcome by reading ServiceState afterwards.
        /// </summary>
        public async Task StartServiceAsync()
        {
            try {
                await ServiceHelper.StartServiceWithTimeout("IxvenoService", m_ServiceTimeout);
                m_Logger.Debug($"'IxvenoService' started");
            } catch (Exception ex) {
                m_Logger.Error($"Exception occured in StartServiceAsync. Message: {ex.Message}");
            }

        }

        /// <summary>
        /// Maps the current Windows account name to its SecurityIdentifier and returns its string
        /// form, such as "S-1-5-…". A failed translation throws, and the swap methods catch and log
        /// that.
        /// </summary>
        private string GetSid()
        {
            var account = new NTAccount(WindowsIdentity.GetCurrent().Name);
            var sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));

            return sid.ToString();
        }

    }


    /// <summary>
    /// ERROR means the service is installed but not running.
    /// </summary>
    public enum ServiceState
    {
        NOT_INSTALLED,
        STARTED,
        ERROR
    }
}
