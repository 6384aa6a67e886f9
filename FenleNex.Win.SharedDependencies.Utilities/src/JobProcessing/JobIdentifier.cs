using System;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing
{
    /// <summary>
    /// Represents a unique identifier for a job in the system.
    /// </summary>
    public record JobIdentifier(Guid Value)
    {
        /// <summary>
        /// Creates an identifier with a newly generated value.
        /// </summary>
        public static JobIdentifier New() => new JobIdentifier(Guid.NewGuid());

        /// <summary>
        /// Yields the bare Guid text instead of the record's default member listing, so it can be
        /// used directly in logs and keys.
        /// </summary>
        public override string ToString() => Value.ToString();
    }
}
