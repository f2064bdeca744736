using GalviNia.io.ble;
using GalviNia.logger;
using Plugin.BLE.Abstractions.Contracts;

namespace GalviNia.io {

	/// <summary>
	/// Bluetooth channel to a G4-O BLE-MiWi bridge: the same console transport as BluetoothIO,
	/// through which the devices behind the bridge are reached.
	/// </summary>
	public class BluetoothMiwiBridgeIO : BluetoothIO {

		public BluetoothMiwiBridgeIO(IAdapter adapter, Logger logger) : base(adapter, logger) {
		}


		public override string Description {
			get {
				return "MIWI-BRIDGE " + base.Description;
			}
		}
	}
}
