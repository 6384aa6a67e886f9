/*
 * Abstract base for jobs that produce a typed payload but are run through the untyped IJob
 * interface. Subclasses implement only the typed ExecuteAsync, and the explicit interface member
 * adapts its result for IJob callers.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using FenleNex.Win.SharedDependencies.Utilities.Option;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing {

	public abstract class Job<TPayload> : IJob where TPayload : IJobPayload {

		private readonly JobIdentifier identifier;
		private readonly CancellationTokenSource cancellationTokenSource;
		private readonly Stopwatch stopwatch;
		private JobStatus status;
		private readonly System.DateTime created;
		private readonly IReadOnlyCollection<JobIdentifier> dependencies;

		public abstract Task<Option<TPayload>> ExecuteAsync(CancellationToken cancellationToken);

		public void SetStatus(JobStatus status) => Status = status;

		public System.DateTime Created => created;

		/// <summary>
		/// Awaits the typed result and upcasts the payload through Map, so IJob callers work with
		/// IJobPayload without knowing TPayload.
		/// </summary>
		async Task<Option<IJobPayload>> IJob.ExecuteAsync(CancellationToken cancellationToken) => (await ExecuteAsync(cancellationToken)).Map(payload => (IJobPayload)payload);

		public CancellationTokenSource CancellationTokenSource => cancellationTokenSource;
		public JobIdentifier Identifier => identifier;
		public Stopwatch Stopwatch => stopwatch;
		/// <summary>
		/// The setter is private, so outside code can change the status only through SetStatus.
		/// </summary>
		public JobStatus Status {
			get => status;
			private set => status = value;
		}
		public IReadOnlyCollection<JobIdentifier> Dependencies => dependencies;
	}
}
