/*
 * Registers a device's account at the core from the gateway. When connected is true, a new account
 * is created from the device; otherwise the device's current account is reused with Status set to
 * 1. A successful registration is written back to device.Account and reported through Success.
 */
namespace GalviNia.action.gateway
{
	using DeviceAccount = GalviNia.account.DeviceAccount;
	using Device = GalviNia.device.Device;
	using DeviceConnector = GalviNia.io.DeviceConnector;
	using Logger = GalviNia.logger.Logger;
	using ServiceBridge = GalviNia.service.ServiceBridge;

	public class GatewayDeviceLink<D, C> : GatewayRequest<D, C> where D : DeviceConnector where C : GalviNia.gateway.GatewayContext
	{
		private readonly bool connected;
		private bool success;

		public GatewayDeviceLink(GalviNia.gateway.GatewayInstance<D, C> instance, bool connected) : base(instance)
		{
			this.connected = connected;
		}

		public virtual bool Success
		{
			get
			{
				return success;
			}
		}

		protected internal override void putRequest(ServiceBridge io, Device device, Logger logger)
		{
			DeviceAccount account = null;
			if (connected)
			{
				account = device.newAccount();
				logger.debug("");
				logger.debug("");
				logger.info("CONNECTING DEVICE ACCOUNT \"{0}\" AT CORE..", account);
			}
			else
			{
				account = device.Account;
				if (account != null)
				{
					account.Status = 1;
					logger.info("DISCONNECTING DEVICE ACCOUNT \"{0}\" AT CORE, STAY AVAILABLE..", account);
				}
			}

			// With no account (disconnecting when none is assigned), nothing is sent and success
			// keeps its previous value.
			if (account == null)
			{
				logger.error("UNABLE TO REGISTER ACCOUNT DUE NULL ACCOUNT FOUND");
				return;
			}

			// leaveOpen is true, so the core connection is neither exited nor closed here.
			success = putRegistration(account, 1, true);

			if (success)
			{
				logger.info("REGISTRATION SUCCESS FOR ACCOUNT \"{0}\".", account);
				device.Account = account;
			}
			else
			{
				logger.error("ERRORS DURING REGISTRATING ACCOUNT \"{0}\"", account);
			}
		}
	}

}
