/*
 * Hands out Log4NetLogger instances to Microsoft.Extensions.Logging and sets up the default
 * log4net repository on the first CreateLogger call.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;


namespace FenleNex.Win.SharedDependencies.Utilities.Logging.Adapters
{
    public class Log4NetProvider : ILoggerProvider, IDisposable
    {
        private readonly Action<log4net.Repository.Hierarchy.Hierarchy> _configure;
        private readonly object _syncRoot;
        private bool _configured;
        public ILogger CreateLogger(string name)
        {
            // The lock and the _configured flag make setup run once per provider, even when calls
            // arrive at the same time.
            lock (this._syncRoot)
            {
                if (!this._configured)
                {
                    log4net.Repository.Hierarchy.Hierarchy hierarchy = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
                    // The root level is set to All before the callback runs, so the callback can
                    // still narrow it.
                    hierarchy.Root.Level = log4net.Core.Level.All;
                    this._configure(hierarchy);
                    hierarchy.Configured = true;
                    this._configured = true;
                }
            }
            // Loggers are created outside the lock; only the one-time setup is serialized.
            return (ILogger)new Log4NetLogger(name);
        }

        public void Dispose()
        {
        }
    }
}
