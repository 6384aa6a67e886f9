/*
 * Runs as a hosted background worker that takes jobs from the shared queue and awaits each in
 * turn, so jobs run one at a time in the order they were written.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenleNex.Win.SharedDependencies.Utilities.Mediator;

public sealed class NotificationProcessor : BackgroundService
{
	public NotificationProcessor(NotificationQueue notificationQueue,
									ILogger<NotificationProcessor> logger)
	{
		_notificationQueue = notificationQueue;
		_logger = logger;
	}

	protected override async Task ExecuteAsync(CancellationToken stoppingToken)
	{
		// Waits while the queue is empty; cancelling stoppingToken stops the loop, and the same
		// token is passed to each job.
		await foreach (var command in _notificationQueue.Reader.ReadAllAsync(stoppingToken))
		{
			// An exception thrown by a job is logged here, so it does not end this worker.
			try
			{
				await command(stoppingToken);
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Error processing a queued notification.");
			}
		}
	}

	private readonly NotificationQueue _notificationQueue;
	private readonly ILogger<NotificationProcessor> _logger;
}
