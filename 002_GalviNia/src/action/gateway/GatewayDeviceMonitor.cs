/*
 * Response handler for transport messages that arrive at the gateway; its constructor passes true
 * as the replyClosing argument.
 */
namespace GalviNia.action.gateway
{
	using System;

	using DeviceConnector = GalviNia.io.DeviceConnector;
	using GatewayInstance = GalviNia.gateway.GatewayInstance<GalviNia.io.DeviceConnector, GalviNia.gateway.GatewayContext>;
	using Device = GalviNia.device.Device;
	using Logger = GalviNia.logger.Logger;
	using TcpGenericMessage = GalviNia.message.tcp.TcpGenericMessage;
	using TcpHeader = GalviNia.message.tcp.TcpHeader;
	using TcpMessage = GalviNia.message.tcp.TcpMessage;
	using TcpTransportMessage = GalviNia.message.tcp.TcpTransportMessage;
	using ServiceBridge = GalviNia.service.ServiceBridge;
	public class GatewayDeviceMonitor : GatewayResponse<TcpTransportMessage>
	{
		public GatewayDeviceMonitor(GalviNia.gateway.GatewayInstance<GalviNia.io.DeviceConnector, GalviNia.gateway.GatewayContext> instance, TcpHeader header) : base(instance, header, true)
		{
		}

		/// <summary>
		/// In ActionResponse.takeResponse only its Name is used, in the error logged when the
		/// payload cannot be read.
		/// </summary>
		protected internal override Type MessageClass
		{
			get
			{
				return typeof(TcpTransportMessage);
			}
		}

		/// <summary>
		/// Returns null, so no response message is built here.
		/// </summary>
		protected internal override TcpMessage getResponse(ServiceBridge io, TcpTransportMessage input, Device device, Logger logger)
		{
			input.hasFormat(1);
			return null;
		}

	}

}
