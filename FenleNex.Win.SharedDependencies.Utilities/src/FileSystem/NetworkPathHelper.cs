/*
 * Maps, unmaps and inspects network drive letters through the Windows networking API in mpr.dll,
 * and adds helpers for server names, reachability and free drive letters. MapNetworkDrive checks
 * IsDriveMapped and, for an occupied letter, calls DisconnectNetworkDrive before adding the
 * connection. IsServerReachable reduces a path to a host with GetServerName and then pings that
 * host. The mapping calls report failure as Win32 error codes, while the query helpers report it
 * as an empty string, null or false.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace FenleNex.Win.SharedDependencies.Utilities.FileSystem;

public static class NetworkPathHelper
{
    private enum ResourceScope
    {
        RESOURCE_CONNECTED = 0x00000001,
        RESOURCE_GLOBALNET = 0x00000002,
        RESOURCE_REMEMBERED = 0x00000003,
        RESOURCE_RECENT = 0x00000004,
        RESOURCE_CONTEXT = 0x00000005
    }

    private enum ResourceType
    {
        RESOURCETYPE_ANY = 0x00000000,
        RESOURCETYPE_DISK = 0x00000001,
        RESOURCETYPE_PRINT = 0x00000002,
        RESOURCETYPE_RESERVED = 0x00000003
    }

    private enum ResourceDisplayType
    {
        RESOURCEDISPLAYTYPE_GENERIC = 0x00000000,
        RESOURCEDISPLAYTYPE_DOMAIN = 0x00000001,
        RESOURCEDISPLAYTYPE_SERVER = 0x00000002,
        RESOURCEDISPLAYTYPE_SHARE = 0x00000003,
        RESOURCEDISPLAYTYPE_FILE = 0x00000004,
        RESOURCEDISPLAYTYPE_GROUP = 0x00000005,
        RESOURCEDISPLAYTYPE_NETWORK = 0x00000006,
        RESOURCEDISPLAYTYPE_ROOT = 0x00000007,
        RESOURCEDISPLAYTYPE_SHAREADMIN = 0x00000008,
        RESOURCEDISPLAYTYPE_DIRECTORY = 0x00000009,
        RESOURCEDISPLAYTYPE_TREE = 0x0000000A,
        RESOURCEDISPLAYTYPE_NDSCONTAINER = 0x0000000B
    }

    private enum ResourceUsage
    {
        RESOURCEUSAGE_CONNECTABLE = 0x00000001,
        RESOURCEUSAGE_CONTAINER = 0x00000002,
        RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
        RESOURCEUSAGE_SIBLING = 0x00000008,
        RESOURCEUSAGE_ATTACHED = 0x00000010
    }

    /// <summary>
    /// Passed by ref to WNetAddConnection2, so the field order must stay that of the native
    /// structure. Only the resource type and the local and remote names are set here; the other
    /// fields stay zero or null.
    /// </summary>
    private struct NETRESOURCE
    {
        public ResourceScope ResourceScope;
        public ResourceType ResourceType;
        public ResourceDisplayType DisplayType;
        public ResourceUsage ResourceUsage;
        public string LocalName;
        public string RemoteName;
        public string Comments;
        public string Provider;
    }

    /// <summary>
    /// Declared without a CharSet, so strings here and in NETRESOURCE marshal as ANSI, unlike the
    /// Unicode WNetGetConnection below.
    /// </summary>
    [DllImport("mpr.dll")]
    private static extern int WNetAddConnection2(
        ref NETRESOURCE oNetworkResource,
        string sPassword,
        string sUserName,
        int iFlags
    );

    [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int WNetGetConnection(
        [MarshalAs(UnmanagedType.LPTStr)] string localName,
        [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName,
        ref int length
    );

    [DllImport("mpr.dll")]
    private static extern int WNetCancelConnection2(
        string sLocalName,
        uint iFlags,
        int iForce
    );

    /// <summary>
    /// driveLetter is expected in the "Z:" form, because IsDriveMapped appends a backslash to match
    /// "Z:\". A trailing backslash is trimmed from the share, so "\\srv\share\" becomes
    /// "\\srv\share". Returns the error code of the mapping, 0 when it succeeded.
    /// </summary>
    public static int MapNetworkDrive(string networkPath, string driveLetter)
    {
        networkPath = networkPath.TrimEnd('\\');

        NETRESOURCE resource = new NETRESOURCE();
        resource.ResourceType = ResourceType.RESOURCETYPE_DISK;
        resource.LocalName = driveLetter;
        resource.RemoteName = networkPath;

        // An occupied letter is force-disconnected before mapping, so the new share replaces
        // whatever was there; a letter the disconnect could not free makes the mapping fail.
        if (IsDriveMapped(driveLetter))
        {
            DisconnectNetworkDrive(driveLetter, true);
            return WNetAddConnection2(ref resource, null, null, 0);
        }
        else
        {
            return WNetAddConnection2(ref resource, null, null, 0);
        }
    }

    public static int DisconnectNetworkDrive(string driveLetter, bool force)
    {
        if (force)
        {
            // A nonzero force value cancels the connection even if files on it are still open; 0
            // makes the call fail in that case instead.
            return WNetCancelConnection2(driveLetter, 0u, 1);
        }

        return WNetCancelConnection2(driveLetter, 0u, 0);
    }

    public static bool IsDriveMapped(string driveLetter)
    {
        // Any logical drive counts, local or network, so "C:" returns true. The match is exact and
        // case-sensitive, so "z:" does not match Z:\.
        string[] drives = Environment.GetLogicalDrives();
        for (int index = 0; index < drives.Length; index++)
        {
            if (driveLetter + "\\" == drives[index])
            {
                return true;
            }
        }

        return false;
    }

    public static string GetUncPath(string driveLetter)
    {
        string uncPath;
        try
        {
            // A 512-character buffer, with length passed in characters; WNetGetConnection writes
            // the share into it, e.g. \\srv\share for a letter mapped to that share. Any nonzero
            // result, such as for a local or unmapped letter or a buffer that is too small, yields
            // an empty string, and so does an exception.
            StringBuilder remoteName = new StringBuilder(512);
            int length = remoteName.Capacity;
            int result = WNetGetConnection(driveLetter, remoteName, ref length);
            if (result != 0)
            {
                uncPath = string.Empty;
            }
            else
            {
                uncPath = remoteName.ToString();
            }
        }
        catch (Exception)
        {
            uncPath = string.Empty;
        }

        return uncPath;
    }

    public static string GetServerName(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        // UNC paths that the Uri parser accepts, such as \\srv\share, give their host directly;
        // other input falls through to splitting on backslashes.
        if (Uri.TryCreate(path, UriKind.Absolute, out Uri uri) && uri.IsUnc)
        {
            return uri.Host;
        }

        if (path.StartsWith("\\\\"))
        {
            string[] uncParts = path.TrimStart('\\').Split('\\');
            if (uncParts.Length != 0 && !string.IsNullOrEmpty(uncParts[0]))
            {
                return uncParts[0];
            }
        }
        else
        {
            // Without leading backslashes the first segment is taken, so srv\share gives srv.
            string[] parts = path.Split('\\');
            if (parts.Length != 0 && !string.IsNullOrEmpty(parts[0]))
            {
                return parts[0];
            }
        }

        return null;
    }

    public static bool IsServerReachable(string path, int timeout)
    {
        // A path with no server name leaves null here; Ping.Send then throws, and the catch turns
        // that into false.
        path = GetServerName(path);
        bool reachable;
        using (Ping ping = new Ping())
        {
            try
            {
                // timeout is in milliseconds, and any status other than Success, such as TimedOut,
                // counts as unreachable.
                reachable = ping.Send(path, timeout).Status == IPStatus.Success;
            }
            catch (Exception)
            {
                reachable = false;
            }
        }

        return reachable;
    }

    public static string GetAvailableDriveLetter()
    {
        // Candidates run from A: to Z:, minus the names of present drives with their backslash
        // removed (C:\ becomes C:), in alphabetical order; the result is null when all 26 are in
        // use.
        return Enumerable.Range('A', 26)
            .Select(letter => (char)letter + ":")
            .Except(DriveInfo.GetDrives().Select(drive => drive.Name.Replace("\\", string.Empty)))
            .FirstOrDefault();
    }

    public static string GetAvailableDriveLetter(char startLetter)
    {
        // The count covers startLetter through Z, so 'W' gives W:, X:, Y:, Z:. startLetter must be
        // an uppercase letter: one past 'Z' yields an empty range and null, while a lowercase
        // letter makes the count negative, which Enumerable.Range rejects by throwing.
        return Enumerable.Range(startLetter, 'Z' - startLetter + 1)
            .Select(letter => (char)letter + ":")
            .Except(DriveInfo.GetDrives().Select(drive => drive.Name.Replace("\\", string.Empty)))
            .FirstOrDefault();
    }
}
