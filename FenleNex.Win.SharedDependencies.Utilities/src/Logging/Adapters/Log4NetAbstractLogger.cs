using FenleNex.Win.SharedDependencies.Utilities.Logging.Interfaces;
using log4net;

namespace FenleNex.Win.SharedDependencies.Utilities.Logging.Adapters
{
    /// <summary>
    /// IAbstractLogger written to the named log4net logger.
    /// </summary>
    public class Log4NetAbstractLogger : IAbstractLogger
    {
        private readonly ILog _logger;

        public Log4NetAbstractLogger(string name)
        {
            _logger = LogManager.GetLogger(name);
        }

        public void Error(string message) => _logger.Error(message);

        public void Error(string message, Exception ex) => _logger.Error(message, ex);

        public void Debug(string message) => _logger.Debug(message);

        public void Info(string message) => _logger.Info(message);

        public void Warn(string message) => _logger.Warn(message);
    }
}
