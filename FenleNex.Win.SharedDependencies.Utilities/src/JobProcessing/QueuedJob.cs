namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

/// <summary>
/// A non-duplicate job that has been validated and queued waiting for execution.
/// </summary>
public sealed record QueuedJob(JobDefinition JobDefinition, DateTimeOffset Created)
    : Job(JobDefinition, Created), ICancellableJob
{
    /// <summary>
    /// Started is stamped in UTC at the moment of starting, while Created carries over unchanged
    /// from the queued state.
    /// </summary>
    public RunningJob Start() => new RunningJob(JobDefinition, Created, DateTimeOffset.UtcNow);

    public CanceledJob Cancel() => new CanceledJob(JobDefinition, Created);
}
