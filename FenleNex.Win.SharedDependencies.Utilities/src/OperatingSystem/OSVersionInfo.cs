/*
 * Identifies the running Windows release by matching the process's reported OS version against a
 * fixed table. The static constructor fills the table before GetOSVersion first runs. GetOSVersion
 * reads the build number and lets SelectBuildBranch set branch to 2 for builds from 22000 up, or 3
 * below that. It then either looks up the single WIN11 entry or joins platform, major and minor
 * into a decimal key for the general lookup. Both lookup steps set status to 4.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace FenleNex.Win.SharedDependencies.Utilities.OperatingSystem;

public static class OSVersionInfo
{
    /// <summary>
    /// Keys are the platform number, major version and minor version written one after another as
    /// decimal digits, plus 22000 for WIN11 and -1 for UNKNOWN.
    /// </summary>
    private static Dictionary<int, OSVersion> KnownOSVersions;

    private static nint[] DispatchTable;

    /// <summary>
    /// Runs once before the first member access, so KnownOSVersions is filled before any lookup.
    /// </summary>
    static OSVersionInfo()
    {
        int branch = 0, status = 0, reserved = 0;
        InitializeKnownOSVersions(ref branch, ref status, ref reserved);
    }

    /// <summary>
    /// The Windows version this process runs on. Builds from 22000 up are WIN11; the others are
    /// looked up by the key platform, major, minor (Win32NT 10.0 gives 2100, WIN10). A system the
    /// table does not know, any non-Windows one included, gives NOT_SET.
    /// </summary>
    public static OSVersion GetOSVersion()
    {
        int branch = 0, status = 0, reserved = 0;
        var os = System.Environment.OSVersion;
        // Zero literal characters and three formatted holes, so the result is just the three
        // numbers with no separators.
        var message = new DefaultInterpolatedStringHandler(0, 3);
        var version = OSVersion.NOT_SET;
        var build = GetCurrentBuild(ref branch, ref status, ref reserved);
        SelectBuildBranch(ref branch, ref status, ref reserved, ref os, ref message, ref build, ref version);
        if (branch == 2)
            return LookUpWindows11(ref branch, ref status, ref reserved, ref os, ref message, ref build, ref version);

        // Win32NT is 2, so Windows 6.1 builds "2", "6" and "1", which parses to 261,
        // WIN7_WIN2008SERVER_R2.
        message.AppendFormatted((int)os.Platform);
        message.AppendFormatted(os.Version.Major);
        message.AppendFormatted(os.Version.Minor);
        build = int.Parse(message.ToStringAndClear());
        return LookUpVersion(ref branch, ref status, ref reserved, ref os, ref message, ref build, ref version);
    }

    private static OSVersion LookUpVersion(ref int branch, ref int status, ref int reserved, ref System.OperatingSystem os, ref DefaultInterpolatedStringHandler message, ref int build, ref OSVersion version)
    {
        version = OSVersion.NOT_SET;
        // On a missing key TryGetValue sets version to default(OSVersion), which is NOT_SET.
        KnownOSVersions.TryGetValue(build, out version);
        status = 4;
        return version;
    }

    private static OSVersion SelectBuildBranch(ref int branch, ref int status, ref int reserved, ref System.OperatingSystem os, ref DefaultInterpolatedStringHandler message, ref int build, ref OSVersion version)
    {
        // Build 22631 sets branch 2 (the Windows 11 path); build 19045 sets 3.
        branch = os.Version.Build < 22000 ? 3 : 2;
        return default;
    }

    private static void InitializeKnownOSVersions(ref int branch, ref int status, ref int reserved)
    {
        KnownOSVersions = new Dictionary<int, OSVersion>
        {
            { 0, OSVersion.WIN31 },
            { 140, OSVersion.WIN95 },
            { 1410, OSVersion.WIN98 },
            { 1490, OSVersion.WINME },
            { 2351, OSVersion.NT351 },
            { 240, OSVersion.NT40 },
            { 250, OSVersion.WIN2000 },
            { 251, OSVersion.WINXP },
            { 252, OSVersion.WIN2003 },
            { 260, OSVersion.VISTA_WIN2008SERVER },
            { 261, OSVersion.WIN7_WIN2008SERVER_R2 },
            { 262, OSVersion.WIN8_WIN2012SERVER },
            { 263, OSVersion.WIN81_WIN2012SERVER_R2 },
            { 2100, OSVersion.WIN10 },
            { 22000, OSVersion.WIN11 },
            { 300, OSVersion.WINCE },
            { -1, OSVersion.UNKNOWN }
        };
        status = 0;
    }

    private static OSVersion LookUpWindows11(ref int branch, ref int status, ref int reserved, ref System.OperatingSystem os, ref DefaultInterpolatedStringHandler message, ref int build, ref OSVersion version)
    {
        // Any build from 22000 up collapses to the one key 22000, so every later build maps to
        // WIN11.
        build = 22000;
        version = OSVersion.NOT_SET;
        KnownOSVersions.TryGetValue(build, out version);
        status = 4;
        return version;
    }

    private static int GetCurrentBuild(ref int branch, ref int status, ref int reserved)
    {
        // Read straight from Environment.OSVersion, the same source GetOSVersion uses for platform
        // and version.
        var build = System.Environment.OSVersion.Version.Build;
        status = 0;
        return build;
    }
}
