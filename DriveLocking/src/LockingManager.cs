using DriveLocking.Interfaces;
using log4net;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Settings;
using System.Linq;
using Service;
using Service.Interfaces;


namespace DriveLocking
{
    public class LockingManager : IDriveLocking
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public static LockingManager Instance { get; } = new LockingManager();
        private readonly PLDRLManager _PLDRLManager = new PLDRLManager();
        private ulong _PLDRL_FeatureFlags = 0;

        private LockingManager()
        {
            _logger.Info($"Using pldrl version {_PLDRLManager.GetVersion()}");
            SetFeatureFlags();
        }

        public LockingResult StartLocking()
        {
            var pldrl_bin_path = Path.Combine(SettingProvider.Instance.ExecutingAssemblyDirectoryPath,
                "pldrl.bin");
            var access_helper_path = Path.Combine(SettingProvider.Instance.ExecutingAssemblyDirectoryPath,
                "AvidSharedStorageAccess.dll");
            _logger.Debug("Starting locking");

            try
            {
                Helpers.PortHelper.IsPortInUse(4895);
                LockingStatus status;
                _PLDRLManager.SetLogsCallback(LogPLDRL);

                if (!SettingProvider.Instance.GetSetting("AlternativeLoadEnabled").GetValue<bool>())
                {
                    if (!ServiceProvider.Instance.ServiceSwappedFiles)
                    {
                        _logger.Error($"Error on StartLocking. AvidSharedStorageAccess.dll is missing");
                        return LockingResult.ERROR;
                    }
                    else
                    {
                        _logger.Debug($"AvidSharedStorageAccess.dll found");
                    }
                    status = (LockingStatus)_PLDRLManager.Start(pldrl_bin_path, IsLockingSupported, _PLDRL_FeatureFlags);
                }
                else
                {
                    _logger.Info("Alternative load is enabled");
                    status = (LockingStatus)_PLDRLManager.StartEx(pldrl_bin_path, access_helper_path, IsLockingSupported, _PLDRL_FeatureFlags);
                }

                if (CollectionHelper.In(status, LockingStatus.PLDRL_STATUS_OK, LockingStatus.PLDRL_STATUS_ALREADY_STARTED))
                {
                    _logger.Info($"Success on StartLocking. Status = {status}");
                    return LockingResult.SUCCESS;
                }
                else
                {
                    _logger.Error($"Error on StartLocking. Status = {status}");
                    return LockingResult.ERROR;
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in StartLocking. Message: {e.Message}");
                return LockingResult.ERROR;
            }
        }

        public LockingResult StopLocking()
        {
            _logger.Debug("Stop locking");

            try
            {
                return _PLDRLManager.Stop() ? LockingResult.SUCCESS : LockingResult.ERROR;
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in StopLocking. Message: {e.Message}");
                return LockingResult.ERROR;
            }
        }

        private bool IsLockingSupported(int pathType, string path)
        {
            var item = ItemsProvider.Instance.GetItems()?.FirstOrDefault(i => i?.Path?.Equals(path, StringComparison.InvariantCultureIgnoreCase) == true);
            if (item is not null)
            {
                if (item is Interfaces.IVolume volume)
                {
                    if (volume.EnabledByStorage.Ignore && !volume.EnabledByUserVolume.OverwriteEnabledByStorage)
                    {
                        _logger.Debug($"Locking not allowed for {path}, ignored by storage");
                        return false;
                    }
                    if (volume.EnabledByUserVolume.Ignore)
                    {
                        _logger.Debug($"Locking not allowed for {path}, ignored by user");
                        return false;
                    }
                }
                if (item is Items.LucidLinkFilespace lli)
                {
                    if (!lli.IsAllowed)
                    {
                        _logger.Debug($"Remote locking not allowed for {path} (license extension required)");
                        return false;
                    }
                    _logger.Debug($"Remote locking allowed for {path}");
                    return true;
                }
                if (item is Items.SuiteDrive suiteDrive)
                {
                    if (!suiteDrive.IsAllowed)
                    {
                        _logger.Debug($"Remote locking not allowed for {path} (license extension required)");
                        return false;
                    }
                    _logger.Debug($"Remote locking allowed for {path}");
                    return true;
                }
                if (item is Items.LockableMappedNetworkDrive)
                {
                    _logger.Debug($"Local locking allowed for {path}");
                    return true;
                }
                if (item is Interfaces.ILockableWorkspace loc && loc.Workspace.IsEnabled)
                {
                    _logger.Debug($"Local locking allowed for {path}");
                    return true;
                }
            }
            _logger.Debug($"Locking not allowed for {path}");
            return false;
        }

        private void SetFeatureFlags()
        {
            if (SettingProvider.Instance.GetSetting("ACLSupportEnabled").GetValue<bool>())
            {
                _PLDRL_FeatureFlags |= PLDRLManager.STARTMODE_ACLON;
                _logger.Info("ACL Support is enabled");
            }
            else
            {
                _logger.Info("ACL Support is disabled");
            }

            if ((CollectionHelper.In(FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController.Instance.LicenseInformation.LicenseState, FenleNex.Win.SharedDependencies.LicenseController.License.Types.LicenseState.SERIALIZED) && FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController.Instance.LicenseInformation.Pro
                || CollectionHelper.In(FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController.Instance.LicenseInformation.LicenseState,FenleNex.Win.SharedDependencies.LicenseController.License.Types.LicenseState.NOLICENSE, FenleNex.Win.SharedDependencies.LicenseController.License.Types.LicenseState.NOLICENSE_TRIAL))
                && SettingProvider.Instance.GetSetting("NexisSupportEnabled").GetValue<bool>())
            {
                _PLDRL_FeatureFlags |= PLDRLManager.STARTMODE_PLDRL | PLDRLManager.STARTMODE_NEXIS;
                _logger.Info("Nexis Support is enabled");
            }
            else
            {
                _PLDRL_FeatureFlags |= PLDRLManager.STARTMODE_PLDRL;
                _logger.Info("Nexis Support is disabled");
            }

            if (SettingProvider.Instance.GetSetting("DebugLoggingEnabled").GetValue<bool>())
            {
                _PLDRL_FeatureFlags |= PLDRLManager.STARTMODE_VERBOSE;
                _logger.Debug("Verbose logging is enabled");
            }
        }

        private void LogPLDRL(string Message)
        {
            _logger.Debug(Message.TrimEnd());
        }
    }
}
