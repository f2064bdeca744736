namespace GalviNia.message.id
{
	/// <summary>
	/// The identity fields a device reports. All of them may be null.
	/// </summary>
	public interface IDeviceIdentity
	{
		/// <summary>
		/// return the identity key of device
		/// </summary>
		int? DeviceID { get; }

		/// <summary>
		/// return the device class of its device
		/// </summary>
		int? DeviceClass { get; }

		/// <summary>
		/// return the device class friend mask
		/// </summary>
		int? DeviceClassMask { get; }

		/// <summary>
		/// return the device customization
		/// </summary>
		int? DeviceCustomization { get; }

		/// <summary>
		/// return the firmware version
		/// </summary>
		int? FirmwareVersion { get; }
	}
}
