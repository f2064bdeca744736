namespace GalviNia.account
{
	using System;
	using TorneLor.utility;
	using GalviNia.crc;
	using GalviNia.encode.annotation;
	using GalviNia.message.bin;
	using GalviNia.message.common;
	using GalviNia.message.id;
	using GalviNia.message.mask;

	/// <summary>
	/// Account for one field device. The IEncoder Order values give the field order of the encoded
	/// form, from deviceID (1) to deviceCustomization (9).
	/// </summary>
	public class DeviceAccount : Account, IDeviceIdentity
	{
		/// <summary>
		/// Not encoded. It starts with every core request enabled.
		/// </summary>
		private int coreRequestMask;

		[IEncoder(Order = 7)] private int? deviceClass;

		[IEncoder(Order = 8)] private int? deviceClassMask;

		[IEncoder(Order = 9)] private int? deviceCustomization;

		[IEncoder(Order = 1)] private int? deviceID;

		[IEncoder(Order = 6)] private DateTime deviceTime;

		[IEncoder(Order = 4)] private int? firmwareVersion;

		[IEncoder(Order = 5)] private int? gatewayID;

		[IEncoder(Order = 2)] private int? macAddress;

		[IEncoder(Order = 3)] private string phone;

		public DeviceAccount()
		{
			coreRequestMask = ICoreRequestMask.REQUEST_ALL_REQUEST;
		}

		public override int AccountType
		{
			get { return IAccountType.ACCOUNT_DEVICE; }
		}

		public virtual int? DeviceID
		{
			get { return deviceID; }
			set { deviceID = value; }
		}

		public virtual int? MacAddress
		{
			get { return macAddress; }
			set { macAddress = value; }
		}

		public virtual string Phone
		{
			get { return phone; }
			set { phone = value; }
		}

		public virtual int? GatewayID
		{
			get { return gatewayID; }
			set { gatewayID = value; }
		}

		/// <returns>
		/// Gets the value of 'the FirmwareVersion'.<br>
		/// The value is "the firmware version of the device"<br>
		/// Format: an integer<br>
		/// </returns>
		public virtual int? FirmwareVersion
		{
			get { return firmwareVersion; }
			set { firmwareVersion = value; }
		}

		/// <returns>
		/// Gets the value of 'the DeviceTime'.<br>
		/// The value is "the clock time of device"<br>
		/// Format: a timestamp<br>
		/// </returns>
		public virtual DateTime DeviceTime
		{
			get { return deviceTime; }
			set { deviceTime = value; }
		}

		/// <returns>
		/// Gets the value of 'the DeviceClass'.<br>
		/// The value is "the device class"<br>
		/// Format: an integer<br>
		/// </returns>
		public virtual int? DeviceClass
		{
			get { return deviceClass; }
			set { deviceClass = value; }
		}

		/// <returns>
		/// Gets the value of 'the DeviceClassMask'.<br>
		/// The value is "the device class mask"<br>
		/// Format: an integer<br>
		/// </returns>
		public virtual int? DeviceClassMask
		{
			get { return deviceClassMask; }
			set { deviceClassMask = value; }
		}

		/// <returns>
		/// Gets the value of 'the DeviceCustomization'.<br>
		/// The value is "the device instrument parameter"<br>
		///  Format: an integer<br>
		/// </returns>
		public virtual int? DeviceCustomization
		{
			get { return deviceCustomization; }
			set { deviceCustomization = value; }
		}

		/// <returns>
		/// The core requests supported by  the device target.
		/// </returns>
		public virtual int CoreRequestMask
		{
			get { return coreRequestMask; }
			set { coreRequestMask = value; }
		}

		public override string ToString()
		{
			var sb = new AStringBuilder();

			sb.Append(base.ToString());

			sb.Append(" id(").Append(deviceID).Append(")");
			sb.Append(" mac(").Append(macAddress).Append(")");
			sb.Append(" phone(").Append(phone).Append(")");
			sb.Append(" fw(").Append(firmwareVersion).Append(")");

			// The class text is always printed. Mask and customization text are added only when
			// they are set and non-zero.
			sb.Append(" class(").Append(IDeviceClass.getText(deviceClass));
			if (deviceClassMask != null && deviceClassMask != 0)
				sb.Append(" ").Append(IDeviceClassMask.getClassMaskText(deviceClass, deviceClassMask, false));

			if (deviceCustomization != null && deviceCustomization != 0)
				sb.Append(" ").Append(IDeviceCustomization.getCustomizationText(deviceCustomization));

			sb.Append(")");

			return sb.ToString();
		}

		/// <summary>
		/// Copies the identity reported by a birth message. The cast throws if SenderTime is null.
		/// </summary>
		public virtual void populate(BinBirth birth)
		{
			DeviceID = birth.DeviceID;
			MacAddress = birth.MacAddress;
			FirmwareVersion = birth.FirmwareVersion;
			DeviceTime = (DateTime) birth.SenderTime;
			DeviceClass = birth.DeviceClass;
			DeviceClassMask = birth.DeviceClassMask;
			DeviceCustomization = birth.DeviceCustomization;
		}
	}
}
