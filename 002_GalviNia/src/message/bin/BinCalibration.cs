/*
 * Describes a calibration message (operation 106) as nullable fields tagged with encoder
 * attributes, which code outside this class reads to lay out the bytes. There are two attribute
 * sets. Under IEncoder the message is a command code, an input number and five signed 32-bit
 * measures. Under IEncoderP the fifth measure is dropped, and masked sensor data and masked,
 * factory-built correction data follow. The properties only store and return fields, and blow
 * hands the whole object to ClassUtility.blow.
 */
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.message.factory;
using GalviNia.message.id;
using GalviNia.utility;
using System;

namespace GalviNia.message.bin
{
    public class BinCalibration : BinMessage
    {
        /// <summary>
        /// Command codes for the calibrate field, which is encoded as an unsigned 8-bit value.
        /// </summary>
        public const int CALIBRATE_OFFSET = 0;
        public const int CALIBRATE_GAIN = 1;
        public const int CALIBRATE_HALF_SCALE = 2;
        /// <summary>
        /// CALIBRATE_FULL_SCALE is defined through CALIBRATE_MEASURE, which is declared below it;
        /// constants may refer forward, so both names carry 3 and a receiver cannot tell them
        /// apart.
        /// </summary>
        public const int CALIBRATE_FULL_SCALE = CALIBRATE_MEASURE;

        public const int CALIBRATE_MEASURE = 3;
        public const int CALIBRATE_CALIBRATION_DATA = 10;
        public const int CALIBRATE_SENSOR_ERASE = 11;
        /// <summary>
        /// Static but not const, so this value can be reassigned at run time and, unlike the codes
        /// around it, cannot serve as a case label in a switch.
        /// </summary>
        public static int CALIBRATE_MANAGE_MIVAVAN_SENSORS = 2000;

        public const int CALIBRATE_LOCK_POWER_SUPPLY = 12;
        public const int CALIBRATE_UNLOCK_POWER_SUPPLY = 13;
        /// <summary>
        /// The five correction points at 0, 25, 50, 75 and 100 percent take the consecutive codes
        /// 14 to 18, and code 19 follows for erasing.
        /// </summary>
        public const int CALIBRATE_CORRECTION_000_PERCENTAGE = 14;
        public const int CALIBRATE_CORRECTION_025_PERCENTAGE = 15;
        public const int CALIBRATE_CORRECTION_050_PERCENTAGE = 16;
        public const int CALIBRATE_CORRECTION_075_PERCENTAGE = 17;
        public const int CALIBRATE_CORRECTION_100_PERCENTAGE = 18;
        public const int CALIBRATE_CORRECTION_ERASE_PERCENTAGE = 19;

        /// <summary>
        /// Orders 1 to 6 are the same in both attribute sets; the two layouts split at order 7.
        /// </summary>
        [IEncoder(Order = 1, DeviceType = IEncoderDeviceType.UNSIGNEDINT8)]
        private int? calibrate = null;

        [IEncoder(Order = 2, DeviceType = IEncoderDeviceType.UNSIGNEDINT8)]
        private int? input = null;

        [IEncoder(Order = 3, DeviceType = IEncoderDeviceType.SIGNEDINT32)]
        private int? measure1 = null;

        [IEncoder(Order = 4, DeviceType = IEncoderDeviceType.SIGNEDINT32)]
        private int? measure2 = null;

        [IEncoder(Order = 5, DeviceType = IEncoderDeviceType.SIGNEDINT32)]
        private int? measure3 = null;

        [IEncoder(Order = 6, DeviceType = IEncoderDeviceType.SIGNEDINT32)]
        private int? measure4 = null;

        /// <summary>
        /// Order 7 under IEncoder only; IEncoderP excludes this field and gives order 7 to
        /// sensorDataMask instead.
        /// </summary>
        [IEncoder(Order = 7, DeviceType = IEncoderDeviceType.SIGNEDINT32)]
        [IEncoderP(Exclude = true)]
        private int? measure5 = null;

        /// <summary>
        /// Appears only in the IEncoderP layout; MaskOf links it to sensorData, whose IClassEncoder
        /// names this field back as its mask.
        /// </summary>
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 7, DeviceType = IEncoderDeviceType.SIGNEDINT32, MaskOf = "sensorData")]
        private Int32? sensorDataMask = null;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 8)]
        [IClassEncoder(Mask = "sensorDataMask")]
        private SensorData sensorData = null;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 9, DeviceType = IEncoderDeviceType.SIGNEDINT32, MaskOf = "correctionData")]
        private Int32? correctionDataMask = null;

        /// <summary>
        /// Named as the FactoryKey in the attribute on correctionData, which also names
        /// CorrectionDataFactory; at order 10 it comes just before the object it keys, at order 11.
        /// </summary>
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 10, DeviceType = IEncoderDeviceType.SIGNEDINT8, Reference = typeof(ICorrectionDataImplementation))]
        private Int32? correctionType = null;

        /// <summary>
        /// Declared as an interface, so no concrete class is fixed here; the attribute names the
        /// factory, the key field correctionType and the mask field correctionDataMask.
        /// </summary>
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 11)]
        [IClassEncoder(Mask = "correctionDataMask", FactoryKey = "correctionType", Factory = typeof(CorrectionDataFactory))]
        private ICorrectionDataImplementation correctionData = null;

        /// <summary>
        /// Fixed operation number 106 for the calibration message.
        /// </summary>
        public override int? OperationID
        {
            get
            {
                return 106;
            }
        }



        public virtual int? Calibrate {
            get {
                return calibrate;
            }
            set
            {
                this.calibrate = value;
            }
        }

        public virtual int? Input {
            get {
                return input;
            }
            set
            {
                this.input = value;
            }
        }

        public virtual int? Measure1 {
            get {
                return measure1;
            }
            set
            {
                this.measure1 = value;
            }
        }

        public virtual int? Measure2 {
            get {
                return measure2;
            }
            set
            {
                this.measure2 = value;
            }
        }

        public virtual int? Measure3 {
            get {
                return measure3;
            }
            set
            {
                this.measure3 = value;
            }
        }

        public virtual int? Measure4 {
            get {
                return measure4;
            }
            set
            {
                this.measure4 = value;
            }
        }

        public virtual int? Measure5
        {
            get
            {
                return measure5;
            }
            set
            {
                this.measure5 = value;
            }
        }

        public int? SensorDataMask
        {
            get
            {
                return this.sensorDataMask;
            }
            set
            {
                this.sensorDataMask = value;
            }
        }

        public SensorData SensorData
        {
            get
            {
                return this.sensorData;
            }
            set
            {
                this.sensorData = value;
            }
        }

        public int? CorrectionDataMask
        {
            get
            {
                return correctionDataMask;
            }
            set
            {
                this.correctionDataMask = value;
            }
        }

        public int? CorrectionType
        {
            get
            {
                return this.correctionType;
            }
            set
            {
                this.correctionType = value;
            }
        }


        public ICorrectionDataImplementation CorrectionData
        {
            get
            {
                return this.correctionData;
            }
            set
            {
                this.correctionData = value;
            }
        }


        /// <summary>
        /// Passes the whole message to ClassUtility.blow without first creating sensorData or
        /// correctionData, unlike the messages that build their nested objects before blowing them.
        /// </summary>
        public override void blow()
        {
            ClassUtility.blow(this);
        }
        

        
    }
}
