/*
 * Orders strings as the Windows shell does, with StrCmpLogicalW from Shlwapi, so runs of digits
 * compare by number and "file2" sorts before "file10". CompareLogicalCore returns the negative,
 * zero or positive result and sets exit to 1. The static constructor runs InitializeStaticData
 * once before first use.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace FenleNex.Win.SharedDependencies.Utilities.Comparers
{
    public partial class StringCompareNumerical : Comparer<string>
    {
        private static nint[] m_StaticData;

        static StringCompareNumerical() => InitializeStaticData();

        [DllImport("Shlwapi.dll", EntryPoint = "StrCmpLogicalW", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(string left, string right);
        
        private static int CompareLogicalCore(ref int next, ref int exit, ref int jump, string left, string right)
        {
            var Result = StrCmpLogicalW(left, right);
            exit = 1;
            return Result;
        }
    }
}
