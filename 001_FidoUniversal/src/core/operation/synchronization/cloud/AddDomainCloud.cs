/*
 * Checks a domain's serial number against the cloud, registers this device for that domain and
 * stores the domain locally. doSync stops with an error code at the first failed step: the server
 * is unreachable, no domain matches the serial with the expected name, or registration is refused.
 * The local row is written only after registration is accepted.
 */
using System.Collections.Generic;
using FidoUniversal.core.operation;
using FidoUniversal.domain;
using FidoUniversal.webprotection.domain;
using FidoUniversal.db;
using FidoUniversal.utility;

namespace FidoUniversal.core.operation.synchronization.cloud
{
	public class AddDomainCloud : SyncCloud<Domain>
	{

		/// <summary>
		/// Input domain that supplies the serial number to look up and the DomainName the server's
		/// answer must match.
		/// </summary>
		private Domain data;
		/// <summary>
		/// Domain returned by the server. It stays null if the server was unreachable, and may be
		/// null or mismatched when the check fails.
		/// </summary>
		public Domain domain { get; set; }
		/// <summary>
		/// Set only after an accepted registration: true when a local row with the same DomainID
		/// already existed before it was replaced.
		/// </summary>
		public bool DomainAlreadyExist { get; set; }

		public AddDomainCloud(CoreContext context, Domain data) : base(context, false)
		{
			this.data = data;
			DomainAlreadyExist = false;
		}

		protected override bool doSync()
		{
			bool ret = false;
			// CHECK FOR AVAILABILITY OF SERVER
			listener.onProgress(1, 1, "Checking Serial", (0.0), null);
			ret = context.odataManager.IsServerReachable();
			listener.onProgress(1, 1, "Checking Serial", (10.0), null);

			// TROVA IL DOMINIO OGGETTO PER IL SERIAL NUMBER IN INPUT 
			if (ret)
			{
				domain = context.odataManager.GetDomain(this.data.SerialNumber);
				listener.onProgress(1, 1, "Checking Serial", (50.0), null);

				// A domain found under the serial but with a different name is reported the same
				// way as a missing domain.
				ret = domain != null && domain.DomainName == data.DomainName;
				if (ret)
				{   
					listener.onProgress(1, 1, "Checking Serial", (80.0), null);
					if (RegisterDomain(domain.DomainID.Value))
					{
						// Checked before the delete below, because the delete would remove the
						// very row this looks for.
						DomainAlreadyExist = CheckExistingDomain(domain.DomainID.Value);

						// Delete then insert replaces any stored copy with the server's version.
						// Only the insert's result decides the return value.
						context.mainDatabaseManager.deleteItem(domain);
						ret = context.mainDatabaseManager.insertItem(domain);
						listener.onProgress(1, 1, "Checking Serial", (100.00), null);
					}
					else
					{
						listener.onProgress(1, 1, "Checking Serial", (100.00), null);
						operationError = CoreOperationException.ErrorNumber.ERROR_DEVICE_NOT_REGISTERED;
					}
				}
				else
				{
					listener.onProgress(1, 1, "Checking Serial", (100.00), null);
					operationError = CoreOperationException.ErrorNumber.ERROR_2619_SERVER_MISSING_DOMAIN_INFORMATION;
				}
			}
			else
			{
				listener.onProgress(1, 1, "Checking Serial", (100.00), null);
				operationError = CoreOperationException.ErrorNumber.ERROR_2617_NO_NETWORK_CONNECTION;
			}
			return ret;

		}

		private bool RegisterDomain(int domainID)
		{			
			// Sent as PENDING; the status in the server's reply decides the outcome.
			RegisteredDevice rd = new RegisteredDevice()
			{
				DomainID = domainID,
               	DeviceIdentifier = XamDeviceManager.Instance.GetDeviceUniqueIdentifier(),
				DeviceInfo = XamDeviceManager.Instance.GetDeviceInfo(),
				RegistrationStatus = RegisteredDevice.RegistrationStatuses.PENDING
			};

			rd = context.odataManager.RegisterDomain(rd);

            // Only ACCEPTED counts as registered; a null reply or any other status fails.
            return (rd != null && rd.RegistrationStatus == RegisteredDevice.RegistrationStatuses.ACCEPTED);
		}

		private bool CheckExistingDomain(int domainID)
		{
			// A Domain with only DomainID set is used as the filter for the local lookup.
			Domain domain = new Domain();
			domain.DomainID = domainID;
			List<Domain> list = context.mainDatabaseManager.listDomains(domain);
			return (list != null && list.Count > 0);
		}
	}
}
