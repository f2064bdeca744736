/*
 * Adds device-specific behaviour on top of the base device communication. It rewrites the
 * frequency-mode bits before a configuration upload, reads and writes measure-calendar events, and
 * turns samplers on and off around actions and firmware updates. Calendar reads run under
 * MUTEX_MESSAGE and page through the device by a next-event index until a block fails or the index
 * comes back as 0xFFFF. onActionStart arms checkSamplersEnabled, and the next onDeviceMonitor call
 * consumes it, enabling samplers if the monitor lists none. onActionEnd disables samplers again on
 * a background task. Before a firmware update the measure memory is erased and samplers are
 * force-disabled, and a failure in either step stops the update.
 */
using TorneLor.utility;
using FidoUniversal.domain;
using FidoUniversal.domain.Filters;
using FidoUniversal.utility;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FidoUniversal.core.device
{
    public class OperatorDeviceCommunication : DeviceCommunication
    {
        //controllare se sto già abilitando sampler o ancora non sono stati richiesti per primi.
        private bool checkSamplersEnabled;

        public OperatorDeviceCommunication(CoreContext context) : base(context)
        {
            // Starts false, so monitor updates that arrive before any action never trigger sampler
            // enabling.
            checkSamplersEnabled = false;
        }

        /// <summary>
        /// we force IOFF to be N.C. 
        /// mask have iOFF
        /// </summary>
        public override bool putDeviceConfiguration(FidoDeviceConfiguration parameters, ReviewInstallation installation, DeviceProgressDelegate onProgress)
        {
            // A null cable code counts as 0. When the check passes, both override bits are set on
            // the caller's own parameters object, so the caller also sees the changed
            // FrequencyMode after the upload.
            if (ICable.hasIOffPbt(parameters.Cable ?? 0))
            {
                logger.debug("OVERRIDING CICLIC TO BE NORMALLY CLOSED");
                // A missing frequency mode starts from 0, so in that case only the two override
                // bits end up set.
                int iFrequencyModeCode = parameters.FrequencyMode ?? 0;
                iFrequencyModeCode = BitMaskUtility.setBitSet(iFrequencyModeCode, IFrequencyMask.CYCLIC_SWITCH_NORMAL_STATE_OVERRIDDEN, true);
                iFrequencyModeCode = BitMaskUtility.setBitSet(iFrequencyModeCode, IFrequencyMask.CYCLIC_SWITCH_NORMAL_STATE_OVERRIDE_NORMALLY_CLOSED, true);

                parameters.FrequencyMode = iFrequencyModeCode;
            }

            // Reached for every cable, whether or not the frequency mode was altered.
            return base.putDeviceConfiguration(parameters, installation, onProgress);
        }

        public override List<ScheduleEvent> requestListMeasureSchedules(bool includeConfirmed)
        {
            List<BinMeasureCalendarEvent> listAllMeasureCalendarEvents = new List<BinMeasureCalendarEvent>();
            lock (MUTEX_MESSAGE)
            {
                // Passing 0 makes requestCalendarEvents leave the request's State field unset.
                int state = 0; //IGNORED STATE

                IList<BinMeasureCalendarEvent> subList = requestCalendarEvents(state);
                if (subList == null)
                    return null; //error retrieving schradules

                listAllMeasureCalendarEvents.AddRange(subList); //non confirmed events

                // The confirmed-state query runs inside the same lock as the first query, so no
                // other guarded message can fall between the two reads.
                if (includeConfirmed)
                {
                    state = BinMeasureCalendarEvent.STATE_CONFIRMED;
                    subList = requestCalendarEvents(state);
                    if (subList == null)
                        return null; //error retrieving schradules

                    listAllMeasureCalendarEvents.AddRange(subList); //confirmed events
                }
            }


            // Conversion runs outside the lock, after all raw events from both queries have been
            // gathered.
            var filterSchedule = new FilterSchedule();
            return listAllMeasureCalendarEvents.toListFidoScheduleEvents(filterSchedule, GetCurrentDevice(), logger);
        }

        /// <summary>
        /// Each calendar event of the schedule goes out in its own MODIFIER_SCHEDULE request, and
        /// the loop stops at the first failure. success stays false when the event list is null or
        /// empty, so an empty schedule reports failure. Events already sent before a failure stay
        /// on the device.
        /// </summary>
        public override bool putScheduleMeasure(ScheduleEvent fidoEvent)
        {
            bool success = false;
            lock (MUTEX_MESSAGE)
            {
                IList<BinMeasureCalendarEvent> setBinMeasureCalendarEvents = fidoEvent.getBinMeasureCalendarEvent();

                logger.info("PUT {0} SCHEDULE MESSAGE", setBinMeasureCalendarEvents != null ? setBinMeasureCalendarEvents.Count : 0);

                if (setBinMeasureCalendarEvents != null)
                {
                    foreach (var setBinMeasureCalendarEvent in setBinMeasureCalendarEvents)
                    {
                        var setBinMeasureCalendar = new BinMeasureCalendar();
                        setBinMeasureCalendar.Event = setBinMeasureCalendarEvent;
                        success = putBinRequest<BinMeasureCalendar>(IModifier.MODIFIER_SCHEDULE, setBinMeasureCalendar, DEVICE_TIMEOUT, "MEASURE-CALENDAR", false) != null;

                        if (!success)
                            break; //error
                    }
                }
            }
            return success;
        }


        public override bool confirmSchedule(int pageType, int eventIndex)
        {
            // The message carries only the index and STATE_CONFIRMED. pageType picks the log label
            // and nothing in the request.
            var event1 = new BinMeasureCalendarEvent();
            event1.State = BinMeasureCalendarEvent.STATE_CONFIRMED;
            event1.Index = eventIndex;

            var setMeasure = new BinMeasureCalendar();
            setMeasure.Event = event1;

            string typeText = "COMMON";
            if (pageType == IPageType.PAGE_TYPE_INTENSIVE)
            {
                typeText = "INTENSIVE";
            }

            logger.debug("CONFIRMING {0} SCHEDULE WITH INDEX {1}", typeText, eventIndex);
            return putBinRequest<BinMeasureCalendar>(IModifier.MODIFIER_SET, setMeasure, DEVICE_TIMEOUT, "MEASURE-CALENDAR", false) != null;
        }

        public override bool isEraseMemoryNeededOnFirmware()
        {
            // Returns true for this device type whatever the device or firmware.
            return true;
        }

        public override void populateSamplerMonitor(SamplerMonitor sampler)
        {
            // A missing average leaves measureValidID untouched, as does any unit that fails the
            // DC check.
            if (!sampler.measureAvg.HasValue)
                return; //no data read

            if (IMeasureUnit.isDdpDcUnit(sampler.measureUnit ?? 0))
            {
                // The comparison is strict. For example, an average of -0.90 gives 1, while -0.85
                // itself or -0.50 gives 0.
                if (sampler.measureAvg.Value < -0.85)
                {
                    sampler.measureValidID = 1;
                }
                else
                {
                    sampler.measureValidID = 0;
                }
            }
        }

        /// <summary>
        /// This method retrieve all schedules that are queued or running on the device.
        /// </summary>
        /// <returns></returns>
        private List<BinMeasureCalendarEvent> requestCalendarEvents(int state)
        {
            var listAllMeasureCalendarEvents = new List<BinMeasureCalendarEvent>();

            // Page type 0, measure type 0 and the full sampler mask form the key, which is reused
            // unchanged for every page of the query.
            var binMessage = new GalviNia.message.bin.BinMeasureKey();
            binMessage.PageType = 0;
            binMessage.MeasureType = 0;
            binMessage.SamplerMask = ISampler.SAMPLER_FULLMASK;

            var binCalendarEvent = new BinMeasureCalendarEvent();
            // Only a positive state is written, so the first query in requestListMeasureSchedules
            // sends the event without a State.
            if (state > 0) //0 IGNORES state field
            {
                binCalendarEvent.State = state; //confirmed event
            }
            binCalendarEvent.Key = binMessage;

            var binMeasureCalendar = new BinMeasureCalendar();
            binMeasureCalendar.blow();
            // Event and NextEventIndex are assigned after blow(), so these values replace whatever
            // blow() set for them.
            binMeasureCalendar.Event = binCalendarEvent;
            binMeasureCalendar.NextEventIndex = 0xFFFF; //this means ignore the event when requesting


            int? nextEventIndex = null;
            // Each pass requests one block, appends its events and feeds the returned index into
            // the next request. The loop ends when a block yields null or the index is 0xFFFF; for
            // example, replies with indices 12, 27 and then 0xFFFF make three requests. A failed
            // block just ends the loop, so the events gathered so far are returned and the result
            // is never null.
            do
            {
                nextEventIndex = requestCalendarEventsBlock(binMeasureCalendar, listAllMeasureCalendarEvents);


                binMeasureCalendar.NextEventIndex = nextEventIndex;
            } while (nextEventIndex != null && binMeasureCalendar.NextEventIndex != 0xFFFF);

            return listAllMeasureCalendarEvents;
        }

        /// <summary>
        /// This method retrieve all schedules that are queued or running on the device.
        /// </summary>
        /// <returns></returns>
        private int? requestCalendarEventsBlock(BinMeasureCalendar request, List<BinMeasureCalendarEvent> listResult)
        {
            // Null comes back when the request fails or the reply has no calendar content, and the
            // caller stops paging on it. A reply without an event list still passes on its
            // NextEventIndex.
            int? nextEventIndex = null;

            BinHeader binResult = putBinRequest<BinMeasureCalendar>(IModifier.MODIFIER_GET, request, DEVICE_TIMEOUT, "MEASURE-CALENDAR", false);
            if (binResult != null)
            {
                var binMeasureCalendar = binResult.getContent<BinMeasureCalendar>();
                if (binMeasureCalendar != null)
                {
                    IList<BinMeasureCalendarEvent> calendarEvents = binMeasureCalendar.ListEvents;
                    if (calendarEvents != null)
                    {
                        listResult.AddRange(calendarEvents);
                    }

                    nextEventIndex = binMeasureCalendar.NextEventIndex;
                }
            }
            return nextEventIndex;
        }


        public bool putEraseMemorySchedules()
        {
            logger.info("ERASING DEFINITIVELY MEASURE-MEMORY!");

            // The DELETE carries a calendar message with no event. Any reply counts as success,
            // and ResponseSuccess is not checked here, unlike in the sampler requests.
            var binMeasureCalendar = new BinMeasureCalendar();
            binMeasureCalendar.Event = null;
            return putBinRequest<BinMeasureCalendar>(IModifier.MODIFIER_DELETE, binMeasureCalendar, DEVICE_TIMEOUT, "ERASE-MEMORY-MEASURES", false) != null;
        }


        private bool enableSamplers()
        {
            // One SET message activates each inactive sampler that has a positive FullScale or
            // Limit. Active samplers, and samplers with neither value, are left out of it. Without
            // any configuration the method returns false before sending. If no sampler qualifies,
            // an empty message is still sent.
            IMap<int?, SamplerConfiguration> mapSamplerConfiguration = GetMapSamplerConfiguration();
            if (mapSamplerConfiguration == null || mapSamplerConfiguration.Count == 0)
                return false;


            // Devices that pass the version check keep their existing flags and only gain ACTIVE.
            // All other devices get a new flag word.
            bool g2OSamplerFlagmaskCapable = birth != null && IDeviceVersion.isG2OSamplerFlagmaskCapable(birth);


            var setSamplerConfiguration = new BinSamplerConfiguration();
            foreach (var item in mapSamplerConfiguration)
            {

                SamplerConfiguration oldSamplerConfiguration = item.Value;
                int? sampler = item.Key;

                int oldSamplerFlags = oldSamplerConfiguration.Flags ?? 0;
                bool samplerActive = ISamplerFlagMask.isSamplerActive(oldSamplerFlags);
                if (!samplerActive &&
                    (
                (oldSamplerConfiguration.FullScale != null && oldSamplerConfiguration.FullScale > 0) ||
                (oldSamplerConfiguration.Limit != null && oldSamplerConfiguration.Limit > 0)
                )
                        )
                {

                    int flags = oldSamplerFlags;
                    if (g2OSamplerFlagmaskCapable)
                    {
                        flags = BitMaskUtility.setBitSet(ISamplerFlagMask.ACTIVE, flags, true);
                    }
                    else
                    {
                        // Every previous bit is dropped here: the flags become ACTIVE alone, plus
                        // CONTINUOUS_IOFF when the unit passes isCouponOffUnit.
                        flags = ISamplerFlagMask.ACTIVE;

                        //READ BORDERS
                        if (IMeasureUnit.isCouponOffUnit(oldSamplerConfiguration.MeasureUnit ?? 0))
                        {
                            flags = BitMaskUtility.setBitSet(ISamplerFlagMask.CONTINUOUS_IOFF, flags, true);
                        }
                    }


                    // The intensive flags are derived from the new flags and are only sent to
                    // devices that fail the version check. For those devices, continuous on/off
                    // yields ACTIVE plus CONTACT_SERVER_ON_TEMRINATE, and anything else yields 0.
                    int intensiveFlags = 0;
                    if (ISamplerFlagMask.isSamplerOnOffContinuos(flags))
                    {
                        intensiveFlags = BitMaskUtility.setBitSet(ISamplerIntensiveFlagMask.ACTIVE,
                                intensiveFlags, true);
                        intensiveFlags = BitMaskUtility.setBitSet(
                                ISamplerIntensiveFlagMask.CONTACT_SERVER_ON_TEMRINATE, intensiveFlags,
                                true);
                    }
                    var samplerConfiguration = new SamplerConfiguration();
                    //Keep measure unit as is.
                    samplerConfiguration.Flags = flags;
                    if (!g2OSamplerFlagmaskCapable)
                    {
                        samplerConfiguration.IntensiveFlags = intensiveFlags;
                    }

                    setSamplerConfiguration.pushSampler(sampler, samplerConfiguration);
                }
            }

            var result = putBinRequest<BinSamplerConfiguration>(IModifier.MODIFIER_SET, setSamplerConfiguration, DEVICE_TIMEOUT, "ENABLE-SAMPLER-CONFIGURATION", false);

            // Success needs both a reply and ResponseSuccess on it.
            return result != null && result.ResponseSuccess;
        }


        private bool hasContinuosIOffActivated(IDictionary<int?, SamplerConfiguration> mapSamplers)
        {
            bool hasContinuosIOff = false;

            // Returns true at the first non-null configuration that has the CONTINUOUS_IOFF bits
            // set. Null entries, and flags that are missing and read as 0, count as not set.
            foreach (var item in mapSamplers.Values)
            {
                if (item != null)
                {
                    if (BitMaskUtility.areBitsSet(ISamplerFlagMask.CONTINUOUS_IOFF, item.Flags ?? 0))
                    {
                        hasContinuosIOff = true;
                        break;
                    }
                }
            }

            return hasContinuosIOff;
        }

        private bool disableSamplers(bool forceDisable)
        {
            //disable all samplers from current device
            var setSamplerConfiguration = new BinSamplerConfiguration();
            bool error = false;

            // forceDisable only bypasses the continuous IOFF guard. The guard itself applies only
            // when the configuration was read and the device fails the version check.
            bool g2OSamplerFlagmaskCapable = birth != null && IDeviceVersion.isG2OSamplerFlagmaskCapable(birth);

            IDictionary<int?, SamplerConfiguration> mapSamplers = GetMapSamplerConfiguration();
            if (mapSamplers == null || mapSamplers.Count == 0)
            {
                logger.error("CANNOT RETRIEVE CONFIGURATION. SAMPLERS WILL BE ALL DISABLED");
                // An unreadable configuration sends the code to the fallback branch, which clears
                // the eight legacy samplers whatever the device version.
                error = true; //try with all samplers
            }


            if (!error && !g2OSamplerFlagmaskCapable && !forceDisable && hasContinuosIOffActivated(mapSamplers))
            {
                logger.error("CONTINUOS IOFF ENABLED!!! CANNOT DISABLE SAMPLERS!!!!!");
                logger.error("CONTINUOS IOFF ENABLED!!! CANNOT DISABLE SAMPLERS!!!!!");
                logger.error("CONTINUOS IOFF ENABLED!!! CANNOT DISABLE SAMPLERS!!!!!");
                return false;
            }

            // For version-check devices, each known sampler keeps its other flag bits with only
            // ACTIVE cleared, null flags become 0, and ResampleFlags is set to 0.
            if (!error && g2OSamplerFlagmaskCapable)
            {
                foreach (var item in mapSamplers)
                {
                    SamplerConfiguration samplerConfiguration = item.Value;
                    int? sampler = item.Key;

                    int? samplerFlags = samplerConfiguration.Flags;
                    if (samplerFlags != null)
                        samplerFlags = BitMaskUtility.setBitSet(ISamplerFlagMask.ACTIVE, samplerFlags.Value, false);
                    else
                        samplerFlags = 0;

                    var newSamplerConfiguration = new SamplerConfiguration();
                    newSamplerConfiguration.Flags = samplerFlags;

                    newSamplerConfiguration.ResampleFlags = 0;

                    setSamplerConfiguration.pushSampler(sampler, newSamplerConfiguration);
                }
            }
            else
            {
                //disable all 8 samplers to operator
                foreach (var sampler in ISamplerID.OLD_8_SAMPLERS)
                {
                    // Each legacy sampler id is turned into its mask key, which is the key
                    // pushSampler expects. Flags, ResampleFlags and IntensiveFlags are all zeroed.
                    int? samplerKey = SamplerUtility.getMaskBySampler(sampler);

                    var samplerConfiguration = new SamplerConfiguration();
                    samplerConfiguration.Flags = 0;
                    samplerConfiguration.ResampleFlags = 0;

                    samplerConfiguration.IntensiveFlags = 0;

                    setSamplerConfiguration.pushSampler(samplerKey, samplerConfiguration);
                }
            }

            BinHeader result = putBinRequest<BinSamplerConfiguration>(IModifier.MODIFIER_SET, setSamplerConfiguration, DEVICE_TIMEOUT, "DISABLE-SAMPLER-CONFIGURATION", false);

            return result != null && result.ResponseSuccess;
        }

        public override void onActionStart()
        {
            base.onActionStart();
            // The flag is armed after the base handler has run.
            checkSamplersEnabled = true;
        }

        public override void onActionEnd()
        {
            base.onActionEnd();
            // Disabling runs on a background task, so onActionEnd returns before the request
            // finishes and its result is not observed. Passing false keeps the continuous IOFF
            // guard in force.
            Task.Run(() =>
            {
                disableSamplers(false);
            });
        }

        protected internal override void onDeviceMonitor(BinDeviceSmartMonitor message, DeviceMonitor monitor)
        {
            base.onDeviceMonitor(message, monitor);


            if (checkSamplersEnabled)
            {
                // The flag is cleared before enabling, so a failed enable is not retried on later
                // monitor updates.
                checkSamplersEnabled = false;

                // A null or empty sampler list is treated as no active samplers.
                if (!(monitor.listSamplers != null && monitor.listSamplers.Count > 0))
                {
                    //no samplers actives here
                    logger.info("DETECTED NO SAMPLERS ACTIVE! ENABLING SAMPLERS..");
                    enableSamplers();
                }
            }
        }

        public override bool updateFirmware(Firmware firmwareItem, FirmwareUpdateDeviceListener.FirmwareUpdateProgressDelegate onProgress, System.Threading.CancellationToken cancellationToken)
        {
            logger.info("ERASING MEMORY AND DISABLING SAMPLERS BEFORE FIRMWARE UPDATE");

            // The erase runs first, then the forced disable, and the base update runs only if both
            // succeed. A failed disable still leaves the memory erased.
            if (!putEraseMemorySchedules())
            {
                logger.error("ERRORS WHILE DELETING MEMORY");
                return false;
            }
            if (!disableSamplers(true))
            {
                logger.error("ERRORS WHILE DISABLING SAMPLERS");
                return false;
            }

            return base.updateFirmware(firmwareItem, onProgress, cancellationToken);
        }
    }
}
