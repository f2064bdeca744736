using GalviNia.logger;
using GalviNia.service;
using Sockets.Plugin.Abstractions;

namespace GalviNia.core
{
	/// <summary>
	/// The core server: accepts gateways, applications and devices on the context's server port
	/// and serves each connection with a CoreInstance.
	/// </summary>
	public class CoreService : ServiceCommunication<CoreContext, CoreInstance, CoreService>
	{
		public CoreService(CoreContext context) : base(ILoggerSource.SOURCE_APPLICATION, "CoreService-" + context.Name, context.ServerPort, context)
		{
		}

		public override string Hello
		{
			get { return "CORE"; }
		}

		public override CoreInstance newClientInstance(int? requestId, ITcpSocketClient socket)
		{
			return new CoreInstance(requestId, socket, this);
		}
	}
}
