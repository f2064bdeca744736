using GalviNia.service;

namespace GalviNia.device.context
{
	/// <summary>
	/// Identity and monitor a device answers with when it is served by a DeviceService.
	/// </summary>
	public class DeviceContext : ServiceContext
	{
		private readonly MonitorContext monitor = new MonitorContext();

		public virtual int? DeviceID { get; set; }

		public virtual int? MacAddress { get; set; }

		public virtual int? FirmwareVersion { get; set; }

		public virtual MonitorContext Monitor
		{
			get { return monitor; }
		}
	}
}
