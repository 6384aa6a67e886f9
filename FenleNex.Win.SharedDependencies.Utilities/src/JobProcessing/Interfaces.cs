using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenleNex.Win.SharedDependencies.Utilities.Option;
using FenleNex.Win.SharedDependencies.Utilities.Result;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing
{
    /// <summary>
    /// Interface for cancellable jobs
    /// </summary>
    public interface ICancellableJob : IJob
    {
        /// <summary>
        /// Cancels the job and returns the cancelled job
        /// </summary>
        /// <returns>CanceledJob Record</returns>
        CanceledJob Cancel();
    }

    /// <summary>
    /// Job Definition interface that encapsulates job configuration for queued and processing jobs
    /// </summary>
    public interface IJobDefinition
    {
        /// <summary>
        /// Returns a unique identifier for this job
        /// </summary>
        JobIdentifier Identifier { get; }

        /// <summary>
        /// Cancellation token source for job
        /// </summary>
        CancellationTokenSource CancellationTokenSource { get; }

        /// <summary>
        /// Collection of job dependencies
        /// </summary>
        IReadOnlyCollection<JobIdentifier> Dependencies { get; }

        /// <summary>
        /// Execution Method for Job that returns a Result of Success or Failure
        /// </summary>
        /// <param name="cancellationToken">Cancellation token to use while running Job</param>
        Task<
            Result<
                IJobPayload,
                IJobFailure
            >
        >
        ExecuteAsync(CancellationToken cancellationToken);
    }

    /// <summary>
    /// Job interface encompassing a Job definition and execution state metadata
    /// </summary>
    public interface IJob
    {
        /// <summary>
        /// Job definition assigned to job
        /// </summary>
        IJobDefinition JobDefinition { get; }

        /// <summary>
        /// Unique identifier assigned to job for searching or querying
        /// </summary>
        JobIdentifier Identifier { get; }

        /// <summary>
        /// Type of underlying Job definition
        /// </summary>
        Type JobType { get; }

        /// <summary>
        /// Datetime job was created (UTC)
        /// </summary>
        DateTimeOffset Created { get; }

        /// <summary>
        /// Collection of Job identifiers that job is dependant on to run
        /// </summary>
        IReadOnlyCollection<JobIdentifier> Dependencies { get; }
    }

    /// <summary>
    /// Job Manager class interface responsible for job orchestration and execution.
    /// </summary>
    public interface IJobManager
    {
        /// <summary>
        /// The current state only; use SubscribeProcessingState to be told when it changes.
        /// </summary>
        bool IsProcessing { get; }

        /// <summary>
        /// Dispose the returned handle to stop receiving processing-state changes.
        /// </summary>
        IDisposable SubscribeProcessingState(Action<bool> observer);

        /// <summary>
        /// Adds a Job to the Job manager for execution
        /// </summary>
        /// <typeparam name="TJobDefinition">Job Definition</typeparam>
        /// <param name="jobDefinition">Job definition to add</param>
        Task<JobIdentifier> AddJob<TJobDefinition>(TJobDefinition jobDefinition)
            where TJobDefinition : class, IJobDefinition;

        /// <summary>
        /// Adds multiple Jobs to the Job Manager for execution.
        /// </summary>
        /// <param name="jobs">Collection of Jobs to add to the manager</param>
        Task<IReadOnlyList<JobIdentifier>> AddJobs(IEnumerable<IJobDefinition> jobs);

        /// <summary>
        /// Cancels a currently executing job or removes a queued job.
        /// </summary>
        /// <param name="jobIdentifier">Job identifier for job to be cancelled</param>
        Task CancelJobAsync(JobIdentifier jobIdentifier);

        /// <summary>
        /// Cancels a multiple jobs and returns a collection of remaining job identifiers that have a relation to a Job being cancelled.
        /// </summary>
        /// <param name="jobIdentifiers">Job Identifiers</param>
        Task<IReadOnlyList<JobIdentifier>> CancelJobsAsync(
            IEnumerable<JobIdentifier> jobIdentifiers
        );

        /// <summary>
        /// Cancels all job definitions of type associated with provided queue.
        /// </summary>
        Task CancelAllJobsAsync();

        /// <summary>
        /// Removes a job from the active Job collection.
        /// </summary>
        /// <param name="jobIdentifier">Job Identifier</param>
        bool RemoveJob(JobIdentifier jobIdentifier);

        /// <summary>
        /// Removes multiple jobs provided from the active Job collection.
        /// </summary>
        /// <param name="jobIdentifiers">Job Identifiers</param>
        /// <returns>Returns Collection of job identifiers that have exceeded timeout waiting for signal to be removed.</returns>
        Task<IReadOnlyList<JobIdentifier>> RemoveJobsAsync(
            IEnumerable<JobIdentifier> jobIdentifiers
        );

        /// <summary>
        /// Gets a list of all jobs currently in the Job Manager.
        /// </summary>
        /// <returns>A collection of IJob</returns>
        IEnumerable<IJob> GetAllJobs();

        /// <summary>
        /// Queues are registered per job definition type; CancelAllJobsAsync acts on the queue for
        /// a type.
        /// </summary>
        void RegisterQueue<TJobDefinition>(JobQueue<TJobDefinition> queue)
            where TJobDefinition : class, IJobDefinition;
    }

    /// <summary>
    /// Represents an object that can be enqueued with a Job Manager.
    /// </summary>
    internal interface IJobQueue
    {
        /// <summary>
        /// Assigns a job to the queue
        /// </summary>
        /// <param name="queuedJob">Queued Job</param>
        void Enqueue(QueuedJob queuedJob);
    }

    /// <summary>
    /// SelectJob returns an empty Option when no queued job meets the filter, for example while
    /// paused.
    /// </summary>
    public interface IJobDefinitionSelector<TJobDefinition>
        : IJobSelector<TJobDefinition>
        where TJobDefinition : class, IJobDefinition
    {
        /// <summary>
        /// Returns the next available job to be run by the Job Manager
        /// </summary>
        /// <param name="queuedJobs">Collection of Jobs in queue to select a job from</param>
        /// <returns>Queue item that represents next job to run.</returns>
        Option<QueuedJob> SelectJob(IEnumerable<QueuedJob> queuedJobs);
    }

    /// <summary>
    /// Raising SelectorChanged makes the queue select again, so Pause, Resume and filter changes
    /// take effect at once.
    /// </summary>
    public interface IJobSelector<TJobDefinition>
        where TJobDefinition : class, IJobDefinition
    {
        /// <summary>
        /// Called when the job selector changes configuration and to trigger the Job Queue's Select() method to be called.
        /// </summary>
        event Action SelectorChanged;

        /// <summary>
        /// Disables the selector and puts the job selector for the queue in a paused state. Calling Pause() will suspend job execution until Resume() is called.
        /// </summary>
        void Pause();

        /// <summary>
        /// Enables the Selector and will resume queue operations
        /// </summary>
        void Resume();

        /// <summary>
        /// Updates the filter for the job selector.
        /// </summary>
        /// <param name="predicate">Predicate to select a job definition that meets configured requirements</param>
        /// <param name="orderBy">By setting an orderBy, the first job queued that is selected by predicate will be selected to run. When not set or returning same ordinal value, the first job selected will be taken from first in collection found that meets the predicate</param>
        void UpdateFilter(
            Func<TJobDefinition, bool> predicate,
            Func<TJobDefinition, int> orderBy = null
        );

        /// <summary>
        /// Resets the Selector's filter back to its default.
        /// </summary>
        void ResetFilter();
    }
}
