/*
 * Models a job while it runs; each method returns a new record for the next state with the same
 * definition and creation time, leaving this one unchanged.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

/// <summary>
/// A job that is currently being executed.
/// </summary>
public sealed record RunningJob(JobDefinition JobDefinition, DateTimeOffset Created, DateTimeOffset Started)
    : Job(JobDefinition, Created), ICancellableJob
{
    /// <summary>
    /// Started is not passed on to any of the resulting states.
    /// </summary>
    public CompletedJob Complete(IJobPayload payload) => new CompletedJob(JobDefinition, Created, payload);

    public FailedJob Fail(IJobFailure failure) => new FailedJob(JobDefinition, Created, failure);

    public FaultedJob Fault(Exception exception) => new FaultedJob(JobDefinition, Created, exception);

    public CanceledJob Cancel() => new CanceledJob(JobDefinition, Created);
}
