/*
 * Carries a text snapshot of one device's monitor state: identity and firmware, device time,
 * countdown and state code, a status report and a device state each paired with a mask, a
 * username, and four timestamps. The fields are numbered 1 to 14 for IEncoder with no DeviceType,
 * and all are marked IEncoderP(Exclude = true). Each mask field names its object through MaskOf,
 * and each object names its mask through IClassEncoder(Mask), so the members of a pair must be
 * renamed together. State is the only property that exposes a non-nullable value.
 */
using System;
using GalviNia.message;
using GalviNia.message.id;
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.message.status;
using TorneLor.utility;

namespace GalviNia.message.common
{
    //TEXT STATE
    public class TxtDeviceMonitorState
    {
        [IEncoderP(Exclude = true),
         IEncoder(Order = 1)]
        private int? deviceID;
        [IEncoderP(Exclude = true),
         IEncoder(Order = 2)]
        private DateTime? deviceTime;
        [IEncoderP(Exclude = true),
         IEncoder(Order = 3)]
        private int? countdown;
        [IEncoderP(Exclude = true),
         IEncoder(Order = 4)]
        private int? state;
        [IEncoderP(Exclude = true),
         IEncoder(Order = 5)]
        private int? firmware;
        /// <summary>
        /// MaskOf = statusReport matches the field below by its name as a string, and that field's
        /// IClassEncoder points back at statusReportMask. Renaming either field without updating
        /// both strings breaks the pairing.
        /// </summary>
        [IEncoderP(Exclude = true),
         IEncoder(Order = 6, MaskOf = "statusReport")]
        private long? statusReportMask;
        [IEncoderP(Exclude = true),
        IClassEncoder(Mask = "statusReportMask"),
        IEncoder(Order = 7)]
        private StatusReport statusReport;
        /// <summary>
        /// Same two-way link for deviceState, with the mask at Order 8 just ahead of the object at
        /// Order 9.
        /// </summary>
        [IEncoderP(Exclude = true),
         IEncoder(Order = 8, MaskOf = "deviceState")]
        private long? deviceStateMask;
        [IEncoderP(Exclude = true),
        IClassEncoder(Mask = "deviceStateMask"),
        IEncoder(Order = 9)]
        private DeviceState deviceState;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 10)]
        private String username;
        /// <summary>
        /// The four timestamps close the sequence at Orders 11 to 14: update, waiting, server and
        /// auto-close.
        /// </summary>
        [IEncoderP(Exclude = true),
        IEncoder(Order = 11)]
        private DateTime? updateDateTime;
        [IEncoderP(Exclude = true),
         IEncoder(Order = 12)]
        private DateTime? waitingDateTime;
        [IEncoderP(Exclude = true),
         IEncoder(Order = 13)]
        private DateTime? serverDateTime;
        [IEncoderP(Exclude = true),
        IEncoder(Order = 14)]
        private DateTime? autoCloseDateTime;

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


        public virtual int? Firmware
        {
            get
            {
                return firmware;
            }
            set
            {
                this.firmware = value;
            }
        }


        public virtual StatusReport StatusReport
        {
            get
            {
                return statusReport;
            }
            set
            {
                this.statusReport = value;
            }
        }


        public virtual DeviceState DeviceState
        {
            get
            {
                return deviceState;
            }
            set
            {
                this.deviceState = value;
            }
        }


        public virtual DateTime? DeviceTime
        {
            get
            {
                return deviceTime;
            }
            set
            {
                this.deviceTime = value;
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


        public virtual DateTime? UpdateDateTime
        {
            get
            {
                return updateDateTime;
            }
            set
            {
                this.updateDateTime = value;
            }
        }


        public virtual String Username
        {
            get
            {
                return username;
            }
            set
            {
                this.username = value;
            }
        }


        /// <summary>
        /// Exposes the int? field as an int. The getter throws InvalidOperationException while
        /// state is null, which is the case on a new instance because no constructor sets it. The
        /// setter converts implicitly, so it never stores null.
        /// </summary>
        public virtual int State
        {
            get
            {
                return state.Value;
            }
            set
            {
                this.state = value;
            }
        }


        public virtual DateTime? WaitingDateTime
        {
            get
            {
                return waitingDateTime;
            }
            set
            {
                this.waitingDateTime = value;
            }
        }


        public virtual DateTime? ServerDateTime
        {
            get
            {
                return serverDateTime;
            }
            set
            {
                this.serverDateTime = value;
            }
        }


        public virtual DateTime? AutoCloseDateTime
        {
            get
            {
                return autoCloseDateTime;
            }
            set
            {
                this.autoCloseDateTime = value;
            }
        }


        /// <summary>
        /// Plain accessor: nothing here recomputes the mask when StatusReport changes, so callers
        /// must keep the two in step.
        /// </summary>
        public virtual long? StatusReportMask
        {
            get
            {
                return statusReportMask;
            }
            set
            {
                this.statusReportMask = value;
            }
        }


        /// <summary>
        /// Same as StatusReportMask: DeviceState and this mask are set independently.
        /// </summary>
        public virtual long? DeviceStateMask
        {
            get
            {
                return deviceStateMask;
            }
            set
            {
                this.deviceStateMask = value;
            }
        }


    }

}
