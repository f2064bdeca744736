/*
 * Converts between the app's review, measure, installation and schedule objects and the message
 * types it sends and receives, in both directions. A review action is split into several outgoing
 * pieces: an activity header, a user review with a derived state and operation mask, the device
 * and sampler configuration, and the measure list. Each piece is built by its own method from the
 * same action. Schedule events go out as binary calendar events whose Point text packs point,
 * cable and extra settings into '#'-separated fields. They come back through
 * toListFidoScheduleEvents, which filters them and unpacks that same text. The methods are static
 * and keep no shared state, but toRecalcDualChMeasureItem writes recalculated statistics back into
 * the measure it receives.
 */
using System;
using System.Collections.Generic;

using TorneLor.util;
using TorneLor.utility;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.message.txt;
using GalviNia.message.txt.device;

using FidoUniversal.domain;
using FidoUniversal.domain.id;
using FidoUniversal.domain.Filters;

using FidoUniversal.jalroza.domain;

using FidoUniversal.webbabel.domain.mask;
using FidoUniversal.jalroza.domain.id;
using GalviNia.logger;

namespace FidoUniversal.utility {

    public static class FidoDomainConverter {
        /// <summary>
        /// Extension that maps each installation in list order. A null list gives null rather than
        /// an empty list, so callers must handle both.
        /// </summary>
        public static IList<TxtInstallation> ToTxtInstallations(this IList<Installation> listInstallation) {
            if(listInstallation == null) {
                return(null);
            }

            IList<TxtInstallation> listTxtInstallation = new List<TxtInstallation>();

            foreach(Installation installation in listInstallation) {
                TxtInstallation txtInstallation = installation.ToTxtInstallation();
                listTxtInstallation.Add(txtInstallation);
            }

            return(listTxtInstallation);
        }

        public static Installation ToFidoInstallation(TxtInstallation installation) {
            Installation fidoInstallation = new Installation();
            fidoInstallation.Populate(installation);

            return(fidoInstallation);
        }

        /// <summary>
        /// Maps an action mode to the numeric review state sent with a user review. Device
        /// installation depends on activitySync: true gives 6 and false gives 2. Synchronization,
        /// and any mode not listed, falls through with the initial 0; for example, an unlisted mode
        /// 99 yields 0.
        /// </summary>
        private static int getReviewState(int actionMode, bool activitySync) {
            int state = 0;

            switch(actionMode) {
                case IFidoActionMode.ACTION_MODE_CATHODIC_DEVICE_INSTALLATION: {
                    if(activitySync) {
                        state = 6;
                    }
                    else {
                        state = 2;
                    }
                    break;
                }
                case IFidoActionMode.ACTION_MODE_CATHODIC_DEVICE_MEASURE_ACCURACY_CHECK: {
                    state = 5;
                    break;
                }
                case IFidoActionMode.ACTION_MODE_CATHODIC_DEVICE_MONITOR: {
                    state = 3;
                    break;
                }
                case IFidoActionMode.ACTION_MODE_CATHODIC_POINT_MEASURE_INSERT:
                case IFidoActionMode.ACTION_MODE_OPERATOR_MANUAL_MEASURES: {
                    state = 4;
                    break;
                }
                case IFidoActionMode.ACTION_MODE_CATHODIC_DEVICE_UNINSTALLATION: {
                    state = 7;

                    break;
                }
                case IFidoActionMode.ACTION_MODE_CATHODIC_SYNCHRONIZATION: {
                    break;
                }
            }

            return(state);
        }

        /// <summary>
        /// Starts from the action's operation mask, or 0 when it is null. Only for device
        /// installation does it set one more bit: the device-change bit when the installation has a
        /// ChangeDeviceID above 0, otherwise the installation bit. For example, mask 0 with
        /// installation mode and ChangeDeviceID 0 gives just the installation bit. Other modes
        /// return the mask unchanged, and the installation is read only in the installation branch.
        /// </summary>
        private static int getFullOperationMask(ReviewAction action, ReviewInstallation installation) {
            int fullOpMask = action.OperationMask != null ? (int)action.OperationMask : 0;

            if(action.ActionMode == IFidoActionMode.ACTION_MODE_CATHODIC_DEVICE_INSTALLATION) {
                if(installation.ChangeDeviceID != null && installation.ChangeDeviceID > 0) {
                    fullOpMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_DEVICE_CHANGE, fullOpMask, true);
                }
                else {
                    fullOpMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_DEVICE_INSTALLATION, fullOpMask, true);
                }
            }

            return(fullOpMask);
        }

        /// <summary>
        /// Builds the activity header, with ActivityScope fixed at 12. The device ID comes from the
        /// device configuration when present, else from the pressure device, else it stays unset.
        /// The point ID is set only when a review installation exists.
        /// </summary>
        public static TxtActivity getTxtActivity(ReviewAction action) {
            TxtActivity txtActivity = new TxtActivity();
            txtActivity.ActivityDateTimeStart = action.StartReviewAction;
            txtActivity.ActivityDateTimeStop = action.StopReviewAction;
            txtActivity.ActivityScope = 12;

            if(action.DeviceConfiguration != null) {
                txtActivity.DeviceID = action.DeviceConfiguration.DeviceID;
            }
            else if(action.PressureDevice != null) {
                txtActivity.DeviceID = action.PressureDevice.DeviceID;
            }
            
            if(action.ReviewInstallation != null) {
                txtActivity.PointID = action.ReviewInstallation.PointID;
            }

            txtActivity.Username = action.Username;

            return(txtActivity);
        }

        /// <summary>
        /// Assembles the user review from the action, its review installation and its optional
        /// device configuration. ReviewInstallation is read without a null check, so it must be
        /// set. The operation mask is built in layers: the raw mask feeds the battery and filter
        /// flags, getFullOperationMask adds the installation or change bit, and an instant-off
        /// configuration may add the off-sampler bit on top.
        /// </summary>
        public static TxtActivityUserReview getTxtActivityUserReview(ReviewAction action, bool activitySync) {

            ReviewInstallation reviewInstallation = action.ReviewInstallation;
            FidoDeviceConfiguration deviceConfig = action.DeviceConfiguration;
            int opMask = action.OperationMask != null ? (int)(action.OperationMask) : 0;

            TxtActivityUserReview txtActivityUserReview = new TxtActivityUserReview();
            txtActivityUserReview.ReviewState = getReviewState((int)action.ActionMode, activitySync);
            txtActivityUserReview.AbortMask = action.CauseAbortMask;
            // Battery and filter flags are tested on the raw mask, before any bits are added
            // below.
            txtActivityUserReview.BatteryChange = BitMaskUtility.areBitsSet(IOperationMask.OPERATION_SCOPE_ISSUE_DEVICE_BATTERY, opMask);
            txtActivityUserReview.FilterChange = BitMaskUtility.areBitsSet(IOperationMask.OPERATION_SCOPE_ISSUE_DEVICE_FILTER, opMask);
            txtActivityUserReview.Cable = reviewInstallation.Cable;

            int fullOpMask = getFullOperationMask(action, reviewInstallation);
            txtActivityUserReview.OperationMask = fullOpMask;

            txtActivityUserReview.AnomalyMask = action.AnomalyMask;
            txtActivityUserReview.OperatorFullname = action.Fullname;
            txtActivityUserReview.ShuntMilliAmpere = reviewInstallation.ShuntMilliAmpere;
            txtActivityUserReview.ShuntMilliVoltage = reviewInstallation.ShuntMilliVoltage;

            txtActivityUserReview.Shunt2MilliAmpere = reviewInstallation.Shunt2MilliAmpere;
            txtActivityUserReview.Shunt2MilliVoltage = reviewInstallation.Shunt2MilliVoltage;

            txtActivityUserReview.Longitude = reviewInstallation.Longitude;
            txtActivityUserReview.Latitude = reviewInstallation.Latitude;

            // A replacement device ID is sent only when the configuration has a device ID and the
            // installation names a different one. For example, configured 40 and change 41 sends
            // 41, while 40 and 40, or no configuration at all, leave ChangeDeviceID unset.
            int? changeDeviceid = new Nullable<int>();
            if(deviceConfig != null && deviceConfig.DeviceID != null && reviewInstallation.ChangeDeviceID != null
              && reviewInstallation.ChangeDeviceID.Value != deviceConfig.DeviceID.Value) {
                changeDeviceid = reviewInstallation.ChangeDeviceID;
            }

            if(changeDeviceid != null) {
                txtActivityUserReview.ChangeDeviceID = changeDeviceid;
            }

            // Address and place are tested against the full mask, so bits added by
            // getFullOperationMask count here too.
            if(BitMaskUtility.areBitsSet(IOperationMask.CHANGE_POINT_ADDRESS, fullOpMask)) {
                txtActivityUserReview.Address = reviewInstallation.Address;
            }

            if(BitMaskUtility.areBitsSet(IOperationMask.CHANGE_POINT_PLACE, fullOpMask)) {
                txtActivityUserReview.Place = reviewInstallation.Place;
            }

            txtActivityUserReview.PointName = reviewInstallation.PointName;

            // A CauseAbortMask of exactly 0 counts as confirmed, giving confirmation 2 and the
            // scope-issue notes. A null or non-zero mask gives 1 and the abort notes.
            bool userConfirmation = action.CauseAbortMask != null && action.CauseAbortMask == 0;
            txtActivityUserReview.OperatorConfirmation = userConfirmation ? 2 : 1;
            txtActivityUserReview.Description = userConfirmation ? action.ScopeIssueNotes : action.CauseAbortNotes;

            txtActivityUserReview.SecondPointID = reviewInstallation.SecondPointID;
            txtActivityUserReview.SecondPointName = reviewInstallation.SecondPointName;
            txtActivityUserReview.ThirdPointID = reviewInstallation.ThirdPointID;
            txtActivityUserReview.ThirdPointName = reviewInstallation.ThirdPointName;
            txtActivityUserReview.FourthPointID = reviewInstallation.FourthPointID;
            txtActivityUserReview.FourthPointName = reviewInstallation.FourthPointName;
            txtActivityUserReview.CoreRequestMask = ICoreRequestMask.REQUEST_FIDO;

            if(deviceConfig != null) {
                txtActivityUserReview.Battery = deviceConfig.Battery;
                txtActivityUserReview.Firmware = deviceConfig.FirmwareVersion;
                txtActivityUserReview.GsmSQ = deviceConfig.GsmSQ;

                txtActivityUserReview.CycleOn = deviceConfig.CycleOn;
                txtActivityUserReview.CycleOff = deviceConfig.CycleOff;

                // Reads back the mask already stored on the review rather than the raw opMask, so
                // the installation or change bit from getFullOperationMask survives when the
                // off-sampler bit is added. Sample delay and length are copied only for
                // instant-off type 1.
                if(deviceConfig.InstantOffType != null && deviceConfig.InstantOffType == 1) {
                    opMask = (int)txtActivityUserReview.OperationMask;
                    opMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_ACTIVATE_OFF_SAMPLER, opMask, true);

                    txtActivityUserReview.OperationMask = opMask;
                    txtActivityUserReview.SwitchOffSampleDelay = deviceConfig.SwitchOffSampleDelay;
                    txtActivityUserReview.SwitchOffSampleLength = deviceConfig.SampleLength;
                }
            }

            return (txtActivityUserReview);
        }
        
        /// <summary>
        /// Returns null, not an empty object, when the action has no device configuration;
        /// otherwise it copies the class, customization, identity and firmware fields.
        /// </summary>
        public static TxtActivityDeviceConfiguration getTxtActivityDeviceConfiguration(ReviewAction action) {
            TxtActivityDeviceConfiguration txtDeviceConfig = null;

	        if(action.DeviceConfiguration != null) {
                FidoDeviceConfiguration fidoDC = action.DeviceConfiguration;
                txtDeviceConfig = new TxtActivityDeviceConfiguration();
                txtDeviceConfig.DeviceClass = fidoDC.DeviceClass;
                txtDeviceConfig.DeviceClassMask = fidoDC.DeviceClassMask;
                txtDeviceConfig.DeviceCustomization = fidoDC.DeviceCustomization;
                txtDeviceConfig.DeviceID = fidoDC.DeviceID;
                txtDeviceConfig.FirmwareVersion = fidoDC.FirmwareVersion;
            }
        
            return(txtDeviceConfig);
        }

        /// <summary>
        /// Returns an empty list when there is no device configuration or no sampler list. Every
        /// sampler entry is tagged with the configuration's device ID, which may itself be null.
        /// </summary>
        public static IList<TxtActivitySamplerConfiguration> getTxtActivitySamplerConfiguration(ReviewAction action) {
            IList<TxtActivitySamplerConfiguration> txtSamplerConfigs = new List<TxtActivitySamplerConfiguration>();

            if(action.DeviceConfiguration != null && action.DeviceConfiguration.ListSamplerConfigurations != null) {
                int? deviceID = new Nullable<int>();

                if(action.DeviceConfiguration != null) {
                    deviceID = action.DeviceConfiguration.DeviceID;
                }

                foreach(FidoSamplerConfiguration fidoSC in action.DeviceConfiguration.ListSamplerConfigurations) {
                    TxtActivitySamplerConfiguration txtSamplerConfig = new TxtActivitySamplerConfiguration();

                    txtSamplerConfig.DeviceID = deviceID;
                    txtSamplerConfig.Enabled = fidoSC.Enabled;
                    txtSamplerConfig.OnOffContinuos = fidoSC.OnOffContinuos;
                    txtSamplerConfig.IntensiveSampler = fidoSC.IntensiveSampler;

                    txtSamplerConfig.MeasureUnit = fidoSC.MeasureUnit;
                    txtSamplerConfig.SamplerID = fidoSC.SamplerID;
                    txtSamplerConfig.ScalingFactor = fidoSC.ScalingFactor;

                    txtSamplerConfigs.Add(txtSamplerConfig);
                }
            }

            return(txtSamplerConfigs);
        }

        /// <summary>
        /// Converts the action's review measures, skipping null entries and those for which
        /// HasSomeValues is false. The result can therefore be shorter than the input or empty, but
        /// is never null.
        /// </summary>
        public static IList<TxtActivityUserReviewMeasure> getTxtActivityUserReviewMeasure(ReviewAction action) {
            IList<TxtActivityUserReviewMeasure> txtMeasures = new List<TxtActivityUserReviewMeasure>();
			List<ReviewMeasure> listMeasures = action.listReviewMeasures;

            if(listMeasures != null && listMeasures.Count > 0) {
                foreach(ReviewMeasure reviewMeas in listMeasures) {
                    if(reviewMeas != null && reviewMeas.HasSomeValues()) {
                        TxtActivityUserReviewMeasure txtMeas = new TxtActivityUserReviewMeasure();
                        txtMeas.SamplerID = reviewMeas.SamplerID;
                        txtMeas.MeasureUnit = reviewMeas.MeasureUnit;

                        // When an average is present, the entry is treated as aggregated: min,
                        // avg, max and sqm are copied, and the average becomes MeasureValue.
                        // Otherwise only the single MeasureValue is sent, and min, max and sqm
                        // stay unset.
                        if(reviewMeas.MeasureAvgValue != null) {
                            txtMeas.MeasureMinValue = ToFloat(reviewMeas.MeasureMinValue);
                            txtMeas.MeasureValue = ToFloat(reviewMeas.MeasureAvgValue);
                            txtMeas.MeasureMaxValue = ToFloat(reviewMeas.MeasureMaxValue);
                            txtMeas.MeasureSqmValue = ToFloat(reviewMeas.MeasureSqmValue);
                        }
                        else {
                            txtMeas.MeasureValue = ToFloat(reviewMeas.MeasureValue);
                        }

                        // Compare values follow a looser rule: the average compare is preferred
                        // over the plain compare, while the min, max and sqm compares are copied
                        // whatever they hold, null included.
                        txtMeas.MeasureMinCompare = ToFloat(reviewMeas.MeasureMinCompare);

                        if(reviewMeas.MeasureAvgCompare != null) {
                            txtMeas.MeasureCompare = ToFloat(reviewMeas.MeasureAvgCompare);
                        }
                        else {
                            txtMeas.MeasureCompare = ToFloat(reviewMeas.MeasureCompare);
                        }

                        txtMeas.MeasureMaxCompare = ToFloat(reviewMeas.MeasureMaxCompare);
                        txtMeas.MeasureSqmCompare = ToFloat(reviewMeas.MeasureSqmCompare);
                        txtMeas.Confirmation = reviewMeas.Confirmation;
                        txtMeas.MeasureTime = reviewMeas.MeasureTime;
                        txtMeas.MeasureCounter = reviewMeas.MeasureCounter;
                        txtMeas.SamplerInfo = reviewMeas.SamplerInfo;
                        txtMeas.OrderCode = reviewMeas.OrderCode;
                        txtMeas.ToolCode = reviewMeas.ToolCode;
                        txtMeas.MeasureElectrode = reviewMeas.MeasureElectrode;
                        txtMeas.TypeID = reviewMeas.TypeID;
                        txtMeas.MeasureNumber = reviewMeas.MeasureNumber;
                        txtMeas.MeasureCauseMask = reviewMeas.MeasureCauseMask;

                        txtMeas.MeasureLowLowLevel = reviewMeas.LowLowLevel;
                        txtMeas.MeasureLowLevel = reviewMeas.LowLevel;
                        txtMeas.MeasureHighLevel = reviewMeas.HighLevel;
                        txtMeas.MeasureHighHighLevel = reviewMeas.HighHighLevel;

                        txtMeasures.Add(txtMeas);
                    }
                }
            }
        
            return(txtMeasures);
        }
        
        public static IList<TxtActivityUserReviewAccuracy> getTxtActivityUserReviewAccuracy(ReviewAction action) {
            return new List<TxtActivityUserReviewAccuracy>(0);
        }

        /// <summary>
        /// Narrows a nullable double to a nullable float, keeping null as null. The cast keeps
        /// about seven significant digits, so 1234.56789 is stored as 1234.56787109375. A magnitude
        /// beyond the float range becomes infinity.
        /// </summary>
        private static float? ToFloat(double? value) {
            float? result = null;

            if(value != null) {
                result = (float)(value.Value);
            }

            return(result);
        }

        /// <summary>
        /// Fills only Channel1 of the dual-channel item. Missing start or end times become
        /// DateTime.MinValue. With complete false, only identity, levels, unit and device are
        /// copied, leaving the statistics to a later recalculation. With complete true, the stored
        /// min, avg, max, out-of-level times and validity are copied as well.
        /// </summary>
        public static DualChMeasureItem toDualChMeasureItem(FidoMeasure measure, bool complete) {
            DualChMeasureItem dualItem = new DualChMeasureItem();

            dualItem.MeasureID = measure.MeasureID;
            dualItem.PointName = measure.PointName;
            dualItem.PointID = measure.PointID;

            dualItem.Operator = new OperatorItem();
            dualItem.Operator.Name = measure.Username;
            dualItem.Operator.Surname = "";
            
            dualItem.FromDateTime = measure.FromDateTime != null ? measure.FromDateTime.Value : DateTime.MinValue;
            dualItem.ToDateTime = measure.ToDateTime != null ? measure.ToDateTime.Value : DateTime.MinValue;

            dualItem.MeasureControlID = measure.MeasureControlID;
            dualItem.MeasureNote = measure.MeasureNote;
            dualItem.MeasureTypeID = measure.MeasureTypeID;

            dualItem.ToolCode = measure.ToolCode;
            dualItem.DeviceCode = measure.ToolCode;
            dualItem.TimeBase = measure.Timebase;

            dualItem.OrderCode = measure.OrderCode;
            dualItem.MeasureNumber = measure.MeasureNumber;

            OneChMeasureItem oneItem = dualItem.Channel1;
            oneItem.MaxLevel = measure.MaxLevel;
            oneItem.MinLevel = measure.MinLevel;
            oneItem.MeasureUnit = measure.MeasureUnit;
            oneItem.DeviceID = measure.DeviceID;

            if(complete) {
                dualItem.MeasureValidID = measure.MeasureValidID;

                oneItem.Min = measure.Min;
                oneItem.Avg = measure.Avg;
                oneItem.Max = measure.Max;
                oneItem.MaxLevelOutTime = measure.MaxLevelOutTime;
                oneItem.MinLevelOutTime = measure.MinLevelOutTime;

                oneItem.MaxLevel = measure.MaxLevel;
                oneItem.MinLevel = measure.MinLevel;
            }

            return(dualItem);
        }

        /// <summary>
        /// Rebuilds a measure's statistics from its raw values and returns null when there are
        /// none. The item is first built without statistics, then filled with the value items and
        /// recalculated. Only after that are min, avg, max, out-of-level times, validity and
        /// measure number written back into the passed measure, so the caller's object changes as a
        /// side effect.
        /// </summary>
        public static DualChMeasureItem toRecalcDualChMeasureItem(FidoMeasure measure) {
            if(measure.ListValues == null || measure.ListValues.Count == 0) {
                return null;
            }

            DualChMeasureItem dualItem = toDualChMeasureItem(measure, false);
            OneChMeasureItem oneItem = dualItem.Channel1;
            List<IMeasureValueItem> listItems = new List<IMeasureValueItem>();
            foreach(DateMeasureValueItem itemto in measure.ListValues) {
                listItems.Add(itemto.ItemValue);
            }

            dualItem.ListCh1MeasureValue = listItems;
            dualItem.recalc();

            measure.Min = oneItem.Min;
            measure.Avg = oneItem.Avg;
            measure.Max = oneItem.Max;
            measure.MaxLevelOutTime = oneItem.MaxLevelOutTime;
            measure.MinLevelOutTime = oneItem.MinLevelOutTime;

            measure.MeasureValidID = dualItem.MeasureValidID;
            measure.MeasureNumber = dualItem.MeasureNumber;
            
            return(dualItem);
        }

        /// <summary>
        /// Extension that turns one schedule event into the binary calendar events to send; a null
        /// event gives null. For a cable the mixed-common check accepts, sampler 1 is sent forced
        /// to the common page and sampler 3 with the event's own page. Otherwise one event uses the
        /// event's sampler mask. A cable the dummy-common check accepts, with page type 2, gets one
        /// more forced-common event using the event's mask.
        /// </summary>
        public static IList<BinMeasureCalendarEvent> getBinMeasureCalendarEvent(this ScheduleEvent fidoEvent) {
            if(fidoEvent == null) {
                return null;
            }

            IList<BinMeasureCalendarEvent> listBinEvents = new List<BinMeasureCalendarEvent>();

            BinMeasureCalendarEvent binEvent = null;

            if(IFidoWorkaround.isG2OIntensiveCableWithMixedCommon(fidoEvent.Cable)) {
                int samplermask = ISampler.SAMPLER_1;

                binEvent = getCalendarEvent(fidoEvent, samplermask, true);

                if(binEvent != null) {
                    listBinEvents.Add(binEvent);
                }

                samplermask = ISampler.SAMPLER_3;
                binEvent = getCalendarEvent(fidoEvent, samplermask);

                if(binEvent != null) {
                    listBinEvents.Add(binEvent);
                }
            }
            else {
                binEvent = getCalendarEvent(fidoEvent, fidoEvent.SamplerMask);

                if(binEvent != null) {
                    listBinEvents.Add(binEvent);
                }
            }

            if(IFidoWorkaround.isG2OIntensiveCableWithDummyCommon(fidoEvent.Cable)) {
                int? inputchannelMask = fidoEvent.PageType;

                if(inputchannelMask != null && inputchannelMask == 2) {
                    binEvent = getCalendarEvent(fidoEvent, fidoEvent.SamplerMask, true);

                    if(binEvent != null) {
                        listBinEvents.Add(binEvent);
                    }
                }
            }

            return(listBinEvents);
        }

        /// <summary>
        /// Returns null only when the sampler mask is -1. A null mask compares as not equal to -1
        /// in C#, so it still yields an event carrying a null mask. The operator name is cut to its
        /// first 15 characters, so a 20-character name keeps 15, and Username must not be null.
        /// forceCommon replaces the measure and page type with long and common, leaving dates and
        /// mask as given.
        /// </summary>
        private static BinMeasureCalendarEvent getCalendarEvent(ScheduleEvent fidoEvent, int? samplermask, bool forceCommon = false) {
            string username = fidoEvent.Username;
            if(username.Length > 15) {
                username = username.Substring(0, 15);
            }

            if(samplermask != -1) {
                BinMeasureKey key = new BinMeasureKey();
                key.BeginDateTime = fidoEvent.FromDateTime;
                key.EndDateTime = fidoEvent.ToDateTime;
                key.MeasureType = fidoEvent.MeasureType;
                key.PageType = fidoEvent.PageType;

                key.SamplerMask = samplermask;

                if(forceCommon) {
                    key.MeasureType = IMeasureType.MEASURE_TYPE_LONG;
                    key.PageType = IPageType.PAGE_TYPE_COMMON;
                }

                BinMeasureCalendarEvent binEvent = new BinMeasureCalendarEvent() {
                    Key = key,
                    Operator = username,
                    Point = getSchedulePointName(fidoEvent),
                    State = 0
                };

                return(binEvent);
            }

            return(null);
        }

        /// <summary>
        /// Packs the point data into the '#'-separated text stored as the calendar event's Point,
        /// which toFidoScheduleEvent splits back by index: 0 point name, 1 point ID, 2 second name,
        /// 3 second ID, 4 cable, 5 shunt mA;mV, 6 TimeOn;TimeOff, 7 AC, 8 offset, 9 order code.
        /// </summary>
        public static string getSchedulePointName(ScheduleEvent fidoEvent) {
            AStringBuilder sbuilder = new AStringBuilder();

            string pointName;
            string pointId = "";
            string secondPointName;
            string secondPointId = "";
            string orderCode;

            // With an order code, each point is written as either its ID, when that is above 0, or
            // its name, never both. Without an order code, both are written: the point ID only
            // when it is above 0, and the second ID whenever it is set.
            if(fidoEvent.OrderCode != null && fidoEvent.OrderCode.Length > 0) {
                pointName = "";
                if(fidoEvent.PointID > 0) {
                    pointId = "" + fidoEvent.PointID;
                }
                else {
                    pointName = fidoEvent.PointName != null ? fidoEvent.PointName : "";
                }

                secondPointName = "";
                if(fidoEvent.SecondPointID > 0) {
                    secondPointId = "" + fidoEvent.SecondPointID;
                }
                else {
                    secondPointName = fidoEvent.SecondPointName != null ? fidoEvent.SecondPointName : "";
                }

                orderCode = fidoEvent.OrderCode;
            }
            else {
                pointName = fidoEvent.PointName != null ? fidoEvent.PointName : "";
                pointId = fidoEvent.PointID == null || fidoEvent.PointID.Value <= 0 ? "" : "" + fidoEvent.PointID;
                secondPointName = fidoEvent.SecondPointName != null ? fidoEvent.SecondPointName : "";
                secondPointId = fidoEvent.SecondPointID == null ? "" : ("" + fidoEvent.SecondPointID);
                orderCode = "";
            }

            // A missing cable is written as 0. The always-PBT check is tried first, so a cable
            // that passes both checks gets timing data and no shunt data.
            int specificCable = fidoEvent.Cable != null ? (int)fidoEvent.Cable : 0;

            string shuntData = "";
            string mobileData = "";
            if(ICable.isAlwaysPbtEnabled(specificCable)) {
                int off = fidoEvent.TimeOn != null ? (int)fidoEvent.TimeOn : 0;
                int on = fidoEvent.TimeOff != null ? (int)fidoEvent.TimeOff : 0;
                mobileData = Convert.ToString(off) + ";" + Convert.ToString(on);
            }
            else if(ICable.hasBronzeShunt(specificCable)) {
                int shuntMilliAmpere = fidoEvent.ShuntMilliAmpere != null ? (int)fidoEvent.ShuntMilliAmpere : 0;
                int shuntMilliVoltage = fidoEvent.ShuntMilliVoltage != null ? (int)fidoEvent.ShuntMilliVoltage : 0;
                shuntData = Convert.ToString(shuntMilliAmpere) + ";" + Convert.ToString(shuntMilliVoltage);
            }

            // For example, name A, ID 17, no second point, a cable value C that passes neither
            // check, no AC, no offset and no order code gives A#17###C#####. That is ten fields,
            // with the empty ones kept so the indexes stay fixed.
            sbuilder.Append(pointName).Append("#").Append(pointId).Append("#").Append(secondPointName)
                .Append("#").Append(secondPointId).Append("#").Append(specificCable)
                .Append("#").Append(shuntData).Append("#").Append(mobileData).Append("#");

            if(IBinaryStatusID.isTrue(fidoEvent.Ac)) {
                sbuilder.Append("AC");
            }

            sbuilder.Append("#");

            if(fidoEvent.MeasureOffset != null) {
                sbuilder.Append(MathUtil.formatThreeValue(fidoEvent.MeasureOffset, true));
            }

            sbuilder.Append("#").Append(orderCode);

            return(sbuilder.ToString());
        }

        /// <summary>
        /// Extension that turns calendar events read from a device into schedule events. An event
        /// is dropped with a log line if its key is missing or lacks dates, measure type or page
        /// type. It is also dropped if the filter rejects it or if its Point text cannot be parsed.
        /// A null or empty input gives an empty list, and filter and logger are used without null
        /// checks.
        /// </summary>
        public static List<ScheduleEvent> toListFidoScheduleEvents(this IList<BinMeasureCalendarEvent> listBinEvents,
                FilterSchedule filter, FidoDeviceConfiguration deviceConfig, Logger logger) {
            List<ScheduleEvent> listFidoEvents = new List<ScheduleEvent>();
            if(listBinEvents != null && listBinEvents.Count > 0) {
                // The cutoff is one hour before the current local time. At 10:00, an
                // only-scheduled event starting at 09:30 is kept and one starting at 08:30 is
                // skipped. A null start compares as false, so such an event is kept.
                DateTime now = DateUtility.addTime(DateTime.Now, DateUtility.CALENDAR.HOUR, -1);

                foreach(BinMeasureCalendarEvent binEvent in listBinEvents) {
                    BinMeasureKey key = binEvent.Key;
                    if(key == null || !key.hasDates() || !key.hasMeasureType() || !key.hasPageType()) {
                        string nullable = key == null ? "NULL" : key.ToString();
                        logger.error("GOTTEN INVALID BINMEASUREKEY {0} FROM DEVICE", nullable);
                        continue;
                    }

                    if(filter.IsRequestedEvent(binEvent) == false) {
                        logger.debug("EVENT {0} (ID {1}, STATE {2}) FILTERED !!", key.ToString(), binEvent.Index, binEvent.State);
                        continue;
                    }

                    ScheduleEvent fidoEvent = toFidoScheduleEvent(binEvent);

                    if(fidoEvent != null) {
                        if(fidoEvent.OnlyScheduled) {
                            if(fidoEvent.FromDateTime < now) {
                                logger.debug("SCHEDULED AT {0} OBSOLETE THAN {1}. SKIPPING EVENT WITH INDEX {2}!!",
                                DateFormatter.toLocaleDateTime(fidoEvent.FromDateTime.Value),
                                DateFormatter.toLocaleDateTime(now), fidoEvent.ScheduleIndex);

                                continue;
                            }
                        }

                        // The configuration's device ID and class overwrite the device ID that was
                        // taken from the key.
                        if(deviceConfig != null) {
                            fidoEvent.DeviceID = deviceConfig.DeviceID;
                            fidoEvent.DeviceClass = deviceConfig.DeviceClass;
                        }

                        listFidoEvents.Add(fidoEvent);
                    }
                }
            }

            return(listFidoEvents);
        }

        /// <summary>
        /// Unpacks a calendar event whose Point text was written by getSchedulePointName. Text that
        /// is null or has no '#' gives null. A two-field text is read as name and cable; any other
        /// length is read by the ten-field layout.
        /// </summary>
        private static ScheduleEvent toFidoScheduleEvent(BinMeasureCalendarEvent calendarEvent) {
            string pointID = calendarEvent.Point;

            if(pointID == null || !pointID.Contains("#")) {
                return null;
            }

            BinMeasureKey key = calendarEvent.Key;

            ScheduleEvent scheduleEvent = new ScheduleEvent();
            scheduleEvent.PageType = key.PageType;
            scheduleEvent.ScheduleIndex = calendarEvent.Index;
            scheduleEvent.State = calendarEvent.State;
            scheduleEvent.DeviceID = key.DeviceID;
            scheduleEvent.MeasureType = key.MeasureType;
            scheduleEvent.SamplerMask = key.SamplerMask;

            scheduleEvent.FromDateTime = key.BeginDateTime;
            scheduleEvent.ToDateTime = key.EndDateTime;

            scheduleEvent.Username = calendarEvent.Operator;

            ScheduleParameters parameters = new ScheduleParameters(StringUtility.splitText(pointID, '#', true));
            if(parameters.ParametersLength == 2) {
                scheduleEvent.PointName = parameters.getParameter<string>(0);

                scheduleEvent.Cable = parameters.getParameter<int?>(1);
            }
            else {
                scheduleEvent.PointName = parameters.getParameter<string>(0);

                scheduleEvent.PointID = parameters.getParameter<int?>(1);
                scheduleEvent.Cable = parameters.getParameter<int?>(4);

                scheduleEvent.ShuntMilliAmpere = parameters.getSubParameter<int?>(5, ";", 0);
                scheduleEvent.ShuntMilliVoltage = parameters.getSubParameter<int?>(5, ";", 1);

                scheduleEvent.TimeOn = parameters.getSubParameter<int?>(6, ";", 0);
                scheduleEvent.TimeOff = parameters.getSubParameter<int?>(6, ";", 1);

                scheduleEvent.Ac = IBinaryStatusID.getStatus(parameters.hasTextParameter(7, "AC"));
                scheduleEvent.MeasureOffset = parameters.getParameter<double?>(8);
                scheduleEvent.OrderCode = parameters.getParameter<string>(9);

                // For a cable the dummy-common check accepts, an event whose key is on the common
                // page is dropped by returning null. The second-point fields are read only when
                // the cable has a second point.
                if(scheduleEvent.Cable != null) {
                    if(IFidoWorkaround.isG2OCableDummyCommon(scheduleEvent.Cable) && key.PageType == IPageType.PAGE_TYPE_COMMON) {
                        return null;
                    }

                    if(ICable.hasG2OSecondPoint(scheduleEvent.Cable)) {
                        scheduleEvent.SecondPointName = parameters.getParameter<string>(2);
                        scheduleEvent.SecondPointID = parameters.getParameter<int?>(3);
                    }
                }
            }

            // When no cable was found, the whole raw Point text becomes the name, and the cable
            // and AC status fall back to 302 and 1.
            if(scheduleEvent.Cable == null) {
                scheduleEvent.PointName = pointID;
                scheduleEvent.Cable = 302;
                scheduleEvent.Ac = 1;
            }

            return scheduleEvent;
        }
    }
}
