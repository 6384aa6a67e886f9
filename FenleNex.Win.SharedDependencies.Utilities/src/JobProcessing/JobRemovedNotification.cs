/*
 * Removal notification that hands its given job list straight to the base, so it may hold several
 * jobs.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing
{
    public sealed record JobRemovedNotification(global::System.Collections.Generic.IReadOnlyList<IJob> Jobs) : JobNotification(Jobs);
}
