/*
 * Holds one sensor's description (measure unit, type, code, up and down range, creation date and
 * database ID) together with a pluggable ISensorDataImplementation. The IEncoderP attributes give
 * the fields an encoder order from 1 to 7. In that order sensorDataMask is named as the mask of
 * sensorDataImpl, and sensorType is the key SensorDataFactory uses for it. Equality and hashing
 * rest only on sensorType and sensorCode. Imported text lines go to the implementation, which is
 * created here only for the GEMS case when none is set yet.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.factory;
using GalviNia.message.id;
using GalviNia.utility;

namespace GalviNia.message.common
{
    public class SensorData
    {
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 1, Reference = typeof(IAnalogUnit), DeviceType = IDeviceType.UINT_TYPE)]
        private int? sensorMeasureUnit;

        /// <summary>
        /// MaskOf names sensorDataImpl, and the IClassEncoder on sensorDataImpl names this field as
        /// its Mask, so the two fields are tied by name strings that must stay in step if either is
        /// renamed.
        /// </summary>
        [IEncoderP(Order = 2, MaskOf = "sensorDataImpl", DeviceType = IDeviceType.LONG_TYPE)]
        [IEncoder(Exclude = true)]
        private int? sensorDataMask;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 3, Reference = typeof(ISensorDataImplementation), DeviceType = IDeviceType.UINT_TYPE)]
        private int? sensorType;

        /// <summary>
        /// Order 4 places the implementation after both its mask (order 2) and its factory key
        /// sensorType (order 3).
        /// </summary>
        [IEncoderP(Order = 4)]
        [IClassEncoder(Mask = "sensorDataMask", FactoryKey = "sensorType", Factory = typeof(SensorDataFactory))]
        [IEncoder(Exclude = true)]
        private ISensorDataImplementation sensorDataImpl;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 5, MaxByteSize = 32)]
        private string sensorCode;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 6, DeviceType = IDeviceType.LONG_TYPE)]
        private int? sensorUpRange;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 7, DeviceType = IDeviceType.LONG_TYPE)]
        private int? sensorDownRange;

        [IEncoderP(Exclude = true)]
        [IEncoder(Exclude = true)]
        private DateTime sensorCreationDate;

        [IEncoderP(Exclude = true)]
        [IEncoder(Exclude = true)]
        private int? sensorDatabaseID;

        public virtual DateTime SensorCreationDate
        {
            get
            {
                return sensorCreationDate;
            }
            set
            {
                sensorCreationDate = value;
            }
        }

        public virtual int? SensorMeasureUnit
        {
            get
            {
                return sensorMeasureUnit;
            }
            set
            {
                sensorMeasureUnit = value;
            }
        }

        public virtual int? SensorType
        {
            get
            {
                return sensorType;
            }
            set
            {
                sensorType = value;
            }
        }

        public virtual string SensorCode
        {
            get
            {
                return sensorCode;
            }
            set
            {
                sensorCode = value;
            }
        }

        public virtual int? SensorUpRange
        {
            get
            {
                return sensorUpRange;
            }
            set
            {
                sensorUpRange = value;
            }
        }

        public virtual int? SensorDownRange
        {
            get
            {
                return sensorDownRange;
            }
            set
            {
                sensorDownRange = value;
            }
        }

        public virtual int? SensorDatabaseId
        {
            get
            {
                return sensorDatabaseID;
            }
            set
            {
                sensorDatabaseID = value;
            }
        }

        public virtual int? SensorDataMask
        {
            get
            {
                return sensorDataMask;
            }
            set
            {
                sensorDataMask = value;
            }
        }

        public ISensorDataImplementation SensorDataImpl
        {
            get
            {
                return sensorDataImpl;
            }
            set
            {
                sensorDataImpl = value;
            }
        }


        /// <summary>
        /// Mixes only the two fields Equals compares, so equal objects hash alike. Worked: both
        /// null gives 5, then 17*5+0 = 85, then 17*85+0 = 1445; with sensorType 3 and a null code
        /// the result is 17*85+3 = 1448.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 5;
            hash = 17 * hash + (sensorCode != null ? sensorCode.GetHashCode() : 0);
            hash = 17 * hash + (sensorType.HasValue ? sensorType.GetHashCode() : 0);
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Exact runtime type check: a subclass instance never equals a plain SensorData, even
            // with the same type and code.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            SensorData other = (SensorData)obj;

            // The lifted != is true when exactly one side is null or the values differ, and the
            // inner test returns false in each of those cases; two null types count as equal.
            if (sensorType != other.sensorType)
            {
                if (sensorType.HasValue == false || sensorType.Equals(other.sensorType) == false)
                {
                    return false;
                }
            }

            // The code comparison is ordinal and case-sensitive through string.Equals, and two
            // null codes are equal.
            if (sensorCode == null)
            {
                if (other.sensorCode != null)
                {
                    return false;
                }
            }
            else if (!sensorCode.Equals(other.sensorCode))
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();

            // Unset nullable fields append nothing, so an unset unit shows as "MEASURE_UNIT:,"
            // with an empty value.
            buffer.Append("[SENS.ID:").Append(sensorDatabaseID).Append(", CREATION_DATE:").Append(DateUtility.formatDate(sensorCreationDate)).Append(", MEASURE_UNIT:").Append(sensorMeasureUnit).Append(", TYPE:").Append(sensorType).Append(", CODE:").Append(sensorCode);
            if (SensorDataImpl != null)
            {
                buffer.Append(", SENSOR_DATA:").Append(SensorDataImpl);
            }

            buffer.Append("]");

            return buffer.ToString();
        }

        /// <param name="lines"> the import lines. </param>
        public virtual void pushImplementationImportLines(IList<string> lines)
        {
            if (lines != null && lines.Count > 0)
            {
                // Only the first line picks the implementation, through an upper-cased contains
                // test, so "gems" in any case matches. An implementation already set is never
                // replaced, and with none set and no match the lines are dropped.
                if (SensorDataImpl == null && lines[0].ToUpper().Contains("GEMS"))
                {
                    SensorDataImpl = new SensorDataGems();
                }

                if (SensorDataImpl != null)
                {
                    SensorDataImpl.importLines(lines);
                }
            }
        }
    }
}
