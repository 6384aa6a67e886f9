/*
 * Registers the mediator pipeline and its notification handlers in a service collection. Handlers
 * go in as singletons under INotificationHandler<T>, which is what Mediator.Publish resolves, and
 * AddMediatorServices adds the mediator, the bus, the queue and a hosted processor.
 */
using Microsoft.Extensions.DependencyInjection;
using FenleNex.Win.SharedDependencies.Utilities.Mediator.Interfaces;

namespace FenleNex.Win.SharedDependencies.Utilities.Mediator;

public static class MediatorExtensions
{
    /// <summary>
    /// The factory resolves TService and casts it, so the handler is the same object TService
    /// resolves to. TService needs its own registration, or GetRequiredService throws when handlers
    /// are first resolved.
    /// </summary>
    public static IServiceCollection AddServiceAsNotificationHandler<TService, TNotification>(this IServiceCollection services)
        where TService : class, INotificationHandler<TNotification>
        where TNotification : INotification
    {
        // Register it as a notification handler too
        services.AddSingleton<INotificationHandler<TNotification>>(provider =>
            (INotificationHandler<TNotification>)provider.GetRequiredService<TService>());

        return services;
    }

    public static IServiceCollection AddNotificationHandler<THandler, TNotification>(this IServiceCollection services)
        where THandler : class, INotificationHandler<TNotification>
        where TNotification : INotification
    {
        // AddSingleton adds a registration instead of replacing one, so registering the same
        // handler twice makes Publish call it twice.
        services.AddSingleton<INotificationHandler<TNotification>, THandler>();
        return services;
    }

    /// <summary>
    /// Registers the mediator, the notification bus, its queue and the processor that drains it.
    /// </summary>
    public static IServiceCollection AddMediatorServices(this IServiceCollection services)
    {
        services.AddSingleton<IMediator, Mediator>();
        services.AddSingleton<INotificationBus, NotificationBus>();
        services.AddSingleton<NotificationQueue>();
        services.AddHostedService<NotificationProcessor>();
        return services;
    }
}
