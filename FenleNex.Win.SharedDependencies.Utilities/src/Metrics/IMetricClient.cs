using System.Collections.Generic;

namespace FenleNex.Win.SharedDependencies.Utilities.Metrics
{
    /// <summary>
    /// Declares Dispose without IDisposable, so using statements cannot be applied to it.
    /// </summary>
    public interface IMetricClient
    {
        /// <summary>
        /// Sends an event.
        /// </summary>
        /// <param name="eventName">Name of the event</param>
        /// <param name="properties">Properties sent with the event</param>
        void SendEvent(string eventName, Dictionary<string, object> properties = null);

        /// <summary>
        /// Called directly because the interface does not implement IDisposable.
        /// </summary>
        void Dispose();
    }
}
