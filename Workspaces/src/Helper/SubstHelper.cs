/*
 * Drive letters that stand for a folder (what subst makes), through kernel32's DOS device table.
 * A subst drive's device target starts with \??\ followed by the folder. Failures are logged and
 * give false or an empty string, never an exception.
 */
using log4net;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Workspaces.Helper
{
    public static class SubstHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string SUBST_TARGET_PREFIX = @"\??\";
        private const int DDD_REMOVE_DEFINITION = 0x2;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, uint ucchMax);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool DefineDosDevice(int dwFlags, string lpDeviceName, string lpTargetPath);

        public static bool IsSubstDrive(char driveLetter)
        {
            return GetDeviceTarget(driveLetter).StartsWith(SUBST_TARGET_PREFIX, StringComparison.Ordinal);
        }

        /// <summary>
        /// The folder a subst drive stands for, such as "C:\Projects\Alpha"; empty for other drives.
        /// </summary>
        public static string GetLocalDriveMapping(char driveLetter)
        {
            var target = GetDeviceTarget(driveLetter);
            return target.StartsWith(SUBST_TARGET_PREFIX, StringComparison.Ordinal) ? target[SUBST_TARGET_PREFIX.Length..] : string.Empty;
        }

        public static bool CreateSubstDrive(char driveLetter, string path)
        {
            try
            {
                return DefineDosDevice(0, $"{driveLetter}:", path);
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in {nameof(CreateSubstDrive)}. Message: {e.Message}");
                return false;
            }
        }

        public static bool RemoveSubstDrive(char driveLetter)
        {
            try
            {
                return DefineDosDevice(DDD_REMOVE_DEFINITION, $"{driveLetter}:", null);
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in {nameof(RemoveSubstDrive)}. Message: {e.Message}");
                return false;
            }
        }

        private static string GetDeviceTarget(char driveLetter)
        {
            try
            {
                var target = new StringBuilder(1024);
                return QueryDosDevice($"{driveLetter}:", target, (uint)target.Capacity) == 0 ? string.Empty : target.ToString();
            }
            catch (Exception e)
            {
                _logger.Debug($"Exception in {nameof(GetDeviceTarget)}. Message: {e.Message}");
                return string.Empty;
            }
        }
    }
}
