/*
 * Delivers a notification to every handler the service provider holds for its exact type, awaiting
 * each in turn so handlers run one after another in resolution order.
 */
using Microsoft.Extensions.DependencyInjection;
using FenleNex.Win.SharedDependencies.Utilities.Mediator.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.Mediator
{
    public class Mediator : IMediator
    {
        private readonly IServiceProvider _serviceProvider;

        public async Task Publish<TNotification>(TNotification notification,
            CancellationToken cancellationToken = default)
            where TNotification : INotification
        {
            var handlers = _serviceProvider.GetServices<INotificationHandler<TNotification>>();

            foreach (var handler in handlers)
            {
                // An exception from a handler leaves the loop, so later handlers do not run for
                // that notification.
                await handler.Handle(notification, cancellationToken);
            }
        }
    }
}
