using System;

namespace FenleNex.Win.SharedDependencies.Utilities.Messenger
{
    /// <summary>
    /// Represents a message subscription, including the subscriber and the
    /// action to be executed when the message is published to the bus.
    /// </summary>
    /// <param name="Subscriber">
    /// A reference to the object that subscribed to the message.
    /// </param>
    /// <param name="Action">
    /// The action to execute when the message being subscribed to is published.
    /// </param>
    public record Subscription(object Subscriber, Action<object> Action);
}
