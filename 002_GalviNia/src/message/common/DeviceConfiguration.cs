/*
 * Holds one device configuration as a flat set of nullable fields, each tagged with encoder
 * attributes that set its position (Order), wire type (DeviceType) and byte limit (MaxByteSize)
 * under three attribute sets: IEncoder, IEncoder16 and IEncoderP. Callers fill it through
 * pass-through properties and through composite properties that split or join three-entry lists of
 * phones and servers. StatusMask31 and StatusMask62 read and write two 31-bit ranges of the single
 * statusMask value, and the SwitchOff properties reach into a nested DeviceConfigurationInstantOff
 * that is created on first write. Several mask fields are linked by name to the nested
 * configuration objects they describe. Equals and GetHashCode walk the same subset of fields in
 * the same order.
 */
using System;
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.id;
using GalviNia.message.mask;

namespace GalviNia.message.common
{
    /// <summary>
    /// No constructor is declared, so a new instance starts with every field null; nothing is
    /// defaulted until a property is assigned.
    /// </summary>
    public class DeviceConfiguration  
    {
        /// <summary>
        /// Selects bits 0 to 30 of statusMask, the range exposed as StatusMask31; 0x7FFFFFFF is
        /// 2^31 − 1, so it covers 31 bits.
        /// </summary>
        private const long MASK31 = 0x7FFFFFFFL;
        /// <summary>
        /// Selects bits 31 to 61 of statusMask, the range exposed as StatusMask62; it equals MASK31
        /// shifted left by 31. Bits 62 and 63 fall in neither range, so neither StatusMask31 nor
        /// StatusMask62 can read or change them.
        /// </summary>
        private static readonly long MASK62 = 0x3FFFFFFF80000000L;

        /// <summary>
        /// Reference names an interface tied to the value and DeviceType the wire type. Under
        /// IEncoder the Order numbers run from 1 to 57 with each number used once, since
        /// miWiChannel and the four IEncoderP-only fields are excluded from IEncoder.
        /// </summary>
        [IEncoder(Order = 1,  Reference = typeof (IOperativeMode), DeviceType = IDeviceType.INT_TYPE)]
        private Int32? operativeMode;
        /// <summary>
        /// Held as Int32? although the attribute declares ULONG_TYPE; the same pairing of an int
        /// field with an unsigned long wire type recurs for the other delays, timeouts, cycleLength
        /// and frequencyMode.
        /// </summary>
        [IEncoder(Order = 2, DeviceType = IDeviceType.ULONG_TYPE)]
        private Int32? activationFrequency;
        [IEncoder(Order = 3, DeviceType = IDeviceType.UINT_TYPE)]
        private Int32? activationShortRetryCount;
        [IEncoder(Order = 4, DeviceType = IDeviceType.ULONG_TYPE)]
        private Int32? activationShortRetryDelay;
        [IEncoder(Order = 5, DeviceType = IDeviceType.UINT_TYPE)]
        private Int32? activationLongRetryCount;
        [IEncoder(Order = 6, DeviceType = IDeviceType.ULONG_TYPE)]
        private Int32? activationLongRetryDelay;
        [IEncoder(Order = 7, DeviceType = IDeviceType.INT_TYPE)]
        private Int32? activationMode;
        [IEncoder(Order = 8, DeviceType = IDeviceType.ULONG_TYPE)]
        private Int32? activationTimeout;
        [IEncoder(Order = 9, DeviceType = IDeviceType.ULONG_TYPE)]
        private Int32? activationDynamicDelay;
        [IEncoder(Order = 10, DeviceType = IDeviceType.ULONG_TYPE)]
        private Int32? activationDynamicModule;

        
        /// <summary>
        /// Each phone field carries two attributes with the same Order. IEncoder allows 16 bytes
        /// and IEncoder16 allows 24, so the byte limit depends on which attribute set is applied.
        /// The property setters do not check these limits.
        /// </summary>
        [IEncoder(Order = 11, 
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 11, 
            MaxByteSize = 24)
        ]
        private string devicePhone;

        [IEncoder(Order = 12, 
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 12, 
            MaxByteSize = 24)
        ]
        private string smscPhone;

        [IEncoder(Order = 13, 
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 13, 
            MaxByteSize = 24)
        ]
        private string gsmPhone1;

        [IEncoder(Order = 14, 
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 14, 
            MaxByteSize = 24)
        ]
        private string gsmPhone2;

        [IEncoder(Order = 15, 
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 15, 
            MaxByteSize = 24)
        ]
        private string gsmPhone3;

        /// <summary>
        /// APN addresses allow 64 bytes, while APN usernames and passwords allow 32.
        /// </summary>
        [IEncoder(Order = 16, MaxByteSize = 64)]
        private string publicApnAddress;
        [IEncoder(Order = 17, MaxByteSize = 32)]
        private string publicApnUsername;
        [IEncoder(Order = 18, MaxByteSize = 32)]
        private string publicApnPassword;

        [IEncoder(Order = 19, MaxByteSize = 64)]
        private string privateApnAddress;
        [IEncoder(Order = 20, MaxByteSize = 32)]
        private string privateApnUsername;
        [IEncoder(Order = 21, MaxByteSize = 32)]
        private string privateApnPassword;

        /// <summary>
        /// All six server address fields allow 64 bytes. PublicServers and PrivateServers write
        /// them three at a time.
        /// </summary>
        [IEncoder(Order = 22, MaxByteSize = 64)]
        private string publicServer1;
        [IEncoder(Order = 23, MaxByteSize = 64)]
        private string publicServer2;
        [IEncoder(Order = 24, MaxByteSize = 64)]
        private string publicServer3;

        [IEncoder(Order = 25, MaxByteSize = 64)]
        private string privateServer1;
        [IEncoder(Order = 26, MaxByteSize = 64)]
        private string privateServer2;
        [IEncoder(Order = 27, MaxByteSize = 64)]
        private string privateServer3;

        [IEncoder(Order = 28, DeviceType = IDeviceType.UINT_TYPE)]
        private Int32? cycleOn;
        [IEncoder(Order = 29, DeviceType = IDeviceType.UINT_TYPE)]
        private Int32? cycleOff;
        /// <summary>
        /// RecurrentDate is the only non-string reference-type field that Equals and GetHashCode
        /// cover; they rely on RecurrentDate's own Equals and GetHashCode.
        /// </summary>
        [IEncoder(Order = 30, DeviceType = IDeviceType.RECURRENTTIME_TYPE)]
        private RecurrentDate cycleRepeat;
        [IEncoder(Order = 31, DeviceType = IDeviceType.TIME_TYPE)]
        private DateTime? cycleTime;
        [IEncoder(Order = 32, DeviceType = IDeviceType.ULONG_TYPE)]
        private Int32? cycleLength;
        /// <summary>
        /// One 64-bit value that StatusMask31 and StatusMask62 split into two 31-bit ranges. The
        /// StatusMask property replaces all 64 bits at once, while the split properties each change
        /// only their own range.
        /// </summary>
        [IEncoder(Order = 33, DeviceType = IDeviceType.LONGLONG_TYPE)]
        private Int64? statusMask;

        /// <summary>
        /// pinCode is limited to 5 bytes.
        /// </summary>
        [IEncoder(Order = 34, MaxByteSize = 5)]
        private string pinCode;

        /// <summary>
        /// Both DNS fields are limited to 20 bytes.
        /// </summary>
        [IEncoder(Order = 35, MaxByteSize = 20)]
        private string primaryDns;
        [IEncoder(Order = 36, MaxByteSize = 20)]
        private string secondaryDns;
        /// <summary>
        /// Declared as BYTE_TYPE; the CommonSamplingMode setter clamps non-null values to 1–255,
        /// which keeps any value it stores within a byte.
        /// </summary>
        [IEncoder(Order = 37, DeviceType = IDeviceType.BYTE_TYPE)]
        private Int32? commonSamplingMode;
        /// <summary>
        /// Also BYTE_TYPE, but the IntensiveSamplingMode setter clamps to the narrower range 1–25.
        /// </summary>
        [IEncoder(Order = 38, DeviceType = IDeviceType.BYTE_TYPE)]
        private Int32? intensiveSamplingMode;

        /// <summary>
        /// Reference types such as IOperativeMode, IElrarexUsage, IFrequencyMask and IGpsModeMask
        /// appear only in attributes; nothing in this class reads them.
        /// </summary>
        [IEncoder(Order = 39, Reference = typeof(IElrarexUsage), DeviceType = IDeviceType.INT_TYPE)]
        private Int32? usageMask;

        [IEncoder(Order = 40,
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 40,
            MaxByteSize = 24)
        ]
        private string userPhone1;

        [IEncoder(Order = 41,
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 41,
            MaxByteSize = 24)
        ]
        private string userPhone2;

        [IEncoder(Order = 42,
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 42,
            MaxByteSize = 24)
        ]
        private string userPhone3;

        [IEncoder(Order = 43,
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 43,
            MaxByteSize = 24)
        ]
        private string smsPhone1;

        [IEncoder(Order = 44,
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 44,
            MaxByteSize = 24)
        ]
        private string smsPhone2;

        [IEncoder(Order = 45,
            MaxByteSize = 16)
        ]
        [IEncoder16(Order = 45,
            MaxByteSize = 24)
        ]
        private string smsPhone3;

        /// <summary>
        /// frequencyMode and gpsModeMask carry no MaskOf, so they are standalone values and are not
        /// linked to any nested object.
        /// </summary>
        [IEncoder(Order = 46, Reference = typeof(IFrequencyMask), DeviceType = IDeviceType.ULONG_TYPE)]
        private Int32? frequencyMode;
        /// <summary>
        /// MaskOf names deviceConfigurationPressure, and that field's IClassEncoder names this mask
        /// in return. Both strings spell the partner field's exact name, so renaming either field
        /// has to be reflected in both strings. The mask sits at Order 47, just before its object
        /// at 48.
        /// </summary>
        [IEncoder(Order = 47, MaskOf = "deviceConfigurationPressure",  Blow = false,  Exclude = false, DeviceType = IDeviceType.LONG_TYPE)]
        private Int32? deviceConfigurationPressureMask;
        /// <summary>
        /// The nested pressure settings; the Mask string points back to
        /// deviceConfigurationPressureMask. This object and its mask are set through separate
        /// properties and are never synchronised by this class.
        /// </summary>
        [IClassEncoder(Mask = "deviceConfigurationPressureMask")]
        [IEncoder(Order = 48,  Blow = false,  Exclude = false)]
        private DeviceConfigurationPressure deviceConfigurationPressure;
        /// <summary>
        /// Same mask-to-object link for the power settings, at Orders 49 and 50.
        /// </summary>
        [IEncoder(Order = 49, MaskOf = "deviceConfigurationPower",  Blow = false, DeviceType = IDeviceType.LONG_TYPE)]
        private Int32? deviceConfigurationPowerMask;
        [IClassEncoder(Mask = "deviceConfigurationPowerMask")]
        [IEncoder(Order = 50,  Blow = false)]
        private DeviceConfigurationPower deviceConfigurationPower;
        [IEncoder(Order = 51,  Reference = typeof(IGpsModeMask),  Blow = false,  Exclude = false, DeviceType = IDeviceType.ULONG_TYPE)]
        private Int32? gpsModeMask;
        

        /// <summary>
        /// The time and event masks are Int64? and exposed as long?, while the pressure and power
        /// masks are Int32?.
        /// </summary>
        [IEncoder(Order = 52, MaskOf = "deviceConfigurationTime",  Blow = false,  Exclude = false, DeviceType = IDeviceType.LONG_TYPE)]
        private Int64? deviceConfigurationTimeMask;
        [IClassEncoder(Mask = "deviceConfigurationTimeMask")]
        [IEncoder(Order = 53,  Blow = false,  Exclude = false)]
        private DeviceConfigurationTime deviceConfigurationTime;

        /// <summary>
        /// Same mask-to-object link for the event settings, at Orders 54 and 55.
        /// </summary>
        [IEncoder(Order = 54, MaskOf = "deviceConfigurationEvent",  Blow = false,  Exclude = false, DeviceType = IDeviceType.LONG_TYPE)]
        private Int64? deviceConfigurationEventMask;
        [IClassEncoder(Mask="deviceConfigurationEventMask")]
        [IEncoder(Order = 55,  Blow = false,  Exclude = false)]
        private DeviceConfigurationEvent deviceConfigurationEvent;

        /// <summary>
        /// IEncoderP excludes both this mask and its object. That frees Orders 56 and 57 under
        /// IEncoderP, which the expiration-timeout fields below reuse.
        /// </summary>
        [IEncoder(Order = 56, MaskOf = "deviceConfigurationInstantOff",  Blow = false, DeviceType = IDeviceType.INT_TYPE)]
		[IEncoderP(Exclude = true)]
        private Int64? deviceConfigurationInstantOffMask;
        [IEncoderP(Exclude = true)]
        [IClassEncoder(Mask = "deviceConfigurationInstantOffMask")]
        [IEncoder(Order = 57,  Blow = false)]
        private DeviceConfigurationInstantOff deviceConfigurationInstantOff;

        /// <summary>
        /// Appears only under IEncoder16, at Order 58; both IEncoder and IEncoderP exclude it.
        /// </summary>
        [IEncoderP(Exclude = true)]
        [IEncoder16(Order = 58,  Blow = false, DeviceType = IDeviceType.BYTE_TYPE)]
        [IEncoder(Exclude = true)]
        private Int32? miWiChannel;

        /// <summary>
        /// These four fields exist only under IEncoderP, at Orders 56 to 59, and IEncoder excludes
        /// each of them.
        /// </summary>
        [IEncoder(Exclude=true)]
        [IEncoderP(Order = 56,  Blow = false, DeviceType = IDeviceType.ULONG_TYPE)]
        private Int32? privateExpirationTimeout;
        [IEncoderP(Order = 57,  Blow = false, DeviceType = IDeviceType.ULONG_TYPE)]
        [IEncoder(Exclude = true)]
        private Int32? publicExpirationTimeout;
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 58,  Blow = false, DeviceType = IDeviceType.UINT_TYPE)]
        private Int32? privateSimSelector;
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 59,  Blow = false, DeviceType = IDeviceType.UINT_TYPE)]
        private Int32? publicSimSelector;

        /// <summary>
        /// Reads and writes the same gsmPhone1–3 fields as GsmPhones, and its getter is identical.
        /// The setter has no null branch, so a null value is handed to ArrayUtility.getMap instead
        /// of clearing the three fields.
        /// </summary>
        public virtual string ServerPhones
        {
            get
            {
                return ArrayUtility.getString(';', gsmPhone1, gsmPhone2, gsmPhone3);
            }
            set
            {
                var phones = ArrayUtility.getMap(";,", value);
                // Entries 0, 1 and 2 of the parsed result fill slots 1, 2 and 3 in that order. A
                // null entry is stored as an empty string, so after this setter each slot holds a
                // string.
                this.gsmPhone1 = phones[0] == null ? "" : phones[0];
                this.gsmPhone2 = phones[1] == null ? "" : phones[1];
                this.gsmPhone3 = phones[2] == null ? "" : phones[2];
            }
        }

        /// <summary>
        /// The getter joins gsmPhone1–3 with ArrayUtility.getString using ';' as the separator. The
        /// setter parses its input with the separator set ";,".
        /// </summary>
        public virtual string GsmPhones
        {
            get
            {
                return ArrayUtility.getString(';', gsmPhone1, gsmPhone2, gsmPhone3);
            }
            set
            {
                // Null clears all three slots to null. A string input instead leaves an empty
                // string in any slot whose parsed entry is null, so code that treats null and ""
                // differently sees the two cases apart.
                if (value == null)
                {
                    gsmPhone1 = null;
                    gsmPhone2 = null;
                    gsmPhone3 = null;
                    return;
                }
                // Only indexes 0 to 2 of the parsed result are read, so at most three phones are
                // stored from one assignment.
                var phones = ArrayUtility.getMap(";,", value);
                this.gsmPhone1 = phones[0] == null ? "" : phones[0];
                this.gsmPhone2 = phones[1] == null ? "" : phones[1];
                this.gsmPhone3 = phones[2] == null ? "" : phones[2];
            }
        }

        /// <summary>
        /// Follows the same join, split and null rules as GsmPhones, applied to smsPhone1–3.
        /// </summary>
        public virtual string SmsPhones
        {
            get
            {
                return ArrayUtility.getString(';', smsPhone1, smsPhone2, smsPhone3);
            }
            set
            {
                if (value == null)
                {
                    smsPhone1 = null;
                    smsPhone2 = null;
                    smsPhone3 = null;
                    return;
                }
                var phones = ArrayUtility.getMap(";,", value);
                this.smsPhone1 = phones[0] == null ? "" : phones[0];
                this.smsPhone2 = phones[1] == null ? "" : phones[1];
                this.smsPhone3 = phones[2] == null ? "" : phones[2];
            }
        }

        /// <summary>
        /// Follows the same join, split and null rules as GsmPhones, applied to userPhone1–3.
        /// </summary>
        public virtual string UserPhones
        {
            get
            {
                return ArrayUtility.getString(';', userPhone1, userPhone2, userPhone3);
            }
            set
            {
                if (value == null)
                {
                    userPhone1 = null;
                    userPhone2 = null;
                    userPhone3 = null;
                    return;
                }
                var phones = ArrayUtility.getMap(";,", value);
                this.userPhone1 = phones[0] == null ? "" : phones[0];
                this.userPhone2 = phones[1] == null ? "" : phones[1];
                this.userPhone3 = phones[2] == null ? "" : phones[2];
            }
        }

        /// <summary>
        /// Follows the same join, split and null rules as GsmPhones, applied to publicServer1–3.
        /// </summary>
        public virtual string PublicServers
        {
            get
            {
                return ArrayUtility.getString(';', publicServer1, publicServer2, publicServer3);
            }
            set
            {
                if (value == null)
                {
                    publicServer1 = null;
                    publicServer2 = null;
                    publicServer3 = null;
                    return;
                }
                var ipAddress = ArrayUtility.getMap(";,", value);
                this.publicServer1 = ipAddress[0] == null ? "" : ipAddress[0];
                this.publicServer2 = ipAddress[1] == null ? "" : ipAddress[1];
                this.publicServer3 = ipAddress[2] == null ? "" : ipAddress[2];
            }
        }

        /// <summary>
        /// Follows the same join, split and null rules as GsmPhones, applied to privateServer1–3.
        /// </summary>
        public virtual string PrivateServers
        {
            get
            {
                return ArrayUtility.getString(';', privateServer1, privateServer2, privateServer3);
            }
            set
            {
                if (value == null)
                {
                    privateServer1 = null;
                    privateServer2 = null;
                    privateServer3 = null;
                    return;
                }
                var ipAddress = ArrayUtility.getMap(";,", value);
                this.privateServer1 = ipAddress[0] == null ? "" : ipAddress[0];
                this.privateServer2 = ipAddress[1] == null ? "" : ipAddress[1];
                this.privateServer3 = ipAddress[2] == null ? "" : ipAddress[2];
            }
        }

        /// <summary>
        /// This property and the ones that follow down to SecondaryDns store and return their field
        /// as given, with no null handling or range checks. The byte limits and wire types in the
        /// field attributes are not checked on assignment.
        /// </summary>
        public virtual int? OperativeMode
        {
            get
            {
                return operativeMode;
            }

            set
            {
                this.operativeMode = value;
            }
        }

        public virtual int? ActivationFrequency
        {
            get
            {
                return activationFrequency;
            }

            set
            {
                this.activationFrequency = value;
            }
        }

        public virtual int? ActivationShortRetryCount
        {
            get
            {
                return activationShortRetryCount;
            }

            set
            {
                this.activationShortRetryCount = value;
            }
        }

        public virtual int? ActivationShortRetryDelay
        {
            get
            {
                return activationShortRetryDelay;
            }

            set
            {
                this.activationShortRetryDelay = value;
            }
        }

        public virtual int? ActivationLongRetryCount
        {
            get
            {
                return activationLongRetryCount;
            }

            set
            {
                this.activationLongRetryCount = value;
            }
        }

        public virtual int? ActivationLongRetryDelay
        {
            get
            {
                return activationLongRetryDelay;
            }

            set
            {
                this.activationLongRetryDelay = value;
            }
        }

        public virtual int? ActivationMode
        {
            get
            {
                return activationMode;
            }

            set
            {
                this.activationMode = value;
            }
        }

        public virtual int? ActivationTimeout
        {
            get
            {
                return activationTimeout;
            }

            set
            {
                this.activationTimeout = value;
            }
        }

        public virtual int? ActivationDynamicDelay
        {
            get
            {
                return activationDynamicDelay;
            }

            set
            {
                this.activationDynamicDelay = value;
            }
        }

        public virtual int? ActivationDynamicModule
        {
            get
            {
                return activationDynamicModule;
            }

            set
            {
                this.activationDynamicModule = value;
            }
        }

        public virtual string DevicePhone
        {
            get
            {
                return devicePhone;
            }

            set
            {
                this.devicePhone = value;
            }
        }

        public virtual string SmscPhone
        {
            get
            {
                return smscPhone;
            }

            set
            {
                this.smscPhone = value;
            }
        }

        /// <summary>
        /// GsmPhone1–3 write single slots directly, so a null stored here stays null. By contrast,
        /// GsmPhones turns a missing entry into "".
        /// </summary>
        public virtual string GsmPhone1
        {
            get
            {
                return gsmPhone1;
            }

            set
            {
                this.gsmPhone1 = value;
            }
        }

        public virtual string GsmPhone2
        {
            get
            {
                return gsmPhone2;
            }

            set
            {
                this.gsmPhone2 = value;
            }
        }

        public virtual string GsmPhone3
        {
            get
            {
                return gsmPhone3;
            }

            set
            {
                this.gsmPhone3 = value;
            }
        }

        public virtual string PublicApnAddress
        {
            get
            {
                return publicApnAddress;
            }

            set
            {
                this.publicApnAddress = value;
            }
        }

        public virtual string PublicApnUsername
        {
            get
            {
                return publicApnUsername;
            }

            set
            {
                this.publicApnUsername = value;
            }
        }

        public virtual string PublicApnPassword
        {
            get
            {
                return publicApnPassword;
            }

            set
            {
                this.publicApnPassword = value;
            }
        }

        public virtual string PrivateApnAddress
        {
            get
            {
                return privateApnAddress;
            }

            set
            {
                this.privateApnAddress = value;
            }
        }

        public virtual string PrivateApnUsername
        {
            get
            {
                return privateApnUsername;
            }

            set
            {
                this.privateApnUsername = value;
            }
        }

        public virtual string PrivateApnPassword
        {
            get
            {
                return privateApnPassword;
            }

            set
            {
                this.privateApnPassword = value;
            }
        }

        public virtual string PublicServer1
        {
            get
            {
                return publicServer1;
            }

            set
            {
                this.publicServer1 = value;
            }
        }

        public virtual string PublicServer2
        {
            get
            {
                return publicServer2;
            }

            set
            {
                this.publicServer2 = value;
            }
        }

        public virtual string PublicServer3
        {
            get
            {
                return publicServer3;
            }

            set
            {
                this.publicServer3 = value;
            }
        }

        public virtual string PrivateServer1
        {
            get
            {
                return privateServer1;
            }

            set
            {
                this.privateServer1 = value;
            }
        }

        public virtual string PrivateServer2
        {
            get
            {
                return privateServer2;
            }

            set
            {
                this.privateServer2 = value;
            }
        }

        public virtual string PrivateServer3
        {
            get
            {
                return privateServer3;
            }

            set
            {
                this.privateServer3 = value;
            }
        }

        public virtual int? CycleOn
        {
            get
            {
                return cycleOn;
            }

            set
            {
                this.cycleOn = value;
            }
        }

        public virtual int? CycleOff
        {
            get
            {
                return cycleOff;
            }

            set
            {
                this.cycleOff = value;
            }
        }

        /// <summary>
        /// Stores the RecurrentDate reference as given, so later changes made through that object
        /// are seen by this configuration.
        /// </summary>
        public virtual RecurrentDate CycleRepeat
        {
            get
            {
                return cycleRepeat;
            }

            set
            {
                this.cycleRepeat = value;
            }
        }

        public virtual DateTime? CycleTime
        {
            get
            {
                return cycleTime;
            }

            set
            {
                this.cycleTime = value;
            }
        }

        public virtual int? CycleLength
        {
            get
            {
                return cycleLength;
            }

            set
            {
                this.cycleLength = value;
            }
        }

        /// <summary>
        /// Assigning here overwrites everything StatusMask31 and StatusMask62 have written,
        /// including bits 62 and 63.
        /// </summary>
        public virtual long? StatusMask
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

        public virtual string PinCode
        {
            get
            {
                return pinCode;
            }

            set
            {
                this.pinCode = value;
            }
        }

        public virtual string PrimaryDns
        {
            get
            {
                return primaryDns;
            }

            set
            {
                this.primaryDns = value;
            }
        }

        public virtual string SecondaryDns
        {
            get
            {
                return secondaryDns;
            }

            set
            {
                this.secondaryDns = value;
            }
        }

        public virtual int? StatusMask31
        {
            get
            {
                // A null statusMask reads as 0, so this getter never returns null. For example,
                // statusMask 0x180000005 & 0x7FFFFFFF gives 5.
                var mask = 0L;
                if (statusMask != null)
                {
                    mask = (long)statusMask;
                }

                // The result fits in 31 bits, so the cast to int is always non-negative.
                mask &= MASK31;

                return (int)mask;
            }

            set
            {
                // A null value is treated as 0, which clears bits 0–30. A null statusMask is also
                // treated as 0, so after this setter statusMask is never null.
                long mask = 0L;
                if (value != null)
                {
                    mask = (long)value;
                }

                long originalStatus = 0L;
                if (statusMask != null)
                {
                    originalStatus = (long)statusMask;
                }

                // Clear the low 31 bits of the stored value, then merge in the low 31 bits of the
                // new value, leaving bits 31–63 unchanged. For example, stored 0x180000005 with
                // value 6 gives 0x180000000 | 6 = 0x180000006.
                originalStatus &= ~MASK31;
                // Masking drops bit 31 and up from the new value. A negative int such as −1, which
                // becomes all ones as a long, is stored as 0x7FFFFFFF rather than spilling into
                // the upper range.
                mask &= MASK31;
                originalStatus |= mask;
                this.statusMask = originalStatus;
            }
        }

        public virtual int? StatusMask62
        {
            get
            {
                // As in StatusMask31, a null statusMask reads as 0, so this getter never returns
                // null either.
                var mask = 0L;
                if (statusMask != null)
                {
                    mask = (long)statusMask;
                }

                // Shift bits 31–61 down to 0–30, then mask. The mask also discards bits 62 and 63
                // and any sign bits copied in by the arithmetic shift of a negative long. For
                // example, 0x180000005 >> 31 is 3, so this returns 3.
                mask = mask >> 31;
                mask &= MASK31;

                return (int)mask;
            }

            set
            {
                // A null value is treated as 0 and clears bits 31–61. A null statusMask starts
                // from 0, so the field is non-null afterwards.
                long mask = 0L;
                if (value != null)
                {
                    mask = (long)value;
                }

                long originalStatus = 0L;
                if (statusMask != null)
                {
                    originalStatus = (long)statusMask;
                }

                // Clear bits 31–61 of the stored value, then shift the new value up by 31 and keep
                // only those bits; bits 0–30 and 62–63 are left unchanged. For example, stored
                // 0x180000005 with value 1 gives 0x5 | 0x80000000 = 0x80000005.
                originalStatus &= ~MASK62;
                mask = mask << 31;
                // Bits of the new value that the shift moves past bit 61 are dropped. A value of
                // −1 therefore sets exactly the MASK62 bits and leaves bits 62 and 63 alone.
                mask &= MASK62;
                originalStatus |= mask;

                this.statusMask = originalStatus;
            }
        }

        public virtual int? CommonSamplingMode
        {
            get
            {
                return commonSamplingMode;
            }

            set
            {
                // Clamp non-null values into 1–255: for example, 0 or −4 is stored as 1 and 300 as
                // 255. Null passes through unchanged, so the setting can still be left unset.
                if (value != null && value < 1)
                {
                    value = 1;
                }
                else if (value != null && value > 255)
                {
                    value = 255;
                }
                this.commonSamplingMode = value;
            }
        }

        public virtual int? IntensiveSamplingMode
        {
            get
            {
                return intensiveSamplingMode;
            }

            set
            {
                // Clamp non-null values into 1–25: for example, 0 is stored as 1 and 30 as 25.
                // Null passes through unchanged.
                if (value != null && value < 1)
                {
                    value = 1;
                }
                else if (value != null && value > 25)
                {
                    value = 25;
                }
                this.intensiveSamplingMode = value;
            }
        }

        public virtual int? UsageMask
        {
            get
            {
                return usageMask;
            }

            set
            {
                this.usageMask = value;
            }
        }

        public virtual string UserPhone1
        {
            get
            {
                return userPhone1;
            }

            set
            {
                this.userPhone1 = value;
            }
        }

        public virtual string UserPhone2
        {
            get
            {
                return userPhone2;
            }

            set
            {
                this.userPhone2 = value;
            }
        }

        public virtual string UserPhone3
        {
            get
            {
                return userPhone3;
            }

            set
            {
                this.userPhone3 = value;
            }
        }

        public virtual string SmsPhone1
        {
            get
            {
                return smsPhone1;
            }

            set
            {
                this.smsPhone1 = value;
            }
        }

        public virtual string SmsPhone2
        {
            get
            {
                return smsPhone2;
            }

            set
            {
                this.smsPhone2 = value;
            }
        }

        public virtual string SmsPhone3
        {
            get
            {
                return smsPhone3;
            }

            set
            {
                this.smsPhone3 = value;
            }
        }

        public virtual int? FrequencyMode
        {
            get
            {
                return frequencyMode;
            }

            set
            {
                this.frequencyMode = value;
            }
        }

        /// <summary>
        /// A mask and its nested object are separate properties. Setting one never changes the
        /// other, so callers keep the pair consistent themselves.
        /// </summary>
        public virtual int? DeviceConfigurationPressureMask
        {
            get
            {
                return deviceConfigurationPressureMask;
            }

            set
            {
                this.deviceConfigurationPressureMask = value;
            }
        }

        public virtual DeviceConfigurationPressure DeviceConfigurationPressure
        {
            get
            {
                return deviceConfigurationPressure;
            }

            set
            {
                this.deviceConfigurationPressure = value;
            }
        }

        public virtual int? DeviceConfigurationPowerMask
        {
            get
            {
                return deviceConfigurationPowerMask;
            }

            set
            {
                this.deviceConfigurationPowerMask = value;
            }
        }

        public virtual DeviceConfigurationPower DeviceConfigurationPower
        {
            get
            {
                return deviceConfigurationPower;
            }

            set
            {
                this.deviceConfigurationPower = value;
            }
        }

        public virtual long? DeviceConfigurationEventMask
        {
            get
            {
                return deviceConfigurationEventMask;
            }

            set
            {
                this.deviceConfigurationEventMask = value;
            }
        }

        public virtual DeviceConfigurationEvent DeviceConfigurationEvent
        {
            get
            {
                return deviceConfigurationEvent;
            }

            set
            {
                this.deviceConfigurationEvent = value;
            }
        }

        public virtual int? GpsModeMask
        {
            get
            {
                return gpsModeMask;
            }

            set
            {
                this.gpsModeMask = value;
            }
        }

        public virtual long? DeviceConfigurationTimeMask
        {
            get
            {
                return deviceConfigurationTimeMask;
            }

            set
            {
                this.deviceConfigurationTimeMask = value;
            }
        }

        public virtual DeviceConfigurationTime DeviceConfigurationTime
        {
            get
            {
                return deviceConfigurationTime;
            }

            set
            {
                this.deviceConfigurationTime = value;
            }
        }

        public virtual long? DeviceConfigurationInstantOffMask
        {
            get
            {
                return deviceConfigurationInstantOffMask;
            }

            set
            {
                this.deviceConfigurationInstantOffMask = value;
            }
        }

        public virtual DeviceConfigurationInstantOff DeviceConfigurationInstantOff
        {
            get
            {
                return deviceConfigurationInstantOff;
            }

            set
            {
                this.deviceConfigurationInstantOff = value;
            }
        }

        /// <summary>
        /// Stores the value as given, without the clamping used for the other BYTE_TYPE fields.
        /// </summary>
        public virtual int? MiWiChannel
        {
            get
            {
                return miWiChannel;
            }

            set
            {
                this.miWiChannel = value;
            }
        }

        public virtual int? SwitchOffSampleDelay
        {
            get
            {
                // Reads through to the nested instant-off object and returns null when there is
                // none; reading never creates the object.
                int? value = null;
                if (deviceConfigurationInstantOff != null)
                    value = deviceConfigurationInstantOff.SwitchOffSampleDelay;
                return value;
            }

            set
            {
                // A null value returns without any change, so this property cannot clear the
                // stored delay or remove the nested object.
                if (value == null)
                {
                    return;
                }

                // The nested object is created on the first non-null write.
                // deviceConfigurationInstantOffMask is not touched here, so the mask stays
                // whatever it was.
                if (deviceConfigurationInstantOff == null)
                {
                    deviceConfigurationInstantOff = new DeviceConfigurationInstantOff();
                }

                deviceConfigurationInstantOff.SwitchOffSampleDelay = value;
            }
        }

        public virtual int? SwitchOffSampleLength
        {
            get
            {
                // Uses the same read-through rule as SwitchOffSampleDelay, backed by the nested
                // object's SampleLength.
                int? value = null;
                if (deviceConfigurationInstantOff != null)
                    value = deviceConfigurationInstantOff.SampleLength;
                return value;
            }

            set
            {
                // As with the delay, null is ignored, and the first non-null write creates the
                // nested object without setting its mask.
                if (value == null)
                {
                    return;
                }

                if (deviceConfigurationInstantOff == null)
                {
                    deviceConfigurationInstantOff = new DeviceConfigurationInstantOff();
                }

                deviceConfigurationInstantOff.SampleLength = value;
            }
        }

    /// <summary>
    /// These four properties back the IEncoderP-only fields and store values as given, with no
    /// range checks.
    /// </summary>
    public int? PrivateExpirationTimeout
    {
      get
      {
        return this.privateExpirationTimeout;
      }
      set
      {
        this.privateExpirationTimeout = value;
      }
    }

    public int? PublicExpirationTimeout
    {
      get
      {
        return this.publicExpirationTimeout;
      }
      set
      {
        this.publicExpirationTimeout = value;
      }
    }

    public int? PrivateSimSelector
    {
      get
      {
        return this.privateSimSelector;
      }
      set
      {
        this.privateSimSelector = value;
      }
    }

    public int? PublicSimSelector
    {
      get
      {
        return this.publicSimSelector;
      }
      set
      {
        this.publicSimSelector = value;
      }
    }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The runtime types must match exactly, so a subclass instance never equals a plain
            // DeviceConfiguration even when every compared field matches.
            if (GetType() != obj.GetType())
            {
                return false;
            }
            DeviceConfiguration other = (DeviceConfiguration)obj;
            // For nullable value fields, the three-part test returns false only when the lifted
            // comparison finds the values different. Two nulls count as equal, and null against a
            // value counts as different. For example, 5 vs 5 passes, and null vs 5 returns false.
            if ((operativeMode ?? null) != (other.operativeMode ?? null) && this.operativeMode != other.operativeMode && (this.operativeMode == null || !this.operativeMode.Equals(other.operativeMode)))
            {
                return false;
            }
            if ((activationFrequency ?? null) != (other.activationFrequency ?? null) && this.activationFrequency != other.activationFrequency && (this.activationFrequency == null || !this.activationFrequency.Equals(other.activationFrequency)))
            {
                return false;
            }
            if ((activationShortRetryCount ?? null) != (other.activationShortRetryCount ?? null) && this.activationShortRetryCount != other.activationShortRetryCount && (this.activationShortRetryCount == null || !this.activationShortRetryCount.Equals(other.activationShortRetryCount)))
            {
                return false;
            }
            if ((activationShortRetryDelay ?? null) != (other.activationShortRetryDelay ?? null) && this.activationShortRetryDelay != other.activationShortRetryDelay && (this.activationShortRetryDelay == null || !this.activationShortRetryDelay.Equals(other.activationShortRetryDelay)))
            {
                return false;
            }
            if ((activationLongRetryCount ?? null) != (other.activationLongRetryCount ?? null) && this.activationLongRetryCount != other.activationLongRetryCount && (this.activationLongRetryCount == null || !this.activationLongRetryCount.Equals(other.activationLongRetryCount)))
            {
                return false;
            }
            if ((activationLongRetryDelay ?? null) != (other.activationLongRetryDelay ?? null) && this.activationLongRetryDelay != other.activationLongRetryDelay && (this.activationLongRetryDelay == null || !this.activationLongRetryDelay.Equals(other.activationLongRetryDelay)))
            {
                return false;
            }
            if ((activationMode ?? null) != (other.activationMode ?? null) && this.activationMode != other.activationMode && (this.activationMode == null || !this.activationMode.Equals(other.activationMode)))
            {
                return false;
            }
            if ((activationTimeout ?? null) != (other.activationTimeout ?? null) && this.activationTimeout != other.activationTimeout && (this.activationTimeout == null || !this.activationTimeout.Equals(other.activationTimeout)))
            {
                return false;
            }
            if ((activationDynamicDelay ?? null) != (other.activationDynamicDelay ?? null) && this.activationDynamicDelay != other.activationDynamicDelay && (this.activationDynamicDelay == null || !this.activationDynamicDelay.Equals(other.activationDynamicDelay)))
            {
                return false;
            }
            if ((activationDynamicModule ?? null) != (other.activationDynamicModule ?? null) && this.activationDynamicModule != other.activationDynamicModule && (this.activationDynamicModule == null || !this.activationDynamicModule.Equals(other.activationDynamicModule)))
            {
                return false;
            }
            // For strings, null equals only null; otherwise string.Equals compares ordinally and
            // case-sensitively, so "" and null differ. This matters because GsmPhones and similar
            // setters store "" for missing entries.
            if ((this.devicePhone == null) ? (other.devicePhone != null) : !this.devicePhone.Equals(other.devicePhone))
            {
                return false;
            }
            if ((this.smscPhone == null) ? (other.smscPhone != null) : !this.smscPhone.Equals(other.smscPhone))
            {
                return false;
            }
            if ((this.gsmPhone1 == null) ? (other.gsmPhone1 != null) : !this.gsmPhone1.Equals(other.gsmPhone1))
            {
                return false;
            }
            if ((this.gsmPhone2 == null) ? (other.gsmPhone2 != null) : !this.gsmPhone2.Equals(other.gsmPhone2))
            {
                return false;
            }
            if ((this.gsmPhone3 == null) ? (other.gsmPhone3 != null) : !this.gsmPhone3.Equals(other.gsmPhone3))
            {
                return false;
            }
            if ((this.publicApnAddress == null) ? (other.publicApnAddress != null) : !this.publicApnAddress.Equals(other.publicApnAddress))
            {
                return false;
            }
            if ((this.publicApnUsername == null) ? (other.publicApnUsername != null) : !this.publicApnUsername.Equals(other.publicApnUsername))
            {
                return false;
            }
            if ((this.publicApnPassword == null) ? (other.publicApnPassword != null) : !this.publicApnPassword.Equals(other.publicApnPassword))
            {
                return false;
            }
            if ((this.privateApnAddress == null) ? (other.privateApnAddress != null) : !this.privateApnAddress.Equals(other.privateApnAddress))
            {
                return false;
            }
            if ((this.privateApnUsername == null) ? (other.privateApnUsername != null) : !this.privateApnUsername.Equals(other.privateApnUsername))
            {
                return false;
            }
            if ((this.privateApnPassword == null) ? (other.privateApnPassword != null) : !this.privateApnPassword.Equals(other.privateApnPassword))
            {
                return false;
            }
            if ((this.publicServer1 == null) ? (other.publicServer1 != null) : !this.publicServer1.Equals(other.publicServer1))
            {
                return false;
            }
            if ((this.publicServer2 == null) ? (other.publicServer2 != null) : !this.publicServer2.Equals(other.publicServer2))
            {
                return false;
            }
            if ((this.publicServer3 == null) ? (other.publicServer3 != null) : !this.publicServer3.Equals(other.publicServer3))
            {
                return false;
            }
            if ((this.privateServer1 == null) ? (other.privateServer1 != null) : !this.privateServer1.Equals(other.privateServer1))
            {
                return false;
            }
            if ((this.privateServer2 == null) ? (other.privateServer2 != null) : !this.privateServer2.Equals(other.privateServer2))
            {
                return false;
            }
            if ((this.privateServer3 == null) ? (other.privateServer3 != null) : !this.privateServer3.Equals(other.privateServer3))
            {
                return false;
            }
            if ((cycleOn ?? null) != (other.cycleOn ?? null) && this.cycleOn != other.cycleOn && (this.cycleOn == null || !this.cycleOn.Equals(other.cycleOn)))
            {
                return false;
            }
            if ((cycleOff ?? null) != (other.cycleOff ?? null) && this.cycleOff != other.cycleOff && (this.cycleOff == null || !this.cycleOff.Equals(other.cycleOff)))
            {
                return false;
            }
            // The reference check covers two nulls and the same instance. In every other case
            // RecurrentDate.Equals decides, and a null on this side alone returns false.
            if ((object)this.cycleRepeat != (object)other.cycleRepeat && (this.cycleRepeat == null || !this.cycleRepeat.Equals(other.cycleRepeat)))
            {
                return false;
            }
            // Nullable DateTime equality compares ticks only, so two times with the same ticks but
            // different DateTimeKind compare equal here.
            if ((cycleTime ?? null) != (other.cycleTime ?? null) && this.cycleTime != other.cycleTime && (this.cycleTime == null || !this.cycleTime.Equals(other.cycleTime)))
            {
                return false;
            }
            if ((cycleLength ?? null) != (other.cycleLength ?? null) && this.cycleLength != other.cycleLength && (this.cycleLength == null || !this.cycleLength.Equals(other.cycleLength)))
            {
                return false;
            }
            // The whole 64-bit value is compared, so any difference in either 31-bit range or in
            // bits 62–63 makes the objects unequal.
            if ((statusMask ?? null) != (other.statusMask ?? null) && this.statusMask != other.statusMask && (this.statusMask == null || !this.statusMask.Equals(other.statusMask)))
            {
                return false;
            }
            if ((this.pinCode == null) ? (other.pinCode != null) : !this.pinCode.Equals(other.pinCode))
            {
                return false;
            }
            if ((this.primaryDns == null) ? (other.primaryDns != null) : !this.primaryDns.Equals(other.primaryDns))
            {
                return false;
            }
            if ((this.secondaryDns == null) ? (other.secondaryDns != null) : !this.secondaryDns.Equals(other.secondaryDns))
            {
                return false;
            }

            // Reached only when every compared field matches. Fields declared after secondaryDns
            // play no part in equality: the sampling modes, usage and frequency masks, user and
            // SMS phones, mask fields, nested objects, miWiChannel, and the timeouts and SIM
            // selectors.
            return true;

        }

        public override int GetHashCode()
        {
            // Start from 7 and fold each field in as 37 * hash + fieldHash, with a null field
            // adding 0. The fields and their order mirror Equals. For example, operativeMode 2
            // gives 37 * 7 + 2 = 261, and a null activationFrequency next gives 261 * 37 = 9657.
            int hash = 7;
            // The int arithmetic wraps on overflow in C#'s default unchecked context, so with many
            // set fields the hash can go negative instead of throwing.
            hash = 37 * hash + (this.operativeMode != null ? this.operativeMode.GetHashCode() : 0);
            hash = 37 * hash + (this.activationFrequency != null ? this.activationFrequency.GetHashCode() : 0);
            hash = 37 * hash + (this.activationShortRetryCount != null ? this.activationShortRetryCount.GetHashCode() : 0);
            hash = 37 * hash + (this.activationShortRetryDelay != null ? this.activationShortRetryDelay.GetHashCode() : 0);
            hash = 37 * hash + (this.activationLongRetryCount != null ? this.activationLongRetryCount.GetHashCode() : 0);
            hash = 37 * hash + (this.activationLongRetryDelay != null ? this.activationLongRetryDelay.GetHashCode() : 0);
            hash = 37 * hash + (this.activationMode != null ? this.activationMode.GetHashCode() : 0);
            hash = 37 * hash + (this.activationTimeout != null ? this.activationTimeout.GetHashCode() : 0);
            hash = 37 * hash + (this.activationDynamicDelay != null ? this.activationDynamicDelay.GetHashCode() : 0);
            hash = 37 * hash + (this.activationDynamicModule != null ? this.activationDynamicModule.GetHashCode() : 0);
            hash = 37 * hash + (this.devicePhone != null ? this.devicePhone.GetHashCode() : 0);
            hash = 37 * hash + (this.smscPhone != null ? this.smscPhone.GetHashCode() : 0);
            hash = 37 * hash + (this.gsmPhone1 != null ? this.gsmPhone1.GetHashCode() : 0);
            hash = 37 * hash + (this.gsmPhone2 != null ? this.gsmPhone2.GetHashCode() : 0);
            hash = 37 * hash + (this.gsmPhone3 != null ? this.gsmPhone3.GetHashCode() : 0);
            hash = 37 * hash + (this.publicApnAddress != null ? this.publicApnAddress.GetHashCode() : 0);
            hash = 37 * hash + (this.publicApnUsername != null ? this.publicApnUsername.GetHashCode() : 0);
            hash = 37 * hash + (this.publicApnPassword != null ? this.publicApnPassword.GetHashCode() : 0);
            hash = 37 * hash + (this.privateApnAddress != null ? this.privateApnAddress.GetHashCode() : 0);
            hash = 37 * hash + (this.privateApnUsername != null ? this.privateApnUsername.GetHashCode() : 0);
            hash = 37 * hash + (this.privateApnPassword != null ? this.privateApnPassword.GetHashCode() : 0);
            hash = 37 * hash + (this.publicServer1 != null ? this.publicServer1.GetHashCode() : 0);
            hash = 37 * hash + (this.publicServer2 != null ? this.publicServer2.GetHashCode() : 0);
            hash = 37 * hash + (this.publicServer3 != null ? this.publicServer3.GetHashCode() : 0);
            hash = 37 * hash + (this.privateServer1 != null ? this.privateServer1.GetHashCode() : 0);
            hash = 37 * hash + (this.privateServer2 != null ? this.privateServer2.GetHashCode() : 0);
            hash = 37 * hash + (this.privateServer3 != null ? this.privateServer3.GetHashCode() : 0);
            hash = 37 * hash + (this.cycleOn != null ? this.cycleOn.GetHashCode() : 0);
            hash = 37 * hash + (this.cycleOff != null ? this.cycleOff.GetHashCode() : 0);
            // The hash uses RecurrentDate's own GetHashCode, the counterpart of the
            // RecurrentDate.Equals call in Equals.
            hash = 37 * hash + (this.cycleRepeat != null ? this.cycleRepeat.GetHashCode() : 0);
            hash = 37 * hash + (this.cycleTime != null ? this.cycleTime.GetHashCode() : 0);
            hash = 37 * hash + (this.cycleLength != null ? this.cycleLength.GetHashCode() : 0);
            hash = 37 * hash + (this.statusMask != null ? this.statusMask.GetHashCode() : 0);
            hash = 37 * hash + (this.pinCode != null ? this.pinCode.GetHashCode() : 0);
            hash = 37 * hash + (this.primaryDns != null ? this.primaryDns.GetHashCode() : 0);
            hash = 37 * hash + (this.secondaryDns != null ? this.secondaryDns.GetHashCode() : 0);

            // Equals and this method cover the same fields, so a field added to one has to be
            // added to the other, or instances that compare equal could hash differently.
            return hash;
        }
        public virtual bool hasSwitchOffConfiguration()
        {
            // Returns true only when both switch-off values exist and at least one is nonzero. For
            // example: delay 0 and length 0 gives false, delay 0 and length 5 gives true, and
            // delay 10 with no length gives false. Both values are read through the virtual
            // properties, so an override of either property changes this result.
            if ((SwitchOffSampleDelay != null) && (SwitchOffSampleLength != null) &&
                ((SwitchOffSampleDelay != 0) || (SwitchOffSampleLength != 0)))
            {
                return true;
            }
            return false;
        }
    }
}
