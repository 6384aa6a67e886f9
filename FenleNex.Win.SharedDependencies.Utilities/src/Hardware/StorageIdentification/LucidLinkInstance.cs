/*
 * Holds the fields describing one LucidLink filespace instance as strings, and combines two
 * partial descriptions of it into one. Merge fills each field that is missing in this record from
 * the other record.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification
{
    internal sealed record LucidLinkInstance(string Generation, string FilespaceId, string Fsuid, string FilespaceName, string WorkspaceId, string WorkspaceName, string MountPath, string Source, string InstanceId, string ReadOnly, string? DriveLetter = null)
    {
        /// <summary>
        /// Returns a new record through `with`, so neither input changes. A field keeps this
        /// record's value unless it is null, empty or whitespace. Example: Source "" and
        /// other.Source "abc" give "abc".
        /// </summary>
        public LucidLinkInstance Merge(LucidLinkInstance other)
        {
            return this with
            {
                Generation = Prefer(Generation, other.Generation),
                FilespaceId = Prefer(FilespaceId, other.FilespaceId),
                Fsuid = Prefer(Fsuid, other.Fsuid),
                FilespaceName = Prefer(FilespaceName, other.FilespaceName),
                WorkspaceId = Prefer(WorkspaceId, other.WorkspaceId),
                WorkspaceName = Prefer(WorkspaceName, other.WorkspaceName),
                MountPath = Prefer(MountPath, other.MountPath),
                Source = Prefer(Source, other.Source),
                InstanceId = Prefer(InstanceId, other.InstanceId),
                ReadOnly = Prefer(ReadOnly, other.ReadOnly),
                DriveLetter = Prefer(DriveLetter, other.DriveLetter)
            };
        }

        private static string Prefer(string primary, string fallback)
        {
            // A whitespace-only primary such as "  " counts as missing. If both values are
            // missing, the fallback is returned, even when it is blank or null.
            return string.IsNullOrWhiteSpace(primary) ? fallback : primary;
        }
    }
}
