namespace GalviNia.measure.unit
{
	/// <summary>
	/// Italian standard coding: potential differences as "Ddp".
	/// </summary>
	public class ItalyMeasureUnitCoder : MeasureUnitCoder
	{
		public ItalyMeasureUnitCoder() : base("Ddp", "A", "Vcc")
		{
		}
	}
}
