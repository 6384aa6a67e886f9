/*
 * Holds one logical disk's name, label, type, size and free space in bytes, serial number,
 * provider and mounted flag, as filled in by a disk scan.
 */
namespace DriveMonitoring
{
    public class DriveInfo
    {
        public string? Name { get; set; }
        public string? VolumeName { get; set; }
        public System.IO.DriveType DriveType { get; set; }
        public long Size { get; set; }
        public long FreeSpace { get; set; }
        public string? VolumeSerialNumber { get; set; }
        public string? ProviderName { get; set; }
        public bool IsMounted { get; set; }
    }
}
