/*
 * Reads the mount that holds a path's directory on macOS by calling libc statfs, then turns the
 * fixed-size, NUL-terminated name buffers of the marshalled result into strings.
 * GetNetworkVolumeState runs only on macOS: it feeds the file system type and device name from
 * TryGetMount to LucidLinkMacMounts, and a match yields Confirmed evidence tagged with the mount
 * path. The other evidence queries always return null here.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

internal sealed class DefaultLucidLinkMacEvidence : ILucidLinkOsEvidence
{
    /// <summary>
    /// These sizes fix the lengths of the byte arrays in StatFs; they must match the native layout,
    /// or every field after them is read at the wrong offset.
    /// </summary>
    private const int MAXPATHLEN = 1024;
    private const int MFSTYPENAMELEN = 16;

    [DllImport("libc", EntryPoint = "statfs", SetLastError = true)]
	private static extern int statfs(string path, out StatFs buf);

    public bool TryGetMount(string path, out string? mountPath, out string? deviceName, out string? fileSystemType)
    {
        // The outputs start empty, so a false return leaves empty strings rather than null.
        mountPath = string.Empty;
        deviceName = string.Empty;
        fileSystemType = string.Empty;

        // statfs runs on the directory part, not on the path itself; a root such as "/" has no
        // directory part, so it returns false.
        var directory = Path.GetDirectoryName(path);

        if (string.IsNullOrEmpty(directory))
            return false;

        // A nonzero result means statfs failed, and the struct contents are not used.
        if (statfs(directory, out var stat) != 0)
            return false;

        mountPath = BytesToString(stat.f_mntonname);
        deviceName = BytesToString(stat.f_mntfromname);
        fileSystemType = BytesToString(stat.f_fstypename);
        return !string.IsNullOrWhiteSpace(mountPath);
    }

    public LucidLinkOsEvidence? GetPowerState(string mountPath) => null;

    public LucidLinkOsEvidence? GetOfflineState(string mountPath) => null;

    public LucidLinkOsEvidence? GetKxFsState(string mountPath) => null;

    public LucidLinkOsEvidence? GetMountControlState(string mountPath) => null;

    /// <summary>
    /// A path yields Confirmed evidence only on a mount whose file system type and device name are
    /// those of LucidLink 3's local SMB mount.
    /// </summary>
    public LucidLinkOsEvidence? GetNetworkVolumeState(string path)
    {
        if (!OperatingSystem.IsMacOS())
            return null;

        if (!TryGetMount(path, out var mountPath, out var deviceName, out var fileSystemType))
            return null;

        // TryGetMount assigns a string to every output on each return path, so these values are
        // non-null here.
        if (!LucidLinkMacMounts.IsLucidLink3LocalSmbMount(fileSystemType!, deviceName!))
            return null;

        return new LucidLinkOsEvidence(
            mountPath!,
            "mount source metadata matched",
            LucidLinkOsEvidenceConfidence.Confirmed);
    }

    private static string BytesToString(byte[] bytes)
    {
        // Each name ends at the first NUL byte, for example {'s','m','b','f','s',0,...} gives
        // "smbfs"; with no NUL the whole buffer is decoded.
        var length = Array.IndexOf(bytes, (byte)0);
        if (length < 0)
            length = bytes.Length;

        return Encoding.UTF8.GetString(bytes, 0, length);
    }

    /// <summary>
    /// Field order and array sizes mirror the native statfs layout, so reordering or resizing any
    /// field shifts the name buffers.
    /// </summary>
    private struct StatFs
    {
		public uint f_bsize;
		public int f_iosize;
		public ulong f_blocks;
		public ulong f_bfree;
		public ulong f_bavail;
		public ulong f_files;
		public ulong f_ffree;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public int[] f_fsid;

		public uint f_owner;
		public uint f_type;
		public uint f_flags;
		public uint f_fssubtype;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = MFSTYPENAMELEN)]
        public byte[] f_fstypename;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAXPATHLEN)]
        public byte[] f_mntonname;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = MAXPATHLEN)]
        public byte[] f_mntfromname;

        public uint f_flags_ext;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public uint[] f_reserved;
    }
}
