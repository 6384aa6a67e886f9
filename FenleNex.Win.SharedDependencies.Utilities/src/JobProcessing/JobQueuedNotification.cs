/*
 * Notification for one queued job, wrapped in a one-element job list for the base.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing
{
    public sealed record JobQueuedNotification(QueuedJob Job) : JobNotification(new IJob[] { Job });
}
