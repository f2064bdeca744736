using GalviNia.account;
using GalviNia.io;
using GalviNia.service;

namespace GalviNia.core
{
	/// <summary>
	/// Context of a core: its server port and client policy, the assistant it forwards user
	/// installations to, read from GalviNiaPolicy under the core name, and the accounts of the
	/// gateways and devices registered with it.
	/// </summary>
	public class CoreContext : ServiceContext
	{
		private readonly AccountManager accountManager;

		public CoreContext(string name)
		{
			GalviNiaPolicy policy = new GalviNiaPolicy();
			Name = name;
			ServerPort = policy.getCoreContextServerPort(name);
			OnlyLocalhost = policy.getCoreContextOnlyLocalhost(name);
			MaxThreads = policy.getCoreContextMaxThreads(name);
			AssistantHostname = policy.getCoreContextAssistantHostname(name);
			AssistantPort = policy.getCoreContextAssistantPort(name);
			accountManager = new AccountManager();
		}

		public virtual string Name { get; set; }

		public virtual int ServerPort { get; set; }

		public virtual string AssistantHostname { get; set; }

		public virtual int AssistantPort { get; set; }

		public virtual AccountManager AccountManager
		{
			get { return accountManager; }
		}
	}
}
