/*
 * Holds one activity's device configuration (activity id, device id, class, class mask,
 * customization and firmware version) and implements IDeviceIdentity.
 */
using GalviNia.encode.annotation;
using GalviNia.message.id;
using GalviNia.message.mask;

namespace GalviNia.message.txt.device
{
		public class TxtActivityDeviceConfiguration : TxtMessage, IDeviceIdentity
		{
						
			[IEncoder(Order = 1)]
			private int? activityID;
			
			/// <summary>
			/// Class, class mask and customization carry a Reference to IDeviceClass,
			/// IDeviceClassMask and IDeviceCustomization in turn, at Orders 3 to 5.
			/// </summary>
			[IEncoder(Order = 3, Reference = typeof(IDeviceClass))]
			private int? deviceClass;
			
			[IEncoder(Order = 4, Reference = typeof(IDeviceClassMask))]
			private int? deviceClassMask;
			
			[IEncoder(Order = 5, Reference = typeof(IDeviceCustomization))]
			private int? deviceCustomization;
			
			/// <summary>
			/// deviceID takes Order 2 even though it is declared after the class fields.
			/// </summary>
			[IEncoder(Order = 2)]
			private int? deviceID;
			
			[IEncoder(Order = 6)]
			private int? firmwareVersion;
					
			public override int? OperationID {
				get {
					return ACTIVITY_DEVICE_CONFIGURATION;
				}
			}

			/// <summary>
			/// Backed by a field, so the activity id set here is kept and read back.
			/// </summary>
			public override int? ActivityID {
				get {
					return this.activityID;
				}

				set{
					this.activityID = value;
				}
			}
					
			
			public virtual int? DeviceID {
				get{ return deviceID; }

				set{
					this.deviceID = value;
				}
			}


			public virtual int? DeviceClass {
				get{ return deviceClass; }
				
				set{
					this.deviceClass = value;
				}
			}

			public virtual int? DeviceClassMask {
				get{ return deviceClassMask; }
				
				set{
					this.deviceClassMask = value;
				}
			}
			
			public virtual int? DeviceCustomization {
				get{ return deviceCustomization; }
				
				set{
					this.deviceCustomization = value;
				}
			}
			
			public virtual int? FirmwareVersion {
				get{ return this.firmwareVersion; }
				
				set{
					this.firmwareVersion = value;
				}
			}
							
		}
	
}
