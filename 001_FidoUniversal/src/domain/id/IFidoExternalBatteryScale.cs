/*
 * Converts the external battery scale between a raw device value, a stored code and the voltage
 * shown on the console. Code 0 stands for 12 and code 1 for 24. UNHANDLED (-1000) marks a scale
 * the device did not report.
 */
using System;

using FidoUniversal.core.tools;

using GalviNia.message.bin;


namespace FidoUniversal.domain.id
{
    public sealed class IFidoExternalBatteryScale
    {
        public const int UNHANDLED = -1000;

        public const int SCALE_12 = 0;

        public const int SCALE_24 = 1;

        /// <summary>
        /// The compatibility check on the birth's firmware version and customization decides only
        /// the null case. A compatible device turns a null raw value into SCALE_12; otherwise null
        /// becomes UNHANDLED. A null birth takes the second branch. In both branches an
        /// out-of-range value such as 7 becomes SCALE_12, and 0 or 1 pass through.
        /// </summary>
        public static int getValueFromRaw(int? rawValue, BinBirth birth)
        {
            int value = 0;
            if (birth != null && FidoRevisionTools.isRevisionXbatScaleCompatible(birth.FirmwareVersion, birth.DeviceCustomization))
            {
                if (rawValue == null || (rawValue != SCALE_12 && rawValue != SCALE_24))
                {
                    value = SCALE_12;
                }
                else
                {
                    value = rawValue.Value;
                }
            }
            else
            {
                if (rawValue == null)
                {
                    value = UNHANDLED;
                }
                else if (rawValue != SCALE_12 && rawValue != SCALE_24)
                {
                    value = SCALE_12;
                }
                else
                {
                    value = rawValue.Value;
                }
            }
            return value;
        }


        /// <summary>
        /// True only for 0 or 1, so null and UNHANDLED (-1000) are both rejected.
        /// </summary>
        public static Boolean isDeviceValue(int? scale)
        {
            Boolean isDeviceValue = scale.HasValue;
            if (isDeviceValue)
            {
                isDeviceValue = scale == SCALE_12 || scale == SCALE_24;
            }
            return isDeviceValue;
        }
        

        /// <summary>
        /// Returns 24 only for SCALE_24. Null, SCALE_12, UNHANDLED and any other value all give 12.
        /// </summary>
        public static int getConsoleValue(int? scale)
        {
            int value = 12;
            if (scale != null && scale == SCALE_24)
            {
                value = 24;
            }
            return value;
        }
    }
}
