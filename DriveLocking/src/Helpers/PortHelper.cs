using log4net;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;

namespace DriveLocking.Helpers
{
    public static class PortHelper
    {
        public static ILog _logger = LogManager.GetLogger("Ixveno." + MethodBase.GetCurrentMethod().DeclaringType.Name);

        public static bool IsPortInUse(int port)
        {
            try
            {
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                IPEndPoint[] endpoints = properties.GetActiveTcpListeners();

                foreach (IPEndPoint ep in endpoints)
                {
                    if (ep.Port == port)
                    {
                        _logger.Warn($"Port {port} is currently in use");
                        return true;
                    }
                }

                _logger.Debug($"Port {port} is available");
                return false;
            }
            catch (NetworkInformationException ex)
            {
                _logger.Error($"Failed to check port {port} availability", ex);
                return false;
            }
        }
    }
}
