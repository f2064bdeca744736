namespace GalviNia.measure.unit
{
	/// <summary>
	/// Coding of the DorsaTra customer: potential differences as "Vp".
	/// </summary>
	public class DorsaTraMeasureUnitCoder : MeasureUnitCoder
	{
		public DorsaTraMeasureUnitCoder() : base("Vp", "Amp", "Vdc")
		{
		}
	}
}
