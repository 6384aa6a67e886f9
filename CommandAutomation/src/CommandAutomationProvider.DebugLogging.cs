using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Settings;

namespace CommandAutomation
{
	public partial class CommandAutomationProvider
	{
		// Turns on debug logging now and keeps it on through the setting (read at the next start).
		private void SetDebugLoggingEnabled()
		{
			m_Logger.Info($"Enabling debug logging");
			m_CallbackLogger.Info($"Enabling debug logging");
			SettingProvider.Instance.GetSetting("DebugLoggingEnabled").SetValue(true);

			Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
			if (hierarchy.Root.Level > Level.Debug)
			{
				hierarchy.Root.Level = Level.Debug;
				hierarchy.RaiseConfigurationChanged(EventArgs.Empty);
			}
		}
	}
}
