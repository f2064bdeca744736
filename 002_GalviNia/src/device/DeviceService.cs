using GalviNia.device.context;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.service;
using Sockets.Plugin.Abstractions;

namespace GalviNia.device
{
	/// <summary>
	/// Accepts connections on a port and plays, on each, the device described by its context.
	/// </summary>
	public class DeviceService<B> : ServiceCommunication<DeviceContext, DeviceInstance<B>, DeviceService<B>> where B : IDeviceBridge
	{
		public DeviceService(int port, DeviceContext context) : base(ILoggerSource.SOURCE_APPLICATION, "DeviceService-" + context.DeviceID, port, context)
		{
		}

		public override string Hello
		{
			get { return "DEVICE"; }
		}

		public override DeviceInstance<B> newClientInstance(int? requestId, ITcpSocketClient socket)
		{
			return new DeviceInstance<B>(requestId, socket, this);
		}
	}
}
