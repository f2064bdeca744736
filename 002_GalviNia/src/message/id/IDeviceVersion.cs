/*
 * Derives capability flags for a device from its identity, combining the class code, class mask,
 * customization, firmware version and device ID. Each method reads IDeviceIdentity properties and
 * hands the class and mask tests to IDeviceClass, IDeviceCustomization and IDeviceClassMask, then
 * ORs the results. The firmware thresholds are the constants at the top.
 * isOnOffConfigurationCapable and isArmDevice return false for a null identity. The other methods
 * read its properties directly, so they need a non-null identity.
 */
using GalviNia.message.mask;

namespace GalviNia.message.id
{
	public static class IDeviceVersion
	{
		public const int G2O_FIRMWARE_VERSION_109 = 109;
		/// <summary>
		/// Minimum G2-O firmware for custom on-off and for the sampler flag mask: 112 passes and
		/// 111 does not.
		/// </summary>
		public const int G2O_CUSTOM_ON_OFF_VERSION = 112;
		/// <summary>
		/// Minimum G2-C firmware for custom on-off. The check applies to null, code 0 and G2-C
		/// classes, but not to G2-IBK.
		/// </summary>
		public const int G2C_CUSTOM_ON_OFF_VERSION = 606;

		/// <summary>
		/// Returns false for a null identity. Any one condition is enough: the Dalranor
		/// customization, a resampled-instant-off mask, a G2-C from firmware 606 on, a G2-O from
		/// firmware 112 on, or any G4-O, G4-E or G4-C device.
		/// </summary>
		public static bool isOnOffConfigurationCapable(IDeviceIdentity identity)
		{
			bool ret = false;
			if (identity != null)
			{
				bool dalranorCustomizationActivated = IDeviceCustomization.isDalranorCustomization(identity.DeviceCustomization);
				bool pulsed_device = IDeviceClassMask.hasResampledInstantOff(identity.DeviceClass, identity.DeviceClassMask);
				bool g2cDevice = IDeviceClass.isG2CElrarexNoIBK(identity.DeviceClass) && identity.FirmwareVersion != null && identity.FirmwareVersion >= G2C_CUSTOM_ON_OFF_VERSION;
				// The literal 4 is DEVICE_CLASS_G2_O. A null firmware version makes this false
				// even on a G2-O.
				bool g2oDevice = identity.DeviceClass != null && identity.DeviceClass == 4 && identity.FirmwareVersion != null && identity.FirmwareVersion >= G2O_CUSTOM_ON_OFF_VERSION;
				bool g4oDevice = IDeviceClass.isG4ODevice(identity.DeviceClass);
				bool g4e_G4C_Device = IDeviceClass.isG4E_G4C_Device(identity.DeviceClass);

				ret = dalranorCustomizationActivated || pulsed_device || g2cDevice || g2oDevice || g4oDevice || g4e_G4C_Device;
			}

			return ret;
		}

        public static bool isSolarDevice(IDeviceIdentity identity)
        {
            return IDeviceClassMask.isSolarDevice(identity.DeviceClass, identity.DeviceClassMask);
        }

        public static bool isExternalChargingDevice(IDeviceIdentity identity)
        {
            // True when either the isSolarDevice mask test or the isAliExtDevice mask test holds;
            // both receive the same class and mask.
            return IDeviceClassMask.isSolarDevice(identity.DeviceClass, identity.DeviceClassMask)
                || IDeviceClassMask.isAliExtDevice(identity.DeviceClass, identity.DeviceClassMask);
        }

        public static bool isG2OSamplerFlagmaskCapable(IDeviceIdentity identity)
		{
			// Applies the same G2-O firmware rule as isOnOffConfigurationCapable, while any G4-O
			// qualifies whatever its firmware.
			bool g2oSamplerFlagmaskCapable = identity.DeviceClass != null && identity.DeviceClass == 4 && identity.FirmwareVersion != null && identity.FirmwareVersion >= G2O_CUSTOM_ON_OFF_VERSION;

			return g2oSamplerFlagmaskCapable || IDeviceClass.isG4ODevice(identity.DeviceClass);
		}

        public static double getDevicePartitionScale0(IDeviceIdentity identity)
        {
            // 0.25 is the default. A G3-D, recognized by an ID in 20000 to 29999 rather than by
            // its class, or a G4-O, G4-E or G4-C class raises the scale to 0.5.
            double partitionScale0 = 0.25;
            if (IDeviceClass.isG3DDevice(identity.DeviceID) ||
                IDeviceClass.isG4ODevice(identity.DeviceClass) ||
                IDeviceClass.isG4E_G4C_Device(identity.DeviceClass))
            {
                partitionScale0 = 0.5;
            }

            return partitionScale0;
        }

        public static bool isArmDevice(IDeviceIdentity identity)
        {
            bool ret = false;

            if (identity != null)
            {
                if (identity.DeviceClass != null)
                {
                    // Accepts the same three G4 classes that isG4ODevice and isG4E_G4C_Device
                    // cover together.
                    switch (identity.DeviceClass)
                    {
                        case IDeviceClass.DEVICE_CLASS_G4_O:
                        case IDeviceClass.DEVICE_CLASS_G4_E:
                        case IDeviceClass.DEVICE_CLASS_G4_C:
                            {
                                ret = true;
                                break;
                            }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Extension method, so it can be called as identity.hasFiveChannels(). It is true for the
        /// Dalranor customization or a G4-E or G4-C class.
        /// </summary>
        public static bool hasFiveChannels(this IDeviceIdentity identity)
        {
            bool dalranorCustomizationActivated = IDeviceCustomization.isDalranorCustomization(identity.DeviceCustomization);
            bool g4e_G4C_Device = IDeviceClass.isG4E_G4C_Device(identity.DeviceClass);

            return dalranorCustomizationActivated || g4e_G4C_Device;
        }

        /// <summary>
        /// True for G2-IBK by class alone, or where IDeviceClassMask.isG4CGps holds for the class
        /// and mask.
        /// </summary>
        public static bool isGpsDevice(IDeviceIdentity identity)
        {
            bool ibkElrarex = IDeviceClass.isIbkElrarex(identity.DeviceClass);
            bool g4cGps = IDeviceClassMask.isG4CGps(identity.DeviceClass, identity.DeviceClassMask);

            return ibkElrarex || g4cGps;
        }
        
        /// <summary>
        /// Same structure as isGpsDevice, with the G4-C test done by isG4CIbk instead.
        /// </summary>
        public static bool isIbkDevice(IDeviceIdentity identity)
        {
            bool ibkElrarex = IDeviceClass.isIbkElrarex(identity.DeviceClass);
            bool g4cIbk = IDeviceClassMask.isG4CIbk(identity.DeviceClass, identity.DeviceClassMask);

            return ibkElrarex || g4cIbk;
        }
    }
}
