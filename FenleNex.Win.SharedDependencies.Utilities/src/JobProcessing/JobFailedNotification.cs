namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;
/// <summary>
/// A job failed
/// </summary>
/// <param name="Job">The failed job</param>
public sealed record JobFailedNotification(FailedJob Job) : JobNotification;
