using System;
using GalviNia.service;

namespace GalviNia.gateway
{
	/// <summary>
	/// Context of a gateway: its name, how many devices it serves at once and the date before
	/// which report ranges are not requested from devices (none when unset).
	/// </summary>
	public class GatewayContext : ServiceContext
	{
		public virtual string Name { get; set; }

		public virtual int MaxDevices { get; set; }

		public virtual DateTime StartReportRequestDate { get; set; }
	}
}
