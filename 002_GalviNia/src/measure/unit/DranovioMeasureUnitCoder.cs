namespace GalviNia.measure.unit
{
	/// <summary>
	/// Coding of the Dranovio customer: potential differences as "Pot".
	/// </summary>
	public class DranovioMeasureUnitCoder : MeasureUnitCoder
	{
		public DranovioMeasureUnitCoder() : base("Pot", "Amp", "Vdc")
		{
		}
	}
}
