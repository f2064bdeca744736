/*
 * Carries an unsigned 32-bit test mask followed by a StatusReport behind a 64-bit mask, as
 * operation 107. blow creates the report if it is missing, then passes the message and the report
 * to ClassUtility.blow.
 */
using GalviNia.encode.annotation;
using GalviNia.message.status;
using GalviNia.utility;
using System;

namespace GalviNia.message.bin
{
    public class BinDeviceTest : BinMessage
    {

        /// <summary>
        /// Unlike statusMask, this field has no MaskOf, so it is not linked to any other field and
        /// is encoded as a plain unsigned 32-bit number.
        /// </summary>
        [IEncoder(Order = 1, DeviceType = IEncoderDeviceType.UNSIGNEDINT32)]
         
        private int? testMask = null;

        

        [IEncoder(Order = 2, MaskOf = "status", DeviceType = IEncoderDeviceType.UNSIGNEDINT64)]
        private Int64? statusMask = null;

        [IEncoder(Order = 3)]
        [IClassEncoder(Mask = "statusMask")]
        private StatusReport status = null;

        public virtual int? TestMask
        {
            get
            {
                return testMask;
            }
            set
            {
                this.testMask = value;
            }
        }

        public override int? OperationID
        {
            get
            {
                return 107;
            }
        }


        public virtual Int64? StatusMask
        {
            get
            {
                return statusMask;
            }
            set
            {
                this.statusMask = value;
            }
        }

        public virtual StatusReport Status
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
            }
        }
        

        

        public override void blow()
        {
            // The report is created first so the second blow call never gets null; a report that
            // is already set is kept.
            if(this.status == null)
            {
                this.status = new StatusReport();
            }
            ClassUtility.blow(this);
            ClassUtility.blow(this.status);
        }
    }
}
