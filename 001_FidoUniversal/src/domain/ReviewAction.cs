/*
 * Holds one review action as a SQLite row (user, times, integer masks, notes) plus in-memory
 * device state that is never stored: sampler containers per kind, a map of active analog samplers,
 * and downloaded measures. initializePressureData rebuilds the containers and clears the map.
 * Initialize and pushBinConfiguration call it, and the push and get methods dereference those
 * containers, so one of them must run first. onDeviceConfiguration stores the birth record, sizes
 * the digital container from it and hands the messages to a converter built around this action.
 * Each pushed analog sampler is filed by type and, unless it is an extra or corrector, updates the
 * active map and its shared-pin counterpart.
 */
using TorneLor.utility;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.utility;
using FidoUniversal.core.tools;
using FidoUniversal.domain.pressure;
using FidoUniversal.jalroza.domain;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FidoUniversal.domain
{
    [Table("tblReviewAction")]
    public class ReviewAction
    {
        public const int Sync = id.IFidoActionState.SENT;

        /// <summary>
        /// Nullable auto-increment key: it stays null for an action not yet stored, and Initialize
        /// sets it back to null.
        /// </summary>
        [AutoIncrement, PrimaryKey]
        public int? ReviewActionID { get; set; }
        public int? UserID { get; set; }
        [MaxLength(50)]
        public String Username { get; set; }
        [MaxLength(50)]
        public String Fullname { get; set; }
        public DateTime? StartReviewAction { get; set; }
        public DateTime? StopReviewAction { get; set; }
        public int? CauseAbortMask { get; set; }
        public int? OperationMask { get; set; }
        public int? SuccessDeviceSyncMask { get; set; }
        public int? FailureDeviceSyncMask { get; set; }
        public int? SuccessSynchronizationMask { get; set; }
        public int? FailureSynchronizationMask { get; set; }
        public int? ScopeIssueMask { get; set; }
        public int? ActionMode { get; set; }
        public int? ActionState { get; set; }
        [MaxLength(255)]
        public string CauseAbortNotes { get; set; }
        [MaxLength(255)]
        public string ScopeIssueNotes { get; set; }
        public int? AnomalyMask { get; set; }
        /// <summary>
        /// Every property from here down is marked Ignore, so SQLite never stores it; it lives only
        /// as long as this object.
        /// </summary>
        [Ignore]
        public ReviewInstallation ReviewInstallation { get; set; }
        [Ignore]
        public FidoDeviceConfiguration DeviceConfiguration { get; set; }
        [Ignore]
        public List<ReviewMeasure> listReviewMeasures { get; set; }
        [Ignore]
        public List<ReviewPhoto> listReviewPhoto { get; set; }
        [Ignore]
        public Installation CurrentInstallation { get; set; }
        [Ignore]
        public int MeasureDownloadStatus { get; set; }

        [Ignore]
        public IMap<int, ScheduleEvent> MapScheduleEvents { get; set; }
        [Ignore]
        public List<ScheduleEvent> ListScheduleToDownload { get; set; }
        [Ignore]
        public List<FidoMeasure> ListDownloadedMeasures { get; set; }
        [Ignore]
        public List<LongChartSeries> AvailableSeries { get; set; }
        [Ignore]
        public List<FidoMeasure> ListMeasuresToSync { get; set; }
        [Ignore]
        public Firmware FirmwareToUpdate { get; set; }
        [Ignore]
        public BinBirth Birth { get; set; }
        /// <summary>
        /// Cable length and binary state
        /// </summary>
        [Ignore]
        public PressureDevice PressureDevice { get; set; }
        [Ignore]
        public BinDeviceSmartMonitor PressureSmartMonitor { get; set; }
        /// <summary>
        /// We want to manage sensors of differents sampling modes.
        /// </summary>
        [Ignore]
        public PressureSamplerContainer<AnalogPressureSampler> Sensors { get; set; }
        [Ignore]
        public PressureSamplerContainer<AnalogPressureSampler> Transmitters { get; set; }
        [Ignore]
        public PressureSamplerContainer<AnalogPressureSampler> Temperatures { get; set; }
        [Ignore]
        public PressureSamplerContainer<DigitalPressureSampler> Digitals { get; set; }
        [Ignore]
        public PressureSamplerContainer<AnalogPressureSampler> Extras { get; set; }
        [Ignore]
        public PressureSamplerContainer<AnalogPressureSampler> Correctors { get; set; }
        [Ignore]
        public PressureSamplerContainer<AnalogPressureSampler> Golems { get; set; }
        /// <summary>
        /// Only used by master of the device : contains samplers currently monitored by the connected device
        /// Invalid samplers (channel duplicated) are not activated and then not kept the mapActiveSamplers.
        /// As transmitters, sensors and temperatures can be mixed on channel sharing, we have to use bit mask index rather than on sampler index.
        /// </summary>
        [Ignore]
        private IDictionary<int?, AnalogPressureSampler> mapActiveSamplers { get; set; }
        /// <summary>
        /// Samplers manually selected for edition. Type and ID are comparable and may be associated to other idx in a sampler container
        /// </summary>
        [Ignore]
        private IList<PressureSampler> temporaryEditedSamplers { get; set; }
        /// <summary>
        /// Type of Elrarex currently monitored : FemtoMETR/ElrarexFS/...
        /// </summary>
        [Ignore]
        private int pressureElrarexType { get; set; }


        /// <summary>
        /// Resets the action for a new review. It clears the key and names, stamps the start with
        /// local now, zeroes OperationMask, AnomalyMask, CauseAbortMask and ActionState, and
        /// rebuilds the pressure data. UserID, ActionMode, the sync masks and ScopeIssueMask are
        /// left untouched and keep their earlier values. Because ActionState becomes 0,
        /// IsActionStarted returns true straight away.
        /// </summary>
        public void Initialize()
        {
            ReviewActionID = null;
            Username = null;
            Fullname = null;
            StartReviewAction = DateTime.Now;
            StopReviewAction = null;
            OperationMask = 0;
            AnomalyMask = 0;
            CauseAbortMask = 0;
            ActionState = 0;
            MapScheduleEvents = new SortedMap<int, ScheduleEvent>();
            // With eight digitals and eight counters, no digital gets CounterConfigurable set to
            // false, since none has an ID above 8.
            initializePressureData(8, 8);
        }

        /// <summary>
        /// Builds a new list on each read from every analog container's ActiveSamplers, in the
        /// order sensors, transmitters, temperatures, extras, correctors, golems. Null containers
        /// are skipped, so the list is empty before any initialization. It reads the containers,
        /// not mapActiveSamplers, so extras and correctors appear here too.
        /// </summary>
        public List<AnalogPressureSampler> getAllActiveAnalogSamplers
        {
            get
            {
                List<AnalogPressureSampler> list = new List<AnalogPressureSampler>();
                if (Sensors != null) list.AddRange(Sensors.ActiveSamplers);
                if (Transmitters != null) list.AddRange(Transmitters.ActiveSamplers);
                if (Temperatures != null) list.AddRange(Temperatures.ActiveSamplers);
                if (Extras != null) list.AddRange(Extras.ActiveSamplers);
                if (Correctors != null) list.AddRange(Correctors.ActiveSamplers);
                if (Golems != null) list.AddRange(Golems.ActiveSamplers);
                return list;
            }
        }

        public List<DigitalPressureSampler> getAllActiveDigitalSamplers
        {
            get
            {
                List<DigitalPressureSampler> list = new List<DigitalPressureSampler>();
                if (Digitals != null) list.AddRange(Digitals.ActiveSamplers);
                return list;
            }
        }

        /// <summary>
        /// Factory for a blank analog sampler. The result is not added to any container or to the
        /// active map.
        /// </summary>
        public virtual AnalogPressureSampler createEmptyAnalogSampler(int? samplerID, int type, bool active)
        {
            return new AnalogPressureSampler { PressureSamplerID = samplerID, Type = type, SamplerActive = active };
        }

        public virtual DigitalPressureSampler createEmptyDigitalSampler(int? samplerID, int type, bool active)
        {
            return new DigitalPressureSampler { PressureSamplerID = samplerID, Type = type, SamplerActive = active };
        }

        /// <summary>
        /// Wraps the sampler in a one-element list, so the result is always true; even a null
        /// sampler is passed on to Digitals.pushSampler.
        /// </summary>
        public bool pushDigitalSampler(DigitalPressureSampler sampler)
        {
            return pushListDigitalSamplers(new List<DigitalPressureSampler> { sampler });
        }

        /// <summary>
        /// Goes through the batch path, so a single sampler gets the same active-map and
        /// pin-conflict handling as a list.
        /// </summary>
        public bool pushAnalogSampler(AnalogPressureSampler sampler)
        {
            return pushListAnalogSamplers(new List<AnalogPressureSampler> { sampler });
        }

        /// <summary>
        /// Returns false without touching Digitals for a null or empty list. Otherwise it pushes
        /// each sampler in order and returns true; Digitals must already exist or the push throws
        /// NullReferenceException.
        /// </summary>
        public bool pushListDigitalSamplers(ICollection<DigitalPressureSampler> list)
        {
            if (list == null || list.Count == 0)
            {
                return false;
            }
            foreach(DigitalPressureSampler sampler in list)
            {
                Digitals.pushSampler(sampler);
            }
            return true;
        }

        public virtual DigitalPressureSampler getDigitalSampler(int samplerID)
        {
            return Digitals.getSampler(samplerID);
        }

        /// <summary>
        /// Maps an analog type code to its container and looks the ID up there: 4 sensors, 3
        /// temperatures, 5 transmitters, 6 extras, 13 correctors, 14 golems. Codes 10, 11 and 12
        /// are filed into containers by pushListAnalogSamplers but are not mapped here, so they and
        /// any other code return null.
        /// </summary>
        public virtual AnalogPressureSampler getAnalogSampler(int type, int sampler)
        {
            AnalogPressureSampler aux = null;
            switch (type)
            {
                case 4:
                    aux = Sensors.getSampler(sampler);
                    break;
                case 3:
                    aux = Temperatures.getSampler(sampler);
                    break;
                case 5:
                    aux = Transmitters.getSampler(sampler);
                    break;
                case 6:
                    aux = Extras.getSampler(sampler);
                    break;
                case 13:
                    aux = Correctors.getSampler(sampler);
                    break;
                case 14:
                    aux = Golems.getSampler(sampler);
                    break;
            }
            return aux;
        }

        /// <summary>
        /// The key is the channel mask built in pushListAnalogSamplers, not a sampler ID. A null or
        /// empty map and a missing key all give null.
        /// </summary>
        public virtual AnalogPressureSampler getActiveAnalogSampler(int? samplerMask)
        {
            AnalogPressureSampler sampler = null;
            if(mapActiveSamplers != null && mapActiveSamplers.Any() && mapActiveSamplers.ContainsKey(samplerMask))
            {
                mapActiveSamplers.TryGetValue(samplerMask, out sampler);
            }
            return sampler;
        }

        /// <summary>
        /// Insert a new sampler based on its type. Typically this is invoked when binary stream is received
        /// 
        /// No such control is done on samplers.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool pushListAnalogSamplers(ICollection<AnalogPressureSampler> list)
        {
            if (list == null || list.Count == 0)
            {
                return false;
            }
            foreach (AnalogPressureSampler sampler in list)
            {
                // The channel starts as the sampler ID. A sampler whose ID is null throws
                // InvalidOperationException here, so every pushed sampler needs an ID.
                int channel = sampler.PressureSamplerID ?? sampler.PressureSamplerID.Value;
                if(sampler.TypeTemperature)
                {
                    // Temperatures are shifted past the 6 sensor channels onto the transmitter
                    // numbering. Temperature 2 gives channel 8, the same channel as transmitter 8,
                    // which is pushed unshifted.
                    channel += 6;
                }
                // The channel's mask is the key into mapActiveSamplers, so samplers resolving to
                // the same channel compete for one entry.
                int maskSampler = GalviNia.utility.SamplerUtility.getMaskBySampler(channel);

                // The provided sampler is in conflict with those already supported
                if (!(sampler.TypeExtra||sampler.TypeCorrector) )
                {
                    // The entry is removed first and re-added only when the sampler is active. The
                    // last sampler pushed for a channel therefore decides the entry, and an
                    // inactive one leaves the channel empty even if another sampler was active
                    // there. Extras and correctors skip this block and never enter the map.
                    mapActiveSamplers.Remove(maskSampler);
                    if (sampler.SamplerActive)
                    {
                        mapActiveSamplers[maskSampler] = sampler;
                    }
                    // Runs for active and inactive samplers alike, so deactivating a sampler also
                    // lifts the Denied flag from its counterpart.
                    allowToActivateAnalogCompatibleSampler(sampler);
                }
                // Files by type: 4 and 10 go to sensors; 5, 11 and 12 to transmitters; 3 to
                // temperatures; 6 to extras; 13 to correctors; 14 to golems. Any other type lands
                // in no container, though it may already sit in the active map from the step
                // above.
                switch (sampler.Type)
                {
                    case 4:
                    case 10:
                        Sensors.pushSampler(sampler);
                        break;
                    case 5:
                    case 11:
                    case 12:
                        Transmitters.pushSampler(sampler);
                        break;
                    case 3:
                        Temperatures.pushSampler(sampler);
                        break;
                    case 6:
                        Extras.pushSampler(sampler);
                        break;
                    case 13:
                        Correctors.pushSampler(sampler);
                        break;
                    case 14:
                        Golems.pushSampler(sampler);
                        break;
                }
            }
            return true;
        }


        /// <summary>
        /// Replaces every container with a fresh one, dropping samplers pushed earlier, and empties
        /// the active map. The sizes are maxDigitals digitals, 6 sensors, 8 transmitters, 2
        /// temperatures, 4 extras, 6 correctors and 20 golems, each numbered from 1 and created
        /// inactive. PressureDevice is also replaced by a blank instance.
        /// </summary>
        public virtual void initializePressureData(int maxDigitals, int maxCounters)
        {
            PressureDevice = new FidoUniversal.domain.pressure.PressureDevice();
            Digitals = newDigitalSamplers(maxDigitals, maxCounters, 1, 2);
            Sensors = newAnalogSamplers(6, 4, 10);
            Transmitters = newAnalogSamplers(8, 5, 11, 12);
            Temperatures = newAnalogSamplers(2, 3);
            Extras = newAnalogSamplers(4, 6);
            Correctors = newAnalogSamplers(6, 13);
            Golems = newAnalogSamplers(20, 14);
            if (mapActiveSamplers == null)
            {
                mapActiveSamplers = new SortedDictionary<int?, AnalogPressureSampler>();
            }
            else
            {
                mapActiveSamplers.Clear();
            }
        }

        /// <summary>
        /// Creates count digital samplers with IDs 1 to count, all inactive and of the first listed
        /// type. Those above maxCounters get CounterConfigurable false: count 12 with maxCounters 1
        /// leaves only sampler 1 configurable. An empty types array gives an empty container.
        /// </summary>
        private PressureSamplerContainer<DigitalPressureSampler> newDigitalSamplers(int count, int maxCounters, params int[] types)
        {
            PressureSamplerContainer<DigitalPressureSampler> samplers = new PressureSamplerContainer<DigitalPressureSampler>();
            List<int> listTypes = (types as int[]).ToList();
            if(listTypes != null && listTypes.Count > 0)
            {
                int type = listTypes[0];
                for (int samplerID = 1; samplerID <= count; samplerID++)
                {
                    DigitalPressureSampler sampler = new DigitalPressureSampler { Active = 0, PressureSamplerID = samplerID, Type = type };
                    if (samplerID > maxCounters)
                    {
                        sampler.CounterConfigurable = false;
                    }
                    samplers.pushSampler(sampler);
                }
            }
            return samplers;
        }

        /// <summary>
        /// Same numbering as newDigitalSamplers but without the counter rule; every sampler gets
        /// the first listed type only.
        /// </summary>
        private PressureSamplerContainer<AnalogPressureSampler> newAnalogSamplers(int count, params int[] types)
        {
            PressureSamplerContainer<AnalogPressureSampler> samplers = new PressureSamplerContainer<AnalogPressureSampler>();
            List<int> listTypes = (types as int[]).ToList();
            if (listTypes != null && listTypes.Count > 0)
            {
                int type = listTypes[0];
                for (int samplerID = 1; samplerID <= count; samplerID++)
                {
                    AnalogPressureSampler sampler = new AnalogPressureSampler { Active = 0, PressureSamplerID = samplerID, Type = type };
                    samplers.pushSampler(sampler);
                }
            }
            return samplers;
        }

        /// <summary>
        /// True only when ActionState is exactly 0; null or any other value counts as not started.
        /// </summary>
        public bool IsActionStarted()
        {
            return ActionState != null && ActionState == 0;
        }

        /// <summary>
        /// Push all measures at once
        /// </summary>
        /// <param name="list"></param>
        public void PushDownloadedMeasures(IEnumerable<FidoMeasure> list)
        {
            // The list is created on the first push, and later calls append with no duplicate
            // check. A null argument makes AddRange throw ArgumentNullException.
            if (ListDownloadedMeasures == null)
            {
                ListDownloadedMeasures = new List<FidoMeasure>();
            }
            ListDownloadedMeasures.AddRange(list);
        }

        /// <summary>
        /// With no device held yet, the given instance itself is kept, so caller and action share
        /// one object. Otherwise only the sixteen server, credential, SIM and dynamic-activation
        /// fields are copied over, and every other field of the existing device is kept.
        /// </summary>
        public virtual void putPressureDevice(PressureDevice device)
        {
            if (PressureDevice == null)
            {
                PressureDevice = device;
                return;
            }
            PressureDevice.DeviceScadaID = device.DeviceScadaID;
            PressureDevice.ServerApn = device.ServerApn;
            PressureDevice.Username = device.Username;
            PressureDevice.Password = device.Password;
            PressureDevice.ServerAddress = device.ServerAddress;
            PressureDevice.PrivateExpirationTimeout = device.PrivateExpirationTimeout;
            PressureDevice.PrivateSimSelector = device.PrivateSimSelector;
            PressureDevice.PublicServerApn = device.PublicServerApn;
            PressureDevice.PublicUsername = device.PublicUsername;
            PressureDevice.PublicPassword = device.PublicPassword;
            PressureDevice.PublicServerAddress = device.PublicServerAddress;
            PressureDevice.PublicExpirationTimeout = device.PublicExpirationTimeout;
            PressureDevice.PublicSimSelector = device.PublicSimSelector;
            PressureDevice.ActivationDynamicModule = device.ActivationDynamicModule;
            PressureDevice.ActivationDynamicDelay = device.ActivationDynamicDelay;
            PressureDevice.SecondarySimState = device.SecondarySimState;
        }

        /// <summary>
        /// Sizes come from Birth. A birth accepted by isG2PExpander12Digital gives 12 digitals
        /// instead of 8, and a class accepted by isG4PDevice leaves only digital 1
        /// counter-configurable. With Birth null, the 8 and 8 defaults hold.
        /// </summary>
        public virtual void pushBinConfiguration(BinDeviceConfiguration binDeviceConfiguration, BinSamplerConfiguration binSamplerConfiguration, BinDeviceSmartMonitor binDeviceSmartMonitor, IList<BinCalibration> listCalibrations, Logger logger)
        {
            int maxDigitals = 8;
            if(Birth != null && GalviNia.message.mask.IDeviceClassMask.isG2PExpander12Digital(Birth.DeviceClass, Birth.DeviceClassMask))
            {
                maxDigitals = 12;
            }
            int maxCounters = 8;
            if(Birth != null && GalviNia.message.id.IDeviceClass.isG4PDevice(Birth.DeviceClass))
            {
                maxCounters = 1;
            }
            // The reset runs before the converter, so the messages fill fresh containers and an
            // empty active map instead of adding to earlier samplers.
            initializePressureData(maxDigitals, maxCounters);
            // The converter gets this action and the messages in a fixed order: birth, device
            // configuration, sampler configuration, smart monitor, then calibrations.
            BinHeaderFidoDomainConverter converter = new BinHeaderFidoDomainConverter(this, logger);
            converter.pushBinBirth(Birth);
            converter.pushBinDeviceConfiguration(binDeviceConfiguration);
            converter.pushBinSamplerConfiguration(binSamplerConfiguration);
            converter.pushBinDeviceSmartMonitor(binDeviceSmartMonitor);
            converter.pushListCalibrations(listCalibrations);
        }

        /// <summary>
        /// Does nothing when binBirth is null, keeping the earlier Birth and samplers. Birth is
        /// stored first because pushBinConfiguration reads it for sizing and passes it to the
        /// converter.
        /// </summary>
        public void onDeviceConfiguration(BinBirth binBirth, BinDeviceConfiguration binDeviceConfiguration, BinSamplerConfiguration binSamplerConfiguration, BinDeviceSmartMonitor binDeviceSmartMonitor, IList<BinCalibration> listCalibrations, bool export, Logger logger)
        {
            if (binBirth != null)
            {
                Birth = binBirth;

                pushBinConfiguration(binDeviceConfiguration, binSamplerConfiguration, binDeviceSmartMonitor, listCalibrations, logger);
            }
        }

        /// <summary>
        /// Runs the smart-monitor message alone, without calling initializePressureData, so the
        /// containers already built are kept.
        /// </summary>
        public void onDevicePressureMonitor(BinDeviceSmartMonitor binDeviceSmartMonitor, Logger logger)
        {
            BinHeaderFidoDomainConverter converter = new BinHeaderFidoDomainConverter(this, logger);
            converter.pushBinDeviceSmartMonitor(binDeviceSmartMonitor);
        }


        /// <summary>
        /// Called externally on Sampler Params
        /// </summary>
        /// <param name="sampler"></param>
        public virtual void allowToActivateAnalogCompatibleSampler(AnalogPressureSampler sampler)
        {
            int channel = sampler.PressureSamplerID ?? sampler.PressureSamplerID.Value;
            // Disable all temporiary sensor / transmitter samplers that have the same pin 
            AnalogPressureSampler otherSampler = null;
            // Finds the sampler on the same pin. A sensor (4) pairs with the transmitter of its
            // channel, and a temperature (3) with the transmitter at channel + 6. A transmitter
            // (5) pairs with the sensor of its channel, or, when that lookup gives null, with the
            // temperature at channel - 6 (channel 7 looks up temperature 1). A sensor or
            // transmitter counterpart accepted by isPolaritySampler is dropped, and then no
            // temperature is tried. Other types change nothing.
            switch (sampler.Type)
            {
                case 4:
                    otherSampler = this.Transmitters.getSampler(channel);
                    if(otherSampler != null && domain.id.IPressureSamplerTypeID.isPolaritySampler(otherSampler.Type))
                    {
                        otherSampler = null;
                    }
                    break;
                case 3:
                    otherSampler = this.Transmitters.getSampler(channel + 6);
                    if (otherSampler != null && domain.id.IPressureSamplerTypeID.isPolaritySampler(otherSampler.Type))
                    {
                        otherSampler = null;
                    }
                    break;
                case 5:
                    otherSampler = this.Sensors.getSampler(channel);
                    if (otherSampler == null)
                    {
                        otherSampler = this.Temperatures.getSampler(channel - 6);
                    }
                    else if (domain.id.IPressureSamplerTypeID.isPolaritySampler(otherSampler.Type))
                    {
                        otherSampler = null;
                    }
                    break;
            }
            // The counterpart's Denied mirrors this sampler's SamplerActive: activating one side
            // denies the other, and deactivating it lifts the denial.
            if (otherSampler != null)
            {
                otherSampler.Denied = sampler.SamplerActive;
            }
        }
    }
}
