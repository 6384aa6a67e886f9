/*
 * Wraps one unbounded channel of cancellable asynchronous jobs, giving producers its writer and a
 * consumer its reader; writes never wait for space.
 */
using System.Threading.Channels;

namespace FenleNex.Win.SharedDependencies.Utilities.Mediator;

public sealed class NotificationQueue
{
	public ChannelWriter<Func<CancellationToken, Task>> Writer => _channel.Writer;

	public ChannelReader<Func<CancellationToken, Task>> Reader => _channel.Reader;

	private readonly Channel<Func<CancellationToken, Task>> _channel = Channel.CreateUnbounded<Func<CancellationToken, Task>>();
}
