using GalviNia.action;
using GalviNia.io.ethernet;
using GalviNia.message.tcp;
using GalviNia.service;
using Sockets.Plugin.Abstractions;

namespace GalviNia.application
{
	/// <summary>
	/// One session of an application with the core; messages coming from the core are answered
	/// by their application response.
	/// </summary>
	public class ApplicationInstance : ClientInstance<ApplicationService, ApplicationContext, ApplicationInstance>
	{
		public ApplicationInstance(int? requestID, ITcpSocketClient socket, ApplicationService service) : base(requestID, socket, service)
		{
		}

		public override void run()
		{
			doProcess();
		}

		protected internal override IResponse getResponse(TcpMessage message)
		{
			return message.getApplicationResponse(this);
		}

		protected internal override void onExitMessage(TcpHeader header, EthernetBridge io)
		{
			io.close();
		}
	}
}
