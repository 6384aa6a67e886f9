using System;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.Mediator.Interfaces
{
    /// <summary>
    /// Each handler receives a notification of its type or a more derived type, since the type
    /// parameter is contravariant.
    /// </summary>
    public interface INotificationHandler<in TNotification> where TNotification : INotification
    {
        /// <summary>
        /// Handles an Notification
        /// </summary>
        /// <param name="notification">Notification Event</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        System.Threading.Tasks.Task Handle(
            TNotification notification,
            System.Threading.CancellationToken cancellationToken = default
        );
    }

    /// <summary>
    /// Publishes to every subscriber of T; the token defaults to none.
    /// </summary>
    public interface INotificationBus
    {
        /// <summary>
        /// Sends a Notification Event to all subscribers.
        /// </summary>
        /// <typeparam name="T">Notification Type</typeparam>
        /// <param name="notification">Notification Event</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        System.Threading.Tasks.Task PublishAsync<T>(
            T notification,
            System.Threading.CancellationToken cancellationToken = default
        ) where T : INotification;
    }

    /// <summary>
    /// Publish is given the same meaning as INotificationBus.PublishAsync.
    /// </summary>
    public interface IMediator
    {
        /// <summary>
        /// Sends a Notification Event to all subscribers.
        /// </summary>
        /// <typeparam name="TNotification">Notification Type</typeparam>
        /// <param name="notification">Notification Event</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        Task Publish<TNotification>(
            TNotification notification,
            System.Threading.CancellationToken cancellationToken = default
        ) where TNotification : INotification;
    }
}
