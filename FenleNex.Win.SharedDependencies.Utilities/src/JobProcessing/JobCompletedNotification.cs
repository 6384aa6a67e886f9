namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;
/// <summary>
/// A job was completed
/// </summary>
/// <param name="Job">The completed job</param>
public sealed record JobCompletedNotification(CompletedJob Job) : JobNotification;
