/*
 * Answers questions about the stored URL and the current operating system through small static
 * steps. Each step shares the same by-ref locals and either sets `next` to choose what runs after
 * it or sets `exit` to finish. One step reads the instance's `_url`. Others test for Windows or
 * macOS, set or clear `flag` and branch on it, or branch on whether `value` is null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FenleNex.Win.SharedDependencies.Utilities.Http;

public partial class AcknowledgementsUrlHelper
{
    /// <summary>
    /// Set once at construction and returned unchanged by ReadUrl.
    /// </summary>
    private readonly string _url;
    /// <summary>
    /// Filled by InitializeDispatchTable from the static constructor, before any static member of
    /// the type is first used.
    /// </summary>
    private static nint[] _dispatchTable;

    static AcknowledgementsUrlHelper() => InitializeDispatchTable();

    private static void SetFlag(ref int next, ref int exit, ref int resume, ref object scratch, ref bool flag, ref string text, ref DefaultInterpolatedStringHandler builder, AcknowledgementsUrlHelper helper, ref string platform, string value)
    {
        bool set = true;
        flag = set;
        // After the flag is set, the following step is always 4.
        next = 4;
    }
    private static void CheckFlag(ref int next, ref int exit, ref int resume, ref object scratch, ref bool flag, ref string text, ref DefaultInterpolatedStringHandler builder, AcknowledgementsUrlHelper helper, ref string platform, string value)
    {
        int offset;
        if (flag) offset = 0; else {
            offset = 1;
        }
        // The flag picks the target: true gives 0 * 1 + 5 = 5, and false gives 1 * 1 + 5 = 6.
        int target = offset * 1 + 5;
        next = target;
    }
    private static void CheckWindows(ref int next, ref int exit, ref int resume, ref object scratch, ref bool flag, ref string text, ref DefaultInterpolatedStringHandler builder, AcknowledgementsUrlHelper helper, ref string platform, string value)
    {
        // Windows gives 1 * 3 + 10 = 13; any other platform gives 10.
        int target = (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? 1 : 0) * 3 + 10;
        next = target;
    }
    private static void ClearFlagAndCheck(ref int next, ref int exit, ref int resume, ref object scratch, ref bool flag, ref string text, ref DefaultInterpolatedStringHandler builder, AcknowledgementsUrlHelper helper, ref string platform, string value)
    {
        bool cleared = false;
        // The flag was just cleared, so the test below takes the else branch and `next` becomes 6.
        flag = cleared;
        int offset;
        if (flag) offset = 0; else {
            offset = 1;
        }
        int target = offset * 1 + 5;
        next = target;
    }
    private static void CheckValue(ref int next, ref int exit, ref int resume, ref object scratch, ref bool flag, ref string text, ref DefaultInterpolatedStringHandler builder, AcknowledgementsUrlHelper helper, ref string platform, string value)
    {
        int offset;
        if (value is not null) offset = 0; else {
            offset = 1;
        }
        // A non-null value leads to 7, and a null value leads to 8.
        int target = offset * 1 + 7;
        next = target;
    }
    private static string ReadUrl(ref int next, ref int exit, ref int resume, AcknowledgementsUrlHelper helper)
    {
        string url = helper._url;
        // `exit` becomes 0 while the URL goes back as the return value.
        exit = 0;
        return url;
    }
    private static void CheckMacOS(ref int next, ref int exit, ref int resume, ref object scratch, ref bool flag, ref string text, ref DefaultInterpolatedStringHandler builder, AcknowledgementsUrlHelper helper, ref string platform, string value)
    {
        // macOS gives 1 * 1 + 11 = 12; any other platform gives 11.
        int target = (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? 1 : 0) * 1 + 11;
        next = target;
    }
}
