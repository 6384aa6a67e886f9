/*
 * A workspace as WorkspaceManager keeps it: the saved entry, how its folder is reached (Mapping),
 * its group and whether storage defines it. Mount and Unmount make or drop the subst drive and its
 * label in the file explorer; a failure there is logged, as the label is only cosmetic and subst
 * fails only for a letter already taken.
 */
using log4net;
using System;
using System.Reflection;
using Workspaces.Helper;
using Workspaces.Interfaces;

namespace Workspaces
{
    internal class Workspace : WorkspaceBase, IWorkspace
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string m_Group = string.Empty;
        private bool m_IsDefinedByStorage;
        private bool m_IsEnabledForEveryone = true;

        public string Mapping { get; set; }

        public string Group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != value)
                {
                    m_Group = value;
                    OnPropertyChanged(nameof(Group));
                }
            }
        }

        public bool IsDefinedByStorage
        {
            get { return m_IsDefinedByStorage; }
            set
            {
                if (m_IsDefinedByStorage != value)
                {
                    m_IsDefinedByStorage = value;
                    OnPropertyChanged(nameof(IsDefinedByStorage));
                }
            }
        }

        public bool IsEnabledForEveryone
        {
            get { return m_IsEnabledForEveryone; }
            set
            {
                if (m_IsEnabledForEveryone != value)
                {
                    m_IsEnabledForEveryone = value;
                    OnPropertyChanged(nameof(IsEnabledForEveryone));
                }
            }
        }

        internal static Workspace FromJsonModel(WorkspaceJsonModel model)
        {
            return new Workspace
            {
                Id = model.Id,
                Path = model.Path,
                DriveLetter = model.DriveLetter,
                IsEnabled = model.IsEnabled,
                IsDefinedByStorage = model.IsDefinedByStorage,
                IsForceReenabled = model.IsForceReenabled,
                IsReachable = model.IsReachable,
                Group = model.Group ?? string.Empty
            };
        }

        internal WorkspaceJsonModel ToJsonModel()
        {
            return new WorkspaceJsonModel
            {
                Id = Id,
                Path = Path,
                DriveLetter = DriveLetter,
                IsEnabled = IsEnabled,
                IsDefinedByStorage = IsDefinedByStorage,
                IsForceReenabled = IsForceReenabled,
                IsReachable = IsReachable,
                Group = Group
            };
        }

        /// <summary>
        /// True when the workspace's letter is a subst drive for its folder.
        /// </summary>
        internal bool IsMounted => string.Equals(SubstHelper.GetLocalDriveMapping(DriveLetter).TrimEnd('\\'), Path.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase);

        internal void Mount()
        {
            // A subst drive left from an earlier run for this folder is kept as it is.
            if (!IsMounted && !SubstHelper.CreateSubstDrive(DriveLetter, Path))
            {
                _logger.Error($"Could not mount {Path} as {DriveLetter}:");
            }

            try
            {
                SetVolumeLabel(DriveLetter, Path);
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in {nameof(SetVolumeLabel)}. Message: {e.Message}");
            }
        }

        internal void Unmount()
        {
            if (!SubstHelper.RemoveSubstDrive(DriveLetter))
            {
                _logger.Error($"Could not unmount {DriveLetter}:");
            }

            try
            {
                RemoveVolumeLabel(DriveLetter);
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in {nameof(RemoveVolumeLabel)}. Message: {e.Message}");
            }
        }
    }
}
