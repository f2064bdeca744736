using System;
using GalviNia.action;
using GalviNia.device.context;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.tcp;
using GalviNia.service;
using Sockets.Plugin.Abstractions;
using TorneLor.utility;

namespace GalviNia.device
{
	/// <summary>
	/// Plays a device on one bridge: every bin request taken from the bridge is answered by its
	/// device response, with the identity and monitor of the service's device context (or the
	/// built-in values without a service), until the exit message or the bridge closes.
	/// </summary>
	public class DeviceInstance<B> : ClientInstance<DeviceService<B>, DeviceContext, DeviceInstance<B>>, IDeviceContextListener where B : IDeviceBridge
	{
		private const long IDLE_DELAY = 200L;

		private readonly B bridge;

		public DeviceInstance(int? requestID, B bridge, DeviceService<B> service) : base(requestID, null, service)
		{
			this.bridge = bridge;
		}

		/// <summary>
		/// Serves the accepted socket itself: the instance's Ethernet bridge must be a B.
		/// </summary>
		public DeviceInstance(int? requestID, ITcpSocketClient socket, DeviceService<B> service) : base(requestID, socket, service)
		{
			this.bridge = (B)(object)Ethernet;
		}

		public virtual B Bridge
		{
			get { return bridge; }
		}

		public virtual DeviceContext getDeviceContext(Type messageClass)
		{
			return Service?.Context;
		}

		public override void run()
		{
			Logger logger = Logger;
			IDeviceContextListener listener = Service != null ? this : null;
			Exit = false;
			try
			{
				while (!Exit && bridge.Open)
				{
					BinHeader header = bridge.takeBinRequest<BinMessage>(null);
					if (header == null || header.Message == null)
					{
						MonitorUtility.sleeping(IDLE_DELAY);
						continue;
					}
					IDeviceResponse response = header.Message.getDeviceResponse(this);
					response.takeDeviceResponse(listener);
					incLifeCounter();
					if (header.OperationID == Message<BinHeader, BinMessage>.EXIT)
					{
						Exit = true;
					}
				}
			}
			catch (Exception e)
			{
				logger.exception(e);
				logger.error("ERRORS SERVING DEVICE REQUESTS ON \"{0}\"!", bridge.Description);
			}
			finally
			{
				bridge.close();
				if (RequestID.HasValue && Service != null)
				{
					Service.removeClientInstance(RequestID);
				}
			}
		}

		/// <summary>
		/// A bin request carried by a transport message is answered by its device response.
		/// </summary>
		protected internal override IResponse getResponse(TcpMessage message)
		{
			BinHeader header = (message as TcpTransportMessage)?.Message as BinHeader;
			return header?.Message?.getDeviceResponse(this);
		}

		protected internal override void onExitMessage(TcpHeader header, EthernetBridge io)
		{
			bridge.close();
		}
	}
}
