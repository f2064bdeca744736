namespace GalviNia.measure.unit
{
	/// <summary>
	/// Italian coding of the GGN customer, with the potential prefix in capitals.
	/// </summary>
	public class GGNItalyMeasureUnitCoder : MeasureUnitCoder
	{
		public GGNItalyMeasureUnitCoder() : base("DDP", "A", "Vcc")
		{
		}
	}
}
