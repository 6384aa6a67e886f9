namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

/// <summary>
/// There is no meaningful job payload to implement this interface, so this class is a generic placeholder. This can be
/// a value object because it has no instance data.
/// </summary>
public sealed record NoJobPayload : IJobPayload
{
    /// <summary>
    /// As a record with no members, any instance equals this shared one; reuse it instead of
    /// allocating.
    /// </summary>
    public static NoJobPayload Instance { get; } = new NoJobPayload();
}
