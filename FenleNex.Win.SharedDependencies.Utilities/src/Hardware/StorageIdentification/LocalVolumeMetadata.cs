/*
 * An immutable record that carries seven identifying values for one local volume, all held as
 * strings, including the partition offset in bytes.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

internal sealed record LocalVolumeMetadata(
    string WindowsVolumeGuid,
    string PartitionTable,
    string PartitionGuid,
    string FilesystemUuid,
    string FilesystemSerial,
    string DeviceSerial,
    string PartitionOffsetBytes);
