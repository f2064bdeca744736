/*
 * Holds a correction table sampled at 0, 25, 50, 75 and 100 percent, plus an algorithm mask. All
 * six are ints encoded through IEncoderP in Order 1 to 6 as LONG_TYPE and excluded from IEncoder.
 * ToString shows the mask in binary next to the five points. The implementation tag, a fixed
 * string, identifies this kind of correction data to code that holds only the
 * ICorrectionDataImplementation interface.
 */
using System;
using GalviNia.message.id;
using GalviNia.utility;

namespace GalviNia.message.common
{
    public class CorrectionDataPercentage : ICorrectionDataImplementation
    {
        /// <summary>
        /// Encoded first, ahead of the five percentage points.
        /// </summary>
        [encode.annotation.IEncoderP(Order = 1, DeviceType = encode.IDeviceType.LONG_TYPE),
         encode.annotation.IEncoder(Exclude = true)]
        private int? algorithMask = null;

        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 2, DeviceType = encode.IDeviceType.LONG_TYPE)] private
            int? percentage0
            ;

        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 3, DeviceType = encode.IDeviceType.LONG_TYPE)] private
            int? percentage25
            ;

        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 4, DeviceType = encode.IDeviceType.LONG_TYPE)] private
            int? percentage50
            ;

        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 5, DeviceType = encode.IDeviceType.LONG_TYPE)] private
            int? percentage75
            ;

        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 6, DeviceType = encode.IDeviceType.LONG_TYPE)] private
            int? percentage100
            ;

        /// <summary>
        /// The mask argument is converted to a base-2 string before formatting; a null mask is
        /// shown as 0. For example, a mask of 5 becomes "101" and a mask of 12 becomes "1100". The
        /// five percentage values are passed to StringUtility.format as they are.
        /// </summary>
        public override string ToString()
        {
            return StringUtility.format("MASK=b%s, 0%%=%s, 25%%=%s, 50%%=%s, 75%%=%s, 100%%=%s",

                Convert.ToString(algorithMask ?? 0, 2), percentage0, percentage25, percentage50, percentage75,
                percentage100
                );
        }

        public virtual int? Percentage0
        {
            get { return percentage0; }
            set { percentage0 = value; }
        }


        public virtual int? Percentage25
        {
            get { return percentage25; }
            set { percentage25 = value; }
        }


        public virtual int? Percentage50
        {
            get { return percentage50; }
            set { percentage50 = value; }
        }


        public virtual int? Percentage75
        {
            get { return percentage75; }
            set { percentage75 = value; }
        }


        public virtual int? Percentage100
        {
            get { return percentage100; }
            set { percentage100 = value; }
        }

        public virtual int? AlgorithMask
        {
            set { algorithMask = value; }
            get { return algorithMask; }
        }

        /// <summary>
        /// Every instance returns the same constant, so the tag names the class of correction data,
        /// not a particular table.
        /// </summary>
        public virtual string CorrecionDataImplementationTag
        {
            get { return "CORRECTION-DATA-PERCENTAGE"; }
        }
    }
}
