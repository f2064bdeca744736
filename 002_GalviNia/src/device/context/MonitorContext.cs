using GalviNia.utility;

namespace GalviNia.device.context
{
	/// <summary>
	/// What a device reports in its smart monitor: battery, radio levels and the samplers by
	/// sampler id.
	/// </summary>
	public class MonitorContext
	{
		private readonly HashMap<int?, SamplerContext> listSamplers = new HashMap<int?, SamplerContext>();

		public virtual int? Battery { get; set; }

		public virtual int? Dbm { get; set; }

		public virtual int? Rs { get; set; }

		public virtual int? GprsSQ { get; set; }

		public virtual int? GsmSQ { get; set; }

		public virtual HashMap<int?, SamplerContext> ListSamplers
		{
			get { return listSamplers; }
		}
	}
}
