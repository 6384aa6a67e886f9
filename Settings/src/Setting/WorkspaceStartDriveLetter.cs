/*
 * Reads, writes and deletes a single string setting with no detail, checking the type through the
 * base class before each read and write.
 */
using System;
using Settings.Interfaces;
using System.Security.Cryptography.X509Certificates;
using Utilities.Conversion.Extensions;

namespace Settings.Setting
{
    internal class WorkspaceStartDriveLetter : SpecificSettingBase
    {
        public override T GetValue<T>()
        {
            ValidateIsString<T>();

            // The default passed when reading is "M".
            return GetRegistryValue((T)Convert.ChangeType("M", typeof(T)));
        }

        public override void SetValue<T>(T newValue)
        {
            ValidateIsString<T>(newValue);
            SetRegistryKeyValue(newValue);
        }

        public override void DeleteValue() => DeleteRegistryKeyValue();
    }
}
