/*
 * Works out a storage identity for a local path by running a chain of small static steps. The path
 * is resolved to its volume mount point with GetVolumePathName, then to a volume GUID name with
 * GetVolumeNameForVolumeMountPoint. That name is checked against a DOS device with QueryDosDevice,
 * and the GUID text between its braces is extracted. Volume information, capacity and WMI
 * partition and disk data are then read into a shared details dictionary and combined into a
 * StorageIdentityResult. Each step either writes next (the index of the step to run after it) or
 * writes exit and sometimes resume, and all working values are passed by ref so they persist from
 * step to step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification
{
    internal sealed partial class LocalVolumeProvider : IStorageIdentityProvider
    {
        /// <summary>
        /// Capacity, in characters, of the buffer that GetVolumePathName fills in
        /// MountPointStepQueryVolumePath.
        /// </summary>
        private const int MAX_PATH = 260;
        /// <summary>
        /// Capacity, in characters, of the buffer GetVolumeNameForVolumeMountPoint fills; it must
        /// hold the whole volume name plus its terminator, or the call fails and
        /// VolumeGuidStepQuery takes its failure branch.
        /// </summary>
        private const int VolumeGuidBufferLength = 50;
        /// <summary>
        /// Capacity, in characters, of the target buffer for both QueryDosDevice calls;
        /// QueryDosDevice returns 0 when the target list does not fit, which the physical-disk
        /// steps treat as failure.
        /// </summary>
        private const int DosDeviceTargetBufferLength = 1024;
        /// <summary>
        /// Capacity shared by the label and file-system-name buffers passed to
        /// GetVolumeInformation.
        /// </summary>
        private const int VolumeInformationBufferLength = 261;
        /// <summary>
        /// Starts as an empty string and is replaced in the static constructor with a
        /// four-character string, so any read after type initialization sees the replaced value.
        /// </summary>
        private static readonly string? LongPathPrefix = "";
        /// <summary>
        /// Filled by InitializeStateTable as the first action of the static constructor, before
        /// LongPathPrefix is built.
        /// </summary>
        private static nint[] StateTable;

        /// <summary>
        /// Writes the root of the volume that contains lpszFileName into the buffer;
        /// cchBufferLength is the buffer size in characters, and SetLastError lets
        /// Marshal.GetLastWin32Error report why a false return happened.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetVolumePathName", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)] private static extern bool GetVolumePathName(string lpszFileName, System.Text.StringBuilder lpszVolumePathName, uint cchBufferLength);
        /// <summary>
        /// Returns the number of characters stored in lpTargetPath, or 0 on failure; the
        /// physical-disk steps branch only on whether this is 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "QueryDosDevice", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)] private static extern uint QueryDosDevice(string lpDeviceName, System.Text.StringBuilder lpTargetPath, uint ucchMax);
        /// <summary>
        /// Maps a volume mount point to its volume GUID name; a false return sends
        /// VolumeGuidStepQuery to its failure index.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetVolumeNameForVolumeMountPoint", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)] private static extern bool GetVolumeNameForVolumeMountPoint(string lpszVolumeMountPoint, System.Text.StringBuilder lpszVolumeName, uint cchBufferLength);
        /// <summary>
        /// Reads the label, serial number, maximum component length, flags and file system name of
        /// the volume at lpRootPathName in one call; the two string buffers receive their sizes in
        /// characters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)] private static extern bool GetVolumeInformation(string lpRootPathName, System.Text.StringBuilder lpVolumeNameBuffer, uint nVolumeNameSize, out uint lpVolumeSerialNumber, out uint lpMaximumComponentLength, out uint lpFileSystemFlags, System.Text.StringBuilder lpFileSystemNameBuffer, uint nFileSystemNameSize);

        /// <summary>
        /// Runs once per process before any static member is used; the state table is initialized
        /// first, then the four-character prefix is assembled.
        /// </summary>
        static LocalVolumeProvider()
        {
            InitializeStateTable();
            // Each character is the exclusive-or of two integer constants, so the prefix text is
            // produced at run time rather than appearing as a literal.
            char[] prefix = new char[4] { (char)(1465136262u ^ 1465136346u), (char)(1184995404u ^ 1184995344u), (char)(389952566u ^ 389952521u), (char)(81084007u ^ 81083963u) };
            LongPathPrefix = new string(prefix);
        }

        /// <summary>
        /// Runs Identify synchronously on the calling thread and wraps the outcome in an already
        /// completed task; exit 0 marks the step as final.
        /// </summary>
        private static Task<StorageIdentityResult> IdentifyAsyncStep(ref int next, ref int exit, ref int resume, string path)
        {
            exit = 0;
            return Task.FromResult(Identify(path));
        }

        /// <summary>
        /// Resolves the mount point for path, then chooses index 27 when one was found and 26 when
        /// GetMountPoint returned null.
        /// </summary>
        private static StorageIdentityResult IdentifyStepResolveMountPoint(ref int next, ref int exit, ref int resume, Exception? error, ref string mountPoint, ref object? scratch, ref Dictionary<string, string?> pending, ref Dictionary<string, string?>? details, ref StorageIdentityResult result, ref string? volumeName, ref string volumeGuid, ref StorageIdentity identity, string path)
        {
            mountPoint = GetMountPoint(path);
            next = ((mountPoint != null) ? 1 : 0) * 1 + 26;
            return default;
        }

        /// <summary>
        /// The arithmetic inverts the network test: a network drive gives (1 - 1) * -1 = 0, so next
        /// is 29, and any other drive type gives (0 - 1) * -1 = 1, so next is 30.
        /// </summary>
        private static StorageIdentityResult IdentifyStepCheckNetworkDrive(ref int next, ref int exit, ref int resume, Exception? error, ref string mountPoint, ref object? scratch, ref Dictionary<string, string?> pending, ref Dictionary<string, string?>? details, ref StorageIdentityResult result, ref string? volumeName, ref string volumeGuid, ref StorageIdentity identity, string path)
        {
            next = ((((new DriveInfo(mountPoint)).DriveType == DriveType.Network) ? 1 : 0) + -1) * -1 * 1 + 29;
            return default;
        }

        /// <summary>
        /// Produces no value; it sets exit 3 and resume 32, so the run leaves this point and
        /// continues at index 32.
        /// </summary>
        private static StorageIdentityResult IdentifyStepLeave(ref int next, ref int exit, ref int resume, Exception? error, ref string mountPoint, ref object? scratch, ref Dictionary<string, string?> pending, ref Dictionary<string, string?>? details, ref StorageIdentityResult result, ref string? volumeName, ref string volumeGuid, ref StorageIdentity identity, string path)
        {
            exit = 3;
            resume = 32;
            return default;
        }

        /// <summary>
        /// Sets the same exit code and resume index as IdentifyStepLeave, so both entries lead to
        /// index 32.
        /// </summary>
        private static StorageIdentityResult IdentifyStepLeaveAlternate(ref int next, ref int exit, ref int resume, Exception? error, ref string mountPoint, ref object? scratch, ref Dictionary<string, string?> pending, ref Dictionary<string, string?>? details, ref StorageIdentityResult result, ref string? volumeName, ref string volumeGuid, ref StorageIdentity identity, string path)
        {
            exit = 3;
            resume = 32;
            return default;
        }

        /// <summary>
        /// A null volume name (GetVolumeNameForVolumeMountPoint failed) gives next 33; any returned
        /// name gives 34.
        /// </summary>
        private static StorageIdentityResult IdentifyStepResolveVolumeName(ref int next, ref int exit, ref int resume, Exception? error, ref string mountPoint, ref object? scratch, ref Dictionary<string, string?> pending, ref Dictionary<string, string?>? details, ref StorageIdentityResult result, ref string? volumeName, ref string volumeGuid, ref StorageIdentity identity, string path)
        {
            volumeName = GetVolumeGuidName(mountPoint);
            next = ((volumeName == null) ? 0 : 1) * 1 + 33;
            return default;
        }

        /// <summary>
        /// A volume backed by a physical disk goes to index 36, any other volume to 35; volumeName
        /// here is the value set by IdentifyStepResolveVolumeName.
        /// </summary>
        private static StorageIdentityResult IdentifyStepCheckPhysicalDisk(ref int next, ref int exit, ref int resume, Exception? error, ref string mountPoint, ref object? scratch, ref Dictionary<string, string?> pending, ref Dictionary<string, string?>? details, ref StorageIdentityResult result, ref string? volumeName, ref string volumeGuid, ref StorageIdentity identity, string path)
        {
            next = (IsBackedByPhysicalDisk(volumeName) ? 1 : 0) * 1 + 35;
            return default;
        }

        /// <summary>
        /// ExtractGuid returns string.Empty when no braced section is found, so an empty result
        /// gives next 37 and any extracted text gives 38.
        /// </summary>
        private static StorageIdentityResult IdentifyStepExtractGuid(ref int next, ref int exit, ref int resume, Exception? error, ref string mountPoint, ref object? scratch, ref Dictionary<string, string?> pending, ref Dictionary<string, string?>? details, ref StorageIdentityResult result, ref string? volumeName, ref string volumeGuid, ref StorageIdentity identity, string path)
        {
            volumeGuid = ExtractGuid(volumeName);
            next = ((volumeGuid.Length != 0) ? 1 : 0) * 1 + 37;
            return default;
        }

        /// <summary>
        /// Volume information and capacity are written into details before
        /// ReadWindowsStorageMetadata and SelectWindows run, so both of those calls see the filled
        /// dictionary. Nullable annotations do not exist at run time, so casting the
        /// Dictionary&lt;string, string?&gt; to IReadOnlyDictionary&lt;string, string&gt; succeeds.
        /// The result carries the selected identity and a null third argument.
        /// </summary>
        private static StorageIdentityResult IdentifyStepBuildResult(ref int next, ref int exit, ref int resume, Exception? error, ref string mountPoint, ref object? scratch, ref Dictionary<string, string?> pending, ref Dictionary<string, string?>? details, ref StorageIdentityResult result, ref string? volumeName, ref string volumeGuid, ref StorageIdentity identity, string path)
        {
            ReadVolumeInformation(mountPoint, details);
            ReadCapacity(mountPoint, details);
            identity = LocalVolumeIdentitySelection.SelectWindows(ReadWindowsStorageMetadata(mountPoint, volumeName, volumeGuid, details), details);
            exit = 0;
            return new StorageIdentityResult(IdentificationOutcome.Identified, identity, null, (IReadOnlyDictionary<string, string>)details);
        }

        /// <summary>
        /// Returns whatever the earlier steps stored in result and ends the run with exit 0.
        /// </summary>
        private static StorageIdentityResult IdentifyStepReturn(ref int next, ref int exit, ref int resume, Exception? error, ref string mountPoint, ref object? scratch, ref Dictionary<string, string?> pending, ref Dictionary<string, string?>? details, ref StorageIdentityResult result, ref string? volumeName, ref string volumeGuid, ref StorageIdentity identity, string path)
        {
            exit = 0;
            return result;
        }

        /// <summary>
        /// A null, empty or whitespace-only path gives next 1; any other path gives 2.
        /// </summary>
        private static bool IsLocalStepCheckEmpty(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            next = (string.IsNullOrWhiteSpace(path) ? 0 : 1) * 1 + 1;
            return default;
        }

        /// <summary>
        /// A UNC path gives next 3; a non-UNC path gives 4, which continues the local check.
        /// </summary>
        private static bool IsLocalStepCheckUnc(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            next = ((!IsUnc(path)) ? 1 : 0) * 1 + 3;
            return default;
        }

        /// <summary>
        /// Path.GetPathRoot gives an empty root for a relative path such as "data\x", which jumps
        /// to 1 * 4 + 5 = 9; "C:\data\x" gives root "C:\" and next 5.
        /// </summary>
        private static bool IsLocalStepResolveRoot(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            root = Path.GetPathRoot(path);
            next = (string.IsNullOrWhiteSpace(root) ? 1 : 0) * 4 + 5;
            return default;
        }

        /// <summary>
        /// Same inversion as the identify network step: a network root gives next 6, and any other
        /// drive type gives next 7.
        /// </summary>
        private static bool IsLocalStepCheckNetworkDrive(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            next = ((((new DriveInfo(root)).DriveType == DriveType.Network) ? 1 : 0) + -1) * -1 * 1 + 6;
            return default;
        }

        /// <summary>
        /// Marks the path as not local, then leaves with exit 15 and resumes at index 10.
        /// </summary>
        private static bool IsLocalStepClearResult(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            result = false;
            exit = 15;
            resume = 10;
            return default;
        }

        /// <summary>
        /// Leaves with exit 15 and resumes at index 9 without touching result.
        /// </summary>
        private static bool IsLocalStepLeave(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            exit = 15;
            resume = 9;
            return default;
        }

        /// <summary>
        /// Has the same effect as IsLocalStepLeave, so both paths resume at index 9.
        /// </summary>
        private static bool IsLocalStepLeaveAlternate(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            exit = 15;
            resume = 9;
            return default;
        }

        /// <summary>
        /// Returns Path.IsPathRooted directly, which is also true for drive-relative forms such as
        /// "C:x" and root-relative forms such as "\x".
        /// </summary>
        private static bool IsLocalStepCheckRooted(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            bool rooted = Path.IsPathRooted(path);
            exit = 11;
            return rooted;
        }

        /// <summary>
        /// Returns the result value set earlier, for example false after IsLocalStepClearResult,
        /// and ends with exit 11.
        /// </summary>
        private static bool IsLocalStepReturn(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            bool value = result;
            exit = 11;
            return value;
        }

        /// <summary>
        /// Returns default(bool), which is false.
        /// </summary>
        private static bool IsLocalStepReturnFalse(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            exit = 11;
            return default;
        }

        /// <summary>
        /// Has the same outcome as IsLocalStepReturnFalse: false with exit 11.
        /// </summary>
        private static bool IsLocalStepReturnFalseAlternate(ref int next, ref int exit, ref int resume, Exception? error, ref string root, ref bool result, string path)
        {
            bool value = false;
            exit = 11;
            return value;
        }

        /// <summary>
        /// Path.IsPathFullyQualified is true for "C:\x" but false for "C:x" or "\x"; a fully
        /// qualified path gives next 42 and anything else gives 43.
        /// </summary>
        private static string MountPointStepCheckQualified(ref int next, ref int exit, ref int resume, ref object? scratch, ref System.Text.StringBuilder buffer, ref string mountPoint, string path)
        {
            next = (Path.IsPathFullyQualified(path) ? 0 : 1) * 1 + 42;
            return default;
        }

        /// <summary>
        /// Allocates a fresh MAX_PATH-sized buffer for each call; success gives next 45 and failure
        /// gives 44. The buffer keeps the volume root that GetVolumePathName wrote, for example
        /// "C:\" for a path under "C:\".
        /// </summary>
        private static string MountPointStepQueryVolumePath(ref int next, ref int exit, ref int resume, ref object? scratch, ref System.Text.StringBuilder buffer, ref string mountPoint, string path)
        {
            buffer = new System.Text.StringBuilder(MAX_PATH);
            next = ((GetVolumePathName(path, buffer, (uint)buffer.Capacity)) ? 1 : 0) * 1 + 44;
            return default;
        }

        /// <summary>
        /// Returns the mount point stored by an earlier step; exit 0 makes this the final value.
        /// </summary>
        private static string MountPointStepReturn(ref int next, ref int exit, ref int resume, ref object? scratch, ref System.Text.StringBuilder buffer, ref string mountPoint, string path)
        {
            string result = mountPoint;
            exit = 0;
            return result;
        }

        /// <summary>
        /// Returns null so callers such as IdentifyStepResolveMountPoint can branch on a missing
        /// mount point.
        /// </summary>
        private static string MountPointStepReturnNull(ref int next, ref int exit, ref int resume, ref object? scratch, ref System.Text.StringBuilder buffer, ref string mountPoint, string path)
        {
            exit = 0;
            return default(string);
        }

        /// <summary>
        /// The buffer is sized by VolumeGuidBufferLength; success gives next 50 (return the text)
        /// and failure gives 49 (return null).
        /// </summary>
        private static string VolumeGuidStepQuery(ref int next, ref int exit, ref int resume, ref System.Text.StringBuilder buffer, string mountPoint)
        {
            buffer = new System.Text.StringBuilder(VolumeGuidBufferLength);
            next = ((GetVolumeNameForVolumeMountPoint(mountPoint, buffer, (uint)buffer.Capacity)) ? 1 : 0) * 1 + 49;
            return default;
        }

        /// <summary>
        /// Returns the text GetVolumeNameForVolumeMountPoint wrote; StringBuilder.ToString stops at
        /// the buffer's logical length, not at its capacity.
        /// </summary>
        private static string VolumeGuidStepReturnBuffer(ref int next, ref int exit, ref int resume, ref System.Text.StringBuilder buffer, string mountPoint)
        {
            string result = buffer.ToString();
            exit = 0;
            return result;
        }

        /// <summary>
        /// Returns null, which IdentifyStepResolveVolumeName turns into next 33.
        /// </summary>
        private static string VolumeGuidStepReturnNull(ref int next, ref int exit, ref int resume, ref System.Text.StringBuilder buffer, string mountPoint)
        {
            exit = 0;
            return default(string);
        }

        /// <summary>
        /// Queries deviceName as given; a zero return (failure) gives next 54, and any stored
        /// character count gives 55.
        /// </summary>
        private static bool PhysicalDiskStepQueryDevice(ref int next, ref int exit, ref int resume, ref string deviceName, ref object? scratch, ref System.Text.StringBuilder buffer, string volumeName)
        {
            buffer = new System.Text.StringBuilder(DosDeviceTargetBufferLength);
            next = ((QueryDosDevice(deviceName, buffer, (uint)buffer.Capacity) == 0) ? 0 : 1) * 1 + 54;
            return default;
        }

        /// <summary>
        /// Drops the first four characters of deviceName before querying again, so "ABCDname"
        /// becomes "name"; a deviceName shorter than four characters makes Substring throw
        /// ArgumentOutOfRangeException. The branch indices match PhysicalDiskStepQueryDevice.
        /// </summary>
        private static bool PhysicalDiskStepQueryTrimmedDevice(ref int next, ref int exit, ref int resume, ref string deviceName, ref object? scratch, ref System.Text.StringBuilder buffer, string volumeName)
        {
            deviceName = deviceName.Substring(4);
            buffer = new System.Text.StringBuilder(DosDeviceTargetBufferLength);
            next = ((QueryDosDevice(deviceName, buffer, (uint)buffer.Capacity) == 0) ? 0 : 1) * 1 + 54;
            return default;
        }

        /// <summary>
        /// Returns false (default bool) with exit 0.
        /// </summary>
        private static bool PhysicalDiskStepReturnFalse(ref int next, ref int exit, ref int resume, ref string deviceName, ref object? scratch, ref System.Text.StringBuilder buffer, string volumeName)
        {
            exit = 0;
            return default;
        }

        /// <summary>
        /// Both braces are found by their first occurrence; no '{' gives next 58, otherwise 57. For
        /// "ab{xy}c", openIndex is 2 and closeIndex is 5.
        /// </summary>
        private static string ExtractGuidStepFindBraces(ref int next, ref int exit, ref int resume, ref int openIndex, ref int closeIndex, string value)
        {
            openIndex = value.IndexOf('{');
            closeIndex = value.IndexOf('}');
            next = ((openIndex < 0) ? 1 : 0) * 1 + 57;
            return default;
        }

        /// <summary>
        /// Proceeds to extraction (59) only when the first '}' comes after the first '{'; a missing
        /// '}' leaves closeIndex at -1, which fails the test and gives 58.
        /// </summary>
        private static string ExtractGuidStepCheckOrder(ref int next, ref int exit, ref int resume, ref int openIndex, ref int closeIndex, string value)
        {
            next = ((closeIndex > openIndex) ? 1 : 0) * 1 + 58;
            return default;
        }

        /// <summary>
        /// Takes the text strictly between the braces: for "ab{xy}c", Substring(3, 5 - 2 - 1) is
        /// "xy". Adjacent braces "{}" give an empty string.
        /// </summary>
        private static string ExtractGuidStepReturnInner(ref int next, ref int exit, ref int resume, ref int openIndex, ref int closeIndex, string value)
        {
            string result = value.Substring(openIndex + 1, closeIndex - openIndex - 1);
            exit = 0;
            return result;
        }

        /// <summary>
        /// Returns string.Empty, which IdentifyStepExtractGuid treats as "no GUID" (next 37).
        /// </summary>
        private static string ExtractGuidStepReturnEmpty(ref int next, ref int exit, ref int resume, ref int openIndex, ref int closeIndex, string value)
        {
            string result = string.Empty;
            exit = 0;
            return result;
        }

        /// <summary>
        /// Both buffers are allocated at VolumeInformationBufferLength; the serial number,
        /// component length and flags land in the ref locals through out. Success gives next 61
        /// (the flag is multiplied by 0) and failure gives 62.
        /// </summary>
        private static void VolumeInformationStepQuery(ref int next, ref int exit, ref int resume, ref System.Text.StringBuilder labelBuffer, ref System.Text.StringBuilder fileSystemBuffer, ref uint serialNumber, ref uint maximumComponentLength, ref uint fileSystemFlags, ref object? scratch, string root, Dictionary<string, string?> details)
        {
            labelBuffer = new System.Text.StringBuilder(VolumeInformationBufferLength);
            fileSystemBuffer = new System.Text.StringBuilder(VolumeInformationBufferLength);
            next = ((GetVolumeInformation(root, labelBuffer, (uint)labelBuffer.Capacity, out serialNumber, out maximumComponentLength, out fileSystemFlags, fileSystemBuffer, (uint)fileSystemBuffer.Capacity)) ? 0 : 1) * 1 + 61;
        }

        /// <summary>
        /// Ends the capacity read with exit 0 and writes nothing to details itself.
        /// </summary>
        private static void ReadCapacityStepReturn(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref long size, Dictionary<string, string?> details, string root)
        {
            exit = 0;
        }

        /// <summary>
        /// Uses the extracted volume GUID as the unique identifier and continues at 69, the same
        /// index as WindowsMetadataStepUseEmptyId.
        /// </summary>
        private static LocalVolumeMetadata WindowsMetadataStepUseGuidAsId(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref string volumeGuid, ref string uniqueId, ref ManagementObject partition, ref LocalVolumeMetadata result, ref string deviceId, ref ulong? size, ref ulong sizeValue, ref string busType, ref uint? diskNumber, ref string? diskPartitionKind, ref string? diskLetter, ref Exception failure, Dictionary<string, string?> details, string driveLetter, string volumeRoot, string rootPath)
        {
            uniqueId = volumeGuid;
            next = 69;
            return default;
        }

        /// <summary>
        /// Leaves the unique identifier empty and rejoins the common path at 69.
        /// </summary>
        private static LocalVolumeMetadata WindowsMetadataStepUseEmptyId(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref string volumeGuid, ref string uniqueId, ref ManagementObject partition, ref LocalVolumeMetadata result, ref string deviceId, ref ulong? size, ref ulong sizeValue, ref string busType, ref uint? diskNumber, ref string? diskPartitionKind, ref string? diskLetter, ref Exception failure, Dictionary<string, string?> details, string driveLetter, string volumeRoot, string rootPath)
        {
            uniqueId = string.Empty;
            next = 69;
            return default;
        }

        /// <summary>
        /// A found partition object gives next 71, and null gives 70.
        /// </summary>
        private static LocalVolumeMetadata WindowsMetadataStepFindPartition(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref string volumeGuid, ref string uniqueId, ref ManagementObject partition, ref LocalVolumeMetadata result, ref string deviceId, ref ulong? size, ref ulong sizeValue, ref string busType, ref uint? diskNumber, ref string? diskPartitionKind, ref string? diskLetter, ref Exception failure, Dictionary<string, string?> details, string driveLetter, string volumeRoot, string rootPath)
        {
            partition = FindStoragePartition(driveLetter, volumeRoot);
            next = ((partition != null) ? 1 : 0) * 1 + 70;
            return default;
        }

        /// <summary>
        /// Builds metadata without disk-level fields: the second, fourth and sixth arguments are
        /// empty and only rootPath, deviceId, uniqueId and busType carry data. It then leaves with
        /// exit 4 and resumes at 75.
        /// </summary>
        private static LocalVolumeMetadata WindowsMetadataStepBuildWithoutDisk(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref string volumeGuid, ref string uniqueId, ref ManagementObject partition, ref LocalVolumeMetadata result, ref string deviceId, ref ulong? size, ref ulong sizeValue, ref string busType, ref uint? diskNumber, ref string? diskPartitionKind, ref string? diskLetter, ref Exception failure, Dictionary<string, string?> details, string driveLetter, string volumeRoot, string rootPath)
        {
            result = new LocalVolumeMetadata(rootPath, string.Empty, deviceId, string.Empty, uniqueId, string.Empty, busType);
            exit = 4;
            resume = 75;
            return default;
        }

        /// <summary>
        /// Requires diskNumber to have a value, because .Value on an empty uint? throws
        /// InvalidOperationException. The disk lookup returns a pair whose two parts fill the
        /// second and sixth constructor arguments; the fourth stays empty.
        /// </summary>
        private static LocalVolumeMetadata WindowsMetadataStepBuildWithDisk(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref string volumeGuid, ref string uniqueId, ref ManagementObject partition, ref LocalVolumeMetadata result, ref string deviceId, ref ulong? size, ref ulong sizeValue, ref string busType, ref uint? diskNumber, ref string? diskPartitionKind, ref string? diskLetter, ref Exception failure, Dictionary<string, string?> details, string driveLetter, string volumeRoot, string rootPath)
        {
            var (text, letter) = ReadStorageDiskMetadata(diskNumber.Value);
            diskPartitionKind = text;
            diskLetter = letter;
            result = new LocalVolumeMetadata(rootPath, diskPartitionKind, deviceId, string.Empty, uniqueId, diskLetter, busType);
            exit = 4;
            resume = 75;
            return default;
        }

        /// <summary>
        /// Falls back to EmptyWindowsStorageMetadata, which keeps only rootPath and uniqueId, then
        /// resumes at 75 like the other build steps.
        /// </summary>
        private static LocalVolumeMetadata WindowsMetadataStepBuildEmpty(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref string volumeGuid, ref string uniqueId, ref ManagementObject partition, ref LocalVolumeMetadata result, ref string deviceId, ref ulong? size, ref ulong sizeValue, ref string busType, ref uint? diskNumber, ref string? diskPartitionKind, ref string? diskLetter, ref Exception failure, Dictionary<string, string?> details, string driveLetter, string volumeRoot, string rootPath)
        {
            result = EmptyWindowsStorageMetadata(rootPath, uniqueId);
            exit = 4;
            resume = 75;
            return default;
        }

        /// <summary>
        /// Returns the metadata stored by one of the build steps and ends with exit 0.
        /// </summary>
        private static LocalVolumeMetadata WindowsMetadataStepReturn(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref string volumeGuid, ref string uniqueId, ref ManagementObject partition, ref LocalVolumeMetadata result, ref string deviceId, ref ulong? size, ref ulong sizeValue, ref string busType, ref uint? diskNumber, ref string? diskPartitionKind, ref string? diskLetter, ref Exception failure, Dictionary<string, string?> details, string driveLetter, string volumeRoot, string rootPath)
        {
            LocalVolumeMetadata value = result;
            exit = 0;
            return value;
        }

        /// <summary>
        /// All five fields other than rootPath and uniqueId are string.Empty, never null.
        /// </summary>
        private static LocalVolumeMetadata EmptyMetadataStep(ref int next, ref int exit, ref int resume, string rootPath, string uniqueId)
        {
            exit = 0;
            return new LocalVolumeMetadata(rootPath, string.Empty, string.Empty, string.Empty, uniqueId, string.Empty, string.Empty);
        }

        /// <summary>
        /// searcher must already be non-null here; Get() runs the WMI query, and its enumerator is
        /// kept in the ref local so the later disposal steps can release it.
        /// </summary>
        private static ManagementObject PartitionSearchStepQuery(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            enumerator = searcher.Get().GetEnumerator();
            next = 79;
            return default;
        }

        /// <summary>
        /// current is cast from the enumerator's item; a non-null filter gives next 81 and a null
        /// filter gives 1 * 2 + 81 = 83.
        /// </summary>
        private static ManagementObject PartitionSearchStepReadCurrent(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            current = (ManagementObject)enumerator.Current;
            next = ((filter != null) ? 0 : 1) * 2 + 81;
            return default;
        }

        /// <summary>
        /// Enters the loop at 85, the MoveNext test, so the first item is fetched before it is
        /// read.
        /// </summary>
        private static ManagementObject PartitionSearchStepJumpToLoop(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            next = 85;
            return default;
        }

        private static ManagementObject PartitionSearchStepMoveNext(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            // While MoveNext returns true, next is 86 - 6 = 80 and the loop reads another item;
            // when items run out, next is 86.
            next = (enumerator.MoveNext() ? 1 : 0) * -6 + 86;
            return default;
        }

        /// <summary>
        /// Disposes only an enumerator that exists: non-null gives next 88, and null skips to 89.
        /// </summary>
        private static ManagementObject PartitionSearchStepCheckEnumerator(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            next = ((enumerator != null) ? 0 : 1) * 1 + 88;
            return default;
        }

        /// <summary>
        /// Releases the WMI enumerator, then finishes this cleanup block with exit 3.
        /// </summary>
        private static ManagementObject PartitionSearchStepDisposeEnumerator(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            ((IDisposable)enumerator).Dispose();
            exit = 3;
            return default;
        }

        /// <summary>
        /// Ends a cleanup block with exit 3 when there is nothing to dispose.
        /// </summary>
        private static ManagementObject PartitionSearchStepEndFinally(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            exit = 3;
            return default;
        }

        /// <summary>
        /// Has the same effect as PartitionSearchStepEndFinally.
        /// </summary>
        private static ManagementObject PartitionSearchStepEndFinallyAlternate(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            exit = 3;
            return default;
        }

        /// <summary>
        /// No partition matched: leaves with exit 4 and resumes at 90 with result untouched.
        /// </summary>
        private static ManagementObject PartitionSearchStepLeaveNoMatch(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            exit = 4;
            resume = 90;
            return default;
        }

        /// <summary>
        /// A non-null searcher gives next 92 so it is disposed; null gives 93. This cleanup runs
        /// after the enumerator's, in the reverse order of creation.
        /// </summary>
        private static ManagementObject PartitionSearchStepCheckSearcher(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            next = ((searcher != null) ? 0 : 1) * 1 + 92;
            return default;
        }

        /// <summary>
        /// Releases the searcher and ends the cleanup with exit 3.
        /// </summary>
        private static ManagementObject PartitionSearchStepDisposeSearcher(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            ((IDisposable)searcher).Dispose();
            exit = 3;
            return default;
        }

        /// <summary>
        /// Keeps the current WMI object as the match and leaves with exit 4 and resume 94; the
        /// object is returned later by PartitionSearchStepReturn.
        /// </summary>
        private static ManagementObject PartitionSearchStepAcceptCurrent(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            result = current;
            exit = 4;
            resume = 94;
            return default;
        }

        /// <summary>
        /// Has the same effect as PartitionSearchStepAcceptCurrent, so both match paths resume at
        /// 94.
        /// </summary>
        private static ManagementObject PartitionSearchStepAcceptCurrentAlternate(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            result = current;
            exit = 4;
            resume = 94;
            return default;
        }

        /// <summary>
        /// Sets the result to null so the search reports no partition, then resumes at 94 like the
        /// match paths.
        /// </summary>
        private static ManagementObject PartitionSearchStepClearResult(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            result = null;
            exit = 4;
            resume = 94;
            return default;
        }

        /// <summary>
        /// Returns the matched partition or null, and the caller WindowsMetadataStepFindPartition
        /// branches on that.
        /// </summary>
        private static ManagementObject PartitionSearchStepReturn(ref int next, ref int exit, ref int resume, Exception? error, ref string filter, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject current, ref ManagementObject result, string driveLetter, string volumeRoot)
        {
            ManagementObject value = result;
            exit = 0;
            return value;
        }

        /// <summary>
        /// A path shorter than two characters cannot hold a drive letter and colon, so it gives
        /// next 97; anything longer gives 96.
        /// </summary>
        private static string DriveLetterStepCheckLength(ref int next, ref int exit, ref int resume, ref char letter, string path)
        {
            next = ((path.Length < 2) ? 1 : 0) * 1 + 96;
            return default;
        }

        /// <summary>
        /// "D:\x" has ':' at index 1 and gives next 98; "\\srv" does not and gives 97.
        /// </summary>
        private static string DriveLetterStepCheckColon(ref int next, ref int exit, ref int resume, ref char letter, string path)
        {
            next = ((path[1] == ':') ? 1 : 0) * 1 + 97;
            return default;
        }

        /// <summary>
        /// Returns the first character as written, without case change or letter validation, so
        /// "d:\" yields "d".
        /// </summary>
        private static string DriveLetterStepReturnLetter(ref int next, ref int exit, ref int resume, ref char letter, string path)
        {
            letter = path[0];
            exit = 0;
            return letter.ToString();
        }

        /// <summary>
        /// Returns null when the path has no drive-letter form.
        /// </summary>
        private static string? DriveLetterStepReturnNull(ref int next, ref int exit, ref int resume, ref char letter, string path)
        {
            exit = 0;
            return default(string);
        }

        /// <summary>
        /// Accepts any array type, including a string array from a WMI property; a non-array or
        /// null value gives next 100, and an array gives 101.
        /// </summary>
        private static bool PathListStepCheckArray(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            paths = value as Array;
            next = ((paths == null) ? 0 : 1) * 1 + 100;
            return default;
        }

        /// <summary>
        /// Both targets get the trailing suffix before the loop, so every comparison is between
        /// normalized forms; the loop starts at 102, the MoveNext test.
        /// </summary>
        private static bool PathListStepStart(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            normalizedPrimary = EnsureTrailingBackslash(primary);
            normalizedSecondary = EnsureTrailingBackslash(secondary);
            enumerator = paths.GetEnumerator();
            next = 102;
            return default;
        }

        private static bool PathListStepCompareFirst(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            // Convert.ToString turns a null element into an empty string, and the element is
            // normalized the same way as the targets. An element that differs from primary only in
            // letter case, or only by lacking the suffix, therefore matches and gives next 105;
            // otherwise next is 104.
            current = EnsureTrailingBackslash(Convert.ToString(enumerator.Current, CultureInfo.InvariantCulture) ?? string.Empty);
            next = (string.Equals(current, normalizedPrimary, StringComparison.OrdinalIgnoreCase) ? 1 : 0) * 1 + 104;
            return default;
        }

        private static bool PathListStepCompareSecond(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            // An element equal to the secondary target also leads to 105 (the match step); an
            // element matching neither gives 106 and the loop continues.
            next = ((!string.Equals(current, normalizedSecondary, StringComparison.OrdinalIgnoreCase)) ? 1 : 0) * 1 + 105;
            return default;
        }

        private static bool PathListStepJumpToLoop(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            // Enters the loop at the MoveNext test (index 106).
            next = 106;
            return default;
        }

        private static bool PathListStepMoveNext(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            // While elements remain, next is 107 - 4 = 103, which reads the next element; when
            // they run out, next is 107 and cleanup begins.
            next = (enumerator.MoveNext() ? 1 : 0) * -4 + 107;
            return default;
        }

        private static bool PathListStepCheckDisposable(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            // An array enumerator is disposed only when it implements IDisposable: a non-null cast
            // gives next 109, and null skips to 110.
            disposable = enumerator as IDisposable;
            next = ((disposable != null) ? 0 : 1) * 1 + 109;
            return default;
        }

        private static bool PathListStepDispose(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            // Disposes the enumerator and ends the cleanup block with exit 4.
            disposable.Dispose();
            exit = 4;
            return default;
        }

        private static bool PathListStepEndFinally(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            // Ends the cleanup block with exit 4 when nothing needs disposing.
            exit = 4;
            return default;
        }

        /// <summary>
        /// No element matched: found keeps its prior value, and the run leaves with exit 3 and
        /// resumes at 111.
        /// </summary>
        private static bool PathListStepLeaveNotFound(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            exit = 3;
            resume = 111;
            return default;
        }

        /// <summary>
        /// Records a match and leaves the loop at once with exit 3 and resume 112, so the remaining
        /// elements are not compared.
        /// </summary>
        private static bool PathListStepMarkFound(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            found = true;
            exit = 3;
            resume = 112;
            return default;
        }

        /// <summary>
        /// Returns true only when PathListStepMarkFound ran during this call.
        /// </summary>
        private static bool PathListStepReturn(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            bool result = found;
            exit = 0;
            return result;
        }

        /// <summary>
        /// Returns false, for example when value was not an array.
        /// </summary>
        private static bool PathListStepReturnFalse(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            bool result = false;
            exit = 0;
            return result;
        }

        /// <summary>
        /// Has the same outcome as PathListStepReturnFalse.
        /// </summary>
        private static bool PathListStepReturnFalseAlternate(ref int next, ref int exit, ref int resume, Exception? error, ref Array paths, ref string normalizedPrimary, ref string normalizedSecondary, ref System.Collections.IEnumerator enumerator, ref string? current, ref bool found, ref IDisposable disposable, object? value, string? primary, string? secondary)
        {
            bool result = false;
            exit = 0;
            return result;
        }

        /// <summary>
        /// The two-character prefix is formed by exclusive-or of constant pairs and kept in
        /// scratch. The comparison is ordinal, so it is case-sensitive. A match gives next 14,
        /// otherwise 13.
        /// </summary>
        private static bool UncStepCheckPrefix(ref int next, ref int exit, ref int resume, ref object? scratch, string path)
        {
            char[] prefix = new char[2] { (char)(161u ^ 0xFDu), (char)(48u ^ 0x6Cu) };
            scratch = prefix;
            next = ((path.StartsWith(new string(prefix), StringComparison.Ordinal)) ? 1 : 0) * 1 + 13;
            return default;
        }

        /// <summary>
        /// Reports the path as UNC with exit 0.
        /// </summary>
        private static bool UncStepReturnTrue(ref int next, ref int exit, ref int resume, ref object? scratch, string path)
        {
            bool result = true;
            exit = 0;
            return result;
        }

        /// <summary>
        /// The one-character suffix is built at run time and compared ordinally; a path already
        /// ending with it gives next 115 (unchanged), otherwise 114 (append).
        /// </summary>
        private static string TrailingBackslashStepCheckEnd(ref int next, ref int exit, ref int resume, ref object? scratch, string path)
        {
            char[] suffix = new char[1] { (char)(243u ^ 0xAFu) };
            scratch = suffix;
            next = ((path.EndsWith(new string(suffix), StringComparison.Ordinal)) ? 1 : 0) * 1 + 114;
            return default;
        }

        /// <summary>
        /// Rebuilds the same one-character suffix and appends it, so a path of length n comes back
        /// with length n + 1; an empty path becomes just the suffix.
        /// </summary>
        private static string TrailingBackslashStepAppend(ref int next, ref int exit, ref int resume, ref object? scratch, string path)
        {
            char[] suffix = new char[1] { (char)(201u ^ 0x95u) };
            scratch = suffix;
            string result = path + new string(suffix);
            exit = 0;
            return result;
        }

        /// <summary>
        /// Returns the path unchanged because it already ends with the suffix.
        /// </summary>
        private static string TrailingBackslashStepReturnPath(ref int next, ref int exit, ref int resume, ref object? scratch, string path)
        {
            string value = path;
            exit = 0;
            return value;
        }

        /// <summary>
        /// Runs the disk query through a searcher set up earlier and keeps the enumerator for
        /// cleanup; next 118 then jumps into the loop.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepQuery(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            enumerator = searcher.Get().GetEnumerator();
            next = 118;
            return default;
        }

        /// <summary>
        /// Enters the loop at index 120, the MoveNext test.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepJumpToLoop(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            next = 120;
            return default;
        }

        /// <summary>
        /// While items remain, next is 121 - 2 = 119 to read the item; when none remain, next is
        /// 121.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepMoveNext(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            next = (enumerator.MoveNext() ? 1 : 0) * -2 + 121;
            return default;
        }

        /// <summary>
        /// A non-null enumerator gives next 123 so it is disposed; null goes to 124.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepCheckEnumerator(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            next = ((enumerator != null) ? 0 : 1) * 1 + 123;
            return default;
        }

        /// <summary>
        /// In this method family, exit 4 ends a cleanup block and exit 3 leaves with a resume
        /// index; the partition search uses the reverse pairing.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepDisposeEnumerator(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            ((IDisposable)enumerator).Dispose();
            exit = 4;
            return default;
        }

        /// <summary>
        /// Ends a cleanup block with exit 4 when there is nothing to dispose.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepEndFinally(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            exit = 4;
            return default;
        }

        /// <summary>
        /// Has the same effect as DiskMetadataStepEndFinally.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepEndFinallyAlternate(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            exit = 4;
            return default;
        }

        /// <summary>
        /// Leaves with the collected pair and resumes at 125, where DiskMetadataStepReturn hands it
        /// back.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepLeaveWithResult(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            exit = 3;
            resume = 125;
            return default;
        }

        /// <summary>
        /// The searcher is disposed after the enumerator: non-null gives next 127, null gives 128.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepCheckSearcher(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            next = ((searcher != null) ? 0 : 1) * 1 + 127;
            return default;
        }

        /// <summary>
        /// Releases the searcher and ends the cleanup with exit 4.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepDisposeSearcher(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            ((IDisposable)searcher).Dispose();
            exit = 4;
            return default;
        }

        /// <summary>
        /// Leaves on a failure with exit 3 and resumes at 129; the error parameter is not inspected
        /// here.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepLeaveOnError(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            exit = 3;
            resume = 129;
            return default;
        }

        /// <summary>
        /// Leaves without a result and resumes at 131 so an empty pair is returned.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepLeaveEmpty(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            exit = 3;
            resume = 131;
            return default;
        }

        /// <summary>
        /// Has the same effect as DiskMetadataStepLeaveEmpty.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepLeaveEmptyAlternate(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            exit = 3;
            resume = 131;
            return default;
        }

        /// <summary>
        /// Returns the pair collected during the loop.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepReturn(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            (string PartitionKind, string Letter) value = result;
            exit = 0;
            return value;
        }

        /// <summary>
        /// Both parts are string.Empty, so WindowsMetadataStepBuildWithDisk never receives null
        /// parts from this path.
        /// </summary>
        private static (string PartitionKind, string Letter) DiskMetadataStepReturnEmpty(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? query, ref string? partitionKind, ref string? letter, ref (string PartitionKind, string Letter) result, ref uint diskNumber)
        {
            (string PartitionKind, string Letter) value = ValueTuple.Create(string.Empty, string.Empty);
            exit = 0;
            return value;
        }

        /// <summary>
        /// Runs the disk text query through an existing searcher and keeps the enumerator for
        /// cleanup; next 135 then enters the loop.
        /// </summary>
        private static string DiskTextStepQuery(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            enumerator = searcher.Get().GetEnumerator();
            next = 135;
            return default;
        }

        /// <summary>
        /// Enters the loop at 138, the MoveNext test.
        /// </summary>
        private static string DiskTextStepJumpToLoop(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            next = 138;
            return default;
        }

        /// <summary>
        /// While items remain, next is 139 - 3 = 136 to examine the item; when none remain, next is
        /// 139.
        /// </summary>
        private static string DiskTextStepMoveNext(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            next = (enumerator.MoveNext() ? 1 : 0) * -3 + 139;
            return default;
        }

        /// <summary>
        /// A non-null enumerator gives next 141 so it is disposed; null gives 142.
        /// </summary>
        private static string DiskTextStepCheckEnumerator(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            next = ((enumerator != null) ? 0 : 1) * 1 + 141;
            return default;
        }

        /// <summary>
        /// Disposes the enumerator; in this family exit 4 ends cleanup and exit 5 leaves with a
        /// resume index.
        /// </summary>
        private static string DiskTextStepDisposeEnumerator(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            ((IDisposable)enumerator).Dispose();
            exit = 4;
            return default;
        }

        /// <summary>
        /// Ends cleanup with exit 4 when nothing needs disposing.
        /// </summary>
        private static string DiskTextStepEndFinally(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            exit = 4;
            return default;
        }

        /// <summary>
        /// Has the same effect as DiskTextStepEndFinally.
        /// </summary>
        private static string DiskTextStepEndFinallyAlternate(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            exit = 4;
            return default;
        }

        /// <summary>
        /// Leaves after an error with exit 5 and resumes at 143, without reading error.
        /// </summary>
        private static string DiskTextStepLeaveOnError(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            exit = 5;
            resume = 143;
            return default;
        }

        /// <summary>
        /// The searcher is disposed after the enumerator: non-null gives next 145, null gives 146.
        /// </summary>
        private static string DiskTextStepCheckSearcher(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            next = ((searcher != null) ? 0 : 1) * 1 + 145;
            return default;
        }

        /// <summary>
        /// Releases the searcher and ends the cleanup with exit 4.
        /// </summary>
        private static string DiskTextStepDisposeSearcher(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            ((IDisposable)searcher).Dispose();
            exit = 4;
            return default;
        }

        /// <summary>
        /// Leaves without a candidate and resumes at 147, which leads to an empty string.
        /// </summary>
        private static string DiskTextStepLeaveEmpty(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            exit = 5;
            resume = 147;
            return default;
        }

        /// <summary>
        /// Leaves when no item produced a usable candidate and resumes at 149.
        /// </summary>
        private static string DiskTextStepLeaveNoMatch(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            exit = 5;
            resume = 149;
            return default;
        }

        /// <summary>
        /// Has the same effect as DiskTextStepLeaveNoMatch.
        /// </summary>
        private static string DiskTextStepLeaveNoMatchAlternate(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            exit = 5;
            resume = 149;
            return default;
        }

        /// <summary>
        /// Keeps the current candidate as the result and leaves at once with resume 150, so later
        /// items are not examined.
        /// </summary>
        private static string DiskTextStepAcceptCandidate(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            result = candidate;
            exit = 5;
            resume = 150;
            return default;
        }

        /// <summary>
        /// Returns the accepted candidate; result is nullable, so null passes through if no
        /// candidate was stored.
        /// </summary>
        private static string DiskTextStepReturn(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            string? value = result;
            exit = 0;
            return value;
        }

        /// <summary>
        /// Returns string.Empty rather than null.
        /// </summary>
        private static string DiskTextStepReturnEmpty(ref int next, ref int exit, ref int resume, Exception? error, ref object? scratch, ref ManagementObjectSearcher? searcher, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref string? candidate, ref string? result, ref uint diskNumber)
        {
            string value = string.Empty;
            exit = 0;
            return value;
        }

        /// <summary>
        /// A null value gives next 152 (no conversion); any other value gives 153.
        /// </summary>
        private static string PartitionStyleStepCheckValue(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            next = ((value == null) ? 0 : 1) * 1 + 152;
            return default;
        }

        /// <summary>
        /// Jumps to index 154, where the numeric style is read.
        /// </summary>
        private static string PartitionStyleStepJumpToConvert(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            next = 154;
            return default;
        }

        /// <summary>
        /// Convert.ToUInt16 throws OverflowException for values outside 0 to 65535 and
        /// FormatException for non-numeric text. A style of 1 gives next 157; anything else gives
        /// 155.
        /// </summary>
        private static string PartitionStyleStepCheckFirstStyle(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            style = Convert.ToUInt16(value, CultureInfo.InvariantCulture);
            next = ((style == 1) ? 1 : 0) * 2 + 155;
            return default;
        }

        /// <summary>
        /// A style of 2 gives next 158; any other style gives 156.
        /// </summary>
        private static string PartitionStyleStepCheckSecondStyle(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            next = ((style == 2) ? 1 : 0) * 2 + 156;
            return default;
        }

        /// <summary>
        /// Sends an unrecognized style to index 159.
        /// </summary>
        private static string PartitionStyleStepJumpToLabel(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            next = 159;
            return default;
        }

        /// <summary>
        /// Builds a three-character label from exclusive-or constant pairs, keeps it in scratch and
        /// label, and continues at 160.
        /// </summary>
        private static string PartitionStyleStepBuildLabel(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            char[] chars = new char[3] { (char)(183u ^ 0xFAu), (char)(150u ^ 0xD4u), (char)(140u ^ 0xDEu) };
            scratch = chars;
            label = new string(chars);
            next = 160;
            return default;
        }

        /// <summary>
        /// Uses the raw value's invariant-culture text as the result, with null mapped to the empty
        /// string, and resumes at 162.
        /// </summary>
        private static string PartitionStyleStepConvertValue(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            result = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            exit = 3;
            resume = 162;
            return default;
        }

        /// <summary>
        /// Clears both label and result so the method returns an empty string.
        /// </summary>
        private static string PartitionStyleStepUseEmpty(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            label = (result = string.Empty);
            exit = 3;
            resume = 162;
            return default;
        }

        /// <summary>
        /// Returns the label built in PartitionStyleStepBuildLabel as the result.
        /// </summary>
        private static string PartitionStyleStepUseLabel(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            result = label;
            exit = 3;
            resume = 162;
            return default;
        }

        /// <summary>
        /// Returns the text chosen by one of the three leave steps that resume at 162.
        /// </summary>
        private static string PartitionStyleStepReturn(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            string? text = result;
            exit = 0;
            return text;
        }

        /// <summary>
        /// Returns string.Empty.
        /// </summary>
        private static string PartitionStyleStepReturnEmpty(ref int next, ref int exit, ref int resume, Exception? error, ref ushort style, ref object? scratch, ref string? label, ref string? result, object? value)
        {
            string? text = string.Empty;
            exit = 0;
            return text;
        }

        /// <summary>
        /// A missing (null) property value gives next 165, which returns null; a present value
        /// gives 166, which converts it.
        /// </summary>
        private static uint? UInt32StepReadProperty(ref int next, ref int exit, ref int resume, ref object? raw, ref uint? result, ManagementBaseObject source, string propertyName)
        {
            raw = source[propertyName];
            next = ((raw != null) ? 1 : 0) * 1 + 165;
            return default;
        }

        /// <summary>
        /// Converts the raw value directly; for example a boxed 3 becomes 3, while a negative
        /// number throws OverflowException. This path returns the value without writing result.
        /// </summary>
        private static uint? UInt32StepConvert(ref int next, ref int exit, ref int resume, ref object? raw, ref uint? result, ManagementBaseObject source, string propertyName)
        {
            uint? value = Convert.ToUInt32(raw, CultureInfo.InvariantCulture);
            exit = 0;
            return value;
        }

        /// <summary>
        /// Sets result to null and returns it, so absent WMI values stay distinguishable from 0.
        /// </summary>
        private static uint? UInt32StepReturnNull(ref int next, ref int exit, ref int resume, ref object? raw, ref uint? result, ManagementBaseObject source, string propertyName)
        {
            result = default(uint?);
            uint? value = result;
            exit = 0;
            return value;
        }

        /// <summary>
        /// Same flow as the 32-bit reader: null goes to 168 and returns null, and a present value
        /// goes to 169 for conversion.
        /// </summary>
        private static ulong? UInt64StepReadProperty(ref int next, ref int exit, ref int resume, ref object? raw, ref ulong? result, ManagementBaseObject source, string propertyName)
        {
            raw = source[propertyName];
            next = ((raw != null) ? 1 : 0) * 1 + 168;
            return default;
        }

        /// <summary>
        /// Converts to a 64-bit unsigned value; negative numbers throw OverflowException.
        /// </summary>
        private static ulong? UInt64StepConvert(ref int next, ref int exit, ref int resume, ref object? raw, ref ulong? result, ManagementBaseObject source, string propertyName)
        {
            ulong? value = Convert.ToUInt64(raw, CultureInfo.InvariantCulture);
            exit = 0;
            return value;
        }

        /// <summary>
        /// Returns null for an absent property instead of 0.
        /// </summary>
        private static ulong? UInt64StepReturnNull(ref int next, ref int exit, ref int resume, ref object? raw, ref ulong? result, ManagementBaseObject source, string propertyName)
        {
            result = default(ulong?);
            ulong? value = result;
            exit = 0;
            return value;
        }

        /// <summary>
        /// Returns the property text trimmed, for example " abc " becomes "abc", and substitutes
        /// string.Empty for null, so callers never receive null.
        /// </summary>
        private static string? ReadStringStep(ref int next, ref int exit, ref int resume, ManagementBaseObject source, string propertyName)
        {
            string result = Convert.ToString(source[propertyName], CultureInfo.InvariantCulture)?.Trim();
            if (result == null)
            {
                result = string.Empty;
            }
            exit = 0;
            return result;
        }

        /// <summary>
        /// A null, empty or whitespace-only device ID gives next 18; otherwise next is 17.
        /// </summary>
        private static string DeviceIdStepCheckEmpty(ref int next, ref int exit, ref int resume, ref object? scratch, ref int separatorIndex, ref string segment, ref int ampersandIndex, string deviceId)
        {
            next = (string.IsNullOrWhiteSpace(deviceId) ? 1 : 0) * 1 + 17;
            return default;
        }

        /// <summary>
        /// Uses the last backslash so only the final path segment is kept; no separator gives next
        /// 21, and a found separator gives 20.
        /// </summary>
        private static string DeviceIdStepFindSeparator(ref int next, ref int exit, ref int resume, ref object? scratch, ref int separatorIndex, ref string segment, ref int ampersandIndex, string deviceId)
        {
            separatorIndex = deviceId.LastIndexOf('\\');
            next = ((separatorIndex < 0) ? 1 : 0) * 1 + 20;
            return default;
        }

        /// <summary>
        /// A separator in the last position leaves no tail, giving next 21; otherwise next is 22.
        /// </summary>
        private static string DeviceIdStepCheckTail(ref int next, ref int exit, ref int resume, ref object? scratch, ref int separatorIndex, ref string segment, ref int ampersandIndex, string deviceId)
        {
            next = ((separatorIndex + 1 < deviceId.Length) ? 1 : 0) * 1 + 21;
            return default;
        }

        /// <summary>
        /// For "A\B\XYZ&amp;01" the tail is "XYZ&amp;01" and '&amp;' is at 3, so next is 23 (cut).
        /// An '&amp;' at position 0, or no '&amp;', gives 24 and the whole tail is kept.
        /// </summary>
        private static string DeviceIdStepTakeTail(ref int next, ref int exit, ref int resume, ref object? scratch, ref int separatorIndex, ref string segment, ref int ampersandIndex, string deviceId)
        {
            segment = deviceId.Substring(separatorIndex + 1);
            ampersandIndex = segment.IndexOf('&');
            next = ((ampersandIndex > 0) ? 0 : 1) * 1 + 23;
            return default;
        }

        /// <summary>
        /// Keeps the text before the first '&amp;': "XYZ&amp;01" becomes "XYZ", then it is trimmed.
        /// </summary>
        private static string? DeviceIdStepCutAtAmpersand(ref int next, ref int exit, ref int resume, ref object? scratch, ref int separatorIndex, ref string segment, ref int ampersandIndex, string deviceId)
        {
            segment = segment.Substring(0, ampersandIndex);
            string result = segment.Trim();
            exit = 0;
            return result;
        }

        /// <summary>
        /// Returns the trimmed tail unchanged, for example "&amp;01" when '&amp;' is its first
        /// character.
        /// </summary>
        private static string DeviceIdStepReturnSegment(ref int next, ref int exit, ref int resume, ref object? scratch, ref int separatorIndex, ref string segment, ref int ampersandIndex, string deviceId)
        {
            string result = segment.Trim();
            exit = 0;
            return result;
        }

        /// <summary>
        /// Returns string.Empty for a blank device ID or one with no usable tail.
        /// </summary>
        private static string? DeviceIdStepReturnEmpty(ref int next, ref int exit, ref int resume, ref object? scratch, ref int separatorIndex, ref string segment, ref int ampersandIndex, string deviceId)
        {
            string result = string.Empty;
            exit = 0;
            return result;
        }

        /// <summary>
        /// Has the same outcome as DeviceIdStepReturnEmpty.
        /// </summary>
        private static string? DeviceIdStepReturnEmptyAlternate(ref int next, ref int exit, ref int resume, ref object? scratch, ref int separatorIndex, ref string segment, ref int ampersandIndex, string deviceId)
        {
            string result = string.Empty;
            exit = 0;
            return result;
        }
    }
}
