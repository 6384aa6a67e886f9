/*
 * An exception type whose static constructor runs InitializeStaticData once before first use.
 */
using System;

namespace FenleNex.Win.SharedDependencies.Utilities.ExplorerExtension
{
    public partial class MultipleWindowsOpenException : Exception
    {
        private static nint[] m_StaticData;

        static MultipleWindowsOpenException() => InitializeStaticData();
    }
}
