using GalviNia.message.id;

namespace GalviNia.io.ble {

	/// <summary>
	/// Message bridge over a BluetoothIO channel; the channel is connected by its open methods
	/// before the bridge is made.
	/// </summary>
	public class BluetoothBridge : MessageBridge<BluetoothIO> {

		public BluetoothBridge(BluetoothIO channel) : base(channel) {
		}


		public override int? getStatisticsType() {
			return IStatisticsType.STATISTICS_BLE;
		}
	}
}
