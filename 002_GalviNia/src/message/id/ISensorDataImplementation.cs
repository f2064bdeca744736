using System;
using System.Collections.Generic;
using System.Text;
using GalviNia.utility;
using TorneLor.utility;
using TorneLor.util;

namespace GalviNia.message.id
{
    /// <summary>
    /// Base for sensor data formats that export to and import from text lines; putTextChecksum
    /// completes a line buffer with its checksum.
    /// </summary>
    public abstract class ISensorDataImplementation
    {
        /**
         * Unknown sensor data ({@value #SENSOR_TYPE_UNKNOWN}).
         * <p>
         * It has been decided by default for old sensors.
         */
        public static int SENSOR_TYPE_UNKNOWN = 0;

        /**
         * Smart sensor ({@value #SENSOR_TYPE_GEMS_RELATIVE_PRESSURE}).
         */
        public const int SENSOR_TYPE_GEMS_RELATIVE_PRESSURE = 1;

        /**
         * Smart sensor ({@value #SENSOR_TYPE_STS_RELATIVE_PRESSURE}).
         */
        public const int SENSOR_TYPE_STS_RELATIVE_PRESSURE = 3;

        /// <summary>
        /// Type codes are keys in SensorDataFactory; 0 has no decoder there.
        /// </summary>
        public const int SENSOR_TYPE_MIVAVAN_RELATIVE_PRESSURE = 5;

        //*****************************************************************/

        private String SensorDataImplementationTag { get; }

        private int? SensorDatabaseID { get; set; }

        protected ISensorDataImplementation()
        {

        }

        //*****************************************************************/
        /**
         * Completa la stringa con il checksum.
         * 
         * @param buffer
         */
        protected abstract void putTextChecksum(StringBuilder buffer);

        /**
         * Matching linee in formato esportazione.
         */
        public abstract IList<string> toExportLines();

        /// <summary>
        /// Should accept the lines produced by toExportLines.
        /// </summary>
        public abstract void importLines(IList<string> lines);
    }
}
