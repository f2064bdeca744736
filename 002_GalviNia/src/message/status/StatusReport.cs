/*
 * Holds a device status report as 62 encoded fields in IEncoder Order: battery values, status
 * masks, timers, byte and SMS counters, min/max signal pairs, switch times, and four activity
 * sub-objects, each guarded by its own mask field. Four more fields are excluded from encoding and
 * are kept only on the object. Most members are plain property pass-throughs. AdcExceptionMask31
 * and AdcExceptionMask62 read and write two 31-bit slices of the 64-bit adcExceptionMask through
 * MASK31 and MASK62. StatusReportID copies its value into whichever activity objects are already
 * assigned, so attach those objects before setting the ID.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.imask;
using GalviNia.message.mask;
using GalviNia.utility;
using System;

namespace GalviNia.message.status
{
    
    /// <summary>
    /// gestione del report di stato
    /// </summary>
    public class StatusReport: IAttachStatusReport, IDatabaseType
    {
        /// <summary>
        /// Selects bits 0 to 30 of adcExceptionMask, 31 bits in all. Bit 31 is left out, so a value
        /// masked with it always fits a non-negative int.
        /// </summary>
        private const long MASK31 = 0x7fffffff;
        
        /// <summary>
        /// Selects bits 31 to 61. The low word contributes bit 31 (0x80000000) and the high word
        /// contributes bits 32 to 61 (0x3fffffff). Bits 62 and 63 lie outside both masks, so
        /// neither 31-bit accessor reads or changes them.
        /// </summary>
        private static readonly long MASK62 = 0x3fffffff80000000;

        /// <summary>
        /// metodo invocato per attaccare un report in base ai dati corrispondenti
        /// </summary>
        public void attach(StatusReport report){}
        
        /// <summary>
        /// Order values run from 1 to 62 without gaps across the encoded fields below.
        /// </summary>
        [IEncoder(Order=1, DeviceType=IDeviceType.INT_TYPE)]
        private int? batteryMin;
        
        [IEncoder(Order=2, DeviceType=IDeviceType.INT_TYPE)]
        private int? batteryAvg;
        
        [IEncoder(Order=3, DeviceType=IDeviceType.INT_TYPE)]
        private int? batteryMax;
        
        [IEncoder(Order=4, DeviceType=IDeviceType.INT_TYPE)]
        private int? batteryFirst;
        
        [IEncoder(Order=5, DeviceType=IDeviceType.INT_TYPE)]
        private int? batteryLast;
        
        /// <summary>
        /// The modem, ADC and flash masks name a Reference interface type. zigBeeMask, the only
        /// other mask in Orders 6 to 9, has none. All four use LONG_TYPE but are stored as int?.
        /// </summary>
        [IEncoder(Order=6, DeviceType=IDeviceType.LONG_TYPE, Reference=typeof(IModemStatusMask))]
        private int? modemMask;
        
        [IEncoder(Order=7, DeviceType=IDeviceType.LONG_TYPE)]
        private int? zigBeeMask;
        
        [IEncoder(Order=8, DeviceType=IDeviceType.LONG_TYPE, Reference=typeof(IAdcStatusMask))]
        private int? adcMask;
        
        [IEncoder(Order=9, DeviceType=IDeviceType.LONG_TYPE, Reference=typeof(IFlashStatusMask))]
        private int? flashMask;
        
        /// <summary>
        /// The restart counter at Order 10 is the one UINT_TYPE field between the masks and the
        /// ULONG_TYPE block that follows.
        /// </summary>
        [IEncoder(Order=10, DeviceType=IDeviceType.UINT_TYPE)]
        private int? systemRestartCounter;
        
        /// <summary>
        /// Orders 11 to 17 are ULONG_TYPE time values for modem, ZigBee, GSM and GPRS connections,
        /// and ADC and micro high power. Each is held as a plain int? with no conversion.
        /// </summary>
        [IEncoder(Order=11, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? timeModemOn;
        
        [IEncoder(Order=12, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? timeZigBeeOn;
        
        [IEncoder(Order=13, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? timeModemIdle;
        
        [IEncoder(Order=14, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? timeConnectGsm;
        
        [IEncoder(Order=15, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? timeConnectGprs;
        
        [IEncoder(Order=16, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? timeAdcHighPower;
        
        [IEncoder(Order=17, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? timeMicroHighPower;
        
        /// <summary>
        /// Orders 18 to 25 are byte counters for GPRS, ZigBee, GSM and flash, arranged in
        /// Tx-then-Rx pairs.
        /// </summary>
        [IEncoder(Order=18, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? byteTxGprs;
        
        [IEncoder(Order=19, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? byteRxGprs;
        
        [IEncoder(Order=20, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? byteTxZigBee;
        
        [IEncoder(Order=21, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? byteRxZigBee;
        
        [IEncoder(Order=22, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? byteTxGsm;
        
        [IEncoder(Order=23, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? byteRxGsm;
        
        [IEncoder(Order=24, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? byteTxFlash;
        
        [IEncoder(Order=25, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? byteRxFlash;
        
        /// <summary>
        /// Orders 26 to 29 are UINT_TYPE SMS counters: Tx, Rx, then their two failure counts.
        /// </summary>
        [IEncoder(Order=26, DeviceType=IDeviceType.UINT_TYPE)]
        private int? smsTx;
        
        [IEncoder(Order=27, DeviceType=IDeviceType.UINT_TYPE)]
        private int? smsRx;
        
        [IEncoder(Order=28, DeviceType=IDeviceType.UINT_TYPE)]
        private int? smsTxFailure;
        
        [IEncoder(Order=29, DeviceType=IDeviceType.UINT_TYPE)]
        private int? smsRxFailure;
        
        /// <summary>
        /// Orders 30 to 37 are min/max pairs in UCHAR_TYPE. Nothing in this class checks that each
        /// min is at or below its max.
        /// </summary>
        [IEncoder(Order=30, DeviceType=IDeviceType.UCHAR_TYPE)]
        private int? rsMin;
        
        [IEncoder(Order=31, DeviceType=IDeviceType.UCHAR_TYPE)]
        private int? rsMax;
        
        [IEncoder(Order=32, DeviceType=IDeviceType.UCHAR_TYPE)]
        private int? dbmMin;
        
        [IEncoder(Order=33, DeviceType=IDeviceType.UCHAR_TYPE)]
        private int? dbmMax;
        
        [IEncoder(Order=34, DeviceType=IDeviceType.UCHAR_TYPE)]
        private int? gprsSQMin;
        
        [IEncoder(Order=35, DeviceType=IDeviceType.UCHAR_TYPE)]
        private int? gprsSQMax;
        
        [IEncoder(Order=36, DeviceType=IDeviceType.UCHAR_TYPE)]
        private int? gsmSQMin;
        
        [IEncoder(Order=37, DeviceType=IDeviceType.UCHAR_TYPE)]
        private int? gsmSQMax;
        
        /// <summary>
        /// Orders 38 to 40 hold a ULONG_TYPE lifetime value followed by two DATETIME_TYPE switch
        /// timestamps.
        /// </summary>
        [IEncoder(Order=38, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? systemLifeTime;
        
        [IEncoder(Order=39, DeviceType=IDeviceType.DATETIME_TYPE)]
        private DateTime? firstSwitchOffDateTime;
        
        [IEncoder(Order=40, DeviceType=IDeviceType.DATETIME_TYPE)]
        private DateTime? lastSwitchOnDateTime;
        
        /// <summary>
        /// Orders 41 to 44 are LONG_TYPE values held as int?.
        /// </summary>
        [IEncoder(Order=41, DeviceType=IDeviceType.LONG_TYPE)]
        private int? timeOff;
        
        [IEncoder(Order=42, DeviceType=IDeviceType.LONG_TYPE)]
        private int? timeOn;
        
        [IEncoder(Order=43, DeviceType=IDeviceType.LONG_TYPE)]
        private int? onceSwitchOff;
        
        [IEncoder(Order=44, DeviceType=IDeviceType.LONG_TYPE)]
        private int? onceSwitchOn;
        
        /// <summary>
        /// Orders 45 to 48 are UINT_TYPE counters for power events and SMS restarts.
        /// </summary>
        [IEncoder(Order=45, DeviceType=IDeviceType.UINT_TYPE)]
        private int? powerTemporaryMissingCounter;
        
        [IEncoder(Order=46, DeviceType=IDeviceType.UINT_TYPE)]
        private int? powerMissingCounter;
        
        [IEncoder(Order=47, DeviceType=IDeviceType.UINT_TYPE)]
        private int? powerRestoreCounter;
        
        [IEncoder(Order=48, DeviceType=IDeviceType.UINT_TYPE)]
        private int? restartSmsCounter;
        
        /// <summary>
        /// Device status mask, LONG_TYPE with an IDeviceStatusMask reference. It is the last plain
        /// mask field before the ADC exception mask.
        /// </summary>
        [IEncoder(Order=49, DeviceType=IDeviceType.LONG_TYPE, Reference=typeof(IDeviceStatusMask))]
        private int? deviceMask;
        
        /// <summary>
        /// The only ULONGLONG_TYPE field here. Besides its own property, AdcExceptionMask31 and
        /// AdcExceptionMask62 read and write slices of it, so a change made through one accessor
        /// shows up in the others.
        /// </summary>
        [IEncoder(Order=50, DeviceType=IDeviceType.ULONGLONG_TYPE, Reference = typeof(IAdcExceptionMask))]
        private long? adcExceptionMask;
        
        /// <summary>
        /// Each activity object (Orders 52, 54, 56 and 62) sits directly after its mask field.
        /// MaskOf on the mask and Mask on the object name each other, so renaming either field
        /// means editing both strings.
        /// </summary>
        [IEncoder(Order=51, DeviceType=IDeviceType.LONG_TYPE, MaskOf = "activityStatusInterrupt")]
        private int? activityStatusInterruptMask;
        
        [IEncoder(Order=52)]
        [IClassEncoder(Mask="activityStatusInterruptMask")]
        private ActivityStatusInterrupt activityStatusInterrupt;
        
        /// <summary>
        /// The flash mask is LONG_TYPE held as int?, like the interrupt mask.
        /// </summary>
        [IEncoder(Order=53, DeviceType=IDeviceType.LONG_TYPE, MaskOf = "activityStatusFlash")]
        private int? activityStatusFlashMask;
        
        [IEncoder(Order=54)]
        [IClassEncoder(Mask="activityStatusFlashMask")]
        private ActivityStatusFlash activityStatusFlash;
        
        /// <summary>
        /// Unlike the interrupt and flash masks, the task mask is LONGLONG_TYPE and held as long?.
        /// </summary>
        [IEncoder(Order=55, DeviceType=IDeviceType.LONGLONG_TYPE, MaskOf = "activityStatusTask")]
        private long? activityStatusTaskMask;
        
        [IEncoder(Order=56)]
        [IClassEncoder(Mask="activityStatusTaskMask")]
        private ActivityStatusTask activityStatusTask;
        
        /// <summary>
        /// Orders 57 to 59 are ULONG_TYPE values: the alias counter, the firmware version and the
        /// accumulated lifetime.
        /// </summary>
        [IEncoder(Order=57, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? measureAliasCounter;
        
        [IEncoder(Order=58, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? firmwareVersion;
        
        [IEncoder(Order=59, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? accumulatedLifeTime;
        
        /// <summary>
        /// The extension mask at Order 60 has no paired object and no Reference type.
        /// </summary>
        [IEncoder(Order=60, DeviceType=IDeviceType.LONG_TYPE)]
        private int? deviceExtensionMask;
        
        /// <summary>
        /// This mask and the object after it are the only encoded fields that set Blow=false.
        /// </summary>
        [IEncoder(Order=61, DeviceType=IDeviceType.LONGLONG_TYPE, MaskOf = "activityStatusReport", Blow=false)]
        private long? activityStatusReportMask;
        
        [IEncoder(Order=62, Blow=false)]
        [IClassEncoder(Mask="activityStatusReportMask")]
        private ActivityStatusReport activityStatusReport;
        
        /**
         * dati aggiuntivi, non presenti nella codifica standard necessari per la gestione dell'oggetto
         */
        [IEncoder(Exclude=true)]
        private int? databaseType;
        
        /// <summary>
        /// Device ID, report date and report ID are excluded from encoding like databaseType and
        /// are reached only through their properties.
        /// </summary>
        [IEncoder(Exclude=true)]
        private int? deviceID;
        
        [IEncoder(Exclude=true)]
        private DateTime? reportDate;
        
        /// <summary>
        /// Set through StatusReportID, whose setter also copies the value into the attached
        /// activity objects.
        /// </summary>
        [IEncoder(Exclude=true)]
        private int? statusReportID;
        
        /// <summary>
        /// The properties from here to AccumulatedLifeTime are plain pass-throughs: there is no
        /// validation, and null is stored and returned as given.
        /// </summary>
        public virtual int? BatteryMin
        {
            get
            {
                return batteryMin;
            }
            set
            {
                batteryMin = value;
            }
        }
        
        public virtual int? BatteryAvg
        {
            get
            {
                return batteryAvg;
            }
            set
            {
                batteryAvg = value;
            }
        }
        
        public virtual int? BatteryMax
        {
            get
            {
                return batteryMax;
            }
            set
            {
                batteryMax = value;
            }
        }
        
        public virtual int? BatteryFirst
        {
            get
            {
                return batteryFirst;
            }
            set
            {
                batteryFirst = value;
            }
        }
        
        public virtual int? BatteryLast
        {
            get
            {
                return batteryLast;
            }
            set
            {
                batteryLast = value;
            }
        }
        
        public virtual int? ModemMask
        {
            get
            {
                return modemMask;
            }
            set
            {
                modemMask = value;
            }
        }
        
        public virtual int? ZigBeeMask
        {
            get
            {
                return zigBeeMask;
            }
            set
            {
                zigBeeMask = value;
            }
        }
        
        public virtual int? AdcMask
        {
            get
            {
                return adcMask;
            }
            set
            {
                adcMask = value;
            }
        }
        
        public virtual int? FlashMask
        {
            get
            {
                return flashMask;
            }
            set
            {
                flashMask = value;
            }
        }
        
        public virtual int? SystemRestartCounter
        {
            get
            {
                return systemRestartCounter;
            }
            set
            {
                systemRestartCounter = value;
            }
        }
        
        public virtual int? TimeModemOn
        {
            get
            {
                return timeModemOn;
            }
            set
            {
                timeModemOn = value;
            }
        }
        
        public virtual int? TimeZigBeeOn
        {
            get
            {
                return timeZigBeeOn;
            }
            set
            {
                timeZigBeeOn = value;
            }
        }
        
        public virtual int? TimeModemIdle
        {
            get
            {
                return timeModemIdle;
            }
            set
            {
                timeModemIdle = value;
            }
        }
        
        public virtual int? TimeConnectGsm
        {
            get
            {
                return timeConnectGsm;
            }
            set
            {
                timeConnectGsm = value;
            }
        }
        
        public virtual int? TimeConnectGprs
        {
            get
            {
                return timeConnectGprs;
            }
            set
            {
                timeConnectGprs = value;
            }
        }
        
        public virtual int? TimeAdcHighPower
        {
            get
            {
                return timeAdcHighPower;
            }
            set
            {
                timeAdcHighPower = value;
            }
        }
        
        public virtual int? TimeMicroHighPower
        {
            get
            {
                return timeMicroHighPower;
            }
            set
            {
                timeMicroHighPower = value;
            }
        }
        
        public virtual int? ByteTxGprs
        {
            get
            {
                return byteTxGprs;
            }
            set
            {
                byteTxGprs = value;
            }
        }
        
        public virtual int? ByteRxGprs
        {
            get
            {
                return byteRxGprs;
            }
            set
            {
                byteRxGprs = value;
            }
        }
        
        public virtual int? ByteTxZigBee
        {
            get
            {
                return byteTxZigBee;
            }
            set
            {
                byteTxZigBee = value;
            }
        }
        
        public virtual int? ByteRxZigBee
        {
            get
            {
                return byteRxZigBee;
            }
            set
            {
                byteRxZigBee = value;
            }
        }
        
        public virtual int? ByteTxGsm
        {
            get
            {
                return byteTxGsm;
            }
            set
            {
                byteTxGsm = value;
            }
        }
        
        public virtual int? ByteRxGsm
        {
            get
            {
                return byteRxGsm;
            }
            set
            {
                byteRxGsm = value;
            }
        }
        
        public virtual int? ByteTxFlash
        {
            get
            {
                return byteTxFlash;
            }
            set
            {
                byteTxFlash = value;
            }
        }
        
        public virtual int? ByteRxFlash
        {
            get
            {
                return byteRxFlash;
            }
            set
            {
                byteRxFlash = value;
            }
        }
        
        public virtual int? SmsTx
        {
            get
            {
                return smsTx;
            }
            set
            {
                smsTx = value;
            }
        }
        
        public virtual int? SmsRx
        {
            get
            {
                return smsRx;
            }
            set
            {
                smsRx = value;
            }
        }
        
        public virtual int? SmsTxFailure
        {
            get
            {
                return smsTxFailure;
            }
            set
            {
                smsTxFailure = value;
            }
        }
        
        public virtual int? SmsRxFailure
        {
            get
            {
                return smsRxFailure;
            }
            set
            {
                smsRxFailure = value;
            }
        }
        
        public virtual int? RsMin
        {
            get
            {
                return rsMin;
            }
            set
            {
                rsMin = value;
            }
        }
        
        public virtual int? RsMax
        {
            get
            {
                return rsMax;
            }
            set
            {
                rsMax = value;
            }
        }
        
        public virtual int? DbmMin
        {
            get
            {
                return dbmMin;
            }
            set
            {
                dbmMin = value;
            }
        }
        
        public virtual int? DbmMax
        {
            get
            {
                return dbmMax;
            }
            set
            {
                dbmMax = value;
            }
        }
        
        /// <summary>
        /// The GSM properties come before the GPRS ones, the reverse of the field order. The
        /// encoding attributes are on the fields, so this ordering does not change Order.
        /// </summary>
        public virtual int? GsmSQMin
        {
            get
            {
                return gsmSQMin;
            }
            set
            {
                gsmSQMin = value;
            }
        }
        
        public virtual int? GsmSQMax
        {
            get
            {
                return gsmSQMax;
            }
            set
            {
                gsmSQMax = value;
            }
        }
        
        public virtual int? GprsSQMin
        {
            get
            {
                return gprsSQMin;
            }
            set
            {
                gprsSQMin = value;
            }
        }
        
        public virtual int? GprsSQMax
        {
            get
            {
                return gprsSQMax;
            }
            set
            {
                gprsSQMax = value;
            }
        }
        
        /// <summary>
        /// The excluded deviceID and reportDate are exposed here among the encoded fields'
        /// properties; where a property is declared does not alter its field's Exclude attribute.
        /// </summary>
        public virtual int? DeviceID
        {
            get
            {
                return deviceID;
            }
            set
            {
                deviceID = value;
            }
        }
        
        public virtual DateTime? ReportDate
        {
            get
            {
                return reportDate;
            }
            set
            {
                reportDate = value;
            }
        }
        
        public virtual int? SystemLifeTime
        {
            get
            {
                return systemLifeTime;
            }
            set
            {
                systemLifeTime = value;
            }
        }
        
        public virtual DateTime? FirstSwitchOffDateTime
        {
            get
            {
                return firstSwitchOffDateTime;
            }
            set
            {
                firstSwitchOffDateTime = value;
            }
        }
        
        public virtual DateTime? LastSwitchOnDateTime
        {
            get
            {
                return lastSwitchOnDateTime;
            }
            set
            {
                lastSwitchOnDateTime = value;
            }
        }
        
        public virtual int? TimeOff
        {
            get
            {
                return timeOff;
            }
            set
            {
                timeOff = value;
            }
        }
        
        public virtual int? TimeOn
        {
            get
            {
                return timeOn;
            }
            set
            {
                timeOn = value;
            }
        }
        
        public virtual int? OnceSwitchOff
        {
            get
            {
                return onceSwitchOff;
            }
            set
            {
                onceSwitchOff = value;
            }
        }
        
        public virtual int? OnceSwitchOn
        {
            get
            {
                return onceSwitchOn;
            }
            set
            {
                onceSwitchOn = value;
            }
        }
        
        public virtual int? PowerTemporaryMissingCounter
        {
            get
            {
                return powerTemporaryMissingCounter;
            }
            set
            {
                powerTemporaryMissingCounter = value;
            }
        }
        
        public virtual int? PowerMissingCounter
        {
            get
            {
                return powerMissingCounter;
            }
            set
            {
                powerMissingCounter = value;
            }
        }
        
        public virtual int? PowerRestoreCounter
        {
            get
            {
                return powerRestoreCounter;
            }
            set
            {
                powerRestoreCounter = value;
            }
        }
        
        public virtual int? RestartSmsCounter
        {
            get
            {
                return restartSmsCounter;
            }
            set
            {
                restartSmsCounter = value;
            }
        }
        
        public virtual int? DeviceMask
        {
            get
            {
                return deviceMask;
            }
            set
            {
                deviceMask = value;
            }
        }
        
        public virtual int? MeasureAliasCounter
        {
            get
            {
                return measureAliasCounter;
            }
            set
            {
                measureAliasCounter = value;
            }
        }
        
        public virtual int? FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            set
            {
                firmwareVersion = value;
            }
        }
        
        public virtual int? AccumulatedLifeTime
        {
            get
            {
                return accumulatedLifeTime;
            }
            set
            {
                accumulatedLifeTime = value;
            }
        }
        
        /// <summary>
        /// primi 31 bit della maschera delle eccezioni adc
        /// </summary>
        public virtual int? AdcExceptionMask31
        {
            // Returns bits 0 to 30 as a non-negative int. A null adcExceptionMask reads as 0, so
            // this getter never returns null. Example: 0x80000005 gives 5, because bit 31 is
            // masked off.
            get
            {
                long bits = 0L;
                if (adcExceptionMask.HasValue)
                {
                    bits = adcExceptionMask.Value;
                }
                // Once MASK31 is applied, bits 31 to 63 are zero, so the int cast on the next line
                // keeps the value unchanged and never makes it negative.
                bits &= MASK31;
                return (int)bits;
            }
            // Replaces bits 0 to 30 with the low 31 bits of value and keeps every other bit of
            // adcExceptionMask. A null value writes zeros into that slice, and a null
            // adcExceptionMask is treated as 0.
            set
            {
                long bits = 0L;
                if (value.HasValue)
                {
                    // An int converts to long by sign extension, so -1 becomes all ones here;
                    // masking with MASK31 below cuts it back to 0x7fffffff.
                    bits = value.Value;
                }
                long current = 0L;
                if (adcExceptionMask.HasValue)
                {
                    current = adcExceptionMask.Value;
                }
                // The target slice is cleared first so the OR below cannot leave stale ones.
                // Example: current 0x80000007 with value 2 becomes 0x80000000 | 2 = 0x80000002.
                current &= ~MASK31;
                // Drops bit 31 and above of value. Bit 31 belongs to the slice that
                // AdcExceptionMask62 reads, so it must not leak into it.
                bits &= MASK31;
                current |= bits;
                // The stored mask is never null after this line. If both value and the previous
                // mask were null, it now holds 0.
                adcExceptionMask = current;
            }
        }
        
        /// <summary>
        /// bit dal 31 al 61 della maschera delle eccezioni adc
        /// </summary>
        public virtual int? AdcExceptionMask62
        {
            // Returns bits 31 to 61 shifted down to bits 0 to 30, with null read as 0. Example:
            // 0x180000000 (bits 31 and 32) gives 3.
            get
            {
                long bits = 0L;
                if (adcExceptionMask.HasValue)
                {
                    bits = adcExceptionMask.Value;
                }
                // After this shift, original bits 62 and 63 sit at result bits 31 and 32. The mask
                // on the next line removes them, so the result always fits a non-negative int.
                bits = (long)((ulong)bits >> 31);
                bits &= MASK31;
                return (int)bits;
            }
            // Writes the low 31 bits of value into bits 31 to 61 and keeps bits 0 to 30 and 62 to
            // 63. As with AdcExceptionMask31, null writes zeros and a null mask starts from 0.
            set
            {
                long bits = 0L;
                if (value.HasValue)
                {
                    // Sign extension applies here too, so a negative value carries ones in bits 32
                    // to 63 before the shift.
                    bits = value.Value;
                }
                long current = 0L;
                if (adcExceptionMask.HasValue)
                {
                    current = adcExceptionMask.Value;
                }
                // Clears bits 31 to 61 only. ~MASK62 keeps bits 0 to 30, which belong to
                // AdcExceptionMask31, and bits 62 and 63, which only AdcExceptionMask itself sets.
                current &= ~MASK62;
                // Shift before masking: value 3 becomes 0x180000000, which lies inside MASK62.
                // Bits 31 and above of value, including the sign extension of a negative int, are
                // pushed past bit 61 and removed by the mask. Example: int.MinValue stores 0.
                bits <<= 31;
                bits &= MASK62;
                current |= bits;
                // Round trip: setting 3 here and then reading AdcExceptionMask62 gives 3, while
                // AdcExceptionMask31 still returns its earlier value.
                adcExceptionMask = current;
            }
        }
        
        /// <summary>
        /// Direct access to the full 64-bit value. Unlike the slice accessors, it returns null when
        /// unset.
        /// </summary>
        public virtual long? AdcExceptionMask
        {
            get
            {
                return adcExceptionMask;
            }
            set
            {
                adcExceptionMask = value;
            }
        }
        
        /// <summary>
        /// The activity masks and objects are independent properties: setting a mask neither
        /// creates nor clears its object, and setting an object leaves its mask unchanged.
        /// </summary>
        public virtual int? ActivityStatusInterruptMask
        {
            get
            {
                return activityStatusInterruptMask;
            }
            set
            {
                activityStatusInterruptMask = value;
            }
        }
        
        /// <summary>
        /// Replacing any activity object through its setter leaves the new object's StatusReportID
        /// untouched. Set StatusReportID again afterwards if it must match this report's ID.
        /// </summary>
        public virtual ActivityStatusInterrupt ActivityStatusInterrupt
        {
            get
            {
                return activityStatusInterrupt;
            }
            set
            {
                activityStatusInterrupt = value;
            }
        }
        
        public virtual int? ActivityStatusFlashMask
        {
            get
            {
                return activityStatusFlashMask;
            }
            set
            {
                activityStatusFlashMask = value;
            }
        }
        
        public virtual ActivityStatusFlash ActivityStatusFlash
        {
            get
            {
                return activityStatusFlash;
            }
            set
            {
                activityStatusFlash = value;
            }
        }
        
        public virtual long? ActivityStatusTaskMask
        {
            get
            {
                return activityStatusTaskMask;
            }
            set
            {
                activityStatusTaskMask = value;
            }
        }
        
        public virtual ActivityStatusTask ActivityStatusTask
        {
            get
            {
                return activityStatusTask;
            }
            set
            {
                activityStatusTask = value;
            }
        }
        
        public virtual int? DeviceExtensionMask
        {
            get
            {
                return deviceExtensionMask;
            }
            set
            {
                deviceExtensionMask = value;
            }
        }
        
        public virtual long? ActivityStatusReportMask
        {
            get
            {
                return activityStatusReportMask;
            }
            set
            {
                activityStatusReportMask = value;
            }
        }
        
        public virtual ActivityStatusReport ActivityStatusReport
        {
            get
            {
                return activityStatusReport;
            }
            set
            {
                activityStatusReport = value;
            }
        }
        
        /// <summary>
        /// identificativo del report, propagato alle attivita collegate
        /// </summary>
        public int? StatusReportID
        {
            // Returns only this report's own field; the IDs held by the activity objects are not
            // read back.
            get
            {
                return statusReportID;
            }
            // Stores the ID, then pushes the same value, null included, into each activity object
            // that is non-null at this moment. An object assigned later through its property
            // setter is not updated.
            set
            {
                statusReportID = value;
                // Each object is checked separately, so a report with only some activities
                // attached updates just those.
                if (activityStatusFlash != null)
                {
                    activityStatusFlash.StatusReportID = value;
                }
                if (activityStatusInterrupt != null)
                {
                    activityStatusInterrupt.StatusReportID = value;
                }
                if (activityStatusReport != null)
                {
                    activityStatusReport.StatusReportID = value;
                }
                if (activityStatusTask != null)
                {
                    activityStatusTask.StatusReportID = value;
                }
            }
        }
        
        /// <summary>
        /// Plain storage for an excluded field; nothing else in this class reads it.
        /// </summary>
        public int? DatabaseType
        {
            get
            {
                return databaseType;
            }
            set
            {
                databaseType = value;
            }
        }
        
    }
}
