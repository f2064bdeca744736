/*
 * Holds one sampler's configuration as nullable fields, each exposed through a property that reads
 * and writes the field with no checks. Each field carries an encoder attribute giving its position
 * (Order 1 to 28) and its wire type. Null means a value is absent, and Equals and GetHashCode
 * treat null as its own case rather than as zero. A new instance starts with reportMask at -1,
 * which sets every bit, while clear() zeroes three flag fields and the report mask. The pressure
 * block is linked to its mask field through field names written as strings in the attributes. That
 * block, its mask and measureUnit are all left out of equality.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;

namespace GalviNia.message.common
{
    public class SamplerConfiguration
    {
        /// <summary>
        /// Backed by flags, which is encoded first (Order 1) as UINT and is the only field with a
        /// Reference, here to ISamplerFlagMask. The setter accepts null, but clear() resets the
        /// field to 0, not null.
        /// </summary>
        public virtual int? Flags
        {
            get { return flags; }
            set { flags = value; }
        }
        public virtual int? PointID
        {
            get { return pointID; }
            set { pointID = value; }
        }
        public virtual int? SamplerInputID
        {
            get { return samplerInputID; }
            set { samplerInputID = value; }
        }
        public virtual int? FullScale
        {
            get { return fullScale; }
            set { fullScale = value; }
        }
        public virtual int? Offset
        {
            get { return offset; }
            set { offset = value; }
        }
        public virtual int? Limit
        {
            get { return limit; }
            set { limit = value; }
        }

        /// <summary>
        /// The four range values are encoded as signed LONG at Orders 7 to 10, while the two range
        /// lengths that follow are UINT at Orders 11 and 12.
        /// </summary>
        public virtual int? DeviceUpRange
        {
            get { return deviceUpRange; }
            set { deviceUpRange = value; }
        }

        public virtual int? DeviceDownRange
        {
            get { return deviceDownRange; }
            set { deviceDownRange = value; }
        }

        public virtual int? AuthorityUpRange
        {
            get { return authorityUpRange; }
            set { authorityUpRange = value; }
        }
        public virtual int? AuthorityDownRange
        {
            get { return authorityDownRange; }
            set { authorityDownRange = value; }
        }
        public virtual int? UpRangeLength
        {
            get { return upRangeLength; }
            set { upRangeLength = value; }
        }
        public virtual int? DownRangeLength
        {
            get { return downRangeLength; }
            set { downRangeLength = value; }
        }
        /// <summary>
        /// Intensive settings occupy Orders 13 to 16: a RecurrentDate repeat, a TIME start, a ULONG
        /// length and UINT flags. Of these, clear() zeroes only the flags.
        /// </summary>
        public virtual RecurrentDate IntensiveRepeat
        {
            get { return intensiveRepeat; }
            set { intensiveRepeat = value; }
        }
        public virtual DateTime? IntensiveTime
        {
            get { return intensiveTime; }
            set { intensiveTime = value; }
        }
        public virtual int? IntensiveLength
        {
            get { return intensiveLength; }
            set { intensiveLength = value; }
        }
        public virtual int? IntensiveFlags
        {
            get { return intensiveFlags; }
            set { intensiveFlags = value; }
        }
        /// <summary>
        /// Resample settings occupy Orders 17 to 24 and add type, source, record length and mask to
        /// the repeat, time and length. As in the intensive block, clear() resets only
        /// ResampleFlags.
        /// </summary>
        public virtual RecurrentDate ResampleRepeat
        {
            get { return resampleRepeat; }
            set { resampleRepeat = value; }
        }
        public virtual DateTime? ResampleTime
        {
            get { return resampleTime; }
            set { resampleTime = value; }
        }
        public virtual int? ResampleLength
        {
            get { return resampleLength; }
            set { resampleLength = value; }
        }
        public virtual int? ResampleType
        {
            get { return resampleType; }
            set { resampleType = value; }
        }

        public virtual int? ResampleSource
        {
            get { return resampleSource; }
            set { resampleSource = value; }
        }

        public virtual int? ResampleRecLength
        {
            get { return resampleRecLength; }
            set { resampleRecLength = value; }
        }
        public virtual int? ResampleMask
        {
            get { return resampleMask; }
            set { resampleMask = value; }
        }
        public virtual int? ResampleFlags
        {
            get { return resampleFlags; }
            set { resampleFlags = value; }
        }
        /// <summary>
        /// Starts at -1 from the constructor, so all 32 bits are set until a caller narrows it.
        /// clear() sets it to 0, which counts as present in Equals and GetHashCode, unlike null.
        /// </summary>
        public virtual int? ReportMask
        {
            get { return reportMask; }
            set { reportMask = value; }
        }
        /// <summary>
        /// Encoded at Order 26 as BYTE but left out of Equals and GetHashCode, so two
        /// configurations that differ only here compare equal and hash alike.
        /// </summary>
        public virtual int? MeasureUnit
        {
            get { return measureUnit; }
            set { measureUnit = value; }
        }
        /// <summary>
        /// Its attribute names samplerConfigurationPressure through MaskOf, and that field names
        /// this one back through IClassEncoder Mask. The properties do not keep the two in step, so
        /// setting one leaves the other unchanged.
        /// </summary>
        public virtual int? SamplerConfigurationPressureMask
        {
            get { return samplerConfigurationPressureMask; }
            set { samplerConfigurationPressureMask = value; }
        }
        /// <summary>
        /// Null by default, because no constructor creates one, and never compared in Equals.
        /// </summary>
        public virtual SamplerConfigurationPressure SamplerConfigurationPressure
        {
            get { return samplerConfigurationPressure; }
            set { samplerConfigurationPressure = value; }
        }
        /// <summary>
        /// Every other field, the flags included, stays null here; reportMask is the only field
        /// given a value.
        /// </summary>
        public SamplerConfiguration()
        {
            // Report all values at beggining as default
            reportMask = -1;
        }
        /// <summary>
        /// Clear all active flags.
        /// </summary>
        public virtual void clear()
        {
            // Writes 0 instead of null, so after clear() these four fields count as present with
            // no bits set. Every other field keeps its current value.
            flags = 0;
            intensiveFlags = 0;
            resampleFlags = 0;
            reportMask = 0;
        }

        /// <summary>
        /// Returns false for null and for any object of a different runtime type, so a subclass
        /// instance never equals a plain SamplerConfiguration even when the fields match.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            SamplerConfiguration other = (SamplerConfiguration)obj;
            // Every int? and DateTime? check follows this pattern: the lifted != treats two nulls
            // as equal and skips the inner test. When exactly one side is null, the inner test
            // fails, because either this side is null or Nullable.Equals with a null argument is
            // false. For example, flags 4 against null fails, and null against null passes.
            if (flags != other.flags)
            {
                if (flags == null || !flags.Equals(other.flags))
                {
                    return false;
                }
            }

            if (pointID != other.pointID)
            {
                if (pointID == null || !pointID.Equals(other.pointID))
                {
                    return false;
                }
            }

            if (samplerInputID != other.samplerInputID)
            {
                if (samplerInputID == null || !samplerInputID.Equals(other.samplerInputID))
                {
                    return false;
                }
            }

            if (fullScale != other.fullScale)
            {
                if (fullScale == null || !fullScale.Equals(other.fullScale))
                {
                    return false;
                }
            }

            if (offset != other.offset)
            {
                if (offset == null || !offset.Equals(other.offset))
                {
                    return false;
                }
            }

            if (limit != other.limit)
            {
                if (limit == null || !limit.Equals(other.limit))
                {
                    return false;
                }
            }

            if (deviceUpRange != other.deviceUpRange)
            {
                if (deviceUpRange == null || !deviceUpRange.Equals(other.deviceUpRange))
                {
                    return false;
                }
            }

            if (deviceDownRange != other.deviceDownRange)
            {
                if (deviceDownRange == null || !deviceDownRange.Equals(other.deviceDownRange))
                {
                    return false;
                }
            }

            if (authorityUpRange != other.authorityUpRange)
            {
                if (authorityUpRange == null || !authorityUpRange.Equals(other.authorityUpRange))
                {
                    return false;
                }
            }

            if (authorityDownRange != other.authorityDownRange)
            {
                if (authorityDownRange == null || !authorityDownRange.Equals(other.authorityDownRange))
                {
                    return false;
                }
            }

            if (upRangeLength != other.upRangeLength)
            {
                if (upRangeLength == null || !upRangeLength.Equals(other.upRangeLength))
                {
                    return false;
                }
            }

            if (downRangeLength != other.downRangeLength)
            {
                if (downRangeLength == null || !downRangeLength.Equals(other.downRangeLength))
                {
                    return false;
                }
            }

            // The object casts compare references first, so the same instance or two nulls pass
            // without calling RecurrentDate.Equals. Otherwise a null on this side fails and a
            // non-null one defers to RecurrentDate.Equals.
            if ((object)intensiveRepeat != (object)other.intensiveRepeat)
            {
                if (intensiveRepeat == null || !intensiveRepeat.Equals(other.intensiveRepeat))
                {
                    return false;
                }
            }

            // DateTime equality compares ticks only, so two times with equal ticks but different
            // Kind are treated as equal here.
            if (intensiveTime != other.intensiveTime)
            {
                if (intensiveTime == null || !intensiveTime.Equals(other.intensiveTime))
                {
                    return false;
                }
            }

            if (intensiveLength != other.intensiveLength)
            {
                if (intensiveLength == null || !intensiveLength.Equals(other.intensiveLength))
                {
                    return false;
                }
            }

            if (intensiveFlags != other.intensiveFlags)
            {
                if (intensiveFlags == null || !intensiveFlags.Equals(other.intensiveFlags))
                {
                    return false;
                }
            }

            if ((object)resampleRepeat != (object)other.resampleRepeat)
            {
                if (resampleRepeat == null || !resampleRepeat.Equals(other.resampleRepeat))
                {
                    return false;
                }
            }

            if (resampleTime != other.resampleTime)
            {
                if (resampleTime == null || !resampleTime.Equals(other.resampleTime))
                {
                    return false;
                }
            }

            if (resampleLength != other.resampleLength)
            {
                if (resampleLength == null || !resampleLength.Equals(other.resampleLength))
                {
                    return false;
                }
            }

            if (resampleType != other.resampleType)
            {
                if (resampleType == null || !resampleType.Equals(other.resampleType))
                {
                    return false;
                }
            }

            if (resampleSource != other.resampleSource)
            {
                if (resampleSource == null || !resampleSource.Equals(other.resampleSource))
                {
                    return false;
                }
            }

            if (resampleRecLength != other.resampleRecLength)
            {
                if (resampleRecLength == null || !resampleRecLength.Equals(other.resampleRecLength))
                {
                    return false;
                }
            }

            if (resampleMask != other.resampleMask)
            {
                if (resampleMask == null || !resampleMask.Equals(other.resampleMask))
                {
                    return false;
                }
            }

            if (resampleFlags != other.resampleFlags)
            {
                if (resampleFlags == null || !resampleFlags.Equals(other.resampleFlags))
                {
                    return false;
                }
            }

            if (reportMask != other.reportMask)
            {
                if (reportMask == null || !reportMask.Equals(other.reportMask))
                {
                    return false;
                }
            }

            // Reached only when all 25 fields from flags to reportMask match; measureUnit,
            // samplerConfigurationPressureMask and samplerConfigurationPressure are never
            // examined.
            return true;
        }

        /// <summary>
        /// Folds in the same 25 fields that Equals compares and in the same order, so equal
        /// configurations get equal hashes. A null field adds 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 5;
            // For example, with flags 3 and every other field null, this step gives 97 * 5 + 3 =
            // 488, and each later step multiplies by 97 again. Large products wrap around unless
            // the project enables checked arithmetic.
            hash = 97 * hash + (flags.HasValue ? flags.GetHashCode() : 0);
            hash = 97 * hash + (pointID.HasValue ? pointID.GetHashCode() : 0);
            hash = 97 * hash + (samplerInputID.HasValue ? samplerInputID.GetHashCode() : 0);
            hash = 97 * hash + (fullScale.HasValue ? fullScale.GetHashCode() : 0);
            hash = 97 * hash + (offset.HasValue ? offset.GetHashCode() : 0);
            hash = 97 * hash + (limit.HasValue ? limit.GetHashCode() : 0);
            hash = 97 * hash + (deviceUpRange.HasValue ? deviceUpRange.GetHashCode() : 0);
            hash = 97 * hash + (deviceDownRange.HasValue ? deviceDownRange.GetHashCode() : 0);
            hash = 97 * hash + (authorityUpRange.HasValue ? authorityUpRange.GetHashCode() : 0);
            hash = 97 * hash + (authorityDownRange.HasValue ? authorityDownRange.GetHashCode() : 0);
            hash = 97 * hash + (upRangeLength.HasValue ? upRangeLength.GetHashCode() : 0);
            hash = 97 * hash + (downRangeLength.HasValue ? downRangeLength.GetHashCode() : 0);
            // Reference fields use a null test instead of HasValue and defer to
            // RecurrentDate.GetHashCode, which has to agree with RecurrentDate.Equals for this
            // hash to stay consistent with Equals.
            hash = 97 * hash + (intensiveRepeat != null ? intensiveRepeat.GetHashCode() : 0);
            hash = 97 * hash + (intensiveTime.HasValue ? intensiveTime.GetHashCode() : 0);
            hash = 97 * hash + (intensiveLength.HasValue ? intensiveLength.GetHashCode() : 0);
            hash = 97 * hash + (intensiveFlags.HasValue ? intensiveFlags.GetHashCode() : 0);
            hash = 97 * hash + (resampleRepeat != null ? resampleRepeat.GetHashCode() : 0);
            hash = 97 * hash + (resampleTime.HasValue ? resampleTime.GetHashCode() : 0);
            hash = 97 * hash + (resampleLength.HasValue ? resampleLength.GetHashCode() : 0);
            hash = 97 * hash + (resampleType.HasValue ? resampleType.GetHashCode() : 0);
            hash = 97 * hash + (resampleSource.HasValue ? resampleSource.GetHashCode() : 0);
            hash = 97 * hash + (resampleRecLength.HasValue ? resampleRecLength.GetHashCode() : 0);
            hash = 97 * hash + (resampleMask.HasValue ? resampleMask.GetHashCode() : 0);
            hash = 97 * hash + (resampleFlags.HasValue ? resampleFlags.GetHashCode() : 0);
            hash = 97 * hash + (reportMask.HasValue ? reportMask.GetHashCode() : 0);
            return hash;
        }

        /// <summary>
        /// The fields are not declared in Order sequence: these run 7 to 27, flags through limit
        /// below are 1 to 6, and the pressure block is 28. Together the numbers cover 1 to 28 with
        /// no gaps or repeats.
        /// </summary>
        [IEncoder(Order = 7, DeviceType = IDeviceType.LONG_TYPE)]
        private int? deviceUpRange;
        [IEncoder(Order = 8, DeviceType = IDeviceType.LONG_TYPE)]
        private int? deviceDownRange;
        [IEncoder(Order = 9, DeviceType = IDeviceType.LONG_TYPE)]
        private int? authorityUpRange;
        [IEncoder(Order = 10, DeviceType = IDeviceType.LONG_TYPE)]
        private int? authorityDownRange;
        /// <summary>
        /// The C# type is int? throughout while DeviceType varies among LONG, UINT, ULONG and BYTE,
        /// and no setter checks that a value fits its wire type.
        /// </summary>
        [IEncoder(Order = 11, DeviceType = IDeviceType.UINT_TYPE)]
        private int? upRangeLength;
        [IEncoder(Order = 12, DeviceType = IDeviceType.UINT_TYPE)]
        private int? downRangeLength;
        [IEncoder(Order = 13, DeviceType = IDeviceType.RECURRENTTIME_TYPE)]
        private RecurrentDate intensiveRepeat;
        [IEncoder(Order = 14, DeviceType = IDeviceType.TIME_TYPE)]
        private DateTime? intensiveTime;
        [IEncoder(Order = 15, DeviceType = IDeviceType.ULONG_TYPE)]
        private int? intensiveLength;
        [IEncoder(Order = 16, DeviceType = IDeviceType.UINT_TYPE)]
        private int? intensiveFlags;
        [IEncoder(Order = 17, DeviceType = IDeviceType.RECURRENTTIME_TYPE)]
        private RecurrentDate resampleRepeat;
        [IEncoder(Order = 18, DeviceType = IDeviceType.TIME_TYPE)]
        private DateTime? resampleTime;
        [IEncoder(Order = 19, DeviceType = IDeviceType.ULONG_TYPE)]
        private int? resampleLength;
        [IEncoder(Order = 20, DeviceType = IDeviceType.BYTE_TYPE)]
        private int? resampleType;
        [IEncoder(Order = 21, DeviceType = IDeviceType.BYTE_TYPE)]
        private int? resampleSource;
        [IEncoder(Order = 22, DeviceType = IDeviceType.ULONG_TYPE)]
        private int? resampleRecLength;
        [IEncoder(Order = 23, DeviceType = IDeviceType.UINT_TYPE)]
        private int? resampleMask;
        [IEncoder(Order = 24, DeviceType = IDeviceType.UINT_TYPE)]
        private int? resampleFlags;
        [IEncoder(Order = 25, DeviceType = IDeviceType.UINT_TYPE)]
        private int? reportMask;
        [IEncoder(Order = 26, DeviceType = IDeviceType.BYTE_TYPE)]
        private int? measureUnit;
        /// <summary>
        /// MaskOf names samplerConfigurationPressure as a string, so renaming that field means
        /// updating this text as well.
        /// </summary>
        [IEncoder(Order = 27, MaskOf = "samplerConfigurationPressure", Exclude = false, DeviceType = IDeviceType.LONG_TYPE)]
        private int? samplerConfigurationPressureMask;

        [IEncoder(Order = 1, Reference = typeof(ISamplerFlagMask), DeviceType = IDeviceType.UINT_TYPE)]
        private int? flags;
        [IEncoder(Order = 2, DeviceType = IDeviceType.ULONG_TYPE)]
        private int? pointID;
        [IEncoder(Order = 3, DeviceType = IDeviceType.BYTE_TYPE)]
        private int? samplerInputID;
        [IEncoder(Order = 4, DeviceType = IDeviceType.LONG_TYPE)]
        private int? fullScale;
        [IEncoder(Order = 5, DeviceType = IDeviceType.LONG_TYPE)]
        private int? offset;
        [IEncoder(Order = 6, DeviceType = IDeviceType.LONG_TYPE)]
        private int? limit;
        /// <summary>
        /// Mask names samplerConfigurationPressureMask as a string, pairing with the MaskOf above.
        /// Blow and Exclude are both set to false explicitly.
        /// </summary>
        [IEncoder(Order = 28, Blow = false, Exclude = false), IClassEncoder(Mask = "samplerConfigurationPressureMask")]
        private SamplerConfigurationPressure samplerConfigurationPressure;
    }
}
