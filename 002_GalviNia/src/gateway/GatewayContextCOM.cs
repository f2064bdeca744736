using GalviNia.io.com;

namespace GalviNia.gateway
{
	/// <summary>
	/// Context of a gateway that reaches its devices through a serial port: the port name and
	/// its parameters.
	/// </summary>
	public class GatewayContextCOM : GatewayContext
	{
		public virtual string Portname { get; set; }

		public virtual ComPortParameter Parameter { get; set; }
	}
}
