/*
 * Resolves a sensor type code from ISensorDataImplementation to its sensor data class: code 1 to
 * SensorDataGems, 3 to SensorDataSts and 5 to SensorDataMivavan. The table is a Dictionary built
 * once in a static field and read by getClass.
 */
using System;
using System.Collections.Generic;
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.message.id;

namespace GalviNia.message.factory
{
    public class SensorDataFactory : IClassFactory
    {
        // key id -> Class
        // useful for generic message implementation
        private static IDictionary<int?, Type> newMessages()
        {
            IDictionary<int?, Type> messages = new Dictionary<int?, Type>();
            messages[ISensorDataImplementation.SENSOR_TYPE_GEMS_RELATIVE_PRESSURE] = typeof(SensorDataGems);
            messages[ISensorDataImplementation.SENSOR_TYPE_MIVAVAN_RELATIVE_PRESSURE] = typeof(SensorDataMivavan);
            messages[ISensorDataImplementation.SENSOR_TYPE_STS_RELATIVE_PRESSURE] = typeof(SensorDataSts);
            return messages;
        }

        /// <summary>
        /// SENSOR_TYPE_UNKNOWN (0) has no entry, so that key, like any other unlisted one, makes
        /// the Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public Type getClass(Object key) { return FORMATS[(int?)key]; }

        // key id -> Class
        private static IDictionary<int?, Type> FORMATS = newMessages();
    }
}
