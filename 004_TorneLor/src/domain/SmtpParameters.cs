/*
 * Reads mail profile settings through the FileProperties base, building each key as
 * "Smtp.<identifier>.<name>", so one file can hold several profiles side by side. Text getters
 * default to null and flag getters to false.
 */
namespace TorneLor.domain
{
	using System.Collections.Generic;
	using TorneLor.propertie;

	/// <summary>
	/// Shared mail profiles read from a properties file, each key under "Smtp.&lt;identifier&gt;.".
	/// </summary>
	public class SmtpParameters : FileProperties
	{
		/// <summary>
		/// Passes false as the base's autoChange argument, the same flag that FilePropertiesExt
		/// forwards.
		/// </summary>
		public SmtpParameters(string resource) : base(resource, false)
		{
		}

		private string key(string identifier, string name)
		{
			// For example, key("main", "Hostname") gives "Smtp.main.Hostname"; a null identifier
			// is concatenated as empty, giving "Smtp..Hostname".
			return "Smtp." + identifier + "." + name;
		}

		public virtual string getHostname(string identifier) { return getStringKey(key(identifier, "Hostname"), null); }

		public virtual string getUsername(string identifier) { return getStringKey(key(identifier, "Username"), null); }

		public virtual string getPassword(string identifier) { return getStringKey(key(identifier, "Password"), null); }

		public virtual string getSender(string identifier) { return getStringKey(key(identifier, "Sender"), null); }

		public virtual IList<string> getReceiversA(string identifier) { return getStringListKey(key(identifier, "ReceiversA")); }

		public virtual IList<string> getReceiversCc(string identifier) { return getStringListKey(key(identifier, "ReceiversCc")); }

		public virtual string getAlertPrefix(string identifier) { return getStringKey(key(identifier, "AlertPrefix"), null); }

		public virtual string getMonitorPrefix(string identifier) { return getStringKey(key(identifier, "MonitorPrefix"), null); }

		public virtual string getReviewPrefix(string identifier) { return getStringKey(key(identifier, "ReviewPrefix"), null); }

		public virtual string getStatusPrefix(string identifier) { return getStringKey(key(identifier, "StatusPrefix"), null); }

		/// <summary>
		/// A missing Active key reads as false, so an unconfigured profile counts as inactive.
		/// </summary>
		public virtual bool isActive(string identifier) { return getBooleanKey(key(identifier, "Active"), false); }

		/// <summary>
		/// The key read is "UseAuthentication", which does not match the method name.
		/// </summary>
		public virtual bool isAuthentication(string identifier) { return getBooleanKey(key(identifier, "UseAuthentication"), false); }

		public virtual bool isSendPowerSms(string identifier) { return getBooleanKey(key(identifier, "SendPowerSms"), false); }
	}
}
