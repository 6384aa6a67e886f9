using System;

namespace FenleNex.Win.SharedDependencies.Utilities.Logging.Interfaces
{
    /// <summary>
    /// Exposes log methods that can be implemented by a logger.
    /// </summary>
    public interface IAbstractLogger
    {
        /// <summary>
        /// Logs an Error Level message to the logger
        /// </summary>
        /// <param name="message">Message to send to logger</param>
        void Error(string message);

        /// <summary>
        /// Logs an Error Level message to the logger
        /// </summary>
        /// <param name="message">Message to send to logger</param>
        /// <param name="ex">Exception that was handled and logged</param>
        void Error(string message, Exception ex);

        /// <summary>
        /// Logs an Debug Level message to the logger
        /// </summary>
        /// <param name="message">Message to send to logger</param>
        void Debug(string message);

        /// <summary>
        /// Logs an Information Level message to the logger
        /// </summary>
        /// <param name="message">Message to send to logger</param>
        void Info(string message);

        /// <summary>
        /// Logs an Warning Level message to the logger
        /// </summary>
        /// <param name="message">Message to send to logger</param>
        void Warn(string message);
    }
}
