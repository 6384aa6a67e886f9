namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;
/// <summary>
/// A job was blocked
/// </summary>
/// <param name="Job">The job</param>
public sealed record JobBlockedNotification(BlockedJob Job) : JobNotification;
