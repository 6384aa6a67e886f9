/*
 * Notification for one faulted job, wrapped in a one-element job list for the base.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing
{
    public sealed record JobFaultedNotification(FaultedJob Job) : JobNotification(new IJob[] { Job });
}
