/*
 * Notification for one running job, wrapped in a one-element job list for the base.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing
{
    public sealed record JobStartedNotification(RunningJob Job) : JobNotification(new IJob[] { Job });
}
