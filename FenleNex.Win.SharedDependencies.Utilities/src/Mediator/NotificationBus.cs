/*
 * PublishAsync hands the queue a delegate that calls the mediator instead of calling handlers
 * directly; the delegate publishes with the token it is given, not the caller's token.
 */
using System.Threading;
using System.Threading.Tasks;
using FenleNex.Win.SharedDependencies.Utilities.Mediator.Interfaces;

namespace FenleNex.Win.SharedDependencies.Utilities.Mediator;

public class NotificationBus : INotificationBus
{
    private readonly NotificationQueue _notificationQueue;
    private readonly IMediator _mediator;

    public async Task PublishAsync<T>(T notification, CancellationToken cancellationToken = default) where T : INotification
    {
        await _notificationQueue.EnqueueAsync(ct => _mediator.Publish(notification, ct), cancellationToken);
    }
}
