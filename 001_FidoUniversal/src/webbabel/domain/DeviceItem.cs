/*
 * Holds one device's identity, connection, schedule and audit fields together with its samplers,
 * and builds the binary device and sampler configurations from them. Samplers live in a map keyed
 * by SamplerID. pushSampler, getSampler and the ListSamplers setter all go through that map and
 * set each sampler's Device back-reference to this item. BinSamplerConfiguration walks a fixed
 * list of sampler IDs chosen by channel count, fills gaps with cleared samplers, adds two extra AC
 * entries when the cable is 21, then limits intensive settings. humanAdc and adcHuman pass a
 * pressure flag and a partition scale to every stored sampler, and two factories build an item
 * from raw identity values or from a BinBirth message.
 */
using TorneLor.utility;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using System.Text;

namespace FidoUniversal.webbabel.domain
{
    public class DeviceItem : IDeviceIdentity
    {
        /// <summary>
        /// Besides identifying the device, this is the value the pressure-device check in humanAdc
        /// and adcHuman is computed from.
        /// </summary>
        private int? deviceID = null;
        private int? macAddress = null;
        private int? firmwareVersion = null;
        private DateTime firmwareUpdate = default(DateTime);
        private string name = null;
        private string simIdentifier = null;
        private DeviceConfiguration configuration = null;
        private string deviceHostname = null;
        private int? devicePort = null;
        /// <summary>
        /// Stored as given: it is not derived from listSamplers, and nothing in this class updates
        /// it when samplers are added or cleared.
        /// </summary>
        private int? samplersCount = null;
        /// <summary>
        /// Samplers keyed by SamplerID. The map is created once in the constructor and never
        /// reassigned in this class, so it changes only through pushSampler, the ListSamplers
        /// setter and the two clear methods.
        /// </summary>
        private IMap<int?, SamplerItem> listSamplers = null;
        private int? deviceStateID = null;
        private int? deviceIconID = null;
        /// <summary>
        /// The constructor sets -1, and hasTemplate treats -1 or null as no template; it is kept
        /// separately from deviceTemplate below, which hasTemplate never looks at.
        /// </summary>
        private int? deviceTemplateID = null;
        private DeviceItem deviceTemplate = null;
        private bool saveInbox = false;
        /// <summary>
        /// The value 21 makes BinSamplerConfiguration emit two extra AC sampler entries.
        /// </summary>
        private int? cable = null;
        private int? shuntMilliVoltage = null;
        private int? shuntMilliAmpere = null;
        private int? shunt2MilliVoltage = null;
        private int? shunt2MilliAmpere = null;
        private int? shunt3MilliVoltage = null;
        private int? shunt3MilliAmpere = null;
        private string creatorUsername = null;
        private DateTime creationDateTime = default(DateTime);
        private string lastModifierUsername = null;
        private DateTime lastModifiedDateTime = default(DateTime);
        private DateTime lastImportDateTime = default(DateTime);
        /// <summary>
        /// Only the value 1 prints as ACTIVATED in CommonAsString, and a null here is replaced by 0
        /// the first time that property is read.
        /// </summary>
        private int? commonActive = null;
        /// <summary>
        /// The DateTime fields hold default(DateTime) until assigned; CommonAsString and
        /// IntensiveAsString format the repeat dates even when they were never set.
        /// </summary>
        private DateTime commonRepeatDate = default(DateTime);
        private int? commonRepeatRecurrence = null;
        private int? commonRepeatInterval = null;
        private int? commonStartTime = null;
        private int? commonStopTime = null;
        private DateTime commonStartRequest = default(DateTime);
        private DateTime commonStopRequest = default(DateTime);
        private DateTime commonLastRequest = default(DateTime);
        /// <summary>
        /// Handled like commonActive, but by IntensiveAsString.
        /// </summary>
        private int? intensiveActive = null;
        private DateTime intensiveRepeatDate = default(DateTime);
        private int? intensiveRepeatRecurrence = null;
        private int? intensiveRepeatInterval = null;
        private int? intensiveStartTime = null;
        private int? intensiveStopTime = null;
        private DateTime intensiveStartRequest = default(DateTime);
        private DateTime intensiveStopRequest = default(DateTime);
        private DateTime intensiveLastRequest = default(DateTime);
        private int? deviceClass = null;
        private int? deviceClassMask = null;
        private int? deviceCustomization = null;
        private bool deviceIdentifierChanged = false;
        private bool intensiveOnceRequest = false;
        private int? slaveID = null;
        private int? instantOffType = null;
        private int? activityStatus = null;
        /// <summary>
        /// The constructor does not initialize this, so it stays null until the
        /// ListUninstallationPeriod setter is called.
        /// </summary>
        private IList<DeviceUninstallationPeriod> listUninstallationPeriod;

        /// <summary>
        /// Sets up an empty sampler map and a configuration whose CycleRepeat already exists, so a
        /// new item can have samplers pushed or be turned into binary form without further setup.
        /// Template ID -1 means no template, and state 0, icon -1 and activity 0 are the starting
        /// values.
        /// </summary>
        public DeviceItem()
        {
            listSamplers = new SortedMap<int?, SamplerItem>();
            configuration = new DeviceConfiguration();
            configuration.CycleRepeat = new RecurrentDate();
            deviceStateID = 0;
            deviceIconID = -1;
            deviceTemplateID = -1;
            deviceIdentifierChanged = false;
            activityStatus = 0;
        }

        public virtual BinDeviceConfiguration BinDeviceConfiguration
        {
            get
            {
                // Each read builds a new wrapper around the current configuration object; if a
                // null configuration was set through the Configuration setter, null is passed
                // along.
                BinDeviceConfiguration binConfig = new BinDeviceConfiguration();
                binConfig.Configuration = (configuration);
                return binConfig;
            }
        }

        public virtual BinSamplerConfiguration BinSamplerConfiguration
        {
            get
            {
                BinSamplerConfiguration binConfigSampler = new BinSamplerConfiguration();

                // The channel flag chooses which fixed ID list is walked and is passed again to
                // blow, so both steps work on the same layout.
                bool isFiveChannels = IDeviceVersion.hasFiveChannels(this);

                foreach (int samplerID in (isFiveChannels) ? ISamplerID.FULL_SAMPLERS : ISamplerID.OLD_8_SAMPLERS)
                {
                    // A null result is treated as a sampler the device lacks: a cleared
                    // placeholder is built so every ID in the list still gets an entry, but the
                    // placeholder is not stored in listSamplers.
                    SamplerItem sampler = listSamplers[samplerID];
                    if (sampler == null)
                    {
                        sampler = new SamplerItem();
                        sampler.SamplerID = samplerID;
                        sampler.clear();
                    }
                    // Each configuration is pushed under the mask that SamplerUtility derives from
                    // the sampler ID.
                    int? mask = SamplerUtility.getMaskBySampler(samplerID);
                    SamplerConfiguration see = sampler.Configuration;
                    binConfigSampler.pushSampler(mask, see);

                    // With cable 21, reaching sampler 8 or 10 also pushes a fresh configuration
                    // with Flags 0 under the mask of sampler 7 or 9, using input 0 or 1
                    // respectively; these entries are pushed right after the sampler that triggers
                    // them.
                    if (this.cable == 21)
                    {
                        if (samplerID == 8)
                        {
                            // configure sampler AC1
                            see = new SamplerConfiguration();
                            see.Flags = 0;
                            see.SamplerInputID = 0;
                            mask = SamplerUtility.getMaskBySampler(7);
                            binConfigSampler.pushSampler(mask, see);
                        }
                        else if (samplerID == 10)
                        {
                            // configure sampler AC2
                            see = new SamplerConfiguration();
                            see.Flags = 0;
                            see.SamplerInputID = 1;
                            mask = SamplerUtility.getMaskBySampler(9);
                            binConfigSampler.pushSampler(mask, see);
                        }
                    }
                }

                // blow runs only after every push, so it sees the full set, including the cable-21
                // AC entries, before the intensive limits below are applied.
                binConfigSampler.blow(isFiveChannels);

                if (binConfigSampler.ListSamplerConfigurations != null
                        && !binConfigSampler.ListSamplerConfigurations.Empty)
                {
                    // Limits intensive use across the pushed configurations. AC samplers lose it
                    // outright, and among the rest only the first two with IntensiveFlags above 0
                    // keep it, each with IntensiveLength capped at 10800. Example: three non-AC
                    // entries in key order, all with flags 1 and lengths 20000, 500 and 300, end
                    // as length 10800, length 500 unchanged, and flags 0 for the third with its
                    // length left as is.
                    int counter = 0;
                    int maxCounter = 2;
                    int intensiveMaxDurationMinutes = 10800;
                    // Which two entries keep intensive mode depends on the order in which the Keys
                    // collection enumerates.
                    foreach (int? key in binConfigSampler.ListSamplerConfigurations.Keys)
                    {
                        SamplerConfiguration see = binConfigSampler.ListSamplerConfigurations[key];
                        // A null entry is skipped and does not use up one of the two slots.
                        if (see == null)
                        {
                            continue;
                        }
                        if (SamplerUtility.isSamplerAC(key.Value))
                        {
                            // AC has to be not intensive
                            see.IntensiveFlags = 0;
                        }
                        else
                        {
                            // Null or zero IntensiveFlags neither count toward the limit nor get
                            // changed.
                            if (!(!see.IntensiveFlags.HasValue))
                            {
                                if (see.IntensiveFlags > 0)
                                {
                                    ++counter;
                                    if (counter > maxCounter)
                                    {
                                        see.IntensiveFlags = 0;
                                    }
                                    else
                                    {
                                        // A null IntensiveLength stays null; only values above the
                                        // cap are lowered.
                                        if (!(!see.IntensiveLength.HasValue))
                                        {
                                            if (see.IntensiveLength > intensiveMaxDurationMinutes)
                                            {
                                                see.IntensiveLength = intensiveMaxDurationMinutes;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return binConfigSampler;
            }
        }

        /// <summary>
        /// Calls each stored sampler's humanAdc with the device's pressure flag and partition
        /// scale, reading the scale once before the loop; with no samplers it returns without doing
        /// anything.
        /// </summary>
        public virtual void humanAdc()
        {
            // listSamplers is never null after construction, so in practice only the empty check
            // decides here.
            if (listSamplers == null || listSamplers.Count == 0)
            {
                return;
            }
            double scale = IDeviceVersion.getDevicePartitionScale0(this);
            bool isPressureDevice = IDeviceClass.isPressureDevice(deviceID);

            foreach (SamplerItem si in listSamplers.Values)
            {
                si.humanAdc(isPressureDevice, scale);
            }
        }

        /// <summary>
        /// Mirrors humanAdc but calls each sampler's adcHuman, and here the partition scale is
        /// fetched again for every sampler inside the loop.
        /// </summary>
        public virtual void adcHuman()
        {
            if (listSamplers == null || listSamplers.Count == 0)
            {
                return;
            }

            bool isPressureDevice = IDeviceClass.isPressureDevice(deviceID);

            foreach (SamplerItem si in listSamplers.Values)
            {
                si.adcHuman(isPressureDevice, IDeviceVersion.getDevicePartitionScale0(this));
            }
        }

        /// <summary>
        /// Same effect as clear: the map object is kept and only emptied.
        /// </summary>
        public virtual void clearSamplers()
        {
            listSamplers.Clear();
        }

        public virtual IList<int?> ListSamplerID
        {
            get
            {
                // Returns a new list, so adding or removing IDs in it leaves the sampler map
                // unchanged.
                List<int?> ids = new List<int?>();
                ids.AddRange(listSamplers.Keys);
                return ids;
            }
        }

        /// <summary>
        /// Returns the PointID of the first sampler, in map value order, whose PointID is above 0,
        /// or null if there is none. This is not necessarily the smallest ID: samplers enumerated
        /// with point IDs 7, 0 and 3 give 7 here but 3 from FirstPointID.
        /// </summary>
        public virtual int? MainPointID
        {
            get
            {
                int? mainPointID = default(int?);
                if (hasSamplers())
                {
                    foreach (SamplerItem sampler in ListSamplers)
                    {
                        int? pID = sampler.PointID;
                        if (pID.HasValue && pID.Value > 0)
                        {
                            mainPointID = pID;
                            break;
                        }
                    }
                }
                return mainPointID;
            }
        }
        /// <summary>
        /// Collects each positive PointID once. Null, zero and negative IDs are dropped, so the set
        /// is empty when no sampler has a usable point.
        /// </summary>
        public virtual SortedSet<int?> ListPointID
        {
            get
            {
                var pointIDs = new SortedSet<int?>();
                if (hasSamplers())
                {
                    foreach (SamplerItem sampler in ListSamplers)
                    {
                        int? pID = sampler.PointID;
                        if (pID.HasValue && pID.Value > 0)
                        {
                            pointIDs.Add(pID);
                        }
                    }
                }
                return pointIDs;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // A null deviceID or name appends nothing, which leaves just the separating spaces.
            sb.Append(deviceID).Append(" ").Append(name).Append(" ");
            if (listSamplers.Count == 0)
            {
                sb.Append("*NO SAMPLERS*");
            }
            else
            {
                // The key collection is appended through its own ToString, so the text depends on
                // the map type.
                sb.Append(listSamplers.Keys);
            }

            return sb.ToString();
        }

        #region devcie_identity_2g
        /// <summary>
        /// Empties only the sampler map; identity, configuration and schedule fields are left as
        /// they are.
        /// </summary>
        public virtual void clear()
        {
            listSamplers.Clear();
        }

        public virtual SamplerItem getSampler(int? samplerID)
        {
            if (listSamplers == null || listSamplers.Count == 0)
            {
                return null;
            }
            // The Device back-reference is set again on every lookup, so a returned sampler points
            // at this item even if its Device was changed after it was pushed.
            SamplerItem si = listSamplers[samplerID];
            if (si != null)
            {
                si.Device = this;
            }

            return si;
        }

        public virtual IList<SamplerItem> ListSamplers
        {
            // Replaces all samplers: the map is cleared first, then each item goes through
            // pushSampler, so null items are skipped and items sharing a SamplerID land on the
            // same key. A null or empty list leaves the device with no samplers.
            set
            {
                listSamplers.Clear();
                if (value != null && value.Count > 0)
                {
                    foreach (SamplerItem si in value)
                    {
                        pushSampler(si);
                    }
                }
            }
            get
            {
                // Returns a new list, so adding to it does not add samplers; that has to go
                // through pushSampler or this setter.
                List<SamplerItem> ls = new List<SamplerItem>();
                ls.AddRange(listSamplers.Values);
                return ls;
            }
        }

        public virtual bool hasSamplers()
        {
            return listSamplers != null && listSamplers.Count > 0;
        }

        /// <summary>
        /// Looks only at deviceTemplateID: 0 or above counts as a template, while null or the
        /// constructor's -1 does not, whatever DeviceTemplate holds.
        /// </summary>
        public virtual bool hasTemplate()
        {
            if (deviceTemplateID != null && deviceTemplateID >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the back-reference before storing, so every sampler in the map points to its
        /// device; a null sampler is ignored.
        /// </summary>
        public virtual void pushSampler(SamplerItem sampler)
        {
            if (sampler == null)
            {
                return;
            }
            sampler.Device = this;
            listSamplers[sampler.SamplerID] = sampler;
        }
        #endregion

        #region getter_setter
        /// <summary>
        /// Changing this also changes the pressure check that humanAdc and adcHuman use.
        /// </summary>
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



        public virtual int? MacAddress
        {
            get
            {
                return macAddress;
            }
            set
            {
                this.macAddress = value;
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
                this.firmwareVersion = value;
            }
        }


        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
            }
        }



        /// <summary>
        /// The setter replaces the object that BinDeviceConfiguration wraps; a replacement does not
        /// get the CycleRepeat that the constructor created.
        /// </summary>
        public virtual DeviceConfiguration Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                this.configuration = value;
            }
        }



        public virtual string DeviceHostname
        {
            get
            {
                return deviceHostname;
            }
            set
            {
                this.deviceHostname = value;
            }
        }



        public virtual int? DevicePort
        {
            get
            {
                return devicePort;
            }
            set
            {
                this.devicePort = value;
            }
        }



        public virtual int? DeviceStateID
        {
            get
            {
                return deviceStateID;
            }
            set
            {
                this.deviceStateID = value;
            }
        }

        public virtual int? DeviceIconID
        {
            get
            {
                return deviceIconID;
            }
            set
            {
                this.deviceIconID = value;
            }
        }

        /// <summary>
        /// A negative or null value makes hasTemplate return false.
        /// </summary>
        public virtual int? DeviceTemplateID
        {
            get
            {
                return deviceTemplateID;
            }
            set
            {
                this.deviceTemplateID = value;
            }
        }


        /// <summary>
        /// Holds a template item independently of DeviceTemplateID, and nothing here keeps the two
        /// in step.
        /// </summary>
        public virtual DeviceItem DeviceTemplate
        {
            get
            {
                return deviceTemplate;
            }
            set
            {
                this.deviceTemplate = value;
            }
        }


        public virtual int? SamplersCount
        {
            get
            {
                return samplersCount;
            }
            set
            {
                this.samplersCount = value;
            }
        }


        public virtual string SimIdentifier
        {
            get
            {
                return simIdentifier;
            }
            set
            {
                this.simIdentifier = value;
            }
        }


        public virtual bool SaveInbox
        {
            get
            {
                return saveInbox;
            }
            set
            {
                this.saveInbox = value;
            }
        }

        /// <summary>
        /// Only 21 changes behavior in this class, adding AC entries in BinSamplerConfiguration.
        /// </summary>
        public virtual int? Cable
        {
            get
            {
                return cable;
            }
            set
            {
                this.cable = value;
            }
        }

        public virtual int? ShuntMilliVoltage
        {
            get
            {
                return shuntMilliVoltage;
            }
            set
            {
                shuntMilliVoltage = value;
            }
        }

        public virtual int? ShuntMilliAmpere
        {
            get
            {
                return shuntMilliAmpere;
            }
            set
            {
                shuntMilliAmpere = value;
            }
        }

        public virtual int? Shunt2MilliVoltage
        {
            get
            {
                return shunt2MilliVoltage;
            }
            set
            {
                shunt2MilliVoltage = value;
            }
        }

        public virtual int? Shunt2MilliAmpere
        {
            get
            {
                return shunt2MilliAmpere;
            }
            set
            {
                shunt2MilliAmpere = value;
            }
        }

        public virtual int? Shunt3MilliVoltage
        {
            get
            {
                return shunt3MilliVoltage;
            }
            set
            {
                shunt3MilliVoltage = value;
            }
        }

        public virtual int? Shunt3MilliAmpere
        {
            get
            {
                return shunt3MilliAmpere;
            }
            set
            {
                shunt3MilliAmpere = value;
            }
        }


        public virtual DateTime FirmwareUpdate
        {
            get
            {
                return firmwareUpdate;
            }
            set
            {
                this.firmwareUpdate = value;
            }
        }



        public virtual string CreatorUsername
        {
            get
            {
                return creatorUsername;
            }
            set
            {
                this.creatorUsername = value;
            }
        }



        public virtual DateTime CreationDateTime
        {
            get
            {
                return creationDateTime;
            }
            set
            {
                this.creationDateTime = value;
            }
        }



        public virtual string LastModifierUsername
        {
            get
            {
                return lastModifierUsername;
            }
            set
            {
                this.lastModifierUsername = value;
            }
        }



        public virtual DateTime LastModifiedDateTime
        {
            get
            {
                return lastModifiedDateTime;
            }
            set
            {
                this.lastModifiedDateTime = value;
            }
        }


        public virtual int? CommonActive
        {
            get
            {
                return commonActive;
            }
            set
            {
                this.commonActive = value;
            }
        }



        public virtual DateTime CommonRepeatDate
        {
            get
            {
                return commonRepeatDate;
            }
            set
            {
                this.commonRepeatDate = value;
            }
        }



        public virtual int? CommonRepeatRecurrence
        {
            get
            {
                return commonRepeatRecurrence;
            }
            set
            {
                this.commonRepeatRecurrence = value;
            }
        }



        public virtual int? CommonRepeatInterval
        {
            get
            {
                return commonRepeatInterval;
            }
            set
            {
                this.commonRepeatInterval = value;
            }
        }



        public virtual int? CommonStartTime
        {
            get
            {
                return commonStartTime;
            }
            set
            {
                this.commonStartTime = value;
            }
        }



        public virtual int? CommonStopTime
        {
            get
            {
                return commonStopTime;
            }
            set
            {
                this.commonStopTime = value;
            }
        }

        public virtual DateTime CommonLastRequest
        {
            get
            {
                return commonLastRequest;
            }
            set
            {
                this.commonLastRequest = value;
            }
        }

        public virtual DateTime LastImportDateTime
        {
            get
            {
                return lastImportDateTime;
            }
            set
            {
                lastImportDateTime = value;
            }
        }

        public virtual int? IntensiveActive
        {
            get
            {
                return intensiveActive;
            }
            set
            {
                this.intensiveActive = value;
            }
        }

        public virtual DateTime IntensiveLastRequest
        {
            get
            {
                return intensiveLastRequest;
            }
            set
            {
                this.intensiveLastRequest = value;
            }
        }

        /// <summary>
        /// Before formatting, null schedule fields are replaced with 0 in the object itself, so
        /// reading this property changes what the getters return afterward. With active 1 and
        /// recurrence 0 the text is ACTIVATED, FROM, the formatted repeat date, NO REPEAT, then
        /// DOWNLOAD with start and stop formatted as minutes in parentheses; a nonzero recurrence
        /// prints REPEAT EVERY with the interval and the recurrence text instead.
        /// </summary>
        public virtual string CommonAsString
        {
            get
            {
                if (!commonActive.HasValue)
                {
                    commonActive = 0;
                }

                if (!commonRepeatInterval.HasValue)
                {
                    commonRepeatInterval = 0;
                }

                if (!commonRepeatRecurrence.HasValue)
                {
                    commonRepeatRecurrence = 0;
                }

                if (!commonStartTime.HasValue)
                {
                    commonStartTime = 0;
                }

                if (!commonStopTime.HasValue)
                {
                    commonStopTime = 0;
                }


                StringBuilder sb = new StringBuilder();

                // Any value other than 1, including a 0 filled in above, prints DISACTIVATED.
                sb.Append(commonActive == 1 ? "ACTIVATED" : "DISACTIVATED");
                sb.Append(", ");


                sb.Append("FROM ").Append(DateUtility.formatDate(commonRepeatDate)).Append(" ");
                if (commonRepeatRecurrence == 0)
                {
                    sb.Append("NO REPEAT");
                }
                else
                {
                    sb.Append("REPEAT EVERY ");
                    sb.Append(commonRepeatInterval);
                    sb.Append(" ").Append(RecurrentDate.getRecurrenceText(commonRepeatRecurrence));
                }

                sb.Append(", DOWNLOAD (");
                // The zero defaults filled in above keep these .Value reads from throwing on an
                // unset time.
                sb.Append(DateUtility.formatMinutes(commonStartTime.Value));
                sb.Append(", ");
                sb.Append(DateUtility.formatMinutes(commonStopTime.Value));


                sb.Append(")");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Uses the same format and the same in-place null-to-0 filling as CommonAsString, applied
        /// to the intensive schedule fields.
        /// </summary>
        public virtual string IntensiveAsString
        {
            get
            {
                if (!intensiveActive.HasValue)
                {
                    intensiveActive = 0;
                }

                if (!intensiveRepeatInterval.HasValue)
                {
                    intensiveRepeatInterval = 0;
                }

                if (!intensiveRepeatRecurrence.HasValue)
                {
                    intensiveRepeatRecurrence = 0;
                }

                if (!intensiveStartTime.HasValue)
                {
                    intensiveStartTime = 0;
                }

                if (!intensiveStopTime.HasValue)
                {
                    intensiveStopTime = 0;
                }


                StringBuilder sb = new StringBuilder();

                sb.Append(intensiveActive == 1 ? "ACTIVATED" : "DISACTIVATED");
                sb.Append(", ");


                sb.Append("FROM ").Append(DateUtility.formatDate(intensiveRepeatDate)).Append(" ");
                if (intensiveRepeatRecurrence == 0)
                {
                    sb.Append("NO REPEAT");
                }
                else
                {
                    sb.Append("REPEAT EVERY ");
                    sb.Append(intensiveRepeatInterval);
                    sb.Append(" ").Append(RecurrentDate.getRecurrenceText(intensiveRepeatRecurrence));
                }

                sb.Append(", DOWNLOAD (");
                sb.Append(DateUtility.formatMinutes(intensiveStartTime.Value));
                sb.Append(", ");
                sb.Append(DateUtility.formatMinutes(intensiveStopTime.Value));


                sb.Append(")");

                return sb.ToString();
            }
        }


        /// <summary>
        /// Smallest positive PointID across all samplers, or null when there is none; MainPointID
        /// instead depends on enumeration order.
        /// </summary>
        public virtual int? FirstPointID
        {
            get
            {
                SortedSet<int?> ls = ListPointID;
                if (ls.Count == 0)
                    return default(int?);
                return ls.Min;
            }
        }


        public virtual DateTime CommonStartRequest
        {
            get
            {
                return commonStartRequest;
            }
            set
            {
                commonStartRequest = value;
            }
        }


        public virtual DateTime CommonStopRequest
        {
            get
            {
                return commonStopRequest;
            }
            set
            {
                commonStopRequest = value;
            }
        }

        public virtual DateTime IntensiveStartRequest
        {
            get
            {
                return intensiveStartRequest;
            }
            set
            {
                intensiveStartRequest = value;
            }
        }


        public virtual DateTime IntensiveStopRequest
        {
            get
            {
                return intensiveStopRequest;
            }
            set
            {
                intensiveStopRequest = value;
            }
        }

        public virtual DateTime IntensiveRepeatDate
        {
            get
            {
                return intensiveRepeatDate;
            }
            set
            {
                intensiveRepeatDate = value;
            }
        }


        public virtual int? IntensiveRepeatRecurrence
        {
            get
            {
                return intensiveRepeatRecurrence;
            }
            set
            {
                intensiveRepeatRecurrence = value;
            }
        }


        public virtual int? IntensiveRepeatInterval
        {
            get
            {
                return intensiveRepeatInterval;
            }
            set
            {
                intensiveRepeatInterval = value;
            }
        }



        public virtual int? IntensiveStartTime
        {
            get
            {
                return intensiveStartTime;
            }
            set
            {
                intensiveStartTime = value;
            }
        }

        public virtual int? IntensiveStopTime
        {
            get
            {
                return intensiveStopTime;
            }
            set
            {
                intensiveStopTime = value;
            }
        }


        public virtual bool IntensiveOnceRequest
        {
            get
            {
                return intensiveOnceRequest;
            }
            set
            {
                intensiveOnceRequest = value;
            }
        }

        public virtual int? DeviceClass
        {
            get
            {
                return deviceClass;
            }
            set
            {
                this.deviceClass = value;
            }
        }


        public virtual int? DeviceClassMask
        {
            get
            {
                return deviceClassMask;
            }
            set
            {
                this.deviceClassMask = value;
            }
        }


        public virtual int? DeviceCustomization
        {
            get
            {
                return deviceCustomization;
            }
            set
            {
                this.deviceCustomization = value;
            }
        }

        public virtual int? SlaveID
        {
            get
            {
                return slaveID;
            }
            set
            {
                this.slaveID = value;
            }
        }



        /// <summary>
        /// Plain flag: the constructor starts it false, and nothing else in this class reads it.
        /// </summary>
        public virtual bool DeviceIdentifierChanged
        {
            get
            {
                return deviceIdentifierChanged;
            }
            set
            {
                deviceIdentifierChanged = value;
            }
        }
        public virtual int? InstantOffType
        {
            get
            {
                return instantOffType;
            }
            set
            {
                instantOffType = value;
            }
        }

        public virtual int? ActivityStatus
        {
            get
            {
                return activityStatus;
            }
            set
            {
                activityStatus = value;
            }
        }

        /// <summary>
        /// Returns the stored list itself, which is null until it is set.
        /// </summary>
        public virtual IList<DeviceUninstallationPeriod> ListUninstallationPeriod
        {
            get
            {
                return this.listUninstallationPeriod;
            }
            set
            {
                this.listUninstallationPeriod = value;
            }
        }
        #endregion


        /// <summary>
        /// Fills the optional values by position: index 0 is the class mask, 1 the customization, 2
        /// the firmware version, and any further values are ignored. Example: newDeviceIdentity(5,
        /// 3, 12, 4) sets mask 12 and customization 4 and leaves firmware null. A null or empty
        /// array leaves all three null.
        /// </summary>
        public static DeviceItem newDeviceIdentity(int? deviceID, int? deviceClass, params int?[] classMaskCustFw)
        {
            DeviceItem di = new DeviceItem();
            di.DeviceID = deviceID;
            di.DeviceClass = deviceClass;
            if (classMaskCustFw != null && classMaskCustFw.Length > 0)
            {
                di.DeviceClassMask = classMaskCustFw[0];
                if (classMaskCustFw.Length > 1)
                {
                    di.DeviceCustomization = classMaskCustFw[1];
                }
                if (classMaskCustFw.Length > 2)
                {
                    di.FirmwareVersion = classMaskCustFw[2];//firmware version
                }
            }
            return di;
        }

        /// <summary>
        /// Copies the five identity fields from the BinBirth message onto a fresh item that
        /// otherwise has the constructor defaults; a null whois throws NullReferenceException.
        /// </summary>
        public static DeviceItem newDeviceIdentity(BinBirth whois)
        {
            return new DeviceItem()
            {
                DeviceID = whois.DeviceID
            ,DeviceClass = whois.DeviceClass
            ,DeviceClassMask = whois.DeviceClassMask
            ,DeviceCustomization = whois.DeviceCustomization
            ,FirmwareVersion = whois.FirmwareVersion
            };
        }        
    }
}
