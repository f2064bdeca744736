/*
 * Stores a device configuration as a tblFidoDeviceConfiguration row, with modem settings and
 * per-sampler settings attached as properties that SQLite ignores. Several boolean properties are
 * not stored but are derived from DeviceMask, each testing one DeviceCustomizationMask flag
 * through BitMaskUtility.areBitsSet. The custom instant-off pair also looks at
 * InstantOffDefaultType. getMapSamplerConfiguration turns the sampler list into a map keyed by
 * SamplerID, or an empty SortedMap when no list is set. FidoDeviceModemConfiguration is a flat
 * holder of modem activation values, phone numbers, APN credentials and server addresses with
 * declared lengths.
 */
using TorneLor.utility;
using GalviNia.message.id;
using SQLite;
using System.Collections.Generic;

namespace FidoUniversal.domain
{
    [Table("tblFidoDeviceConfiguration")]
    public class FidoDeviceConfiguration : IDeviceIdentity
    {
        /// <summary>
        /// DeviceMask starts at 0 because the derived flag properties cast it to int. Setting it to
        /// null later makes those casts throw InvalidOperationException. ModemConfiguration is
        /// created here, while ListSamplerConfigurations stays null until assigned.
        /// </summary>
        public FidoDeviceConfiguration()
        {
            DeviceMask = 0;
            EnableSamplers = true;
            ModemConfiguration = new FidoDeviceModemConfiguration();
        }

        [PrimaryKey, AutoIncrement]
        public int? ReviewDeviceConfigurationID { get; set; }

        [NotNull]
        public int? ReviewActionID { get; set; }

        [NotNull]
        public int? DeviceID { get; set; }

        public int? DeviceClass { get; set; }

        public int? DeviceClassMask { get; set; }

        public int? DeviceCustomization { get; set; }

        public int? BoardRevision { get; set; }

        public int? FirmwareVersion { get; set; }

        public int? Battery { get; set; }

        public int? GsmSQ { get; set; }

        public int? DeviceMask { get; set; }

        public int? Cable { get; set; }

        public int? CycleOn { get; set; }

        public int? CycleOff { get; set; }

        public int? SwitchOffSampleDelay { get; set; }

        public int? SampleLength { get; set; }

        /// <summary>
        /// Both instant-off flags are excluded from the table and default to false.
        /// </summary>
        [Ignore]
        public bool InstantOffDeviceConfigurable { get; set; }
        [Ignore]
        public bool InstantOffPbtSampler { get; set; }

        public int? InstantOffType { get; set; }

        public int? InstantOffDefaultType { get; set; }

        public int? FrequencyMode { get; set; }

        public int? IbkCyclicSwitchType { get; set; }
        
        /// <summary>
        /// Not persisted; the constructor sets it to true.
        /// </summary>
        [Ignore]
        public bool EnableSamplers { get; set; }
        
        [Ignore]        
        public FidoDeviceModemConfiguration ModemConfiguration { get; set; }
        
        [Ignore]
        public List<FidoSamplerConfiguration> ListSamplerConfigurations { get; set; }

        /// <summary>
        /// True when CUSTOM_I_OFF is set in DeviceMask, or, whatever the mask, when the default
        /// instant-off type is CUSTOM. A null InstantOffDefaultType compares unequal and adds
        /// nothing.
        /// </summary>
        [Ignore]
        public bool CustomIoff
        {
            get
            {
                return BitMaskUtility.areBitsSet((int)DeviceCustomizationMask.CUSTOM_I_OFF, (int)DeviceMask)
                    || (InstantOffDefaultType == (int)GalviNia.message.id.InstantOffType.CUSTOM);
            }
        }

        /// <summary>
        /// True only when CUSTOM comes from the default type alone while the mask lacks
        /// CUSTOM_I_OFF; whenever this is true, CustomIoff is true as well.
        /// </summary>
        [Ignore]
        public bool CustomIoffNotConfigurable
        {
            get
            {
                return !BitMaskUtility.areBitsSet((int)DeviceCustomizationMask.CUSTOM_I_OFF, (int)DeviceMask)
                    && (InstantOffDefaultType == (int)GalviNia.message.id.InstantOffType.CUSTOM);
            }
        }

        /// <summary>
        /// This property and the three below each test one customization flag in DeviceMask;
        /// areBitsSet receives the flag first and the mask second.
        /// </summary>
        [Ignore]
        public bool ActivateIOff24
        {
            get { return BitMaskUtility.areBitsSet((int)DeviceCustomizationMask.I_OFF_24, (int)DeviceMask); }
        }

        [Ignore]
        public bool EnablePbt
        {
            get { return BitMaskUtility.areBitsSet((int)DeviceCustomizationMask.PBT_SAMPLER, (int)DeviceMask); }
        }

        [Ignore]
        public bool EnableAc
        {
            get { return BitMaskUtility.areBitsSet((int)DeviceCustomizationMask.AC_SAMPLER, (int)DeviceMask); }
        }

        [Ignore]
        public bool InvertedCouponOnCurrent
        {
            get { return BitMaskUtility.areBitsSet((int)DeviceCustomizationMask.INVERTED_COUPON_ON_CURRENT, (int)DeviceMask); }
        }

        /// <summary>
        /// Keys each sampler configuration by SamplerID through getHashMap, so an entry with a null
        /// SamplerID makes .Value throw. Without a list the caller gets an empty SortedMap rather
        /// than null.
        /// </summary>
        public IMap<int, FidoSamplerConfiguration> getMapSamplerConfiguration()
        {
            IMap<int, FidoSamplerConfiguration> retVal = null;
            if (ListSamplerConfigurations != null)
            {
                retVal = ListSamplerConfigurations.getHashMap((FidoSamplerConfiguration item) => { return (int)item.SamplerID.Value; });
            }
            else
            {
                retVal = new SortedMap<int, FidoSamplerConfiguration>();
            }
            return retVal;
        }
    }

    /// <summary>
    /// The primary key is ReviewDeviceConfigurationID without AutoIncrement, so its value has to be
    /// assigned rather than generated.
    /// </summary>
    public class FidoDeviceModemConfiguration
    {
        [PrimaryKey]
        public int? ReviewDeviceConfigurationID { get; set; }

        public int? ActivationFrequency { get; set; }

        public int? ActivationShortRetryCount { get; set; }

        public int? ActivationShortRetryDelay { get; set; }

        public int? ActivationLongRetryCount { get; set; }

        public int? ActivationLongRetryDelay { get; set; }

        public int? ActivationMode { get; set; }

        public int? ActivationTimeout { get; set; }

        public int? ActivationDynamicDelay { get; set; }

        public int? ActivationDynamicModule { get; set; }

        /// <summary>
        /// Declared text lengths here are 30 characters for phone numbers and APN credentials, and
        /// 64 for APN addresses and servers.
        /// </summary>
        [MaxLength(30)]
        public string SmscPhone { get; set; }

        [MaxLength(30)]
        public string GsmPhone1 { get; set; }

        [MaxLength(30)]
        public string GsmPhone2 { get; set; }

        [MaxLength(30)]
        public string GsmPhone3 { get; set; }

        [MaxLength(64)]
        public string PublicApnAddress { get; set; }

        [MaxLength(30)]
        public string PublicApnUsername { get; set; }

        [MaxLength(30)]
        public string PublicApnPassword { get; set; }

        [MaxLength(64)]
        public string PrivateApnAddress { get; set; }

        [MaxLength(30)]
        public string PrivateApnUsername { get; set; }

        [MaxLength(30)]
        public string PrivateApnPassword { get; set; }

        [MaxLength(64)]
        public string PublicServer1 { get; set; }

        [MaxLength(64)]
        public string PublicServer2 { get; set; }

        [MaxLength(64)]
        public string PublicServer3 { get; set; }

        [MaxLength(64)]
        public string PrivateServer1 { get; set; }

        [MaxLength(64)]
        public string PrivateServer2 { get; set; }

        [MaxLength(64)]
        public string PrivateServer3 { get; set; }

        [MaxLength(30)]
        public string UserPhone1 { get; set; }

        [MaxLength(30)]
        public string UserPhone2 { get; set; }

        [MaxLength(30)]
        public string UserPhone3 { get; set; }
        
        [MaxLength(30)]
        public string SmsPhone1 { get; set; }

        [MaxLength(30)]
        public string SmsPhone2 { get; set; }

        [MaxLength(30)]
        public string SmsPhone3 { get; set; }
    }
}
