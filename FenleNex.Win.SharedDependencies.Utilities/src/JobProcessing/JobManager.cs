/*
 * Tracks jobs by identifier and moves each through its states (waiting, queued, running, then
 * completed, failed, faulted, blocked or canceled). Each move builds the next state object and
 * stores it with a compare-and-swap TryUpdate, so a move only lands if the stored job is still the
 * one that was read. Adding validates dependencies against stored jobs, picks the initial state,
 * enqueues queued jobs on the queue registered for the definition's type, and publishes a
 * notification. When a job ends, the outcome is published and then passed to waiting dependents:
 * failure, fault or blocking blocks them, cancellation cancels them, and completion queues a
 * dependent once all its dependencies are complete. A separate processing flag with subscriptions
 * sits alongside the job map.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using FenleNex.Win.SharedDependencies.Utilities.Logging.Extensions;
using FenleNex.Win.SharedDependencies.Utilities.Mediator.Interfaces;
using FenleNex.Win.SharedDependencies.Utilities.Option;
using FenleNex.Win.SharedDependencies.Utilities.Result;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

public sealed class JobManager : IJobManager
{
    /// <summary>
    /// Receives every state-change notification, published after the stored state has changed.
    /// </summary>
    private readonly INotificationBus _notificationBus;
    private readonly ProcessingState _processingState;
    /// <summary>
    /// The single store of each job's current state; transitions replace its values rather than
    /// mutating them.
    /// </summary>
    private readonly ConcurrentDictionary<JobIdentifier, Job> _jobs;
    /// <summary>
    /// Keyed by the exact definition type, so a queue registered for a base type is not found for a
    /// derived definition.
    /// </summary>
    private readonly ConcurrentDictionary<Type, IJobQueue> _jobQueues;
    /// <summary>
    /// Only AddJobs enters this lock, so batches are serialized with each other but not with the
    /// other methods.
    /// </summary>
    private readonly Lock _jobsLock;

    public JobManager(INotificationBus notificationBus)
    {
        _notificationBus = notificationBus;
        _processingState = new ProcessingState();
        _jobs = new ConcurrentDictionary<JobIdentifier, Job>();
        _jobQueues = new ConcurrentDictionary<Type, IJobQueue>();
        _jobsLock = new Lock();
    }

    /// <summary>
    /// Order matters: the job is stored before it is enqueued and announced, and dependency
    /// outcomes are re-checked only after storing.
    /// </summary>
    public async Task<JobIdentifier> AddJob<TJobDefinition>(TJobDefinition jobDefinition)
        where TJobDefinition : class, IJobDefinition
    {
        var jobIdentifier = jobDefinition.Identifier;

        JobManagerExtensions.ValidateDependencies(_jobs, jobDefinition, jobIdentifier);
        var job = JobManagerExtensions.CreateJobBasedOnDependencies(_jobs, jobDefinition);

        // TryAdd is false when the identifier is already stored, which reaches the failed-add
        // check.
        var added = _jobs.TryAdd(jobIdentifier, job);
        Log.ExceptionIf(
            condition: !added,
            exceptionMessage: $"Failed to add job {jobIdentifier} to the processing queue."
        );

        // Waiting jobs are not enqueued here; they reach a queue later through
        // PropagateToDependents.
        if (job is QueuedJob queuedJob)
        {
            GetQueue(jobDefinition.GetType()).Enqueue(queuedJob);
        }

        JobNotification notification = new JobAddedNotification([job]);
        await _notificationBus.PublishAsync(notification);

        // Example: dependency D completes after CreateJobBasedOnDependencies saw it running but
        // before TryAdd, so D's propagation missed this job; this call replays D's outcome.
        await PropagateEndedDependencies(job);

        return jobIdentifier;
    }

    public async Task<IReadOnlyList<JobIdentifier>> AddJobs(IEnumerable<IJobDefinition> jobDefinitions)
    {
        // Materialized once because the definitions are walked four times below.
        var jobDefinitionsArray = jobDefinitions.ToArray();

        using (_jobsLock.EnterScope())
        {
            // A definition may depend on one listed earlier in the same batch, since each is
            // stored before the next is validated; a duplicate identifier reaches the failed-add
            // check. A definition that fails takes the batch's earlier jobs out again, so none of
            // them is left stored without being enqueued or announced.
            List<JobIdentifier> stored = [];
            try
            {
                foreach (var jobDefinition in jobDefinitionsArray)
                {
                    var jobIdentifier = jobDefinition.Identifier;

                    JobManagerExtensions.ValidateDependencies(_jobs, jobDefinition, jobIdentifier);
                    var job = JobManagerExtensions.CreateJobBasedOnDependencies(_jobs, jobDefinition);

                    var added = _jobs.TryAdd(jobIdentifier, job);
                    Log.ExceptionIf(
                        condition: !added,
                        exceptionMessage: $"Failed to add job {jobIdentifier} to the processing queue."
                    );
                    stored.Add(jobIdentifier);
                }
            }
            catch
            {
                foreach (var storedIdentifier in stored)
                {
                    _jobs.TryRemove(storedIdentifier, out _);
                }

                throw;
            }

            // A second pass, run after every definition is stored, reads each job's state back
            // from the map and enqueues only queued ones.
            foreach (var jobDefinition in jobDefinitionsArray)
            {
                if (_jobs[jobDefinition.Identifier] is QueuedJob queuedJob)
                {
                    GetQueue(jobDefinition.GetType()).Enqueue(queuedJob);
                }
            }
        }

        // One notification covers the whole batch; empty input publishes nothing and returns an
        // empty list.
        if (jobDefinitionsArray.Length != 0)
        {
            JobNotification notification = new JobAddedNotification(
                [.. jobDefinitionsArray.Select(GetJob)]
            );
            await _notificationBus.PublishAsync(notification);
        }

        // Runs outside the lock, since propagation awaits publishes and may recurse through other
        // jobs.
        foreach (var jobDefinition in jobDefinitionsArray)
        {
            await PropagateEndedDependencies(GetJob(jobDefinition.Identifier));
        }

        return [.. jobDefinitionsArray.Select(job => job.Identifier)];
    }

    public void RegisterQueue<TJobDefinition>(JobQueue<TJobDefinition> jobQueue)
        where TJobDefinition : class, IJobDefinition
    {
        // TryAdd keeps the first queue registered for a type; a later registration for the same
        // type is ignored without error.
        _jobQueues.TryAdd(typeof(TJobDefinition), jobQueue);
    }

    private IJobQueue GetQueue(Type jobType)
    {
        if (_jobQueues.TryGetValue(jobType, out var jobQueue))
        {
            return jobQueue;
        }

        throw new InvalidOperationException($"No job queue is registered for {jobType}.");
    }

    public void ChangeProcessingState(bool isProcessing)
    {
        _processingState.Change(isProcessing);
    }

    public bool GetProcessingState()
    {
        return _processingState.IsProcessing;
    }

    public IDisposable GetProcessingStateSubscription(Action<bool> action)
    {
        return _processingState.Subscribe(action);
    }

    public IEnumerable<IJob> GetJobs()
    {
        return _jobs.Values;
    }

    /// <summary>
    /// Throws KeyNotFoundException when the identifier is not stored, unlike the identifier
    /// overload, which returns null.
    /// </summary>
    public IJob GetJob(IJobDefinition jobDefinition) => _jobs[jobDefinition.Identifier];

    public Job? GetJob(JobIdentifier jobIdentifier)
    {
        return _jobs.TryGetValue(jobIdentifier, out var job) ? job : null;
    }

    /// <summary>
    /// Removes the job and disposes its token source without publishing a notification, unlike
    /// RemoveJobs.
    /// </summary>
    public bool TryRemoveJob(JobIdentifier jobIdentifier)
    {
        if (!_jobs.TryRemove(jobIdentifier, out var job))
        {
            return false;
        }

        job.JobDefinition.CancellationTokenSource.Dispose();
        return true;
    }

    public async Task<IReadOnlyList<JobIdentifier>> RemoveJobs(
        IEnumerable<JobIdentifier> jobIdentifiers
    )
    {
        List<Job> removed = [];
        // Distinct stops a repeated identifier from being processed twice; unknown identifiers are
        // skipped.
        foreach (var jobIdentifier in jobIdentifiers.Distinct())
        {
            if (!_jobs.TryRemove(jobIdentifier, out var job))
            {
                continue;
            }

            job.JobDefinition.CancellationTokenSource.Dispose();
            removed.Add(job);
        }

        if (removed.Count > 0)
        {
            JobNotification notification = new JobRemovedNotification(removed);
            await _notificationBus.PublishAsync(notification);
        }

        // Returns only the identifiers that were actually removed.
        return [.. removed.Select(job => job.Identifier)];
    }

    /// <summary>
    /// Returns None when the job is unknown, is not queued, or changed between the read and the
    /// update.
    /// </summary>
    public async Task<Option<RunningJob>> StartJob(JobIdentifier jobIdentifier)
    {
        if (!_jobs.TryGetValue(jobIdentifier, out var job))
        {
            return Option.Option.None<RunningJob>();
        }

        if (job is not QueuedJob queuedJob)
        {
            return Option.Option.None<RunningJob>();
        }

        var runningJob = queuedJob.Start();
        if (!_jobs.TryUpdate(jobIdentifier, runningJob, queuedJob))
        {
            return Option.Option.None<RunningJob>();
        }

        JobNotification notification = new JobStartedNotification(runningJob);
        await _notificationBus.PublishAsync(notification);

        return Option.Option.Some(runningJob);
    }

    public async Task CompleteJob(
        JobIdentifier jobIdentifier,
        Result<IJobPayload, IJobFailure> result
    )
    {
        if (!_jobs.TryGetValue(jobIdentifier, out var job))
        {
            return;
        }

        if (job is not RunningJob runningJob)
        {
            return;
        }

        // A success result completes the job and a failure result fails it.
        var terminalJob = result.Match<ITerminalJob>(runningJob.Complete, runningJob.Fail);
        if (!_jobs.TryUpdate(jobIdentifier, (Job)terminalJob, runningJob))
        {
            return;
        }

        // The default arm throws if the terminal state is neither completed nor failed.
        JobNotification notification = terminalJob switch
        {
            CompletedJob completed => new JobCompletedNotification(completed),
            FailedJob failed => new JobFailedNotification(failed),
            _ => throw new SwitchExpressionException(terminalJob),
        };

        await _notificationBus.PublishAsync(notification);

        await PropagateToDependents(terminalJob);
    }

    public async Task FaultJob(JobIdentifier jobIdentifier, Exception exception)
    {
        if (!_jobs.TryGetValue(jobIdentifier, out var job))
        {
            return;
        }

        if (job is not RunningJob runningJob)
        {
            return;
        }

        // Only a running job can fault; other states leave the call without effect.
        var faultedJob = runningJob.Fault(exception);
        if (!_jobs.TryUpdate(jobIdentifier, faultedJob, runningJob))
        {
            return;
        }

        JobNotification notification = new JobFaultedNotification(faultedJob);
        await _notificationBus.PublishAsync(notification);

        await PropagateToDependents(faultedJob);
    }

    public async Task<IReadOnlyList<JobIdentifier>> CancelJobs(
        IEnumerable<JobIdentifier> jobIdentifiers
    )
    {
        // The set removes duplicates; each identifier is expected to be stored, since the indexer
        // below throws for a missing one.
        var jobs = jobIdentifiers.ToHashSet();

        // Jobs whose state cannot be canceled are dropped by OfType.
        var cancelableJobs = jobs.Select(job => _jobs[job]).OfType<ICancellableJob>().ToArray();
        // Maps each dependency identifier to the waiting jobs that list it, built once from the
        // states at the start of the call.
        var allDependentJobs = _jobs
            .Values.OfType<WaitingJob>()
            .SelectMany(job => job.Dependencies.Select(dependency => (dependency, job)))
            .ToLookup(tuple => tuple.dependency, tuple => tuple.job);
        // Breadth-first worklist: each canceled job adds its waiting dependents, so cancellation
        // spreads through the dependency graph without calling PropagateToDependents.
        var toCancel = new Queue<ICancellableJob>(cancelableJobs);

        List<CanceledJob> canceled = [];
        List<CanceledJob> requestedCanceled = [];
        while (toCancel.TryDequeue(out var job))
        {
            // The token is canceled before the state swap and stays canceled even if the swap
            // fails.
            job.JobDefinition.CancellationTokenSource.Cancel();
            var canceledJob = job.Cancel();
            // Example: C waits on requested jobs A and B, so it is enqueued twice; the second swap
            // fails because C is already stored as canceled, so C is listed once.
            if (!_jobs.TryUpdate(job.Identifier, canceledJob, (Job)job))
            {
                continue;
            }

            canceled.Add(canceledJob);
            // Cascaded dependents appear in the notification but not in the returned list.
            if (jobs.Contains(job.Identifier))
            {
                requestedCanceled.Add(canceledJob);
            }

            foreach (var dependent in allDependentJobs[job.Identifier])
            {
                toCancel.Enqueue((ICancellableJob)dependent);
            }
        }

        if (canceled.Count > 0)
        {
            JobNotification notification = new JobCanceledNotification(canceled);
            await _notificationBus.PublishAsync(notification);
        }

        return [.. requestedCanceled.Select(job => job.Identifier)];
    }

    public async Task CancelAllJobs()
    {
        // A snapshot of the cancellable jobs at call time; jobs added afterwards are not included.
        var cancellableJobs = _jobs.Values.OfType<ICancellableJob>().ToArray();

        List<CanceledJob> canceled = [];
        foreach (var job in cancellableJobs)
        {
            job.JobDefinition.CancellationTokenSource.Cancel();
            var canceledJob = job.Cancel();
            if (!_jobs.TryUpdate(job.Identifier, canceledJob, (Job)job))
            {
                continue;
            }

            canceled.Add(canceledJob);
        }

        if (canceled.Count > 0)
        {
            JobNotification notification = new JobCanceledNotification(canceled);
            await _notificationBus.PublishAsync(notification);
        }
    }

    public async Task CancelJobAsync(JobIdentifier jobIdentifier)
    {
        if (!_jobs.TryGetValue(jobIdentifier, out var job))
        {
            return;
        }

        // The token is canceled for any stored job, even one whose state CancelJob will not
        // change.
        job.JobDefinition.CancellationTokenSource.Cancel();

        await CancelJob(jobIdentifier);
    }

    /// <summary>
    /// Changes state only and leaves the token source alone; propagation calls this directly for
    /// dependents of a canceled job.
    /// </summary>
    private async Task CancelJob(JobIdentifier jobIdentifier)
    {
        if (!_jobs.TryGetValue(jobIdentifier, out var job))
        {
            return;
        }

        if (job is not ICancellableJob cancellableJob)
        {
            return;
        }

        var cancelled = cancellableJob.Cancel();
        if (!_jobs.TryUpdate(jobIdentifier, cancelled, (Job)cancellableJob))
        {
            return;
        }

        JobNotification notification = new JobCanceledNotification([cancelled]);
        await _notificationBus.PublishAsync(notification);

        // Recursion carries the cancellation on to this job's own waiting dependents.
        await PropagateToDependents(cancelled);
    }

    /// <summary>
    /// A dependency that ends between the choice of a new job's state and its storing cannot see
    /// the waiting job in its propagation, so its outcome is passed on once the job is stored.
    /// </summary>
    private async Task PropagateEndedDependencies(Job? job)
    {
        if (job is not WaitingJob waitingJob)
        {
            return;
        }

        // Each terminal dependency is replayed to all of its waiting dependents, not only to this
        // job.
        foreach (var dependency in waitingJob.Dependencies)
        {
            if (_jobs.TryGetValue(dependency, out var dependencyJob) && dependencyJob is ITerminalJob terminalJob)
            {
                await PropagateToDependents(terminalJob);
            }
        }
    }

    /// <summary>
    /// Recursive: blocked and canceled dependents propagate further, so an outcome spreads
    /// transitively down the dependency chain.
    /// </summary>
    private async Task PropagateToDependents(ITerminalJob terminalJob)
    {
        var dependentJobs = JobManagerExtensions.GetWaitingDependents(
            _jobs,
            terminalJob.Identifier
        );

        foreach (var dependentJob in dependentJobs)
        {
            switch (terminalJob)
            {
                // The break after a failed swap leaves only the switch; the loop goes on to the
                // next dependent.
                case FailedJob or FaultedJob or BlockedJob:
                    var blockedJob = dependentJob.Block(terminalJob.Identifier, terminalJob);
                    if (!_jobs.TryUpdate(dependentJob.Identifier, blockedJob, dependentJob))
                    {
                        break;
                    }

                    JobNotification blockedNotification = new JobBlockedNotification(blockedJob);
                    await _notificationBus.PublishAsync(blockedNotification);

                    await PropagateToDependents(blockedJob);

                    break;
                case CanceledJob:
                    await CancelJob(dependentJob.Identifier);

                    break;
                // Example: C waits on A and B; A completes while B runs, the guard is false, no
                // case matches and C stays waiting; when B completes, C is queued.
                case CompletedJob
                    when JobManagerExtensions.AreDependenciesCompleted(
                        _jobs,
                        dependentJob.JobDefinition
                    ):
                    var queuedJob = dependentJob.Queue();
                    if (!_jobs.TryUpdate(dependentJob.Identifier, queuedJob, dependentJob))
                    {
                        break;
                    }

                    JobNotification queuedNotification = new JobQueuedNotification(queuedJob);
                    await _notificationBus.PublishAsync(queuedNotification);

                    // A missing queue is skipped here without error, whereas AddJob throws through
                    // GetQueue.
                    if (_jobQueues.TryGetValue(dependentJob.JobType, out var jobQueue))
                    {
                        jobQueue.Enqueue(queuedJob);
                    }

                    break;
            }
        }
    }
}
