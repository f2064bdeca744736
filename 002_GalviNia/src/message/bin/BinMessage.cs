using TorneLor.utility;
using GalviNia.action;
using GalviNia.action.device;
using GalviNia.device;
using GalviNia.encode.annotation;
using GalviNia.io;
using GalviNia.message.id;
using GalviNia.utility;

namespace GalviNia.message.bin
{
	/// <summary>
	/// SITUATED HERE over MessageBody.
	/// 
	/// MessageBody encapsulates message content, while EndPointMessage (and subsequential objects) control message flow, encoding and serialization.
	/// For this reason method defined in EndPointMessage are usable for each kind of MessageBody.
	/// As a logic consequence, Objects that extends MessageBody are joined into another class before transmitting/receiving logics.
	/// </summary>

	public abstract class BinMessage : Message<BinHeader, BinMessage>
	{
		/// <summary>
		/// Every message of this family reports format 1; the constants below are the operation ids
		/// each subclass returns.
		/// </summary>
		public override int? MessageFormatID
		{
			get
			{
				return 1;
			}
		}

		public const int BIRTH = 100;
		public const int DEVICE_CONFIGURATION = 101;
		public const int SAMPLER_CONFIGURATION = 102;
		public const int USER_DATA = 103;
		public const int TRACK_MEASURE = 104;
		public const int FIRMWARE = 105;
		public const int CALIBRATION = 106;
		public const int DEVICE_TEST = 107;
		public const int DEVICE_MONITOR = 108;
		public const int CONTACT_SERVER = 109;
		public const int DEVICE_SMART_MONITOR = 110;
		public const int MEASURE_CALENDAR = 111;
		public const int DEVICE_CONNECT = 112;
		public const int TRANSPORT_SMS = 113;
		public const int VREF_MANAGEMENT = 114;
		public const int AEMT_MANAGEMENT = 115;
		public const int GARRITIX_SMS_CONFIGURATION = 116;
		public const int BRIDGE_CALIBRATION_MANAGER = 117;
		public const int DEVICE_MANIFEST = 118;
		/// <summary>
		/// @since MATRIX_RELEASE
		/// </summary>
		public const int ETHERNET_GATEWAY_CONFIGURATION = 120;



		/// <summary>
		/// Subclasses fill their fields with defaults here before being sent.
		/// </summary>
		public abstract void blow();




		public virtual void dispose()
		{
			ClassUtility.clear(this, 10, "*renneto*");
		}



		/// <summary>
		/// SPECIALIZATION METHODS TO MERGE DBus AND Elrarex
		/// </summary>

		public virtual IDeviceResponse getDeviceResponse<B>(DeviceInstance<B> instance) where B : IDeviceBridge
		{
			// Default device response just echoes the header; subclasses such as BinTrackMeasure
			// return a specific response.
			return new DeviceEcho<B>(instance, this.header);
		}

	}

}
