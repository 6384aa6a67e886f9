using System.Collections.Generic;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;
/// <summary>
/// A job was added
/// </summary>
public sealed record JobAddedNotification(IReadOnlyList<IJob> Jobs) : JobNotification;
