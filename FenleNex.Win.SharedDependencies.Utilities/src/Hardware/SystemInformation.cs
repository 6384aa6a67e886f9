/*
 * Holds two routines broken into many small static step methods that share their working variables
 * through ref parameters. One routine starts a program with redirected standard output, reads
 * everything it prints, and disposes the process. The other walks a WMI ManagementObjectCollection
 * with an enumerator while building an ExtendedSystemInfo. Each step does one action and then
 * either writes state to choose the next step, or writes leaveState and leaveTarget to describe
 * leaving a guarded region and where to resume. Only the steps that set leaveState to 0 or 33
 * return a real value; every other step returns default.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using log4net;
using FenleNex.Win.SharedDependencies.Utilities.Hardware.Memory;
using FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;
using FenleNex.Win.SharedDependencies.Utilities.HostTagging.Models;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware;

/// <summary>
/// Gathers hardware/system info using Windows Management queries (WMI) and external commands.
/// </summary>
public static class SystemInformation
{
    /// <summary>
    /// Logger named after the declaring type of the running method, found through reflection at
    /// type initialisation, so it is keyed to SystemInformation.
    /// </summary>
    private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Records an exit with leaveState 4 and resume target 40. The default return carries nothing,
    /// so the command's text comes only from the steps that set leaveState to 0.
    /// </summary>
    private static string RunCommandLeaveToState40(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        leaveState = 4;
        leaveTarget = 40;
        string result = default;
        return result;
    }

    /// <summary>
    /// Branches on whether an enumerator exists: null gives 1*1+7 = 8, a live one gives 0+7 = 7.
    /// The DisposeEnumerator steps call Dispose with no null test of their own, so they need the
    /// enumerator to be non-null.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoCheckEnumeratorA(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        state = ((enumerator == null) ? 1 : 0) * 1 + 7;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Sets the same pair as RunCommandLeaveCatchToState42, leaveState 4 with target 42, so both
    /// exits resume at the same point.
    /// </summary>
    private static string RunCommandLeaveToState42(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        leaveState = 4;
        leaveTarget = 42;
        string result = default;
        return result;
    }

    /// <summary>
    /// Plain jump to state 4. leaveState, leaveTarget and all other shared variables keep their
    /// current values.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoGoToState4(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        state = 4;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Same null test as QueryInfoCheckEnumeratorA, but with base 15: a null enumerator gives 16,
    /// otherwise 15.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoCheckEnumeratorB(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        state = ((enumerator == null) ? 1 : 0) * 1 + 15;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Returns info, which is still null unless some step assigned it after QueryInfoInitialize,
    /// and sets leaveState 33. This is the only QueryInfo step whose return value is not default.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoReturnResult(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        ExtendedSystemInfo result = info;
        leaveState = 33;
        return result;
    }

    /// <summary>
    /// Exit with leaveState 37 and target 19. This is the same pair as QueryInfoLeaveToState19B, so
    /// both routes resume at 19.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoLeaveToState19A(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        leaveState = 37;
        leaveTarget = 19;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Jump to state 12 without changing any other shared variable.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoGoToState12(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        state = 12;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Calls GetEnumerator directly on collection, so collection must be non-null. The enumerator
    /// is stored in the shared ref, so every later MoveNext, TakeCurrent and Dispose step works on
    /// this one instance. The next state is 10.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoGetEnumerator(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        enumerator = collection.GetEnumerator();
        state = 10;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Advances the enumerator and turns the result into a state: true gives 1*-4+26 = 22, and
    /// false, meaning no items remain, gives 26.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoMoveNextC(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        state = (enumerator.MoveNext() ? 1 : 0) * -4 + 26;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Guards disposal: a null process gives 1+38 = 39, otherwise 38. RunCommandDisposeProcess
    /// calls Dispose with no null test, so it needs the non-null branch.
    /// </summary>
    private static string RunCommandCheckProcessBeforeDispose(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        state = ((process == null) ? 1 : 0) * 1 + 38;
        string result = default;
        return result;
    }

    /// <summary>
    /// Reads standard output to the end before calling WaitForExit. Waiting first can stall if the
    /// child fills the redirected pipe and blocks while writing. The text is stored in output and
    /// the exit pair 4/43 is recorded. The text reaches a caller only when RunCommandReturnOutput
    /// returns it.
    /// </summary>
    private static string RunCommandReadOutput(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        string text = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        output = text;
        leaveState = 4;
        leaveTarget = 43;
        string result = default;
        return result;
    }

    /// <summary>
    /// Jump to state 25 with no side effects.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoGoToState25(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        state = 25;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Exit with leaveState 37 and target 9.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoLeaveToState9(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        leaveState = 37;
        leaveTarget = 9;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Sets leaveState 36 and no target. QueryInfoLeaveFinallyB and C set the same value, as do the
    /// three DisposeEnumerator steps after releasing the enumerator.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoLeaveFinallyA(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        leaveState = 36;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Resets info to null before any object is read, then moves to state 1. QueryInfoTakeCurrent
    /// tests info against null to pick state 23 or 24, so this reset decides which branch that test
    /// takes until info is assigned.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoInitialize(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        info = null;
        state = 1;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Sets leaveState 36 with no target, the same value as QueryInfoLeaveFinallyA and C.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoLeaveFinallyB(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        leaveState = 36;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Records leaveState 4 with target 42 and does not read the error argument. The route depends
    /// only on this pair, which matches RunCommandLeaveToState42.
    /// </summary>
    private static string RunCommandLeaveCatchToState42(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        leaveState = 4;
        leaveTarget = 42;
        string result = default;
        return result;
    }

    /// <summary>
    /// Advances the enumerator: true gives 1*-2+13 = 11, and false, meaning the end of the
    /// collection, gives 13.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoMoveNextB(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        state = (enumerator.MoveNext() ? 1 : 0) * -2 + 13;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Casts the current item to ManagementObject, which throws InvalidCastException for any other
    /// ManagementBaseObject, and stores it in current. It then branches on info: if set, 1+23 = 24;
    /// if still null, 23. For example, right after QueryInfoInitialize info is null, so the result
    /// is 23.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoTakeCurrent(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        ManagementObject item = (ManagementObject)enumerator.Current;
        current = item;
        state = ((info != null) ? 1 : 0) * 1 + 23;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Releases the WMI enumeration and records leaveState 36. enumerator must be non-null here.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoDisposeEnumeratorA(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        enumerator.Dispose();
        leaveState = 36;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Same release as QueryInfoDisposeEnumeratorA: disposes the shared enumerator, which must be
    /// non-null, and sets leaveState 36.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoDisposeEnumeratorB(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        enumerator.Dispose();
        leaveState = 36;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Returns string.Empty rather than null and sets leaveState 0, so this path gives callers a
    /// usable empty string.
    /// </summary>
    private static string RunCommandReturnEmpty(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        string result = string.Empty;
        leaveState = 0;
        return result;
    }

    /// <summary>
    /// Jump to state 20 with no side effects.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoGoToState20(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        state = 20;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Exit with leaveState 37 and target 17.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoLeaveToState17(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        leaveState = 37;
        leaveTarget = 17;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Returns the text that RunCommandReadOutput stored in output. It sets leaveState 0, the same
    /// code RunCommandReturnEmpty uses.
    /// </summary>
    private static string RunCommandReturnOutput(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        string result = output;
        leaveState = 0;
        return result;
    }

    /// <summary>
    /// Exit with leaveState 37 and target 32, the same pair as QueryInfoLeaveToState32B.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoLeaveToState32A(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        leaveState = 37;
        leaveTarget = 32;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Launches fileName with arguments directly rather than through the shell, with no window and
    /// with standard output redirected. UseShellExecute must be false for redirection to work, and
    /// the redirection is what lets RunCommandReadOutput read StandardOutput. A missing or
    /// unresolvable fileName makes Process.Start throw. Process.Start may also return null when no
    /// new process is started, which RunCommandCheckProcessStarted tests for.
    /// </summary>
    private static string RunCommandStartProcess(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        process = Process.Start(new ProcessStartInfo
        {
            FileName = fileName,
            Arguments = arguments,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        });
        state = 34;
        string result = default;
        return result;
    }

    /// <summary>
    /// Exit with leaveState 37 and target 19, identical to QueryInfoLeaveToState19A.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoLeaveToState19B(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        leaveState = 37;
        leaveTarget = 19;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Exit with leaveState 37 and target 30.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoLeaveToState30(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        leaveState = 37;
        leaveTarget = 30;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Sets leaveState 3 without disposing anything. It differs from RunCommandDisposeProcess only
    /// in skipping the Dispose call.
    /// </summary>
    private static string RunCommandEndFinally(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        leaveState = 3;
        string result = default;
        return result;
    }

    /// <summary>
    /// Advances the enumerator: true gives 1*-2+5 = 3, and false gives 5.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoMoveNextA(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        state = (enumerator.MoveNext() ? 1 : 0) * -2 + 5;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Sets leaveState 36 with no target, matching QueryInfoLeaveFinallyA and B.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoLeaveFinallyC(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        leaveState = 36;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Disposes the process after its output has been read, then records leaveState 3. process must
    /// be non-null here.
    /// </summary>
    private static string RunCommandDisposeProcess(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        process.Dispose();
        leaveState = 3;
        string result = default;
        return result;
    }

    /// <summary>
    /// Null test with base 28: a null enumerator gives 29, otherwise 28.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoCheckEnumeratorC(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        state = ((enumerator == null) ? 1 : 0) * 1 + 28;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Disposes the shared enumerator, which must be non-null, and sets leaveState 36, as
    /// QueryInfoDisposeEnumeratorA and B do.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoDisposeEnumeratorC(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        enumerator.Dispose();
        leaveState = 36;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Exit with leaveState 37 and target 32, identical to QueryInfoLeaveToState32A.
    /// </summary>
    private static ExtendedSystemInfo QueryInfoLeaveToState32B(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref ExtendedSystemInfo info, ref object context, ref ManagementObjectCollection collection, ref ManagementObjectCollection.ManagementObjectEnumerator enumerator, ref ManagementObject first, ref ManagementObject second, ref ManagementObject current)
    {
        leaveState = 37;
        leaveTarget = 32;
        ExtendedSystemInfo result = default;
        return result;
    }

    /// <summary>
    /// Checks what Process.Start returned: null gives 1+35 = 36, and a started process gives 35, so
    /// the read step runs only on a non-null process.
    /// </summary>
    private static string RunCommandCheckProcessStarted(ref int state, ref int leaveState, ref int leaveTarget, Exception? error, ref Process process, ref string output, string? fileName, string? arguments)
    {
        state = ((process == null) ? 1 : 0) * 1 + 35;
        string result = default;
        return result;
    }
}
