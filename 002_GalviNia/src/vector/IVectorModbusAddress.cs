using GalviNia.message.id;

namespace GalviNia.vector
{
	/// <summary>
	/// Modbus input registers of a device's measure vector. A measure is stored at the register of
	/// its unit family; the battery has its own register after them.
	/// </summary>
	public static class IVectorModbusAddress
	{
		public const int ADDRESS_DDP_DC = 30001;
		public const int ADDRESS_DDP_AC = 30002;
		public const int ADDRESS_CURRENT = 30003;
		public const int ADDRESS_VOLTAGE = 30004;
		public const int ADDRESS_PRESSURE = 30005;
		public const int ADDRESS_TEMPERATURE = 30006;
		public const int ADDRESS_BATTERY = 30007;

		/// <summary>
		/// Returns the register of a measure unit, or null for a null unit or a unit whose family
		/// has no register.
		/// </summary>
		public static int? getAddress(int? unit)
		{
			if (unit == null)
			{
				return null;
			}
			int value = unit.Value;
			if (IMeasureUnit.isDdpDcUnit(value))
			{
				return ADDRESS_DDP_DC;
			}
			if (IMeasureUnit.isDdpAcUnit(value))
			{
				return ADDRESS_DDP_AC;
			}
			if (IMeasureUnit.isCurrentUnit(value))
			{
				return ADDRESS_CURRENT;
			}
			if (IMeasureUnit.isVoltageUnit(value))
			{
				return ADDRESS_VOLTAGE;
			}
			switch (value)
			{
				case IMeasureUnit.PRESSURE_MILLIAMPERE:
				case IMeasureUnit.PRESSURE_MILLIBAR:
				case IMeasureUnit.PRESSURE_BAR:
				case IMeasureUnit.TEA_PRESSURE_MP:
				case IMeasureUnit.TEA_PRESSURE_BP:
					return ADDRESS_PRESSURE;
				case IMeasureUnit.TEMPERATURE_CELSIUS:
				case IMeasureUnit.TEMPERATURE_FAHRENHEIT:
				case IMeasureUnit.TEA_TEMPERATURE_CELSIUS:
					return ADDRESS_TEMPERATURE;
				case IMeasureUnit.TEA_VBAT:
					return ADDRESS_BATTERY;
			}
			return null;
		}
	}
}
