/*
 * Holds one power-supply management record in text form: several IDs, an operation request with a
 * reference value and a current range, the operation result and an alarm mask. The fields carry
 * IEncoder orders 1 to 12 and IEncoderP(Exclude = true). The default constructor leaves everything
 * null except alarmMask, which starts at 0. The copy constructor duplicates another record field
 * by field through its properties.
 */
using GalviNia.message;
using GalviNia.message.id;
using GalviNia.encode.annotation;

namespace GalviNia.message.common
{
    //Basic Text
    public class TxtPowerSupplyManagement
    {
        [IEncoderP(Exclude = true),
         IEncoder(Order = 1)]
        private int? deviceID;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 2)]
        private int? powerSupplyType;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 3)]
        private int? manifacturerID;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 4)]
        private int? powerDeviceID;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 5)]
        private int? operationRequest;
        /// <summary>
        /// reference and the two current limits are double?, whereas the binary AEMT message keeps
        /// its reference and minimum current as int?.
        /// </summary>
        [IEncoderP(Exclude = true),
        IEncoder(Order = 6)]
        private double? reference;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 7)]
        private double? minCurrent;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 8)]
        private double? maxCurrent;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 9)]
        private int? operationResult;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 10)]
        private int? alarmMask;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 11)]
        private int? controlID;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 12)]
        private int? powerStatusID;

        public TxtPowerSupplyManagement()
        {
            // Without this line a fresh record would report null for AlarmMask; with it, a record
            // with no alarms set reads 0.
            this.alarmMask = 0;
        }

        /// <summary>
        /// CopyConstructor
        /// </summary>
        public TxtPowerSupplyManagement(TxtPowerSupplyManagement management)
        {
            // powerSupplyType and operationResult are copied along with every other field into the
            // new instance.
            this.deviceID = management.DeviceID;
            // Values are read through the virtual properties, so a subclass that overrides a
            // getter decides what is copied. A null argument throws NullReferenceException before
            // any field is set.
            this.powerSupplyType = management.PowerSupplyType;
            this.manifacturerID = management.ManifacturerID;
            this.powerDeviceID = management.PowerDeviceID;
            this.operationRequest = management.OperationRequest;
            this.reference = management.Reference;
            this.minCurrent = management.MinCurrent;
            this.maxCurrent = management.MaxCurrent;
            this.operationResult = management.OperationResult;
            // The default constructor does not run here, so alarmMask takes the source's value,
            // null included, instead of starting at 0.
            this.alarmMask = management.AlarmMask;
            this.controlID = management.ControlID;
            // Every field is a nullable value type, so the copy shares no mutable state with the
            // source, and later changes to either object leave the other unchanged.
            this.powerStatusID = management.PowerStatusID;
        }

        public virtual int? DeviceID
        {
            get
            {
                return deviceID;
            }
            set
            {
                this.deviceID = value;
            }
        }


        /// <summary>
        /// Nothing ties MinCurrent to MaxCurrent: either may be null, or larger than the other.
        /// </summary>
        public virtual double? MinCurrent
        {
            get
            {
                return minCurrent;
            }
            set
            {
                this.minCurrent = value;
            }
        }


        public virtual double? MaxCurrent
        {
            get
            {
                return maxCurrent;
            }
            set
            {
                this.maxCurrent = value;
            }
        }

        public virtual int? OperationRequest
        {
            get
            {
                return operationRequest;
            }
            set
            {
                this.operationRequest = value;
            }
        }


        public virtual int? ManifacturerID
        {
            get
            {
                return manifacturerID;
            }
            set
            {
                this.manifacturerID = value;
            }
        }


        public virtual int? PowerDeviceID
        {
            get
            {
                return powerDeviceID;
            }
            set
            {
                this.powerDeviceID = value;
            }
        }


        public virtual double? Reference
        {
            get
            {
                return reference;
            }
            set
            {
                this.reference = value;
            }
        }


        public virtual int? OperationResult
        {
            get
            {
                return operationResult;
            }
            set
            {
                this.operationResult = value;
            }
        }


        public virtual int? PowerSupplyType
        {
            get
            {
                return powerSupplyType;
            }
            set
            {
                this.powerSupplyType = value;
            }
        }


        /// <summary>
        /// Plain accessor; setting null here undoes the 0 given by the default constructor.
        /// </summary>
        public virtual int? AlarmMask
        {
            get
            {
                return alarmMask;
            }
            set
            {
                this.alarmMask = value;
            }
        }


        public virtual int? ControlID
        {
            get
            {
                return controlID;
            }
            set
            {
                this.controlID = value;
            }
        }


        public virtual int? PowerStatusID
        {
            get
            {
                return powerStatusID;
            }
            set
            {
                this.powerStatusID = value;
            }
        }
    }
}
