using GalviNia.message.id;

namespace GalviNia.measure.unit
{
	/// <summary>
	/// Cables that read a current through a second shunt, by the name of their movement.
	/// </summary>
	public static class IMovement
	{
		public const int PRESSURE_CALBEBEX_BALTASAR = ICable.CABLE_DALRANOR_CPC_SD;

		public const int PRESSURE_CALBEBEX_BERNALDO = ICable.CABLE_WELBEREL_EPC_DF_AL;

		public const int PRESSURE_CALBEBEX_LAZARO = ICable.CABLE_WELBEREL_EPC_DF_AL_AD;

		public const int TEMPERATURE_CALBEBEX_EXT = ICable.CABLE_E_CP_RD;

		public const int PRESSURE_CALBEBEX_MELCHOR = ICable.CABLE_TP_FREE_I;
	}
}
