using FenleNex.Win.SharedDependencies.Utilities.Logging.Adapters;
using FenleNex.Win.SharedDependencies.Utilities.Logging.Interfaces;

namespace FenleNex.Win.SharedDependencies.Utilities.Factories
{
    public static class LoggingLibraryFactory
    {
        /// <summary>
        /// A logger of the given name in the program's log4net repository.
        /// </summary>
        public static IAbstractLogger GetLoggingLibrary(string name)
        {
            return new Log4NetAbstractLogger(name);
        }
    }
}
