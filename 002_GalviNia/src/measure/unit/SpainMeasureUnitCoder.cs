namespace GalviNia.measure.unit
{
	/// <summary>
	/// Spanish standard coding: potential differences as "Dp".
	/// </summary>
	public class SpainMeasureUnitCoder : MeasureUnitCoder
	{
		public SpainMeasureUnitCoder() : base("Dp", "Amp", "Vcc")
		{
		}
	}
}
