/*
 * Reports device monitoring data as operation 108. It holds a sender timestamp, two signed 32-bit
 * counters and two masked nested objects: a StatusReport behind a 64-bit mask and a DeviceState
 * behind a 16-bit mask. The constructor stamps the current time. blow fills in any missing nested
 * objects and then passes the message and both objects to ClassUtility.blow. getDeviceResponse
 * wraps the device instance and this message's header in a DeviceMonitor.
 */
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.message.status;
using GalviNia.utility;
using GalviNia.action;
using System;
using GalviNia.action.device;
using GalviNia.device;

namespace GalviNia.message.bin
{
    public class BinDeviceMonitor : BinMessage
    {



        /// <summary>
        /// Encoded with the DATETIME device type; the constructor sets it, so a fresh instance has
        /// a value unless a caller clears it.
        /// </summary>
        [IEncoder(Order = 1, DeviceType = IEncoderDeviceType.DATETIME)]
        private DateTime? senderTime = null;

        [IEncoder(Order = 2, DeviceType = IEncoderDeviceType.SIGNEDINT32)]
        private int? countdown = null;

        [IEncoder(Order = 3, DeviceType = IEncoderDeviceType.SIGNEDINT32)]
        private int? frequency = null;

        [IEncoder(Order = 4, MaskOf = "status", DeviceType = IEncoderDeviceType.UNSIGNEDINT64)]
        private Int64? statusMask = null;

        [IEncoder(Order = 5)]
        [IClassEncoder(Mask = "statusMask")]
        private StatusReport status = null;

        /// <summary>
        /// The mask for state is 16 bits wide, against 64 bits for statusMask.
        /// </summary>
        [IEncoder(Order = 6, MaskOf = "state", DeviceType = IEncoderDeviceType.SIGNEDINT16)]
        private int? stateMask = null;

        [IEncoder(Order = 7)]
        [IClassEncoder(Mask = "stateMask")]
        private DeviceState state = null;

        public  BinDeviceMonitor()
        {
            // DateTime.Now is local time, so the stamped value depends on the time zone of the
            // machine building the message.
            senderTime = DateTime.Now;
        }


        public override int? OperationID
        {
            get
            {
                return 108;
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

        public virtual int? Countdown
        {
            get
            {
                return countdown;
            }
            set
            {
                this.countdown = value;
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


        public virtual int? StateMask
        {
            get
            {
                return stateMask;
            }
            set
            {
                this.stateMask = value;
            }
        }

        public virtual DeviceState State
        {
            get
            {
                return state;
            }
            set
            {
                this.state = value;
            }
        }


        public virtual DateTime? SenderTime
        {
            get
            {
                return senderTime;
            }
            set
            {
                this.senderTime = value;
            }
        }

        public virtual int? Frequency
        {
            get
            {
                return frequency;
            }
            set
            {
                this.frequency = value;
            }
        }


        public override void blow()
        {
            // Both nested objects are created before the blow calls, so none of the three calls
            // receives null; objects that are already set are kept.
            if (this.status == null)
            {
                this.status = new StatusReport();
            }
            if (state == null)
            {
                state = new DeviceState();
            }

            
            ClassUtility.blow(this);
            ClassUtility.blow(this.status);
            ClassUtility.blow(state);
        }


        /// <summary>
        /// header is the inherited field, passed as it stands when this method runs, together with
        /// the device instance.
        /// </summary>
        public override IDeviceResponse getDeviceResponse<B>(DeviceInstance<B> instance)
        {
            return new DeviceMonitor<B>(instance, header);
        }
    }
}
