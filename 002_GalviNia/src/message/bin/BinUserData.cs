/*
 * Bin message with operation ID 103 that pairs a block index, encoded first as an unsigned int,
 * with up to 1024 bytes of data. The INDEX_BLOCK constants name indexes 0 through 9.
 */
using GalviNia.action;
using GalviNia.action.device;
using GalviNia.device;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.io;
using GalviNia.utility;

namespace GalviNia.message.bin
{
	/// <summary>
	/// Request FW to user settings.
	/// </summary>
	public class BinUserData : BinMessage
	{
		public const int INDEX_BLOCK_0 = 0;
		public const int INDEX_BLOCK_1 = 1;
		public const int INDEX_BLOCK_2 = 2;
		public const int INDEX_BLOCK_3 = 3;
		public const int INDEX_BLOCK_4 = 4;
		public const int INDEX_BLOCK_5 = 5;
		public const int INDEX_BLOCK_6 = 6;
		public const int INDEX_BLOCK_7 = 7;
		public const int INDEX_BLOCK_8 = 8;
		public const int INDEX_BLOCK_9 = 9;

		[IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]
		private int? index;

		[IEncoder(Order = 2, MaxByteSize = 1024)]
		private string data;

		public virtual string Data
		{
			get
			{
				return data;
			}
			set
			{
				this.data = value;
			}
		}

		public override int? OperationID
		{
			get
			{
				return 103;
			}
		}

		public virtual int? Index
		{
			get
			{
				return index;
			}
			set
			{
				this.index = value;
			}
		}

		/// <summary>
		/// Wraps the calling device instance and this message's header in a DeviceUserData, which
		/// serves as the device-side reply.
		/// </summary>
		public IDeviceResponse getDeviceResponse<B>(DeviceInstance<B> instance) where B : GalviNia.io.IDeviceBridge
		{
			return new DeviceUserData<B>(instance, header);
		}

		public override void blow()
		{
			ClassUtility.blow(this);
		}
	}

}
