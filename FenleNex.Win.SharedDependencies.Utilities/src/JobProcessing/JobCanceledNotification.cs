using System.Collections.Generic;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;
/// <summary>
/// A job was canceled
/// </summary>
/// <param name="CanceledJobs">The canceled jobs</param>
public sealed record JobCanceledNotification(IReadOnlyList<CanceledJob> CanceledJobs) : JobNotification;
