namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

/// <summary>
/// Failure information for a job where there was not failure information. This can be a value object because it has no
/// instance data.
/// </summary>
public sealed record NoJobFailure : IJobFailure
{
    /// <summary>
    /// Records compare by value and this type has no members, so every instance equals this shared
    /// one.
    /// </summary>
    public static NoJobFailure Instance { get; } = new NoJobFailure();
}
