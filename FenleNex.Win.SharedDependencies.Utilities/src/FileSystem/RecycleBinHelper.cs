/*
 * Reads the size of the recycle bin for a root path through shell32's SHQueryRecycleBin. It picks
 * one of two struct layouts by process bitness and returns 0 when the call throws.
 */
using System;
using System.Runtime.InteropServices;

namespace FenleNex.Win.SharedDependencies.Utilities.FileSystem;

public static class RecycleBinHelper
{
    /// <summary>
    /// Pack 4 puts the longs right after cbSize, so this struct is 20 bytes; the Pack 8 twin below
    /// aligns them to 8 and is 24 bytes. cbSize carries that size to the native side.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SHQUERYRBINFO_x86
    {
        public int cbSize;
        public long i64Size;
        public long i64NumItems;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct SHQUERYRBINFO_x64
    {
        public int cbSize;
        public long i64Size;
        public long i64NumItems;
    };

    [DllImport("shell32.dll", EntryPoint = "SHQueryRecycleBin")]
    private static extern int SHQueryRecycleBin_x86(string pszRootPath, ref SHQUERYRBINFO_x86 pSHQueryRBInfo);

    [DllImport("shell32.dll", EntryPoint = "SHQueryRecycleBin")]
    private static extern int SHQueryRecycleBin_x64(string pszRootPath, ref SHQUERYRBINFO_x64 pSHQueryRBInfo);

    public static long GetRecycleBinSize(string rootPath)
    {
        long size;
        try
        {
            // The layout follows the process, not the OS: a 32-bit process on 64-bit Windows takes
            // the x86 branch.
            if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
            {
                SHQUERYRBINFO_x64 info = new SHQUERYRBINFO_x64();
                info.cbSize = Marshal.SizeOf(typeof(SHQUERYRBINFO_x64));
                // The returned status is not checked, so size is whatever i64Size holds after the
                // call; it starts at 0.
                SHQueryRecycleBin_x64(rootPath, ref info);
                size = info.i64Size;
            }
            else
            {
                SHQUERYRBINFO_x86 info = new SHQUERYRBINFO_x86();
                info.cbSize = Marshal.SizeOf(typeof(SHQUERYRBINFO_x86));
                SHQueryRecycleBin_x86(rootPath, ref info);
                size = info.i64Size;
            }
        }
        catch (Exception)
        {
            size = 0L;
        }

        return size;
    }
}
