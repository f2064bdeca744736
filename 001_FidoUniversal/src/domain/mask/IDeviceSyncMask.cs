/*
 * Flag values are distinct powers of two, so several can be combined in one int mask with bitwise
 * OR.
 */
namespace FidoUniversal.domain.mask {
	public static class IDeviceSyncMask {
		public const int DEVICE_SYNC_ACTIVITY = 128;

		public const int DEVICE_SYNC_CONNECTED = 256;
		public const int DEVICE_SYNC_DISCONNECTED = 512;

		public const int DEVICE_SYNC_READY = 1024;
	}
}
