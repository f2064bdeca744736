using GalviNia.logger;
using GalviNia.service;
using Sockets.Plugin.Abstractions;

namespace GalviNia.application
{
	/// <summary>
	/// Service of an application: it gives the client instances that carry the application's
	/// sessions with the core.
	/// </summary>
	public class ApplicationService : ServiceCommunication<ApplicationContext, ApplicationInstance, ApplicationService>
	{
		public ApplicationService(ApplicationContext context) : base(ILoggerSource.SOURCE_APPLICATION, "ApplicationService-" + context.Name, context.ServerPort, context)
		{
		}

		public override string Hello
		{
			get { return "APPLICATION"; }
		}

		public override ApplicationInstance newClientInstance(int? requestId, ITcpSocketClient socket)
		{
			return new ApplicationInstance(requestId, socket, this);
		}
	}
}
