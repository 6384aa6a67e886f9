namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

/// <summary>
/// A job that has been created but not yet validated or queued. Waiting until submitted.
/// </summary>
public sealed record NewJob(JobDefinition JobDefinition, DateTimeOffset Created)
    : Job(JobDefinition, Created), ICancellableJob
{
    /// <summary>
    /// Queue and Wait both keep the original Created time, so a job's age counts from creation
    /// rather than from when it was queued.
    /// </summary>
    public QueuedJob Queue() => new QueuedJob(JobDefinition, Created);

    public WaitingJob Wait() => new WaitingJob(JobDefinition, Created);

    public CanceledJob Cancel() => new CanceledJob(JobDefinition, Created);
}
