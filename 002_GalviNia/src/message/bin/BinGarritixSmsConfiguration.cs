/*
 * Holds an SMS configuration for a measurement point, sent as operation id 116. It covers which
 * configuration is meant, who sent the SMS and when, the SAP and SMSC phone numbers, the point
 * name and use type, and upper and lower DC and AC bounds for two measured quantities. Every
 * comparison method ignores selector, sender and message time, so configurations that arrived at
 * different times or from different senders can still match. hasSameCRC compares MD5 digests of
 * the compared fields, while hasSameValues checks them directly in groups.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.utility;
using TorneLor.utility;
using TorneLor.util;

namespace GalviNia.message.bin
{
    public class BinGarritixSmsConfiguration : BinMessage
    {

        /// <summary>
        /// Selector codes for the live configuration, the one carried by the last received SMS, and
        /// the last confirmed one.
        /// </summary>
        public const int SELECT_CURRENT_CONFIGURATION = 1;
        public const int SELECT_LAST_RECEIVED_SMS = 2;
        public const int SELECT_LAST_CONFIRMED_CONFIGURATION = 3;

        [IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]

        private int? selector;
        /// <summary>
        /// Limited to 16 encoded bytes, as are the SAP and SMSC numbers and the point name.
        /// </summary>
        [IEncoder(Order = 2, MaxByteSize = 16)]

        private string senderPhoneNumber;
        /// <summary>
        /// Encoded with the TIMESERIAL device type. Like the selector and sender, it takes no part
        /// in any comparison.
        /// </summary>
        [IEncoder(Order = 3, DeviceType = IDeviceType.TIMESERIAL_TYPE)]
        private DateTime? messageDateTime;
        [IEncoder(Order = 4, MaxByteSize = 16)]

        private string sapPhoneNumber;
        [IEncoder(Order = 5, MaxByteSize = 16)]

        private string smscPhoneNumber;
        [IEncoder(Order = 6, MaxByteSize = 16)]

        private string pointName;
        /// <summary>
        /// Stored as int but encoded with the LONG device type, as are the other seven range
        /// bounds.
        /// </summary>
        [IEncoder(Order = 7, DeviceType = IDeviceType.LONG_TYPE)]

        private int? ddpDcRangeUpper;
        [IEncoder(Order = 8, DeviceType = IDeviceType.LONG_TYPE)]

        private int? ddpDcRangeLower;
        [IEncoder(Order = 9, DeviceType = IDeviceType.LONG_TYPE)]

        private int? ddpAcRangeUpper;
        [IEncoder(Order = 10, DeviceType = IDeviceType.LONG_TYPE)]

        private int? ddpAcRangeLower;
        [IEncoder(Order = 11, DeviceType = IDeviceType.LONG_TYPE)]

        private int? currentDcRangeUpper;
        [IEncoder(Order = 12, DeviceType = IDeviceType.LONG_TYPE)]

        private int? currentDcRangeLower;
        [IEncoder(Order = 13, DeviceType = IDeviceType.LONG_TYPE)]

        private int? currentAcRangeUpper;
        [IEncoder(Order = 14, DeviceType = IDeviceType.LONG_TYPE)]

        private int? currentAcRangeLower;
        /// <summary>
        /// Encoded as a signed int, unlike the unsigned selector. It is hashed by hasSameCRC but
        /// checked by none of the hasSame methods.
        /// </summary>
        [IEncoder(Order = 15, DeviceType = IDeviceType.INT_TYPE)]

        private int? pointTypeOfUse;

        public override int? OperationID
        {
            get
            {
                return 116;
            }
        }

        /// <summary>
        /// Meant to hold one of the SELECT_ constants above. The setter does not check the value.
        /// </summary>
        public virtual int? Selector
        {
            get
            {
                return selector;
            }

            set
            {
                selector = value;
            }
        }

        public virtual string SenderPhoneNumber
        {
            get
            {
                return senderPhoneNumber;
            }

            set
            {
                senderPhoneNumber = value;
            }
        }

        public virtual DateTime? MessageDateTime
        {
            get
            {
                return messageDateTime;
            }

            set
            {
                this.messageDateTime = value;
            }
        }

        public virtual string SapPhoneNumber
        {
            get
            {
                return sapPhoneNumber;
            }

            set
            {
                sapPhoneNumber = value;
            }
        }

        public virtual string SmscPhoneNumber
        {
            get
            {
                return smscPhoneNumber;
            }

            set
            {
                smscPhoneNumber = value;
            }
        }

        public virtual string PointName
        {
            get
            {
                return pointName;
            }

            set
            {
                pointName = value;
            }
        }

        public virtual int? DdpDcRangeUpper
        {
            get
            {
                return ddpDcRangeUpper;
            }

            set
            {
                ddpDcRangeUpper = value;
            }
        }

        public virtual int? DdpDcRangeLower
        {
            get
            {
                return ddpDcRangeLower;
            }

            set
            {
                ddpDcRangeLower = value;
            }
        }

        public virtual int? DdpAcRangeUpper
        {
            get
            {
                return ddpAcRangeUpper;
            }

            set
            {
                ddpAcRangeUpper = value;
            }
        }

        public virtual int? DdpAcRangeLower
        {
            get
            {
                return ddpAcRangeLower;
            }

            set
            {
                ddpAcRangeLower = value;
            }
        }

        public virtual int? CurrentDcRangeUpper
        {
            get
            {
                return currentDcRangeUpper;
            }

            set
            {
                currentDcRangeUpper = value;
            }
        }

        public virtual int? CurrentDcRangeLower
        {
            get
            {
                return currentDcRangeLower;
            }

            set
            {
                currentDcRangeLower = value;
            }
        }

        public virtual int? CurrentAcRangeUpper
        {
            get
            {
                return currentAcRangeUpper;
            }

            set
            {
                currentAcRangeUpper = value;
            }
        }

        public virtual int? CurrentAcRangeLower
        {
            get
            {
                return currentAcRangeLower;
            }

            set
            {
                currentAcRangeLower = value;
            }
        }

        public virtual int? PointTypeOfUse
        {
            get
            {
                return pointTypeOfUse;
            }

            set
            {
                pointTypeOfUse = value;
            }
        }

        /// <summary>
        /// True when the point name is null, empty or only whitespace, so "  " counts as empty. No
        /// other field is checked.
        /// </summary>
        public virtual bool Empty
        {
            get
            {
                return this.pointName == null || this.pointName.Trim().Length == 0;
            }
        }

        /// <summary>
        /// Returns a new instance with all fifteen encoded fields copied. Strings and nullable
        /// values are immutable, so the copy shares no mutable state with this one. The result is
        /// typed as object, so callers must cast it.
        /// </summary>
        public object clone()
        {
            return new BinGarritixSmsConfiguration()
            {
                Selector = this.selector,
                SenderPhoneNumber = this.senderPhoneNumber,
                MessageDateTime = this.messageDateTime,
                SapPhoneNumber = this.sapPhoneNumber,
                SmscPhoneNumber = this.smscPhoneNumber,
                PointName = this.pointName,
                PointTypeOfUse = this.pointTypeOfUse,
                DdpDcRangeUpper = this.ddpDcRangeUpper,
                DdpDcRangeLower = this.ddpDcRangeLower,
                DdpAcRangeUpper = this.ddpAcRangeUpper,
                DdpAcRangeLower = this.ddpAcRangeLower,
                CurrentDcRangeUpper = this.currentDcRangeUpper,
                CurrentDcRangeLower = this.currentDcRangeLower,
                CurrentAcRangeUpper = this.currentAcRangeUpper,
                CurrentAcRangeLower = this.currentAcRangeLower,
            };
        }

        /// <summary>
        /// Does nothing for this message, unlike the other messages here, which hand themselves to
        /// ClassUtility.blow.
        /// </summary>
        public override void blow()
        {
        }

        /// <summary>
        /// Builds one string from the twelve compared fields of each side, hashes both with MD5,
        /// and compares the two digests. Both sides append the fields in the same order, so listing
        /// the current bounds lower before upper does not change the result. Selector, sender and
        /// message time are left out, so they cannot affect the match.
        /// </summary>
        public virtual bool hasSameCRC(BinGarritixSmsConfiguration configuration)
        {
            if (configuration == null)
            {
                return false;
            }

            // The separator keeps neighbouring values from running together. Without it, SMSC "12"
            // with SAP "3" would build the same string as SMSC "1" with SAP "23".
            AStringBuilder sb = new AStringBuilder();
            sb.Append(this.smscPhoneNumber).Append("__!!__");
            sb.Append(this.sapPhoneNumber).Append("__!!__");
            sb.Append(this.pointName).Append("__!!__");
            sb.Append(this.ddpDcRangeUpper).Append("__!!__");
            sb.Append(this.ddpDcRangeLower).Append("__!!__");
            sb.Append(this.ddpAcRangeUpper).Append("__!!__");
            sb.Append(this.ddpAcRangeLower).Append("__!!__");
            sb.Append(this.currentAcRangeLower).Append("__!!__");
            sb.Append(this.currentAcRangeUpper).Append("__!!__");
            sb.Append(this.currentDcRangeLower).Append("__!!__");
            sb.Append(this.currentDcRangeUpper).Append("__!!__");
            sb.Append(this.pointTypeOfUse);
            string thisCrc = DigestorMD5.digestMD5(sb.ToString());
            // The builder is cleared and reused for the other configuration, so this side's digest
            // must be taken before this point.
            sb.Remove(0, sb.Length);
            sb.Append(configuration.SmscPhoneNumber).Append("__!!__");
            sb.Append(configuration.SapPhoneNumber).Append("__!!__");
            sb.Append(configuration.PointName).Append("__!!__");
            sb.Append(configuration.DdpDcRangeUpper).Append("__!!__");
            sb.Append(configuration.DdpDcRangeLower).Append("__!!__");
            sb.Append(configuration.DdpAcRangeUpper).Append("__!!__");
            sb.Append(configuration.DdpAcRangeLower).Append("__!!__");
            sb.Append(configuration.CurrentAcRangeLower).Append("__!!__");
            sb.Append(configuration.CurrentAcRangeUpper).Append("__!!__");
            sb.Append(configuration.CurrentDcRangeLower).Append("__!!__");
            sb.Append(configuration.CurrentDcRangeUpper).Append("__!!__");
            sb.Append(configuration.PointTypeOfUse);
            string receivedCrc = DigestorMD5.digestMD5(sb.ToString());
            // Letter case is ignored, so two digests that differ only in case still count as
            // equal.
            return thisCrc.Equals(receivedCrc, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Both the SMSC and SAP numbers must match. A null argument returns false rather than
        /// throwing.
        /// </summary>
        public virtual bool hasSamePhoneNumbers(BinGarritixSmsConfiguration configuration)
        {
            if (configuration == null)
            {
                return false;
            }

            return CompareUtility.areEquals(this.smscPhoneNumber, configuration.SmscPhoneNumber) &&
            CompareUtility.areEquals(this.sapPhoneNumber, configuration.SapPhoneNumber);
        }

        /// <summary>
        /// All eight range bounds must match pair by pair, and the &amp;&amp; chain stops at the
        /// first difference.
        /// </summary>
        public virtual bool hasSameThresholds(BinGarritixSmsConfiguration configuration)
        {
            if (configuration == null)
            {
                return false;
            }

            return CompareUtility.areEquals(this.ddpDcRangeLower, configuration.DdpDcRangeLower) &&
            CompareUtility.areEquals(this.ddpDcRangeUpper, configuration.DdpDcRangeUpper) &&
            CompareUtility.areEquals(this.ddpAcRangeLower, configuration.DdpAcRangeLower) &&
            CompareUtility.areEquals(this.ddpAcRangeUpper, configuration.DdpAcRangeUpper) &&
            CompareUtility.areEquals(this.currentDcRangeLower, configuration.CurrentDcRangeLower) &&
            CompareUtility.areEquals(this.currentDcRangeUpper, configuration.CurrentDcRangeUpper) &&
            CompareUtility.areEquals(this.currentAcRangeLower, configuration.CurrentAcRangeLower) &&
            CompareUtility.areEquals(this.currentAcRangeUpper, configuration.CurrentAcRangeUpper);
        }

        /// <summary>
        /// Matches on the point name alone. Whitespace is not trimmed here, unlike in Empty.
        /// </summary>
        public virtual bool hasSamePointName(BinGarritixSmsConfiguration configuration)
        {
            if (configuration == null)
            {
                return false;
            }
            return CompareUtility.areEquals(this.pointName, configuration.PointName);
        }

        /// <summary>
        /// Combines the name, threshold and phone checks, which cover eleven of the twelve fields
        /// hashed by hasSameCRC. pointTypeOfUse is not compared here, so two configurations that
        /// differ only in use type pass this check but can fail hasSameCRC.
        /// </summary>
        public virtual bool hasSameValues(BinGarritixSmsConfiguration configuration)
        {
            if (configuration == null)
            {
                return false;
            }
            return hasSamePointName(configuration) && hasSameThresholds(configuration) && hasSamePhoneNumbers(configuration);
        }

        /// <summary>
        /// Labels marked NO-CRC flag the fields that the comparisons leave out. The rest follow in
        /// the same groups the comparison methods use.
        /// </summary>
        public override string ToString()
        {
            AStringBuilder sb = new AStringBuilder();

            sb.Append("[SELECTOR(NO-CRC): ").Append(selector).Append(", SENDER(NO-CRC): ").Append(senderPhoneNumber).Append(", DATE(NO-CRC):");
            sb.Append(", POINT: ").Append(pointName).Append(", TYPE: ").Append(pointTypeOfUse);
            sb.Append(", SMSC: ").Append(smscPhoneNumber).Append(", SAP: ").Append(sapPhoneNumber);
            sb.Append(", DDP-DC-UP: ").Append(ddpDcRangeUpper).Append(", DDP-DC-LOW: ").Append(ddpDcRangeLower);
            sb.Append(", DDP-AC-UP: ").Append(ddpAcRangeUpper).Append(", DDP-AC-LOW: ").Append(ddpAcRangeLower);
            sb.Append(", I-AC-LOW: ").Append(currentAcRangeLower).Append(", I-AC-UP: ").Append(currentAcRangeUpper);
            sb.Append(", I-DC-LOW: ").Append(currentDcRangeLower).Append(", I-DC-UP: ").Append(currentDcRangeUpper).Append("]");

            return sb.ToString();
        }
	}
}
