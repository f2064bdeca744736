namespace GalviNia.measure.unit
{
	/// <summary>
	/// Spanish coding of the GGN customer, with the potential prefix in capitals.
	/// </summary>
	public class GGNAldezoMeasureUnitCoder : MeasureUnitCoder
	{
		public GGNAldezoMeasureUnitCoder() : base("DP", "Amp", "Vcc")
		{
		}
	}
}
