using System.Collections.Specialized;
using System.Timers;
using Sentry;
using System.Web;

namespace CommandAutomation
{
	public class Command
	{
		public bool Processed { get; set; }
	}

	public class Restart : Command
	{
	}

	public class Quit : Command
	{
	}

	public class SentryCrash : Command
	{
	}

	public class SentryException : Command
	{
	}

	public class EnableDebugLogging : Command
	{
	}

	public class ShowWindow : Command
	{
	}

	public class ActivateTrial : Command
	{
		public string email { get; set; }
	}

	public class ActivateLicense : Command
	{
		public string key { get; set; }
		public ActivateLicense()
		{
		}
		public ActivateLicense(NameValueCollection parameters)
		{
			// NameValueCollection.Get returns null for a missing key, so key stays null; a null
			// parameters collection makes this constructor throw.
			key = parameters.Get("key");
		}
	}

	public class LicenseActivation : Command
	{
		public string mode { get; set; }
		public string ipAddress { get; set; }
		public string port { get; set; }
		public LicenseActivation()
		{
		}
		public LicenseActivation(NameValueCollection parameters)
		{
			mode = parameters.Get("mode");
			ipAddress = parameters.Get("ipAddress");
			port = parameters.Get("port");
		}
	}

	public class DeactivateLicense : Command

	{
	}

	public class Update : Command
	{
	}

	public class AddWorkspace : Command
	{
		public string path { get; set; }
	}

	public class RemoveWorkspace : Command
	{
		public string path { get; set; }
	}

	public class DisableWorkspace : Command
	{
		public string path { get; set; }
	}
}
