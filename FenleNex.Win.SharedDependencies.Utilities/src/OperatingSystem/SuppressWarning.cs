/*
 * Wraps the Windows SetErrorMode call so the process stops showing the system's critical-error
 * message boxes and gets the failure returned instead.
 */
using System;
using System.Runtime.InteropServices;

namespace FenleNex.Win.SharedDependencies.Utilities.OperatingSystem;

public static partial class SuppressWarning
{
    [Flags]
    public enum ErrorModes : uint
    {
        SYSTEM_DEFAULT = 0x0,
        SEM_FAILCRITICALERRORS = 0x0001,
        SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
        SEM_NOGPFAULTERRORBOX     = 0x0002,
        SEM_NOOPENFILEERRORBOX    = 0x8000
    }

    private static nint[] DispatchTable;

    static SuppressWarning() => InitializeDispatchTable();

    [DllImport("kernel32.dll", EntryPoint = "SetErrorMode")]
    private static extern ErrorModes SetErrorMode(ErrorModes uMode);

    private static void SuppressCriticalErrors(ref int branch, ref int status, ref int reserved)
    {
        // Replaces the whole error mode with this single flag; the previous mode that SetErrorMode
        // returns is dropped.
        SetErrorMode(ErrorModes.SEM_FAILCRITICALERRORS);
        status = 1;
    }
}
