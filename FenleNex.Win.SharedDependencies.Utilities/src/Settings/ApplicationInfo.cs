using System.Reflection;
using log4net;

namespace FenleNex.Win.SharedDependencies.Utilities.Settings
{
    /// <summary>
    /// This class does not have the partial attribute as the functions that it holds are at the application level. 
    /// </summary>
    public static class ApplicationInfo
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);
        private static Assembly? _assembly = null;
        private static Assembly GetAssembly()
        {
            // Prefers the entry assembly so the host application's version and path are reported.
            // Falls back to this library's assembly when GetEntryAssembly returns null, such as
            // under some hosts.
            return Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// The assembly is resolved once and cached. The null-forgiving operator assumes the
        /// assembly name always carries a version.
        /// </summary>
        public static Version ApplicationVersion => (_assembly ??= GetAssembly()).GetName().Version!;

        public static string ExecutablePath => (_assembly ??= GetAssembly()).Location;

        public static string? ProcessPath => Environment.ProcessPath;
    }
}
