/*
 * Decides whether a macOS mount source is a local SMB share on loopback port 22000. The file
 * system type must be "smbfs" in any case; the device name is then parsed as
 * "//user@host:port/share" into a host and an optional port. The host must be a loopback IP
 * address or "localhost".
 */
using System.Net;
using System.Net.Sockets;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

internal static class LucidLinkMacMounts
{
    private const int LucidLink3LocalSmbPort = 22_000;

    public static bool IsLucidLink3LocalSmbMount(string fileSystemType, string deviceName)
    {
        if (!string.Equals(fileSystemType, "smbfs", StringComparison.OrdinalIgnoreCase))
            return false;

        if (!TryParseMacSmbAuthority(deviceName, out var host, out var port))
            return false;

        // A device name without a port leaves port null, so it fails this check.
        return IsLoopbackHost(host) && port == LucidLink3LocalSmbPort;
    }

    private static bool TryParseMacSmbAuthority(string? deviceName, out string host, out int? port)
    {
        host = string.Empty;
        port = null;

        if (string.IsNullOrWhiteSpace(deviceName))
            return false;

        if (!deviceName.StartsWith("//", StringComparison.Ordinal))
            return false;

        var remainder = deviceName[2..];
        var slashIndex = remainder.IndexOf('/');
        var authority = slashIndex < 0 ? remainder : remainder[..slashIndex];
        var atIndex = authority.LastIndexOf('@');
        if (atIndex >= 0 && atIndex < authority.Length - 1)
            authority = authority[(atIndex + 1)..];

        // "[::1]:22000" gives host "::1" and port 22000; "[]" or a missing ']' makes closeIndex at
        // most 1 and fails.
        if (authority.StartsWith("[", StringComparison.Ordinal))
        {
            var closeIndex = authority.IndexOf(']');
            if (closeIndex <= 1)
                return false;

            host = authority[1..closeIndex];
            // If anything other than ':' follows ']', the port stays null.
            if (closeIndex + 1 < authority.Length && authority[closeIndex + 1] == ':')
                port = ParsePort(authority[(closeIndex + 2)..]);

            return !string.IsNullOrWhiteSpace(host);
        }

        var colonIndex = authority.LastIndexOf(':');
        // This branch takes only one colon, so an unbracketed IPv6 host such as "::1" falls
        // through and is used whole as the host.
        if (colonIndex > 0 && colonIndex < authority.Length - 1 && authority.IndexOf(':') == colonIndex)
        {
            host = authority[..colonIndex];
            port = ParsePort(authority[(colonIndex + 1)..]);
            return !string.IsNullOrWhiteSpace(host);
        }

        host = authority;
        return !string.IsNullOrWhiteSpace(host);
    }

    private static bool IsLoopbackHost(string? host)
    {
        if (string.IsNullOrWhiteSpace(host))
            return false;

        if (IPAddress.TryParse(host, out var address))
            return IPAddress.IsLoopback(address);

        // Trailing dots and spaces are removed, so "localhost." also matches.
        return string.Equals(host.Trim('.').Trim(), "localhost", StringComparison.OrdinalIgnoreCase);
    }

    private static int? ParsePort(string value)
    {
        // Text that is not a number gives null instead of an exception.
        return int.TryParse(value, out var port) ? port : null;
    }
}
