using System.Diagnostics.CodeAnalysis;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>
/// macOS local volume metadata.
/// </summary>
/// <param name="MacVolumeUuid">Stable mac volume UUID when available.</param>
/// <param name="PartitionTable">Partition table identifier when available.</param>
/// <param name="PartitionGuid">Partition GUID when available.</param>
/// <param name="FilesystemUuid">Filesystem UUID when available.</param>
/// <param name="FilesystemSerial">Filesystem serial when available.</param>
/// <param name="DeviceSerial">Device serial when available.</param>
/// <param name="PartitionOffsetBytes">Partition offset in bytes when available.</param>
internal sealed record MacLocalVolumeMetadata(string MacVolumeUuid, string PartitionTable, string PartitionGuid, string FilesystemUuid, string FilesystemSerial, string DeviceSerial, string PartitionOffsetBytes);
