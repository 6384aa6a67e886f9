/*
 * Declares the Win32 interop used to talk to storage devices. It holds flag enums for opening a
 * file or device, P/Invoke signatures for CreateFile, DeviceIoControl, CloseHandle,
 * FlushFileBuffers and GetVolumeNameForVolumeMountPoint, and the control codes and structs that
 * DeviceIoControl takes. The control codes are built by CTL_CODE from device-type, function,
 * method and access constants when the class initializes. VolumeHelper passes the FSCTL codes and
 * IOCTL_STORAGE_EJECT_MEDIA to DeviceIoControl and reads Marshal.GetLastWin32Error when a call
 * fails.
 */
using System;
using System.Runtime.InteropServices;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware
{
    public static class DeviceHelper
    {
        #region Enums

        /// <summary>
        /// Generic access rights for CreateFile. [Flags] lets callers OR them, so GenericRead |
        /// GenericWrite gives 0xC0000000.
        /// </summary>
        [Flags]
        public enum EFileAccess : uint
        {
            GenericRead = 0x80000000,
            GenericWrite = 0x40000000,
            GenericExecute = 0x20000000,
            GenericAll = 0x10000000
        }

        /// <summary>
        /// Mixes attributes in the low bits with open-behaviour flags in the high bits, because
        /// CreateFile takes both in one argument; combine them with |.
        /// </summary>
        [Flags]
        public enum EFileAttributes : uint
        {
            None = 0x0,
            Readonly = 0x00000001,
            Hidden = 0x00000002,
            System = 0x00000004,
            Directory = 0x00000010,
            Archive = 0x00000020,
            Device = 0x00000040,
            Normal = 0x00000080,
            Temporary = 0x00000100,
            SparseFile = 0x00000200,
            ReparsePoint = 0x00000400,
            Compressed = 0x00000800,
            Offline = 0x00001000,
            NotContentIndexed = 0x00002000,
            Encrypted = 0x00004000,
            Write_Through = 0x80000000,
            Overlapped = 0x40000000,
            NoBuffering = 0x20000000,
            RandomAccess = 0x10000000,
            SequentialScan = 0x08000000,
            DeleteOnClose = 0x04000000,
            BackupSemantics = 0x02000000,
            PosixSemantics = 0x01000000,
            OpenReparsePoint = 0x00200000,
            OpenNoRecall = 0x00100000,
            FirstPipeInstance = 0x00080000
        }

        /// <summary>
        /// Not [Flags], because exactly one creation disposition goes to each CreateFile call;
        /// OR-ing them is meaningless, since 3 | 4 reads as 7, which is no member.
        /// </summary>
        public enum EFileCreation : uint
        {
            New = 1,
            CreateAlways = 2,
            OpenExisting = 3,
            OpenAlways = 4,
            TruncateExisting = 5,
        }

        /// <summary>
        /// Share mode granted to other openers of the same file or device; None asks for exclusive
        /// access.
        /// </summary>
        [Flags]
        public enum EFileShare : uint
        {
            None = 0x0,
            Read = 0x1,
            Write = 0x2,
            Delete = 0x4
        }
        #endregion Enums
        #region DLL API Calls
        /// <summary>
        /// Returns the raw handle. SetLastError = true is what lets a failed call be diagnosed with
        /// Marshal.GetLastWin32Error, and each handle obtained here needs a matching CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern IntPtr CreateFile(
            string fileName,
            EFileAccess access,
            EFileShare share,
            IntPtr secAttr,
            EFileCreation creation,
            EFileAttributes flags,
            IntPtr templateFile);

        /// <summary>
        /// ExactSpelling stops the marshaller from probing for A or W suffixed entry points.
        /// Buffers are raw pointers, so callers own their allocation and sizes, and lpBytesReturned
        /// reports how many output bytes were written.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool DeviceIoControl(
            IntPtr hDevice,
            uint dwIoControlCode,
            IntPtr lpInBuffer,
            uint nInBufferSize,
            IntPtr lpOutBuffer,
            uint nOutBufferSize,
            out uint lpBytesReturned,
            IntPtr lpOverlapped);

        [DllImport("kernel32", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Takes a raw handle; when it returns false, the Win32 error is left for
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool FlushFileBuffers(IntPtr handle);

        /// <summary>
        /// The StringBuilder needs a capacity of at least bufferLength characters, because the
        /// native side writes into it up to that length.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool GetVolumeNameForVolumeMountPoint(
            string mountPoint,
            System.Text.StringBuilder name,
            uint bufferLength);
        #endregion DLL API Calls
        // control codes definicitions
        static readonly uint FILE_DEVICE_FILE_SYSTEM = 0x00000009;
        /// <summary>
        /// These are static readonly rather than const, so their values exist only once their
        /// initializers run in textual order. They must stay above the IOCTL and FSCTL fields that
        /// feed them to CTL_CODE, or those codes would be built from zeros.
        /// </summary>
        static readonly uint FILE_DEVICE_MASS_STORAGE = 0x0000002d;

        /// <summary>
        /// Transfer method, stored in the low two bits of a control code; every code built here
        /// uses METHOD_BUFFERED (0).
        /// </summary>
        static readonly uint METHOD_BUFFERED = 0;
        static readonly uint METHOD_IN_DIRECT = 1;
        static readonly uint METHOD_OUT_DIRECT = 2;
        static readonly uint METHOD_NEITHER = 3;

        /// <summary>
        /// Required-access values, which CTL_CODE shifts into bits 14 to 15.
        /// </summary>
        static readonly uint FILE_ANY_ACCESS = 0;
        static readonly uint FILE_SPECIAL_ACCESS = (FILE_ANY_ACCESS);
        static readonly uint FILE_READ_ACCESS = (0x0001);
        static readonly uint FILE_WRITE_ACCESS = (0x0002);

        public static readonly uint IOCTL_SCSI_PASS_THROUGH = 0x0004D004;
        /// <summary>
        /// Worked example: 0x2D &lt;&lt; 16 = 0x2D0000, FILE_READ_ACCESS 1 &lt;&lt; 14 = 0x4000 and
        /// 0x201 &lt;&lt; 2 = 0x804, giving 0x002D4804. IOCTL_STORAGE_EJECT_MEDIA gives 0x002D4808
        /// the same way.
        /// </summary>
        public static uint IOCTL_STORAGE_MEDIA_REMOVAL = CTL_CODE(FILE_DEVICE_MASS_STORAGE, 0x0201,
                                                    METHOD_BUFFERED, FILE_READ_ACCESS);
        public static uint IOCTL_STORAGE_EJECT_MEDIA = CTL_CODE(FILE_DEVICE_MASS_STORAGE, 0x0202,
                                                    METHOD_BUFFERED, FILE_READ_ACCESS);

        /// <summary>
        /// Worked example: 9 &lt;&lt; 16 = 0x90000 and 6 &lt;&lt; 2 = 0x18, so the lock code is
        /// 0x00090018. Unlock gives 0x0009001C and dismount gives 0x00090020.
        /// </summary>
        public static uint FSCTL_LOCK_VOLUME = CTL_CODE(FILE_DEVICE_FILE_SYSTEM, 6, METHOD_BUFFERED, FILE_ANY_ACCESS);
        public static uint FSCTL_UNLOCK_VOLUME = CTL_CODE(FILE_DEVICE_FILE_SYSTEM, 7, METHOD_BUFFERED, FILE_ANY_ACCESS);
        public static uint FSCTL_DISMOUNT_VOLUME = CTL_CODE(FILE_DEVICE_FILE_SYSTEM, 8, METHOD_BUFFERED, FILE_ANY_ACCESS);

        /// <summary>
        /// Packs four parts into one 32-bit code: device type in bits 16 to 31, access in 14 to 15,
        /// function in 2 to 13 and method in 0 to 1. A part wider than its field spills into the
        /// neighbouring field.
        /// </summary>
        static uint CTL_CODE(uint deviceType, uint function, uint method, uint access)
        {
            return ((deviceType) << 16) | ((access) << 14) | ((function) << 2) | (method);
        }

        /// <summary>
        /// Shaped as the input for IOCTL_STORAGE_MEDIA_REMOVAL. UnmanagedType.Bool marshals the
        /// flag as a 4-byte Win32 BOOL, not as a 1-byte value.
        /// </summary>
        public struct PREVENT_MEDIA_REMOVAL
        {
            [MarshalAs(UnmanagedType.Bool)]
            public bool PreventMediaRemoval;
        }

        /// <summary>
        /// Laid out sequentially for marshalling. Because DataBufferOffset is an IntPtr, the
        /// struct's size and later field offsets differ between 32-bit and 64-bit processes.
        /// </summary>
        public struct SCSIPassthrough
        {
            public ushort Length;      // command structure data length in byte
            public byte SCSIStatus;   // SCSI status code
            public byte PathID;       // SCSI bus to use
            public byte TargetID;     // SCSI target to use
            public byte LogicalUnitNumber;   // SCSI LUN to use

            // A Command Descriptor Block is a, usually 6 or 10 byte, data array describing a SCSI commmand.
            // Refer to SCSI specs for details. These two fields must be set in front of every single SCSI
            // command an the actual command data must be transferred into the Buffer array.
            public byte CommandDescriptorBlockLength;
            /// <summary>
            /// Number of sense bytes the device may write at SenseInfoOffset.
            /// </summary>
            public byte SenseInfoLength;

            // direction of operation (0: write, 1: read, 2: unspecified)
            public byte DataIn;

            // transfer size in byte
            public uint DataTransferLength;

            // timeout value in sec
            public uint TimeOutValue;

            // offset of data buffer
            public IntPtr DataBufferOffset;

            // offset of sense buffer
            public uint SenseInfoOffset;

            // SCSI command descriptor block
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] CommandDescriptorBlock;
        }

        /// <summary>
        /// Keeps the pass-through header, a 4-byte filler and a 516-byte buffer in one contiguous
        /// block, so offsets in SPT can point inside the same allocation.
        /// </summary>
        public struct SCSIPassthroughBuffered
        {
            public SCSIPassthrough SPT;
            public uint Filler; // 64 bits aligment
            /// <summary>
            /// ByValArray fields such as Buffer and CommandDescriptorBlock must hold exactly
            /// SizeConst elements when the struct is marshalled, so allocate new byte[516] and new
            /// byte[16].
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 516)]
            public byte[] Buffer;  // data buffer
        }
    }
}
