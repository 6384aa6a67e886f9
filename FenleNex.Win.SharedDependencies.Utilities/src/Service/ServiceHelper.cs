/*
 * Looks up Windows services by name, reports whether one exists or is running, and starts or stops
 * one. The start and stop helpers send the command, then poll on a background task until the
 * target state is reached or the millisecond timeout passes; hitting the timeout just ends the
 * wait without an error.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using log4net;

namespace FenleNex.Win.SharedDependencies.Utilities.Service
{
    public static class ServiceHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static bool IsServiceRunning(string name)
        {
            using var service = new ServiceController(name);
            return service.Status == ServiceControllerStatus.Running;
        }

        public static async Task StopServiceWithTimeout(string name, int timeout)
        {
            await Task.Run(async () =>
            {
                using var service = new ServiceController(name);

                service.Stop();
                var startTime = DateTime.UtcNow;

                // Status is cached by the controller, so the Refresh after each delay is what lets
                // this loop see the change; with a timeout of 1000 it checks about five times
                // before giving up.
                while (service.Status != ServiceControllerStatus.Stopped)
                {
                    if ((DateTime.UtcNow - startTime) > TimeSpan.FromMilliseconds(timeout))
                        break;

                    await Task.Delay(250); // Only for delaying purpose
                    service.Refresh();
                }
            });
        }

        public static async Task StartServiceWithTimeout(string name, int timeout)
        {
            await Task.Run(async () =>
            {
                using var service = new ServiceController(name);

                service.Start();
                var startTime = DateTime.UtcNow;

                while (service.Status != ServiceControllerStatus.Running)
                {
                    if ((DateTime.UtcNow - startTime) > TimeSpan.FromMilliseconds(timeout))
                        break;

                    await Task.Delay(500); // Only for delaying purpose
                    service.Refresh();
                }
            });
        }

        public static bool ServiceExists(string name)
        {
            // String equality is case-sensitive and only ServiceName is matched, not the display
            // name.
            return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == name) != null;
        }
    }
}
