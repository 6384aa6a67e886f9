/*
 * Event data holding an array of selected paths. ReturnSelectedPaths returns the stored array
 * itself, not a copy, so element changes made through it are visible to every holder.
 */
using System;
using System.Windows.Automation;

namespace FenleNex.Win.SharedDependencies.Utilities.ExplorerExtension
{
    public partial class ExplorerSelectionHelperEventArgs : EventArgs
    {
        private readonly string[] m_SelectedPaths;
        private static nint[] m_StaticData;

        static ExplorerSelectionHelperEventArgs() => InitializeStaticData();

        private static string[] ReturnSelectedPaths(ref int next, ref int exit, ref int jump, ExplorerSelectionHelperEventArgs args)
        {
            var Result = args.m_SelectedPaths;
            exit = 1;
            return Result;
        }
    }
}
