namespace GalviNia.measure.unit
{
	/// <summary>
	/// English standard coding: potential differences as "Pd".
	/// </summary>
	public class EnglishMeasureUnitCoder : MeasureUnitCoder
	{
		public EnglishMeasureUnitCoder() : base("Pd", "Amp", "Vdc")
		{
		}
	}
}
