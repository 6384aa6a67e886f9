/*
 * Manages registry entries under the current user's hive for ExplorerCommand definitions. It adds
 * each command of a list, writes a command under every registry path type it names, keeps a list
 * value of drive-letter entries, and deletes subkeys that carry a given marker value. Each routine
 * is split into numbered steps that share one parameter list, and the routine's locals are passed
 * by ref, so a key, enumerator or loop index set in one step is seen by the next. A step either
 * moves on by writing the next step number to state, or leaves by writing exitState, sometimes
 * with resumeState to say where to continue. Branches compute the next number as (condition ? 1 :
 * 0) * delta + base, so each test yields one of two fixed step numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using log4net;
using FenleNex.Win.Core.CloudRequest;
using FenleNex.Win.Core.Network;
using FenleNex.Win.Core.Sync;
using FenleNex.Win.Core.Sync.Model;
using FenleNex.Win.Core.Sync.Models;
using FenleNex.Win.Core.Sync.State;
using FenleNex.Win.Core.Sync.State.Item;
using FenleNex.Win.Core.Sync.Synchronizer;

namespace FenleNex.Win.SharedDependencies.Utilities.ExplorerExtension;

public static partial class ExplorerExtensionManager
{
    private static readonly ILog _logger = LoggerSetup.GetLogger(typeof(ExplorerExtensionManager));

    /// <summary>
    /// Maps each RegistryPathType to a key path. LookupRegistryKeyPath indexes it directly, and the
    /// cleanup routine opens every value under HKEY_CURRENT_USER. A type that is looked up but has
    /// no entry makes the indexer throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<RegistryPathType, string> _registryPathMappings;

    private static nint[] _stateSlots;

    /// <summary>
    /// Branches on command.SeparatorAfter. When the flag is set the factor is 0 and state becomes
    /// 22; when it is clear the factor is 1 and state becomes 23. Only the flag is read, and no key
    /// or other ref changes.
    /// </summary>
    private static void RegisterCheckSeparatorAfter(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((!command.SeparatorAfter) ? 1 : 0) * 1 + 22;
        state = next;
    }

    /// <summary>
    /// Final step of the drive-letter routine. It writes exit code 0, the same code every Complete
    /// and Finish step in this class uses, and disposes nothing, so any open drive key is left as
    /// it is.
    /// </summary>
    private static void DriveComplete(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        exitState = 0;
    }

    /// <summary>
    /// Tests whether a valueFormatter delegate was supplied. A non-null delegate gives 1 * 1 + 16 =
    /// 17, and a null one gives 16.
    /// </summary>
    private static void RegisterCheckValueFormatter(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((valueFormatter != null) ? 1 : 0) * 1 + 16;
        state = next;
    }

    /// <summary>
    /// Leaves with exit code 6 and asks to resume at step 55. DriveLeaveAddBlockAgain writes the
    /// identical pair, so both exits continue from the same point.
    /// </summary>
    private static void DriveLeaveAddBlock(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        exitState = 6;
        resumeState = 55;
    }

    /// <summary>
    /// Advances to the next drive letter without adding anything. With three pending letters and
    /// letterIndex 1, the index becomes 2, and 2 &lt; 3 gives -4 + 53 = 49 for another pass. From
    /// index 2 it becomes 3, the test fails, and state is 53.
    /// </summary>
    private static void DriveNextAddLetter(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        int nextIndex = letterIndex + 1;
        letterIndex = nextIndex;
        int next = ((letterIndex < pendingLetters.Length) ? 1 : 0) * -4 + 53;
        state = next;
    }

    /// <summary>
    /// Registers the enumerator's current command through AddCommandToRegistry, then advances.
    /// MoveNext true gives -2 + 5 = 3, and false gives 5 once the list is exhausted. The enumerator
    /// is a struct held by ref, so MoveNext advances the caller's copy; a by-value copy would leave
    /// the caller's position unchanged. If commands were modified meanwhile, MoveNext would throw
    /// InvalidOperationException.
    /// </summary>
    private static void CommandsAddCurrent(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object buffer, ref string keyPrefix, ref List<ExplorerCommand>.Enumerator commandEnumerator, ref Exception error, string appPath, string groupName, List<ExplorerCommand> commands, string iconPath, Func<string, string> valueFormatter)
    {
        AddCommandToRegistry(commandEnumerator.Current, appPath, keyPrefix, iconPath, valueFormatter);
        int next = (commandEnumerator.MoveNext() ? 1 : 0) * -2 + 5;
        state = next;
    }

    /// <summary>
    /// Loop test for the add pass. While letterIndex is below pendingLetters.Length the state is
    /// 49, otherwise 53. With an empty driveLetters array the first test already gives 53, so no
    /// entry is built or added, and a null array throws on Length.
    /// </summary>
    private static void DriveCheckAddLoop(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        int next = ((letterIndex < pendingLetters.Length) ? 1 : 0) * -4 + 53;
        state = next;
    }

    /// <summary>
    /// Compares pathType with the enum's zero value. Zero gives 29, and any other value gives 1 * 4
    /// + 29 = 33.
    /// </summary>
    private static void RegisterCheckPathTypeIsDefault(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((pathType != 0) ? 1 : 0) * 4 + 29;
        state = next;
    }

    /// <summary>
    /// Leaves with exit code 4 and resume step 70. DriveLeaveRemoveBlock writes the same pair, so
    /// both continue from one step.
    /// </summary>
    private static void DriveLeaveToEnd(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        exitState = 4;
        resumeState = 70;
    }

    /// <summary>
    /// Releases the subkey opened by CleanupOpenSubKey and leaves with exit code 3. subKey must be
    /// non-null here, since calling Dispose on a null reference throws.
    /// </summary>
    private static void CleanupDisposeSubKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        ((IDisposable)subKey).Dispose();
        exitState = 3;
    }

    /// <summary>
    /// A null DriveLetters array gives 1 * 3 + 25 = 28, and any array, empty or not, gives 25. This
    /// test has to run before any step that reads DriveLetters.Length.
    /// </summary>
    private static void RegisterCheckDriveLettersNull(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((command.DriveLetters == null) ? 1 : 0) * 3 + 25;
        state = next;
    }

    /// <summary>
    /// Moves unconditionally to step 4 without touching the enumerator. Advancing is done only by
    /// CommandsMoveNext and CommandsAddCurrent.
    /// </summary>
    private static void CommandsGoToNext(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object buffer, ref string keyPrefix, ref List<ExplorerCommand>.Enumerator commandEnumerator, ref Exception error, string appPath, string groupName, List<ExplorerCommand> commands, string iconPath, Func<string, string> valueFormatter)
    {
        state = 4;
    }

    /// <summary>
    /// Starts enumerating every path in _registryPathMappings.Values and moves to step 72. The
    /// struct enumerator is stored through the ref, so later MoveNext and Current calls act on this
    /// instance. The dictionary must not change while it is live, or MoveNext throws
    /// InvalidOperationException.
    /// </summary>
    private static void CleanupBeginMappings(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        Dictionary<RegistryPathType, string>.ValueCollection.Enumerator enumerator = _registryPathMappings.Values.GetEnumerator();
        pathEnumerator = enumerator;
        state = 72;
    }

    /// <summary>
    /// Loop test for the removal pass over pendingLetters. Remaining letters give -4 + 68 = 64, and
    /// an exhausted or empty array gives 68.
    /// </summary>
    private static void DriveCheckRemoveLoop(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        int next = ((letterIndex < pendingLetters.Length) ? 1 : 0) * -4 + 68;
        state = next;
    }

    /// <summary>
    /// Drops the built entry from letters and advances with the same test as DriveCheckRemoveLoop.
    /// List.Remove deletes only the first equal string and returns false without error when none
    /// matches, so an entry listed twice keeps one copy.
    /// </summary>
    private static void DriveRemoveLetter(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        letters.Remove(entry);
        int nextIndex = letterIndex + 1;
        letterIndex = nextIndex;
        int next = ((letterIndex < pendingLetters.Length) ? 1 : 0) * -4 + 68;
        state = next;
    }

    /// <summary>
    /// Same exit as DriveLeaveAddBlock: exit code 6, resume at 55.
    /// </summary>
    private static void DriveLeaveAddBlockAgain(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        exitState = 6;
        resumeState = 55;
    }

    /// <summary>
    /// Takes the path type at pathIndex, resolves its key path and opens it under HKEY_CURRENT_USER
    /// for writing. When OpenSubKey returns null because the key does not exist, it creates the key
    /// instead. The one handle is stored in both openedKey and key, so disposing either releases
    /// it. Then it moves to step 15.
    /// </summary>
    private static void RegisterOpenPathKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        RegistryPathType registryPathType = registryPaths[pathIndex];
        pathType = registryPathType;
        string registryKeyPath = GetRegistryKeyPath(pathType);
        keyPath = registryKeyPath;
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, true) ?? Registry.CurrentUser.CreateSubKey(keyPath);
        openedKey = registryKey;
        RegistryKey scopedKey = openedKey;
        key = scopedKey;
        state = 15;
    }

    /// <summary>
    /// Returns the mapped path for pathType and reports exit code 1. An unmapped type throws
    /// KeyNotFoundException from the dictionary indexer rather than returning null.
    /// </summary>
    private static string LookupRegistryKeyPath(ref int state, ref int exitState, ref int resumeState, RegistryPathType pathType)
    {
        string result = _registryPathMappings[pathType];
        exitState = 1;
        return result;
    }

    /// <summary>
    /// Exits with code 13 and resume step 9. CommandsLeaveToResume writes the same code but resume
    /// step 7, so the two differ only in where control continues.
    /// </summary>
    private static void CommandsLeaveLoop(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object buffer, ref string keyPrefix, ref List<ExplorerCommand>.Enumerator commandEnumerator, ref Exception error, string appPath, string groupName, List<ExplorerCommand> commands, string iconPath, Func<string, string> valueFormatter)
    {
        exitState = 13;
        resumeState = 9;
    }

    /// <summary>
    /// Captures the base key's subkey names into an array and resets subKeyIndex to 0 before moving
    /// to step 87. Because the names are a snapshot, deleting subkeys during the loop does not
    /// shift the array being walked.
    /// </summary>
    private static void CleanupReadSubKeyNames(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        string[] names = baseKey.GetSubKeyNames();
        subKeyNames = names;
        int startIndex = 0;
        subKeyIndex = startIndex;
        state = 87;
    }

    /// <summary>
    /// Writes exit code 4 with resume step 86. CleanupSkipSubKey and CleanupDeleteSubKey write the
    /// same pair, so every per-subkey outcome rejoins at one step.
    /// </summary>
    private static void CleanupLeaveSubKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        exitState = 4;
        resumeState = 86;
    }

    /// <summary>
    /// Reads the current mapping path and opens it under HKEY_CURRENT_USER for writing, then goes
    /// to step 74. Unlike RegisterOpenPathKey it never creates the key. A missing path yields null,
    /// which CleanupCheckMappingKey and CleanupCheckMappingKeyNull test for.
    /// </summary>
    private static void CleanupOpenMappingKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        string current = pathEnumerator.Current;
        basePath = current;
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(basePath, true);
        baseKey = registryKey;
        state = 74;
    }

    /// <summary>
    /// A null subKey gives 85, and an opened one gives 84. CleanupCheckSubKeyNull tests the
    /// opposite sense, giving 80 for an opened key and 79 for null.
    /// </summary>
    private static void CleanupCheckSubKeyOpened(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        int next = ((subKey == null) ? 1 : 0) * 1 + 84;
        state = next;
    }

    /// <summary>
    /// Loop test over subKeyNames. An index still inside the array gives -11 + 88 = 77, otherwise
    /// 88. A base key with no subkeys goes straight to 88.
    /// </summary>
    private static void CleanupCheckSubKeyLoop(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        int next = ((subKeyIndex < subKeyNames.Length) ? 1 : 0) * (-11) + 88;
        state = next;
    }

    /// <summary>
    /// Formatter test for the add path. A supplied valueFormatter gives 44, and none gives 43.
    /// </summary>
    private static void DriveCheckAddFormatter(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        int next = ((valueFormatter != null) ? 1 : 0) * 1 + 43;
        state = next;
    }

    private static void CommandsLeaveToResume(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object buffer, ref string keyPrefix, ref List<ExplorerCommand>.Enumerator commandEnumerator, ref Exception error, string appPath, string groupName, List<ExplorerCommand> commands, string iconPath, Func<string, string> valueFormatter)
    {
        exitState = 13;
        resumeState = 7;
    }

    /// <summary>
    /// Leaves a subkey without deleting it, using the same exit code 4 and resume step 86 as a
    /// deletion.
    /// </summary>
    private static void CleanupSkipSubKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        exitState = 4;
        resumeState = 86;
    }

    /// <summary>
    /// Leaves with exit code 3 without disposing key. RegisterDisposeKey writes the same code, but
    /// only after releasing the handle.
    /// </summary>
    private static void RegisterLeave(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        exitState = 3;
    }

    /// <summary>
    /// Mirrors the SeparatorAfter test. A set SeparatorBefore gives 20, and a clear one gives 21.
    /// </summary>
    private static void RegisterCheckSeparatorBefore(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((!command.SeparatorBefore) ? 1 : 0) * 1 + 20;
        state = next;
    }

    /// <summary>
    /// Opens subKeyNames[subKeyIndex] for writing relative to baseKey, then moves to step 78. The
    /// result is null if that subkey no longer exists when it is opened.
    /// </summary>
    private static void CleanupOpenSubKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        string current = subKeyNames[subKeyIndex];
        subKeyName = current;
        RegistryKey registryKey = baseKey.OpenSubKey(subKeyName, true);
        subKey = registryKey;
        state = 78;
    }

    /// <summary>
    /// Reads DriveLetters.Length, so it needs a non-null array. An empty array gives 27, and one or
    /// more letters give 26.
    /// </summary>
    private static void RegisterCheckDriveLettersEmpty(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((command.DriveLetters.Length == 0) ? 1 : 0) * 1 + 26;
        state = next;
    }

    /// <summary>
    /// Ends the cleanup routine with exit code 0.
    /// </summary>
    private static void CleanupComplete(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        exitState = 0;
    }

    /// <summary>
    /// Appends the built entry to the end of letters, so existing entries keep their order, then
    /// advances with the add-loop test. With pendingLetters of length 2, the first add leaves
    /// letterIndex 1 and 1 &lt; 2 gives 49. The second leaves 2, and the test gives 53.
    /// </summary>
    private static void DriveAddLetter(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        letters.Add(entry);
        int nextIndex = letterIndex + 1;
        letterIndex = nextIndex;
        int next = ((letterIndex < pendingLetters.Length) ? 1 : 0) * -4 + 53;
        state = next;
    }

    /// <summary>
    /// An opened base key gives 76, and a missing one gives 75.
    /// </summary>
    private static void CleanupCheckMappingKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        int next = ((baseKey != null) ? 1 : 0) * 1 + 75;
        state = next;
    }

    /// <summary>
    /// Ends the command routine with exit code 0.
    /// </summary>
    private static void CommandsComplete(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object buffer, ref string keyPrefix, ref List<ExplorerCommand>.Enumerator commandEnumerator, ref Exception error, string appPath, string groupName, List<ExplorerCommand> commands, string iconPath, Func<string, string> valueFormatter)
    {
        exitState = 0;
    }

    /// <summary>
    /// Writes exit code 4 with resume step 95, a continuation distinct from the 92 and 97 used by
    /// the other cleanup exits.
    /// </summary>
    private static void CleanupLeaveMappingKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        exitState = 4;
        resumeState = 95;
    }

    /// <summary>
    /// Writes exit code 4 and resume 92. CleanupSkipMapping writes the same pair, and
    /// CleanupGoToNextMapping jumps to step 92 directly.
    /// </summary>
    private static void CleanupLeaveToNextMapping(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        exitState = 4;
        resumeState = 92;
    }

    /// <summary>
    /// Starts the loop over command.RegistryPaths at index 0 and goes to step 38. Only the array
    /// reference is copied. Replacing command.RegistryPaths later does not change which array is
    /// walked, but changing its elements would be seen.
    /// </summary>
    private static void RegisterBeginPathLoop(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        RegistryPathType[] paths = command.RegistryPaths;
        registryPaths = paths;
        int startIndex = 0;
        pathIndex = startIndex;
        state = 38;
    }

    private static void CleanupCheckSubKeyNull(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        int next = ((subKey != null) ? 1 : 0) * 1 + 79;
        state = next;
    }

    /// <summary>
    /// Writes exit code 3 without releasing any handle. CleanupExit writes the same code.
    /// </summary>
    private static void CleanupLeave(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        exitState = 3;
    }

    /// <summary>
    /// A null base key gives 91, and an opened one gives 90. This is the reverse sense of
    /// CleanupCheckMappingKey.
    /// </summary>
    private static void CleanupCheckMappingKeyNull(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        int next = ((baseKey == null) ? 1 : 0) * 1 + 90;
        state = next;
    }

    /// <summary>
    /// Formatter test on the removal side. A supplied delegate gives 60, and an absent one gives
    /// 59.
    /// </summary>
    private static void DriveCheckRemoveFormatter(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        int next = ((valueFormatter != null) ? 1 : 0) * 1 + 59;
        state = next;
    }

    private static void CleanupGoToNextMapping(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        state = 92;
    }

    /// <summary>
    /// Builds the list entry for pendingLetters[letterIndex]: the letter followed by one fixed
    /// suffix character, so D becomes a two-character string starting with D. The handler is sized
    /// for one literal character and one formatted value. ToStringAndClear returns its buffer, so
    /// entryBuilder must not be reused until it is reassigned. letters.Contains compares ordinally
    /// and case-sensitively, giving 66 when the entry is absent and 65 when it is present; a
    /// lowercase d does not match an uppercase D entry.
    /// </summary>
    private static void DriveBuildEntry(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        char currentLetter = pendingLetters[letterIndex];
        letter = currentLetter;
        DefaultInterpolatedStringHandler defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(1, 1);
        entryBuilder = defaultInterpolatedStringHandler;
        entryBuilder.AppendFormatted(letter);
        ref DefaultInterpolatedStringHandler reference = ref entryBuilder;
        char[] suffixChars = new char[1];
        object boxed = suffixChars;
        buffer = boxed;
        ((char[])buffer)[0] = unchecked((char)(144u ^ 170u));
        reference.AppendLiteral(new string(suffixChars));
        string text = entryBuilder.ToStringAndClear();
        entry = text;
        int next = ((!letters.Contains(entry)) ? 1 : 0) * 1 + 65;
        state = next;
    }

    /// <summary>
    /// Releases baseKey and leaves with exit code 3. baseKey must be non-null here.
    /// </summary>
    private static void CleanupDisposeMappingKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        ((IDisposable)baseKey).Dispose();
        exitState = 3;
    }

    /// <summary>
    /// Splits existingValue into entries on one four-character separator and drops empty pieces. A
    /// value that starts with, ends with or repeats the separator therefore yields no blank
    /// entries, and an empty value yields an empty list. existingValue must be non-null for Split.
    /// Afterwards pendingLetters refers to driveLetters, the index is 0, and the next step is 67.
    /// </summary>
    private static void DriveSplitExisting(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        string str = existingValue;
        string[] separator = new string[1];
        char[] separatorChars = new char[4];
        buffer = separatorChars;
        ((char[])buffer)[0] = unchecked((char)(28u ^ 60u));
        ((char[])buffer)[1] = unchecked((char)(144u ^ 223u));
        ((char[])buffer)[2] = unchecked((char)(174u ^ 252u));
        ((char[])buffer)[3] = unchecked((char)(119u ^ 87u));
        separator[0] = new string(separatorChars);
        List<string> list = str.Split(separator, StringSplitOptions.RemoveEmptyEntries).ToList();
        letters = list;
        char[] lettersToProcess = driveLetters;
        pendingLetters = lettersToProcess;
        int startIndex = 0;
        letterIndex = startIndex;
        state = 67;
    }

    /// <summary>
    /// Moves to the next registry path. With two paths and pathIndex 0, the index becomes 1 and 1
    /// &lt; 2 gives -25 + 39 = 14. From 1 it becomes 2, the test fails, and state is 39.
    /// </summary>
    private static void RegisterNextPath(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int nextIndex = pathIndex + 1;
        pathIndex = nextIndex;
        int next = ((pathIndex < registryPaths.Length) ? 1 : 0) * -25 + 39;
        state = next;
    }

    /// <summary>
    /// Disposes the command enumerator and leaves with exit code 12, distinct from the 13 the loop
    /// exits use.
    /// </summary>
    private static void CommandsDisposeEnumerator(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object buffer, ref string keyPrefix, ref List<ExplorerCommand>.Enumerator commandEnumerator, ref Exception error, string appPath, string groupName, List<ExplorerCommand> commands, string iconPath, Func<string, string> valueFormatter)
    {
        commandEnumerator.Dispose();
        exitState = 12;
    }

    /// <summary>
    /// Advances past a letter without touching letters, using the removal-loop test: 64 while
    /// letters remain and 68 after the last.
    /// </summary>
    private static void DriveNextRemoveLetter(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        int nextIndex = letterIndex + 1;
        letterIndex = nextIndex;
        int next = ((letterIndex < pendingLetters.Length) ? 1 : 0) * -4 + 68;
        state = next;
    }

    private static void CleanupSkipMapping(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        exitState = 4;
        resumeState = 92;
    }

    /// <summary>
    /// Writes exit code 4 with resume step 97.
    /// </summary>
    private static void CleanupLeaveMappings(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        exitState = 4;
        resumeState = 97;
    }

    /// <summary>
    /// A null FileExtensions gives 33, the same step a non-zero pathType reaches in
    /// RegisterCheckPathTypeIsDefault. Any array gives 30.
    /// </summary>
    private static void RegisterCheckFileExtensionsNull(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((command.FileExtensions == null) ? 1 : 0) * 3 + 30;
        state = next;
    }

    /// <summary>
    /// Starts the add pass at index 0 and goes to step 52. pendingLetters refers to the caller's
    /// driveLetters array itself, not a copy.
    /// </summary>
    private static void DriveBeginAddLoop(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        char[] lettersToProcess = driveLetters;
        pendingLetters = lettersToProcess;
        int startIndex = 0;
        letterIndex = startIndex;
        state = 52;
    }

    /// <summary>
    /// A null key gives 36, and an open key gives 35.
    /// </summary>
    private static void RegisterCheckKeyNull(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((key == null) ? 1 : 0) * 1 + 35;
        state = next;
    }

    private static void DriveLeaveRemoveBlock(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        exitState = 4;
        resumeState = 70;
    }

    /// <summary>
    /// Advances the mappings enumerator. Another path gives -20 + 93 = 73, and the end gives 93. An
    /// empty mapping dictionary reaches 93 on the first call.
    /// </summary>
    private static void CleanupNextMapping(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        int next = (pathEnumerator.MoveNext() ? 1 : 0) * -20 + 93;
        state = next;
    }

    /// <summary>
    /// Releases the key opened for the current path, which also invalidates openedKey since both
    /// hold the same handle, then exits with code 3. key must be non-null here.
    /// </summary>
    private static void RegisterDisposeKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        ((IDisposable)key).Dispose();
        exitState = 3;
    }

    /// <summary>
    /// The pre-increment already stores the new index through the ref, and the following assignment
    /// writes the same value. It then reapplies the loop test: 77 while names remain and 88 after
    /// the last.
    /// </summary>
    private static void CleanupNextSubKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        int nextIndex = ++subKeyIndex;
        subKeyIndex = nextIndex;
        int next = ((subKeyIndex < subKeyNames.Length) ? 1 : 0) * (-11) + 88;
        state = next;
    }

    /// <summary>
    /// Needs a non-null FileExtensions. An empty array gives 32, and a non-empty one gives 31.
    /// </summary>
    private static void RegisterCheckFileExtensionsEmpty(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((command.FileExtensions.Length == 0) ? 1 : 0) * 1 + 31;
        state = next;
    }

    private static void CleanupExit(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        exitState = 3;
    }

    /// <summary>
    /// Advances the command enumerator without adding: 3 while an element is available and 5 at the
    /// end. For an empty commands list the first call already yields 5.
    /// </summary>
    private static void CommandsMoveNext(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object buffer, ref string keyPrefix, ref List<ExplorerCommand>.Enumerator commandEnumerator, ref Exception error, string appPath, string groupName, List<ExplorerCommand> commands, string iconPath, Func<string, string> valueFormatter)
    {
        int next = (commandEnumerator.MoveNext() ? 1 : 0) * -2 + 5;
        state = next;
    }

    /// <summary>
    /// The factor ((isDrive ? 1 : 0) - 1) * -1 inverts the test. For RegistryPathType.Drive it is
    /// (1 - 1) * -1 = 0, so state is 24. For any other type it is (0 - 1) * -1 = 1, so state is 1 *
    /// 4 + 24 = 28, the step a null DriveLetters also reaches.
    /// </summary>
    private static void RegisterCheckDrivePath(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((((pathType == RegistryPathType.Drive) ? 1 : 0) + -1) * -1) * 4 + 24;
        state = next;
    }

    /// <summary>
    /// Opens the Drive path type's key under HKEY_CURRENT_USER for writing without creating it. An
    /// existing key gives 42, and a missing one leaves driveKey null and gives 41.
    /// </summary>
    private static void DriveOpenKeyForAdd(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        string registryKeyPath = GetRegistryKeyPath(RegistryPathType.Drive);
        drivePath = registryKeyPath;
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(drivePath, true);
        driveKey = registryKey;
        int next = ((driveKey != null) ? 1 : 0) * 1 + 41;
        state = next;
    }

    /// <summary>
    /// Writes exit code 0, like DriveComplete.
    /// </summary>
    private static void DriveFinish(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        exitState = 0;
    }

    /// <summary>
    /// Disposes the mappings enumerator and exits with code 3.
    /// </summary>
    private static void CleanupDisposeEnumerator(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        pathEnumerator.Dispose();
        exitState = 3;
    }

    /// <summary>
    /// Deletes the named subkey and everything beneath it from baseKey; passing false means a
    /// subkey that is already gone raises no exception. It then exits with code 4 and resume 86.
    /// The names were captured earlier, so the loop index still points at the right next name.
    /// </summary>
    private static void CleanupDeleteSubKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        baseKey.DeleteSubKeyTree(subKeyName, false);
        exitState = 4;
        resumeState = 86;
    }

    /// <summary>
    /// Performs the same non-creating open as DriveOpenKeyForAdd, but branches to 58 when the key
    /// exists and 57 when it does not.
    /// </summary>
    private static void DriveOpenKeyForRemove(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string drivePath, ref RegistryKey driveKey, ref string keyName, ref object buffer, ref RegistryKey subKey, ref string existingValue, ref List<string> letters, ref char[] pendingLetters, ref int letterIndex, ref char letter, ref DefaultInterpolatedStringHandler entryBuilder, ref string entry, ref Exception error, Func<string, string> valueFormatter, string valueName, string value, char[] driveLetters)
    {
        string registryKeyPath = GetRegistryKeyPath(RegistryPathType.Drive);
        drivePath = registryKeyPath;
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(drivePath, true);
        driveKey = registryKey;
        int next = ((driveKey != null) ? 1 : 0) * 1 + 57;
        state = next;
    }

    /// <summary>
    /// Loop test for registry paths: 14 while pathIndex is inside the array and 39 after it. An
    /// empty RegistryPaths array goes to 39 at once, so no key is opened, and a null array throws
    /// on Length.
    /// </summary>
    private static void RegisterCheckPathLoop(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        int next = ((pathIndex < registryPaths.Length) ? 1 : 0) * -25 + 39;
        state = next;
    }

    /// <summary>
    /// Ends the single-command routine with exit code 0.
    /// </summary>
    private static void AddCommandComplete(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object buffer, ref string keyPrefix, ref Exception error, string appPath, string iconPath, ExplorerCommand command, string groupName, Func<string, string> valueFormatter)
    {
        exitState = 0;
    }

    /// <summary>
    /// Ends the per-path registration routine with exit code 0.
    /// </summary>
    private static void RegisterComplete(ref int state, ref int exitState, ref int resumeState, Exception exception, ref RegistryPathType[] registryPaths, ref int pathIndex, ref RegistryPathType pathType, ref string keyPath, ref RegistryKey openedKey, ref RegistryKey key, ref string subKeyPath, ref object buffer, ref string valueName, ref RegistryKey subKey, ExplorerCommand command, Func<string, string> valueFormatter, string baseKeyName, string commandLine, string iconPath)
    {
        exitState = 0;
    }

    /// <summary>
    /// Reads markerValueName from the open subkey; GetValue returns null when the value does not
    /// exist. A subkey without the marker gives 82, and one carrying it, with any data, gives 81.
    /// subKey must be non-null here.
    /// </summary>
    private static void CleanupCheckMarkerValue(ref int state, ref int exitState, ref int resumeState, Exception exception, ref Dictionary<RegistryPathType, string>.ValueCollection.Enumerator pathEnumerator, ref string basePath, ref RegistryKey baseKey, ref string[] subKeyNames, ref int subKeyIndex, ref string subKeyName, ref RegistryKey subKey, ref Exception error, ref object buffer, string markerValueName)
    {
        int next = ((subKey.GetValue(markerValueName) == null) ? 1 : 0) * 1 + 81;
        state = next;
    }
}
