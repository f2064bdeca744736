namespace GalviNia.device.context
{
	/// <summary>
	/// What a device reports for one sampler in its monitor: the measure point, its unit and
	/// average value.
	/// </summary>
	public class SamplerContext
	{
		public virtual string Point { get; set; }

		public virtual int? MeasureUnit { get; set; }

		public virtual float? MeasureAvgValue { get; set; }
	}
}
