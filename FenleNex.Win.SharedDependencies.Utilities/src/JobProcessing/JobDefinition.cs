using FenleNex.Win.SharedDependencies.Utilities.Result;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing
{
    /// <summary>
    /// Base class for job definitions that represents a unit of work in the job processing system.
    /// </summary>
    public abstract class JobDefinition<TPayload, TFailure> : IJobDefinition
        where TPayload : IJobPayload
        where TFailure : IJobFailure
    {
        public abstract Task<Result<TPayload, TFailure>> ExecuteAsync(CancellationToken cancellationToken);

        public JobIdentifier Identifier => _identifier;
        private readonly JobIdentifier _identifier;

        /// <summary>
        /// Gets the source responsible for cancellation of this job.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource => _cancellationTokenSource;
        private readonly CancellationTokenSource _cancellationTokenSource;

        public IReadOnlyCollection<JobIdentifier> Dependencies => _dependencies;
        private readonly IReadOnlyCollection<JobIdentifier> _dependencies;

        /// <summary>
        /// Adapts the typed result to the non-generic interface, so the job can be run without
        /// knowing its payload and failure types.
        /// </summary>
        async Task<Result<IJobPayload, IJobFailure>> IJobDefinition.ExecuteAsync(CancellationToken cancellationToken)
        {
            var result = await ExecuteAsync(cancellationToken);

            // Both branches are rewrapped, turning a success into a success and a failure into a
            // failure, only widening the types.
            return result.Map(payload => Result<IJobPayload, IJobFailure>.Success(payload),
                failure => Result<IJobPayload, IJobFailure>.Failure(failure));
        }
    }
}
