namespace GalviNia.measure.unit
{
	/// <summary>
	/// Coding of the Dalranor customer: potential differences as "Ep".
	/// </summary>
	public class DalranorMeasureUnitCoder : MeasureUnitCoder
	{
		public DalranorMeasureUnitCoder() : base("Ep", "Amp", "Vdc")
		{
		}
	}
}
