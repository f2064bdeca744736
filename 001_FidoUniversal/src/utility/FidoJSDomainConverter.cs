/*
 * Maps Fido domain objects (installations, device and sampler configurations, review actions,
 * schedule events, measures, domains and pressure devices) into the Simple*, JS*, summary and
 * monitor objects, and parses on/off settings, domains and schedules back the other way. Most
 * methods create a new target object and copy fields across. Empty nullable numbers are replaced
 * with fixed defaults, and operation or state bit masks become booleans or codes through
 * BitMaskUtility.areBitsSet. Labels and texts come from the IDeviceClass, IDeviceClassMask,
 * IMeasureUnit and ICable lookups. The list methods call the single-item methods in input order,
 * and the pressure conversion sends seven sampler groups through one pair of private helpers. The
 * class has no fields, so its methods share no state.
 */
using FidoUniversal.domain.js;
using FidoUniversal.domain;
using FidoUniversal.webbabel.domain.mask;
using FidoUniversal.webbabel.domain.id;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.message.bin;
using FidoUniversal.domain.pressure;
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLor.utility;
using TorneLor.io;
using GalviNia.utility;
using FidoUniversal.jalroza.domain.id;
using FidoUniversal.domain.fido;
using GalviNia.domain;

namespace FidoUniversal.utility
{
    public static class FidoJSDomainConverter
    {

        /// <summary>
        /// Missing point, system and device IDs and shunt values become 0, but a missing cable
        /// becomes -1, which keeps an unset cable distinct from cable 0.
        /// </summary>
        public static SimplePoint toSimplePoint(Installation installation)
        {
            SimplePoint simplePoint = new SimplePoint();

            simplePoint.pointID = installation.PointID.HasValue ? installation.PointID.GetValueOrDefault() : 0;
            simplePoint.pointName = installation.PointName;
            simplePoint.systemID = installation.SystemID.HasValue ? installation.SystemID.GetValueOrDefault() : 0;
            simplePoint.systemName = installation.SystemName;
            simplePoint.deviceID = installation.DeviceID.HasValue ? installation.DeviceID.GetValueOrDefault() : 0;
            simplePoint.cableID = installation.Cable.HasValue ? installation.Cable.GetValueOrDefault() : -1;
            simplePoint.shuntMilliAmpere = installation.ShuntMilliAmpere.HasValue ? installation.ShuntMilliAmpere.GetValueOrDefault() : 0;
            simplePoint.shuntMilliVoltage = installation.ShuntMilliVoltage.HasValue ? installation.ShuntMilliVoltage.GetValueOrDefault() : 0;
            simplePoint.address = installation.Address;
            simplePoint.place = installation.Place;
            simplePoint.latitude = installation.Latitude;
            simplePoint.longitude = installation.Longitude;

            return simplePoint;
        }

        /// <summary>
        /// Only DeviceID gets a default; the other values are copied without one. deviceName and
        /// typeText are derived from the class, class mask and ID through the lookup helpers, and
        /// the raw class values are copied alongside them.
        /// </summary>
        public static SimpleDevice toSimpleDevice(FidoDeviceConfiguration device)
        {
            SimpleDevice simpleDevice = new SimpleDevice();

            simpleDevice.deviceID = device.DeviceID.HasValue ? device.DeviceID.GetValueOrDefault() : 0; 
            simpleDevice.firmwareVersion = device.FirmwareVersion;
            simpleDevice.deviceClass = device.DeviceClass;
            simpleDevice.deviceClassMask = device.DeviceClassMask;
            simpleDevice.deviceCustomization = device.DeviceCustomization;
            simpleDevice.boardRevision = device.BoardRevision;
            simpleDevice.deviceName = IDeviceClass.getDeviceLabel(device.DeviceClass, device.DeviceID);
            simpleDevice.typeText = IDeviceClassMask.getClassMaskText(device.DeviceClass, device.DeviceClassMask, true); 

            return simpleDevice;
        }

        /// <summary>
        /// SamplerID must be set, because reading .Value of an empty nullable throws
        /// InvalidOperationException. A missing measure unit is treated as 0 for both the stored
        /// code and its text, which is rendered with measureUnitCoder. A missing scaling factor
        /// becomes the neutral multiplier 1.0.
        /// </summary>
        public static SimpleSampler toSimpleSampler(FidoSamplerConfiguration sampler, String measureUnitCoder)
        {
            SimpleSampler simpleSampler = new SimpleSampler();

            simpleSampler.samplerID = sampler.SamplerID.Value;
            simpleSampler.measureUnit = sampler.MeasureUnit.HasValue ? sampler.MeasureUnit.GetValueOrDefault() : 0;
            simpleSampler.measureUnitText = IMeasureUnit.getText(sampler.MeasureUnit.HasValue ? sampler.MeasureUnit.GetValueOrDefault() : 0, measureUnitCoder);
            simpleSampler.samplerActive = IBinaryStatusID.isTrue(sampler.Enabled);
            simpleSampler.multiplier = sampler.ScalingFactor.HasValue ? sampler.ScalingFactor.GetValueOrDefault() : 1.0f;

            return simpleSampler;
        }

        /// <summary>
        /// Both cycleOff and afterMeasureDelay receive the device's CycleOff, so
        /// parseSimpleOnOffConfiguration reads back the same value whichever branch the active flag
        /// selects.
        /// </summary>
        public static SimpleOnOffConfiguration toSimpleOnOffConfiguration(FidoDeviceConfiguration deviceConfig)
        {
 
            SimpleOnOffConfiguration simpleOnOff =  new SimpleOnOffConfiguration
            {
                active = IInstantOffTypeID.isCustomIoff(deviceConfig.InstantOffType),
                cycleOn = deviceConfig.CycleOn,
                cycleOff = deviceConfig.CycleOff,
                switchOffSampleDelay = deviceConfig.SwitchOffSampleDelay,
                sampleLength = deviceConfig.SampleLength,
                afterMeasureDelay = deviceConfig.CycleOff
            };

            return simpleOnOff;
        }

         /// <summary>
         /// When active is true, CycleOff is taken from afterMeasureDelay; otherwise it is taken
         /// from cycleOff. For example, active with afterMeasureDelay 30 and cycleOff 10 stores 30,
         /// and inactive stores 10.
         /// </summary>
         public static FidoOnOffConfiguration parseSimpleOnOffConfiguration(SimpleOnOffConfiguration onOffConfig)
         {
             FidoOnOffConfiguration onOffConfiguration = new FidoOnOffConfiguration
             {
                Active = onOffConfig.active,
                CycleOn = onOffConfig.cycleOn,
                CycleOff = onOffConfig.active ? onOffConfig.afterMeasureDelay : onOffConfig.cycleOff,                
                SwitchOffSampleDelay = onOffConfig.switchOffSampleDelay,
                SampleLength = onOffConfig.sampleLength
             };


             return onOffConfiguration;
         }

         /// <summary>
         /// Writes the parsed settings into the existing device object in place. The Active flag is
         /// stored as InstantOffType 1 when true and 0 when false.
         /// </summary>
         public static void populateOnOffConfiguration(FidoDeviceConfiguration device, FidoOnOffConfiguration onOffConfig)
         {
             device.CycleOn = onOffConfig.CycleOn;
             device.CycleOff = onOffConfig.CycleOff;
             device.SwitchOffSampleDelay = onOffConfig.SwitchOffSampleDelay;
             device.SampleLength = onOffConfig.SampleLength;
             device.InstantOffType = onOffConfig.Active ? 1 : 0;
         }

        public static InstallationConfigurationItem toInstallationConfiguration( ReviewInstallation reviewInstallation , ReviewAction action)
        {
            InstallationConfigurationItem installationConfiguration = new InstallationConfigurationItem
            {
                firstPointID = reviewInstallation.PointID,
                firstPointName = reviewInstallation.PointName,
                secondPointID = reviewInstallation.SecondPointID,
                secondPointName = reviewInstallation.SecondPointName,
                thirdPointID = reviewInstallation.ThirdPointID,
                thirdPointName = reviewInstallation.ThirdPointName,
                fourthPointID = reviewInstallation.FourthPointID,
                fourthPointName = reviewInstallation.FourthPointName,
                cableID = reviewInstallation.Cable,
                shuntMilliVoltage = reviewInstallation.ShuntMilliVoltage,
                shuntMilliAmpere = reviewInstallation.ShuntMilliAmpere,
                shunt2MilliVoltage = reviewInstallation.Shunt2MilliVoltage,
                shunt2MilliAmpere = reviewInstallation.Shunt2MilliAmpere,
                latitude = reviewInstallation.Latitude,
                longitude = reviewInstallation.Longitude,
                address = reviewInstallation.Address,
                place = reviewInstallation.Place,
                changedDeviceID = reviewInstallation.ChangeDeviceID,
                measureOffset = reviewInstallation.MeasureOffset
            };

            // A missing operation mask counts as 0, so both external flags come out false.
            int operationMask = action.OperationMask.HasValue ? action.OperationMask.GetValueOrDefault() : 0;
            installationConfiguration.externalBox = BitMaskUtility.areBitsSet(IOperationMask.OPERATION_POINT_EXTERNAL_BOX, operationMask);
            installationConfiguration.externalAntenna = BitMaskUtility.areBitsSet(IOperationMask.OPERATION_POINT_EXTERNAL_ANTENNA, operationMask);

            // enableAC and ibkCyclicSwitchType are set only when the action carries a device
            // configuration; otherwise they keep the new item's defaults.
            if (action.DeviceConfiguration != null)
            {
                installationConfiguration.enableAC = action.DeviceConfiguration.EnableAc;
                installationConfiguration.ibkCyclicSwitchType = action.DeviceConfiguration.IbkCyclicSwitchType;
            }

            return installationConfiguration;
        }



        public static JSDomain toJSDomain(Domain domain)
        {
            return new JSDomain
                {
                    domainID = domain.DomainID.HasValue ? domain.DomainID.GetValueOrDefault() : 0,
                    domainName = domain.DomainName,
                    serialNumber = domain.SerialNumber,
                    displayName  = domain.DisplayName
                };
        }

        /// <summary>
        /// A null input list yields an empty list rather than null, unlike the schedule and measure
        /// list conversions, which return null.
        /// </summary>
        public static List<JSDomain> toJSDomains(IList<Domain> listDomains)
        {
            List<JSDomain> listJSDomains = new List<JSDomain>();
            if (listDomains != null)
            {
                foreach (Domain domain in listDomains)
                {
                    listJSDomains.Add(toJSDomain(domain));
                }
            }
            return listJSDomains;
        }

        /// <summary>
        /// Inverse of toJSDomain, with the ID copied straight back. A domain that had no ID, and so
        /// came out as 0, therefore returns with ID 0.
        /// </summary>
        public static Domain parseJSDomain(JSDomain jsDomain)
        {
            Domain domain = new Domain
            {
                DomainID = jsDomain.domainID,
                DomainName = jsDomain.domainName,
                SerialNumber = jsDomain.serialNumber,
                DisplayName = jsDomain.displayName
            };


            return domain;
        }

        public static JSUser toJSUser(FidoUser domain)
        {
            return new JSUser
            {
                username = domain.Username,
                password = domain.Password,
                name = domain.Name
            };
        }

        /// <summary>
        /// Maps a validity code to a confirmation code: 3 gives 0, 2 gives 3, 1 gives 2 and 0 gives
        /// 1. Null or any other value gives 0.
        /// </summary>
        public static int toConfirmationID(int? validityID)
        {
            int confirmationID = 0;
            if (validityID != null)
            {
                switch (validityID.Value)
                {
                    case 3:
                        confirmationID = 0;
                        break;
                    case 2:
                        confirmationID = 3;
                        break;
                    case 1:
                        confirmationID = 2;
                        break;
                    case 0:
                        confirmationID = 1;
                        break;
                }
            }

            return confirmationID;
        }

        /// <summary>
        /// Inverse of toConfirmationID: 0 gives 3, 3 gives 2, 2 gives 1 and 1 gives 0, while null
        /// or any other value gives 3. In a round trip, validity 2 becomes confirmation 3 and maps
        /// back to 2. Validity 3 and unknown validity codes both become 0 and so return as 3.
        /// </summary>
        public static int toMeasureValidID(int? confirmationID)
        {
            int measureValidID = 3;
            if (confirmationID != null)
            {
                switch (confirmationID.Value)
                {
                    case 0:  
                        measureValidID = 3;
                        break;
                    case 3:
                        measureValidID = 2;
                        break;
                    case 2:
                        measureValidID = 1;
                        break;
                    case 1:
                        measureValidID = 0;
                        break;
                }
            }

            return measureValidID;
        }

        public static JSReviewNote toJSReviewNote( ReviewAction action)
        {
            // A missing mask counts as 0, which leaves all six change flags false. Each flag is
            // true only when its operation bit is set, and the free-text note is copied as is.
            int operationMask = action.OperationMask.HasValue ? action.OperationMask.GetValueOrDefault() : 0;

            JSReviewNote reviewNote = new JSReviewNote
            {
                batteryChange = BitMaskUtility.areBitsSet(IOperationMask.OPERATION_SCOPE_ISSUE_DEVICE_BATTERY, operationMask),
                filterChange = BitMaskUtility.areBitsSet(IOperationMask.OPERATION_SCOPE_ISSUE_DEVICE_FILTER, operationMask),
                shuntChange = BitMaskUtility.areBitsSet(IOperationMask.OPERATION_SCOPE_ISSUE_POINT_SHUNT, operationMask),
                simChange = BitMaskUtility.areBitsSet(IOperationMask.OPERATION_SCOPE_ISSUE_SIM_CHANGE, operationMask),
                samplerBoardChange = BitMaskUtility.areBitsSet(IOperationMask.OPERATION_SCOPE_ISSUE_CABLE_BOARD_CHANGE, operationMask),
                cableChange = BitMaskUtility.areBitsSet(IOperationMask.OPERATION_SCOPE_ISSUE_CABLE_CORRECTION, operationMask),
                note = action.ScopeIssueNotes
            };
            return reviewNote;
        }


        /// <summary>
        /// Extension method on the event list. A null list returns null; otherwise the results keep
        /// the input order.
        /// </summary>
        public static List<SimpleSchedule> toListSimpleScheduleEvent(this IList<ScheduleEvent> listEvents)
        {
            if ( listEvents == null)
            {
                return null;
            }
            List<SimpleSchedule> listSimpleEvent = new List<SimpleSchedule>(listEvents.Count);
            foreach (ScheduleEvent scheduleEvent in listEvents)
            {
                listSimpleEvent.Add(toSimpleScheduleEvent(scheduleEvent));
            }

            return listSimpleEvent;
        }

        /// <summary>
        /// FromDateTime and ToDateTime must both be set, since .Value throws on an empty nullable.
        /// The single start moment fills both scheduleStartDate and scheduleStartTime, which
        /// toFidoScheduleEvent later recombines.
        /// </summary>
        public static SimpleSchedule toSimpleScheduleEvent(ScheduleEvent fidoSchedule)
        {
            SimpleSchedule simpleSchedule = new SimpleSchedule();
            simpleSchedule.scheduleID = fidoSchedule.ScheduleIndex.HasValue ? fidoSchedule.ScheduleIndex.GetValueOrDefault() : 0;
            simpleSchedule.cableText = ICable.getText(fidoSchedule.Cable);
            simpleSchedule.pointName = fidoSchedule.PointName;
            simpleSchedule.scheduleOrderCode = fidoSchedule.OrderCode;
            simpleSchedule.scheduleStartDate = fidoSchedule.FromDateTime.Value;
            simpleSchedule.scheduleStartTime = fidoSchedule.FromDateTime.Value;

            int state = fidoSchedule.State.HasValue ? fidoSchedule.State.GetValueOrDefault() : 0;
            simpleSchedule.scheduleStatus = toSimpleScheduleStatus(state);

            // The cast applies to TotalSeconds before the division, so fractional seconds are
            // dropped first. A span of 5430.8 seconds becomes 5430, and 5430 / 60 gives 90
            // minutes, which splits into H = 1 and T = 30.
            int T = (int) (fidoSchedule.ToDateTime.Value - fidoSchedule.FromDateTime.Value).TotalSeconds / 60;
            int H = T / 60;
            T %= 60;
            simpleSchedule.scheduleDurationHour = H;
            simpleSchedule.scheduleDurationMinute = T;
            // An event is preselected when it is completed but not yet confirmed, and every
            // completed event is marked for download.
            simpleSchedule.scheduleSelected = fidoSchedule.Completed && !fidoSchedule.Confirmed;
            simpleSchedule.toDownload = fidoSchedule.Completed;

            return simpleSchedule;
            }

        /// <summary>
        /// Checks the flags in a fixed priority: aborted gives 4, then confirmed 5, completed 2, in
        /// progress 3 and scheduled 1, with 0 when none matches. A state carrying both the
        /// completed and the confirmed flag therefore reports 5, not 2.
        /// </summary>
        public static int toSimpleScheduleStatus(int state)
        {
             int simpleStatus = 0;
             if (BitMaskUtility.areBitsSet(BinMeasureCalendarEvent.STATE_ABORTED, state))
             {
                 simpleStatus = 4;
             }
             else if (BitMaskUtility.areBitsSet(BinMeasureCalendarEvent.STATE_CONFIRMED, state))
             {
                 simpleStatus = 5;
             }
             else if (BitMaskUtility.areBitsSet(BinMeasureCalendarEvent.STATE_COMPLETED, state))
             {
                 simpleStatus = 2;
             }
             else if (BitMaskUtility.areBitsSet(BinMeasureCalendarEvent.STATE_ON_PROGESS, state))
             {
                 simpleStatus = 3;
             }
             else if (BitMaskUtility.areBitsSet(BinMeasureCalendarEvent.STATE_SCHEDULED, state))
             {
                 simpleStatus = 1;
             } 

             return simpleStatus;
        }

        /// <summary>
        /// Builds the start from the calendar date of scheduleStartDate and the clock time of
        /// scheduleStartTime, so the two fields may come from different DateTime values.
        /// </summary>
        public static ScheduleEvent toFidoScheduleEvent( SimpleSchedule simpleSchedule)
        {
            ScheduleEvent scheduleEvent = new ScheduleEvent();

            DateTime scheduleDate = simpleSchedule.scheduleStartDate;
            DateTime scheduleTime = simpleSchedule.scheduleStartTime;
            // UTC values are shifted to local time before their parts are read, so a UTC date near
            // midnight can land on a different local day.
            if ( scheduleDate.Kind == DateTimeKind.Utc)
            {
                scheduleDate = scheduleDate.ToLocalTime();
            }
            if ( scheduleTime.Kind == DateTimeKind.Utc)
            {
                scheduleTime = scheduleTime.ToLocalTime();
            }
            DateTime simpleToDateTime = DateUtility.toDateTime(DateUtility.getYear(scheduleDate),
                                                               DateUtility.getMonth(scheduleDate),
                                                               DateUtility.getDay(scheduleDate),
                                                               DateUtility.getHour(scheduleTime),
                                                               DateUtility.getMinute(scheduleTime),
                                                               DateUtility.getSecond(scheduleTime));

            scheduleEvent.FromDateTime = simpleToDateTime;


            // ToDateTime begins at the start moment and then has the hours and the minutes of the
            // duration added in turn. A start of 10:15 with 1 hour and 50 minutes gives 12:05.
            scheduleEvent.ToDateTime = simpleToDateTime;
            scheduleEvent.ToDateTime = DateUtility.addTime(scheduleEvent.ToDateTime.Value, DateUtility.CALENDAR.HOUR_OF_DAY, simpleSchedule.scheduleDurationHour);
            scheduleEvent.ToDateTime = DateUtility.addTime(scheduleEvent.ToDateTime.Value, DateUtility.CALENDAR.MINUTE, simpleSchedule.scheduleDurationMinute);

          

            // A non-empty corrective order code takes precedence; a null or empty one falls back
            // to scheduleOrderCode.
            if (simpleSchedule.correctiveOrderCode != null && simpleSchedule.correctiveOrderCode.Length > 0)
            {
                scheduleEvent.OrderCode = simpleSchedule.correctiveOrderCode;

            }
            else
            {
                scheduleEvent.OrderCode = simpleSchedule.scheduleOrderCode;
            }

            return scheduleEvent;
        }

        /// <summary>
        /// A null list returns null. Otherwise each measure is converted in order into a list
        /// presized to the input count.
        /// </summary>
        public static List<SimpleMeasure> toListSimpleMeasure(List<FidoMeasure> listMeasures)
        {
            if (listMeasures == null)
            {
                return null;
            }

            List<SimpleMeasure> listSimpleMeasures = new List<SimpleMeasure>(listMeasures.Count);

            foreach (FidoMeasure fidoMeasure in listMeasures)
            {
                 listSimpleMeasures.Add(toSimpleMeasure(fidoMeasure));
            }

            return listSimpleMeasures;
        }

        /// <summary>
        /// FromDateTime must be set. Missing min, avg and max become 0.0, and a missing validity
        /// becomes 3, the same value toMeasureValidID gives for an unknown confirmation code.
        /// </summary>
        public static SimpleMeasure toSimpleMeasure(FidoMeasure fidoMeasure)
        {
            SimpleMeasure simpleMeasure = new SimpleMeasure();

            simpleMeasure.measureID = fidoMeasure.MeasureID.HasValue ? fidoMeasure.MeasureID.GetValueOrDefault() : 0;
            simpleMeasure.pointID = fidoMeasure.PointID.HasValue ? fidoMeasure.PointID.GetValueOrDefault() : 0;
            simpleMeasure.pointName = fidoMeasure.PointName;

            simpleMeasure.fromDateTime = fidoMeasure.FromDateTime.Value;

            simpleMeasure.measureUnitText = fidoMeasure.MeasureUnit;
            simpleMeasure.measureMin = fidoMeasure.Min.HasValue ? fidoMeasure.Min.GetValueOrDefault() : 0.0;
            simpleMeasure.measureAvg = fidoMeasure.Avg.HasValue ? fidoMeasure.Avg.GetValueOrDefault() : 0.0;
            simpleMeasure.measureMax = fidoMeasure.Max.HasValue ? fidoMeasure.Max.GetValueOrDefault() : 0.0;
            simpleMeasure.measureValidID =  fidoMeasure.MeasureValidID.HasValue ? fidoMeasure.MeasureValidID.GetValueOrDefault() : 3;



            return simpleMeasure;
        }

        /// <summary>
        /// Unlike toSimpleDevice, this passes false to getClassMaskText and resolves the class and
        /// customization to text instead of copying the raw codes. A missing board revision or
        /// firmware version becomes 0.
        /// </summary>
        public static DeviceTextInfo toDeviceTextInfo(FidoDeviceConfiguration deviceConfig)
        {
            DeviceTextInfo textInfo = new DeviceTextInfo
            {
                deviceClass = IDeviceClass.getText(deviceConfig.DeviceClass),
                deviceClassMask = IDeviceClassMask.getClassMaskText(deviceConfig.DeviceClass, deviceConfig.DeviceClassMask, false),
                deviceCustomization = IDeviceCustomization.getCustomizationText(deviceConfig.DeviceCustomization),
                boardRevision = deviceConfig.BoardRevision.HasValue ? deviceConfig.BoardRevision.GetValueOrDefault() : 0,
                firmwareVersion = deviceConfig.FirmwareVersion.HasValue ? deviceConfig.FirmwareVersion.GetValueOrDefault() : 0
            };

           
            return textInfo;
        }

        public static ActionSummary toActionSummary(ReviewAction action)
        {
            ActionSummary actionSummary = new ActionSummary();
            actionSummary.actionMode = action.ActionMode.HasValue ? action.ActionMode.GetValueOrDefault() : 0;
           
            // The action counts as failed only when ActionState is exactly 2; a missing state or
            // any other value counts as success.
            actionSummary.actionSuccess = !(action.ActionState.HasValue && action.ActionState.Value == 2);


            // Point, location, shunt and cable details come only from ReviewInstallation, and they
            // stay at their defaults when it is null. The system and plant names also need
            // CurrentInstallation to be present.
            if( action.ReviewInstallation != null)
            {
                ReviewInstallation review = action.ReviewInstallation;
                actionSummary.pointName = review.PointName;
                actionSummary.address = review.Address;
                actionSummary.place = review.Place;

                actionSummary.latitude = review.Latitude;
                actionSummary.longitude = review.Longitude;

                if (action.CurrentInstallation != null)
                {
                    actionSummary.systemName = action.CurrentInstallation.SystemName;
                    actionSummary.plantName = action.CurrentInstallation.PlantName;
                }


                actionSummary.shuntMilliVoltage = review.ShuntMilliVoltage;
                actionSummary.shuntMilliAmpere = review.ShuntMilliAmpere;
                actionSummary.shunt2MilliVoltage = review.Shunt2MilliVoltage;
                actionSummary.shunt2MilliAmpere = review.Shunt2MilliAmpere;

                // Here a missing cable becomes 0, unlike toSimplePoint, which uses -1.
                actionSummary.cable = review.Cable.HasValue ? review.Cable.GetValueOrDefault() : 0;
                actionSummary.changeDeviceID = review.ChangeDeviceID;
            }

            if (action.DeviceConfiguration != null)
            {
                FidoDeviceConfiguration device = action.DeviceConfiguration;
                actionSummary.deviceID = device.DeviceID.HasValue ? device.DeviceID.GetValueOrDefault() : 0;
                actionSummary.deviceName = IDeviceClass.getDeviceLabel(device.DeviceClass, device.DeviceID);
                actionSummary.firmwareVersion = device.FirmwareVersion;
                actionSummary.battery = device.Battery;
                actionSummary.gsmSQ = device.GsmSQ;
            }
            return actionSummary;
        }

        /// <summary>
        /// Extension method in which a null action returns null. action.PressureDevice is read for
        /// its battery fields, so it must be non-null.
        /// </summary>
        public static PressureMonitorDevice toPressureMonitorDevice(this ReviewAction action)
        {
            if (action == null)
            {
                return null;
            }

            PressureMonitorDevice pressureDevice = new PressureMonitorDevice();
            PressureDevice device = action.PressureDevice;

            PressureSamplerContainer<AnalogPressureSampler> sensors = action.Sensors;
            PressureSamplerContainer<AnalogPressureSampler> transmitters = action.Transmitters;
            PressureSamplerContainer<AnalogPressureSampler> temperatures = action.Temperatures;
            PressureSamplerContainer<AnalogPressureSampler> extras = action.Extras;
            PressureSamplerContainer<AnalogPressureSampler> correctors = action.Correctors;
            PressureSamplerContainer<AnalogPressureSampler> golems = action.Golems;
            PressureSamplerContainer<DigitalPressureSampler> digitals = action.Digitals;

            // The calls below fix the output order: sensors, transmitters, temperatures, extras,
            // correctors, golems, then digitals. Each group is tagged with the type code passed
            // alongside it.
            List<PressureSamplerMonitor> listPreasureSamplers = new List<PressureSamplerMonitor>();
            
            converToPressureSamplerMonitor(sensors, 4, listPreasureSamplers);
            converToPressureSamplerMonitor(transmitters, 5, listPreasureSamplers);
            converToPressureSamplerMonitor(temperatures, 3, listPreasureSamplers);
            converToPressureSamplerMonitor(extras, 6, listPreasureSamplers);
            converToPressureSamplerMonitor(correctors, 13, listPreasureSamplers);
            converToPressureSamplerMonitor(golems, 14, listPreasureSamplers);
            converToPressureSamplerMonitor(digitals, 1, listPreasureSamplers);


            pressureDevice.battery = device.Battery;
            pressureDevice.extBattery = device.ExternalBattery;

            pressureDevice.listPreasureSamplers = listPreasureSamplers;
            return pressureDevice;
        }


          /// <summary>
          /// Generic over the sampler kind, so analog and digital containers share one path. A null
          /// container or a null or empty ActiveSamplers adds nothing. Otherwise each active
          /// sampler is converted and appended in order, stamped with its group's type code.
          /// </summary>
          private static void converToPressureSamplerMonitor<T>(PressureSamplerContainer<T> container, int type, List<PressureSamplerMonitor> listSamplers) where T : PressureSampler
          {
              if ((container != null) && (container.ActiveSamplers != null) && container.ActiveSamplers.Any())
              {
                  foreach (T sampler in container.ActiveSamplers)
                  {
                      PressureSamplerMonitor samplerMonitor = convertToPressureSamplerMonitor(sampler, 4); 
                      if ( (listSamplers != null) && (samplerMonitor != null) )
                      {
                          samplerMonitor.samplerType = type;
                      }

                     listSamplers.Add(samplerMonitor);
                  }
              }
          }

          /// <summary>
          /// Returns null for a null sampler. A missing pressureSamplerID becomes 0, and
          /// ScadaAddress is copied into registerAddress.
          /// </summary>
          private static PressureSamplerMonitor convertToPressureSamplerMonitor(PressureSampler sampler, int type)
          {
              PressureSamplerMonitor pressureSampler = null;
              if ( sampler != null)
              {
                  pressureSampler = new PressureSamplerMonitor();
                  pressureSampler.registerAddress = sampler.ScadaAddress ;
                  pressureSampler.operatorCode = sampler.OperatorCode;
                  pressureSampler.samplerType = type;
                  pressureSampler.samplerValue = sampler.SamplerValue;
                  pressureSampler.samplerID = sampler.pressureSamplerID.HasValue ? sampler.pressureSamplerID.Value : 0;
                  pressureSampler.name = sampler.Name;
              }
              return pressureSampler;
          }


    }
}
