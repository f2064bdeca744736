using System;

namespace GalviNia.message.id
{
    public sealed class ISensorType
    {
        /// <summary>
        /// Codes starting with MPM, in any case, map to the Mivavan type; everything else,
        /// including null, defaults to GEMS.
        /// </summary>
        public static int getSensorTypeByCode(string sensorCode)
        {
            int sensorType = ISensorDataImplementation.SENSOR_TYPE_GEMS_RELATIVE_PRESSURE;
            if (sensorCode != null)
            {
                // support for sts in the future...
                if (sensorCode.ToUpper().StartsWith("MPM", StringComparison.Ordinal))
                {
                    sensorType = ISensorDataImplementation.SENSOR_TYPE_MIVAVAN_RELATIVE_PRESSURE;
                }
            }
            return sensorType;
        }
    }
}
