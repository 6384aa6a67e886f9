namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

/// <summary>
/// A non-duplicate job that has been validated and is waiting for prior conflicting jobs to finish executing.
/// </summary>
public sealed record WaitingJob(JobDefinition JobDefinition, DateTimeOffset Created)
    : Job(JobDefinition, Created), ICancellableJob
{
    public QueuedJob Queue() => new QueuedJob(JobDefinition, Created);

    /// <summary>
    /// Block records both the identifier and the terminal state of the conflicting job, so the
    /// blocked job can report why it never ran.
    /// </summary>
    public BlockedJob Block(JobIdentifier blockingJobIdentifier, ITerminalJob blockingJob) =>
        new BlockedJob(JobDefinition, Created, blockingJobIdentifier, blockingJob);

    public CanceledJob Cancel() => new CanceledJob(JobDefinition, Created);
}
