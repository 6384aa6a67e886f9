/*
 * Handles one detail of a setting, Cookies. Each override rejects a null, empty or whitespace
 * detail and compares it in upper case, so any casing matches. A match hands the fixed value name
 * "Cookies" to the registry helpers of SpecificSettingBase, and any other detail goes to
 * ThrowArgumentException.
 */
using System;
using Settings.Interfaces;
using Utilities;
using Utilities.ExitCodes;
using System.Security.Cryptography.X509Certificates;
using Resources;
using Utilities.Conversion.Extensions;

namespace Settings.Setting
{
    internal class UserApi : SpecificSettingBase
    {
        public override T GetValue<T>(string settingDetail)
        {
            if (string.IsNullOrWhiteSpace(settingDetail))
            {
                throw new ArgumentException("The provided string is empty");
            }
            
            if (settingDetail.ToUpper() == "COOKIES")
            {
                // An empty byte array, converted to T, is passed as the default value. For
                // example, both "cookies" and "COOKIES" reach this call.
                return GetRegistryValueSpecialization((T)Convert.ChangeType(new byte[0], typeof(T)), "Cookies");
            }
            
            ThrowArgumentException("Setting Detail: " + settingDetail + " does not exists");

            // Runs only if the call above returns, and yields an empty string converted to T.
            return (T)Convert.ChangeType(string.Empty, typeof(T));
        }

        public override void SetValue<T>(T newValue, string settingDetail)
        {
            if (string.IsNullOrWhiteSpace(settingDetail))
            {
                throw new ArgumentException("The provided string is empty");
            }

            if (settingDetail.ToUpper() == "COOKIES")
            {
                // T is checked against byte[] before anything is written.
                ValidateIsOfType<T>(typeof(byte[]));
                SetRegistryKeyValue<T>(newValue, "Cookies");

                return;
            }
            
            ThrowArgumentException("Setting Detail: " + settingDetail + " does not exists");
        }

        public override void DeleteValue(string settingDetail)
        {
            if (string.IsNullOrWhiteSpace(settingDetail))
            {
                throw new ArgumentException("The provided string is empty");
            }

            if (settingDetail.ToUpper() == "COOKIES")
            {
                DeleteRegistryKeyValue("Cookies");
                return;
            }
            
            ThrowArgumentException("Setting Detail: " + settingDetail + " does not exists");
        }
    }
}
