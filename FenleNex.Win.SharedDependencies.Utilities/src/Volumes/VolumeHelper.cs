/*
 * Ejects or removes a drive, and checks whether a drive letter is among the ready drives. Each
 * operation is split into small static steps that share their locals through ref parameters. A
 * step either writes the next step number into state, often picking it arithmetically from a
 * condition, or sets flow, usually with a resumeState, or sets flow to 0 when it hands back a
 * result. The volume chain walks VolumeDeviceClass devices and ejects the one whose LogicalDrive
 * matches. The drive chain scans ready DriveInfo entries into isReady. The removal chain flushes,
 * locks, dismounts, ejects and unlocks through a device handle, and on an exception it records the
 * message in error. The Send steps each wrap one DeviceIoControl request and turn a failed call
 * into a Win32Exception.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using UsbEject;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FenleNex.Win.SharedDependencies.Utilities.Hardware;
using static FenleNex.Win.SharedDependencies.Utilities.Hardware.DeviceHelper;

namespace FenleNex.Win.SharedDependencies.Utilities.Volumes
{
    public static partial class VolumeHelper
    {
        /// <summary>
        /// Named after VolumeHelper: inside a static field initializer, GetCurrentMethod is the
        /// type initializer, and its DeclaringType is this class.
        /// </summary>
        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Runs when Eject reported an error. It sets ejected to false and uses flow 4 with
        /// resumeState 19, the same pair as MarkEjectSucceeded, so both outcomes end with identical
        /// flow values.
        /// </summary>
        static bool MarkEjectFailed(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            ejected = false;
            flow = 4;
            resumeState = 19;
            return false;
        }

        /// <summary>
        /// Sets removed to false with the same flow 6 and resumeState 47 that the success and
        /// exception steps use, so ReturnRemovalResult yields false after it.
        /// </summary>
        static bool MarkRemovalFailed(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            removed = false;
            flow = 6;
            resumeState = 47;
            return false;
        }

        /// <summary>
        /// Leaves ejected as it already was and sets resumeState 17, which differs from the 19 set
        /// after an eject attempt.
        /// </summary>
        static bool LeaveVolumeSearch(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            flow = 4;
            resumeState = 17;
            return false;
        }

        /// <summary>
        /// Sets state 24, the same value MatchDriveName chooses on a mismatch.
        /// </summary>
        static bool ContinueDriveLookup(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            state = 24;
            return false;
        }

        /// <summary>
        /// Order matters here. The first handle is opened with read and write access because
        /// FlushFileBuffers needs write access, and it is closed before the variable is reused.
        /// Only the second, read-only handle reaches the lock and the later dismount, eject and
        /// unlock steps. The lock result picks the branch: success gives 0 * 8 + 33 = 33, and
        /// failure gives 1 * 8 + 33 = 41.
        /// </summary>
        static bool PrepareDeviceForRemoval(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            handle = CreateDeviceHandle(drive, Hardware.DeviceHelper.EFileAccess.GenericRead | Hardware.DeviceHelper.EFileAccess.GenericWrite);
            FlushCacheOnDevice(drive, handle);
            CloseDeviceHandle(drive, handle);
            handle = CreateDeviceHandle(drive, Hardware.DeviceHelper.EFileAccess.GenericRead);
            AllowEjectOnDevice(drive, handle);
            state = ((!LockDevice(drive, handle)) ? 1 : 0) * 8 + 33;
            return false;
        }

        /// <summary>
        /// Calls UnlockDevice on the handle still held from PrepareDeviceForRemoval, then sets flow
        /// 6 with resumeState 39, the same pair SkipUnlock sets.
        /// </summary>
        static bool UnlockAfterFailedRemoval(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            UnlockDevice(drive, handle);
            flow = 6;
            resumeState = 39;
            return false;
        }

        /// <summary>
        /// Returns true with flow 6 and leaves handler and text untouched.
        /// </summary>
        static bool AcceptStartMessage(ref int state, ref int flow, ref int resumeState, ref object syncRoot, ref DefaultInterpolatedStringHandler handler, string drive, string message, ref string text)
        {
            bool result = true;
            flow = 6;
            return result;
        }

        /// <summary>
        /// Leaves isReady as it is and sets flow 1 with resumeState 29. MarkDriveNotFound uses the
        /// same flow but resumeState 30, after clearing isReady.
        /// </summary>
        static bool LeaveDriveLookup(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            flow = 1;
            resumeState = 29;
            return false;
        }

        static bool MarkEjectSucceeded(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            ejected = true;
            flow = 4;
            resumeState = 19;
            return false;
        }

        /// <summary>
        /// Sends FSCTL_LOCK_VOLUME (0x00090018) with no input or output buffer. GetLastWin32Error
        /// is read straight after the call, before other interop can overwrite the error. Because a
        /// false result throws, a normal return is always true.
        /// </summary>
        static bool SendLockVolume(ref int state, ref int flow, ref int resumeState, ref uint bytesReturned, IntPtr handle)
        {
            bool succeeded = DeviceHelper.DeviceIoControl(handle, DeviceHelper.FSCTL_LOCK_VOLUME, IntPtr.Zero, 0u, IntPtr.Zero, 0u, out bytesReturned, IntPtr.Zero);
            if (!succeeded)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            flow = 0;
            return succeeded;
        }

        /// <summary>
        /// Captures the exception and copies its Message into error. It forces removed to false and
        /// uses the same resumeState 47 as the normal paths, so ReturnRemovalResult yields false
        /// while error keeps the message.
        /// </summary>
        static bool HandleRemovalException(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            caught = exception;
            error = caught.Message;
            removed = false;
            flow = 6;
            resumeState = 47;
            return false;
        }


        /// <summary>
        /// Follows the same pattern as SendLockVolume with IOCTL_STORAGE_EJECT_MEDIA (0x002D4808);
        /// the Win32Exception carries the native code in NativeErrorCode.
        /// </summary>
        static bool SendEjectMedia(ref int state, ref int flow, ref int resumeState, ref uint bytesReturned, IntPtr handle)
        {
            bool succeeded = DeviceHelper.DeviceIoControl(handle, DeviceHelper.IOCTL_STORAGE_EJECT_MEDIA, IntPtr.Zero, 0u, IntPtr.Zero, 0u, out bytesReturned, IntPtr.Zero);
            if (!succeeded)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            flow = 0;
            return succeeded;
        }


        /// <summary>
        /// Sets flow 6 with resumeState 36, the same pair DismountLockedVolume sets after
        /// dismounting, so both branches end with identical values but only one of them dismounts.
        /// </summary>
        static bool SkipDismount(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            flow = 6;
            resumeState = 36;
            return false;
        }

        /// <summary>
        /// Closes the handle but does not reset the ref variable to IntPtr.Zero. It sets
        /// resumeState 46, the same value as SkipCloseHandle.
        /// </summary>
        static bool CloseRemovalHandle(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            CloseDeviceHandle(drive, handle);
            flow = 6;
            resumeState = 46;
            return false;
        }

        static bool ContinueRemoval(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            state = 44;
            return false;
        }

        /// <summary>
        /// Yields removed as the result. Among these steps, only DismountEjectAndUnlock and
        /// MarkRemovalSucceeded set it to true, while MarkRemovalFailed and HandleRemovalException
        /// set it to false.
        /// </summary>
        static bool ReturnRemovalResult(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            bool result = removed;
            flow = 0;
            return result;
        }

        /// <summary>
        /// Resets error to null and handle to IntPtr.Zero, so values the ref variables held before
        /// this removal do not carry into it, then sets state 32.
        /// </summary>
        static bool StartRemoval(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            error = null;
            handle = IntPtr.Zero;
            state = 32;
            return false;
        }

        /// <summary>
        /// A null enumerator gives 1 * 1 + 15 = 16 and a live one gives 15. DisposeVolumeEnumerator
        /// calls Dispose with no null check, so it relies on the 15 branch.
        /// </summary>
        static bool CheckVolumeEnumerator(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            state = ((devices == null) ? 1 : 0) * 1 + 15;
            return false;
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException if the enumerator yields a Device that is
        /// not a Volume. A volume with no LogicalDrive gives 1 * 4 + 8 = 12, the value SkipVolume
        /// sets; otherwise the result is 8.
        /// </summary>
        static bool ReadCurrentVolume(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            volume = (Volume)devices.Current;
            state = ((volume.LogicalDrive == null) ? 1 : 0) * 4 + 8;
            return false;
        }

        /// <summary>
        /// Builds a new VolumeDeviceClass on each run, so the search sees the devices listed at
        /// that moment, then sets state 6.
        /// </summary>
        static bool StartVolumeSearch(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            devices = new VolumeDeviceClass().Devices.GetEnumerator();
            state = 6;
            return false;
        }

        static void FinishCloseHandle(ref int state, ref int flow, ref int resumeState, ref object syncRoot, IntPtr handle, string drive)
        {
            flow = 0;
        }

        static IntPtr ReturnCreatedHandle(ref int state, ref int flow, ref int resumeState, ref object syncRoot, ref IntPtr handle, ref int attempt, string drive, EFileAccess access)
        {
            IntPtr result = handle;
            flow = 0;
            return result;
        }

        /// <summary>
        /// When MoveNext returns true the result is 1 * -6 + 13 = 7; when the sequence is exhausted
        /// it is 13.
        /// </summary>
        static bool MoveToNextVolume(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            state = ((devices.MoveNext() ? 1 : 0) * -6 + 13);
            return false;
        }

        /// <summary>
        /// Returns true directly, without reading isReady.
        /// </summary>
        static bool ReturnDriveFound(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            bool result = true;
            flow = 0;
            return result;
        }

        /// <summary>
        /// A null enumerator gives 28 and a live one gives 27. DisposeDriveEnumerator calls Dispose
        /// with no null check, so it relies on the 27 branch.
        /// </summary>
        static bool CheckDriveEnumerator(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            state = ((drives == null) ? 1 : 0) * 1 + 27;
            return false;
        }

        /// <summary>
        /// GetDrives runs here, but IsReady is evaluated lazily as MoveNext walks the query. A
        /// drive that is present but not ready is never yielded, so it can never match.
        /// </summary>
        static bool StartDriveLookup(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            IEnumerator<DriveInfo> readyDrives = (from r in DriveInfo.GetDrives()
                                         where r.IsReady
                                         select r).GetEnumerator();
            drives = readyDrives;
            state = 21;
            return false;
        }

        static bool AcceptCompleteMessage(ref int state, ref int flow, ref int resumeState, ref object syncRoot, ref DefaultInterpolatedStringHandler handler, string drive, string message, ref string text)
        {
            bool result = true;
            flow = 6;
            return result;
        }

        static bool EndRemovalFinally(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            flow = 4;
            return false;
        }

        /// <summary>
        /// Trailing backslashes are trimmed before an ordinal, case-sensitive comparison. For
        /// example, a Name of E:\ becomes E:, which matches a drive of E: and gives 0 * 1 + 23 =
        /// 23, while a drive of e: or E:\ gives 24.
        /// </summary>
        static bool MatchDriveName(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            state = ((drives.Current.Name.TrimEnd(new char[1] { '\\' }) == drive) ? 0 : 1) * 1 + 23;
            return false;
        }

        static bool EndVolumeSearchFinally(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            flow = 3;
            return false;
        }

        static bool DisposeDriveEnumerator(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            drives.Dispose();
            flow = 3;
            return false;
        }

        /// <summary>
        /// When MoveNext returns true the result is 1 * -3 + 25 = 22; at the end of the sequence it
        /// is 25.
        /// </summary>
        static bool MoveToNextDrive(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            state = ((drives.MoveNext() ? 1 : 0) * -3 + 25);
            return false;
        }

        /// <summary>
        /// Follows the same pattern as SendLockVolume with FSCTL_DISMOUNT_VOLUME (0x00090020).
        /// </summary>
        static bool SendDismountVolume(ref int state, ref int flow, ref int resumeState, ref uint bytesReturned, IntPtr handle)
        {
            bool succeeded = DeviceHelper.DeviceIoControl(handle, DeviceHelper.FSCTL_DISMOUNT_VOLUME, IntPtr.Zero, 0u, IntPtr.Zero, 0u, out bytesReturned, IntPtr.Zero);
            if (!succeeded)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            flow = 0;
            return succeeded;
        }


        /// <summary>
        /// Returns isReady as earlier steps left it; of the steps shown, only MarkDriveNotFound
        /// assigns it, setting it to false.
        /// </summary>
        static bool ReturnDriveLookupResult(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            bool result = isReady;
            flow = 0;
            return result;
        }

        static bool SkipCloseHandle(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            flow = 6;
            resumeState = 46;
            return false;
        }

        /// <summary>
        /// Dismounts, ejects and unlocks in that order on one handle, then sets removed to true. If
        /// any of those calls throws, the assignment is skipped.
        /// </summary>
        static bool DismountEjectAndUnlock(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            DismountVolume(drive, handle);
            EjectDevice(drive, handle);
            UnlockDevice(drive, handle);
            removed = true;
            flow = 6;
            resumeState = 47;
            return false;
        }

        /// <summary>
        /// When CloseHandle succeeds the result is 1 * 1 + 52 = 53, and when it fails it is 52. The
        /// Win32 error is not thrown here, so it is left for Marshal.GetLastWin32Error.
        /// </summary>
        static void CloseHandleChecked(ref int state, ref int flow, ref int resumeState, ref object syncRoot, IntPtr handle, string drive)
        {
            state = (DeviceHelper.CloseHandle(handle) ? 1 : 0) * 1 + 52;
        }

        static bool SkipUnlock(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            flow = 6;
            resumeState = 39;
            return false;
        }

        /// <summary>
        /// Dismounts through the locked handle, then sets the same flow 6 and resumeState 36 pair
        /// as SkipDismount.
        /// </summary>
        static bool DismountLockedVolume(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            DismountVolume(drive, handle);
            flow = 6;
            resumeState = 36;
            return false;
        }

        /// <summary>
        /// Clears isReady before setting resumeState 30, so ReturnDriveLookupResult yields false
        /// after this step.
        /// </summary>
        static bool MarkDriveNotFound(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            isReady = false;
            flow = 1;
            resumeState = 30;
            return false;
        }

        /// <summary>
        /// Ejects through the same locked handle and sets state 37, without touching removed.
        /// </summary>
        static bool EjectLockedDevice(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            EjectDevice(drive, handle);
            state = 37;
            return false;
        }

        static bool DisposeVolumeEnumerator(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            devices.Dispose();
            flow = 3;
            return false;
        }

        static bool MarkRemovalSucceeded(ref int state, ref int flow, ref int resumeState, Exception exception, ref IntPtr handle, ref object syncRoot, ref bool removed, ref Exception caught, ref string error, string drive, string message)
        {
            removed = true;
            flow = 6;
            resumeState = 47;
            return false;
        }

        /// <summary>
        /// Volume.Eject(false) reports failure as a string. Null or empty gives 1 * 1 + 10 = 11,
        /// while any message gives 10, and the message stays in error.
        /// </summary>
        static bool EjectCurrentVolume(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            error = volume.Eject(false);
            state = (string.IsNullOrEmpty(error) ? 1 : 0) * 1 + 10;
            return false;
        }

        static bool EndDriveLookupFinally(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<DriveInfo> drives, ref bool isReady, string drive)
        {
            flow = 3;
            return false;
        }

        /// <summary>
        /// Equals on LogicalDrive decides the branch: a match gives 0 * 3 + 9 = 9, and a mismatch
        /// gives 1 * 3 + 9 = 12, the value SkipVolume sets.
        /// </summary>
        static bool MatchVolumeDrive(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            state = ((volume.LogicalDrive.Equals(drive) ? 0 : 1) * 3 + 9);
            return false;
        }

        static bool SkipVolume(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            state = 12;
            return false;
        }


        /// <summary>
        /// Follows the same pattern as SendLockVolume with FSCTL_UNLOCK_VOLUME (0x0009001C).
        /// </summary>
        static bool SendUnlockVolume(ref int state, ref int flow, ref int resumeState, ref uint bytesReturned, IntPtr handle)
        {
            bool succeeded = DeviceHelper.DeviceIoControl(handle, DeviceHelper.FSCTL_UNLOCK_VOLUME, IntPtr.Zero, 0u, IntPtr.Zero, 0u, out bytesReturned, IntPtr.Zero);
            if (!succeeded)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            flow = 0;
            return succeeded;
        }


        /// <summary>
        /// Returns ejected as set by MarkEjectSucceeded or MarkEjectFailed; after LeaveVolumeSearch
        /// it keeps whatever value it held before.
        /// </summary>
        static bool ReturnEjectResult(ref int state, ref int flow, ref int resumeState, Exception exception, ref IEnumerator<Device> devices, ref Volume volume, ref string error, ref object syncRoot, ref bool ejected, ref Exception caught, string drive)
        {
            bool result = ejected;
            flow = 0;
            return result;
        }
    }
}
