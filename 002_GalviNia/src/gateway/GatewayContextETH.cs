using GalviNia.io;

namespace GalviNia.gateway
{
	/// <summary>
	/// Context of a gateway whose devices connect over Ethernet (GPRS), read from the
	/// GalviNiaPolicy keys of the gateway name.
	/// </summary>
	public class GatewayContextETH : GatewayContext
	{
		public GatewayContextETH(string name)
		{
			GalviNiaPolicy policy = new GalviNiaPolicy();
			Name = name;
			MaxDevices = policy.getGatewayGprsMaxDevices(name);
			MaxThreads = policy.getGatewayGprsMaxThreads(name);
			StartReportRequestDate = policy.getStartReportRequestDate(name);
		}
	}
}
