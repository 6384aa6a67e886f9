#region

using System;

using FenleNex.Utilities;

using Util = FenleNex.Utilities.Misc;

#endregion

// ReSharper disable once CheckNamespace
namespace Settings
{
	/// <summary>
	///   Describes the licence type setting
	/// </summary>
	// ReSharper disable once InconsistentNaming
	internal class LicenseType : SpecificSettingBase
	{
		/// <summary>
		///   Get the licence type setting as the enum type passed in
		/// </summary>
		/// <typeparam name="T">Type to get</typeparam>
		/// <returns>The value of the setting</returns>
		public override T GetValue<T>()
		{
			return (T)Enum.ToObject(typeof (T), GetRegistryValue((int)Convert.ChangeType(0, typeof (int))));
		}

		/// <summary>
		///   Set the licence type setting
		/// </summary>
		/// <param name="newValue"></param>
		/// <typeparam name="T">Type of value passed in</typeparam>
		public override void SetValue<T>(T newValue)
		{
			ValidateIsEnum(newValue);
			SetRegistryKeyValue(Convert.ToInt32(newValue));
		}

		/// <summary>
		///   Delete the Setting
		/// </summary>
		public override void DeleteValue()
		{
			DeleteRegistryKeyValue();
		}
	}
}
