/*
 * Handles a device-connection request on the gateway by asking the gateway service to connect a
 * device through the request's Connection, within the MAX_WAITING and MAX_TIME limits. If a device
 * comes back, it becomes the instance's current device and the instance switches to transparent
 * mode. Two history entries are then recorded and a generic message is returned as the response.
 * The constructor passes true as the replyClosing argument.
 */
namespace GalviNia.action.gateway
{
	using System;

	using DeviceConnector = GalviNia.io.DeviceConnector;
	using GatewayInstance = GalviNia.gateway.GatewayInstance<GalviNia.io.DeviceConnector, GalviNia.gateway.GatewayContext>;

	using Device = GalviNia.device.Device;
	using Logger = GalviNia.logger.Logger;
	using TcpDeviceConnection = GalviNia.message.tcp.TcpDeviceConnection;
	using TcpGenericMessage = GalviNia.message.tcp.TcpGenericMessage;
	using TcpHeader = GalviNia.message.tcp.TcpHeader;
	using TcpMessage = GalviNia.message.tcp.TcpMessage;
	using ServiceBridge = GalviNia.service.ServiceBridge;
	public class GatewayDeviceConnection : GatewayResponse<TcpDeviceConnection>
	{
		private const int MAX_WAITING = 1000;
		private const int MAX_TIME = 0;

		public GatewayDeviceConnection(GalviNia.gateway.GatewayInstance<GalviNia.io.DeviceConnector, GalviNia.gateway.GatewayContext> instance, TcpHeader header) : base(instance, header, true)
		{
		}

		protected internal override Type MessageClass
		{
			get
			{
				return typeof(TcpDeviceConnection);
			}
		}

		protected internal override TcpMessage getResponse(ServiceBridge io, TcpDeviceConnection input, Device device, Logger logger)
		{
			// A null result means no device was connected; the method then returns null.
			Device connected = GatewayService.deviceConnection(input.Connection, MAX_WAITING, MAX_TIME);

			TcpMessage response = null;
			if (connected != null)
			{
				var i = Instance;
				i.Device = connected;
				i.Transparent = true;
				i.putDeviceHistory(string.Format("DEVICE \"{0}\" CALLED ON {1} HAS ", i.Device, DateTime.Now) + string.Format("TIME {0}", i.Device.BirthTime), i.Device, DateTime.Now, i.Device.BirthTime);
				i.putDeviceHistory("USING {0}", connected.Description);

				response = new TcpGenericMessage();
				logger.debug("ACTIVATING GATEWAY TRANSPARENT MODE ON DEVICE \"{0}\"..", connected);
			}
			return response;
		}

		/// <summary>
		/// Sends the reply through replyCoreRequest instead of the bridge's replyTcpRequest.
		/// </summary>
		protected internal override bool replyTcpRequest(ServiceBridge io, int? messageType, TcpHeader response)
		{
			return io.replyCoreRequest(messageType, response);
		}
	}

}
