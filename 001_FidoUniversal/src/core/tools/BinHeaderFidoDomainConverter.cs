/*
 * Converts binary device messages (birth, device configuration, sampler configuration, smart
 * monitor, calibrations) into the pressure-device domain model held by a ReviewAction. Each push
 * method reads and writes the shared action: its PressureDevice, its Birth, and its sampler
 * collections (Extras, Digitals, and the analog samplers it looks up by type, id or mask). Birth
 * should be pushed first, because the configuration and monitor methods read action.Birth to tell
 * G3P from G4P devices and to convert the external battery scale. The sampler configuration and
 * monitor methods fill samplers that must already exist in the action. Without them, the
 * configuration method logs and skips, and the fillers skip silently. Monitor readings flow
 * through a generic filler base class that resolves each sampler by mask and delegates
 * type-specific fields to its analog, contact and counter subclasses.
 */
using TorneLor.utility;
using FidoUniversal.customization;
using FidoUniversal.domain;
using FidoUniversal.domain.id;
using FidoUniversal.domain.pressure;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.utility;
using System;
using System.Collections.Generic;

namespace FidoUniversal.core.tools
{
    /// <summary>
    /// Holds the target action and a logger. Every public push method returns false when its input
    /// is null or empty, and otherwise returns true even when individual entries were skipped.
    /// </summary>
    class BinHeaderFidoDomainConverter
    {
        /// <summary>
        /// The domain aggregate every push method mutates. The monitor fillers reach it through
        /// their outerInstance reference.
        /// </summary>
        public ReviewAction action;
        /// <summary>
        /// Used to report samplers that a configuration or calibration names but the action does
        /// not contain.
        /// </summary>
        public Logger logger;

        public BinHeaderFidoDomainConverter(ReviewAction action,Logger logger)
        {
            this.action = action;
            this.logger = logger;
        }

        /// <summary>
        /// Returns false without touching the action when the message or its Configuration is null.
        /// Otherwise it makes sure a device exists and is marked ready. When the pressure section
        /// is present, it sets up the extra samplers and copies the listener and sampling settings.
        /// </summary>
        public virtual bool pushBinDeviceConfiguration(BinDeviceConfiguration message)
        {
            if (message == null || message.Configuration == null)
            {
                return false;
            }
            var ok = true;
            var configuration = message.Configuration;
            // The birth, configuration and smart-monitor methods all create the device the same
            // way, so those messages can arrive in any order without meeting a null device.
            var pressureDevice = action.PressureDevice;
            if (pressureDevice == null)
            {
                pressureDevice = new PressureDevice();
                action.PressureDevice = pressureDevice;
            }
            pressureDevice.Ready = true;
            // A fresh customization is built on each call, and its checks decide which extra
            // samplers get written.
            var customization = new FidoCustomization();
            var pressureConfiguration = configuration.DeviceConfigurationPressure;
            if (pressureConfiguration != null)
            {
                var isG3PDevice =  action != null && action.Birth != null && IDeviceClass.isG3PDevice(action.Birth.DeviceClass);
                    // Extras are only configured when sampler type 6 is available. Each kind is
                    // then gated by its own customization switch, and every one is written with
                    // denied set to false.
                    if (customization.isAvailableSamplerType(6))
                    {
                        if (customization.useExtraBattery())
                        {
                            // Extra ids 1, 2 and 3 (battery, GSM CSQ, GSM dBm) are the same ids
                            // pushBinDeviceSmartMonitor writes live readings into, so the two
                            // methods must stay in agreement.
                            pushExtraSampler(pressureConfiguration.CommunicationBatteryID, pressureConfiguration.OperatorCodeBattery, 1, false);
                        }

                        if (customization.useExtraCsq())
                        {
                            pushExtraSampler(pressureConfiguration.CommunicationGsmCSQID, pressureConfiguration.OperatorCodeGsmCSQ, 2, false);
                        }

                        if (customization.useExtraDbm())
                        {
                            pushExtraSampler(pressureConfiguration.CommunicationGsmDbmID, pressureConfiguration.OperatorCodeGsmDBM, 3, false);
                        }

                        if (customization.useExtraExternalBattery())
                        {
                            // The external battery uses extra id 4 and also stores a scale
                            // converted from the raw value using action.Birth.
                            pushExternalBatterySampler(pressureConfiguration.CommunicationExternalBatteryID, pressureConfiguration.OperatorCodeExternalBattery, pressureConfiguration.ExternalBatteryScale, false);
                        }
                    }

                // These device fields are only overwritten when a pressure section is present.
                // Without one, earlier values remain.
                pressureDevice.DeviceScadaID = pressureConfiguration.CommunicationDeviceID;
                pressureDevice.ListenerMirrorPort = pressureConfiguration.ListenerMirrorPort;
                pressureDevice.ListenerMode = pressureConfiguration.ListenerMode;
                pressureDevice.ListenerPowerSafeMode = pressureConfiguration.ListenerPowerSafeMode;
                pressureDevice.ListenerServerPort = pressureConfiguration.ListenerServerPort;
                pressureDevice.MeasureEverySeconds = pressureConfiguration.SamplingInterval;
            }

            return ok;
        }

        /// <summary>
        /// Stores the birth on the action before anything else, because later messages read
        /// action.Birth for the device class. It then builds firmware from the birth and copies the
        /// identity fields onto the device.
        /// </summary>
        public virtual bool pushBinBirth(BinBirth birth)
        {
            if (birth == null)
            {
                return false;
            }
            action.Birth = birth;
            var ok = true;
            var pressureDevice = action.PressureDevice;
            if (pressureDevice == null)
            {
                pressureDevice = new PressureDevice();
                action.PressureDevice = pressureDevice;
            }
            var firmware = new FidoFirmware();
            firmware.pushBinBirth(birth);
            // The Golem and SNode flags are only updated when the class mask is present. With no
            // mask, any earlier values are left untouched.
            if (birth.DeviceClassMask.HasValue)
            {
                // Tests the Golem and SNode class bits separately against the same mask, so both
                // flags can be true at once.
                var Golem = BitMaskUtility.areBitsSet(IDeviceClassMask.DEVICE_CLASS_G2P_GARDAREL_GOLEM, birth.DeviceClassMask.Value);
                var SNode = BitMaskUtility.areBitsSet(IDeviceClassMask.DEVICE_CLASS_G2P_GARDAREL_SNODE, birth.DeviceClassMask.Value);
                pressureDevice.Golem = Golem;
                pressureDevice.SNode = SNode;
            }
            pressureDevice.Firmware = firmware;
            pressureDevice.DeviceID = birth.DeviceID;
            pressureDevice.MacAddress = birth.MacAddress;
            pressureDevice.Ready = true;
            return ok;
        }

        /// <summary>
        /// Returns false for a null or empty list. For each sampler-mask/configuration pair it maps
        /// the input id to an analog pressure type and unit, fills the matching analog sampler,
        /// then fills the digital sampler for the same mask, and finally runs the deny pass for the
        /// device generation.
        /// </summary>
        public virtual bool pushBinSamplerConfiguration(BinSamplerConfiguration message)
        {
            if (message == null || message.ListSamplerConfigurations == null || message.ListSamplerConfigurations.Empty)
            {
                return false;
            }
            var customization = new FidoCustomization();
            var g3Device = false;
            var g4Device = false;
            // Without a stored birth, both flags stay false and no deny pass runs at the end.
            if ( action != null && action.Birth != null)
            {
                var deviceClass = action.Birth.DeviceClass;
                g3Device = IDeviceClass.isG3PDevice(deviceClass);
                g4Device = IDeviceClass.isG4PDevice(deviceClass);
            }

            var ok = true;
            foreach (var pair in message.ListSamplerConfigurations)
            {
                var samplerMask = pair.Key;
                var configuration = pair.Value;
                var pressureConfiguration = configuration.SamplerConfigurationPressure;
                // An entry without a pressure section is logged and skipped entirely, so neither
                // its analog nor its digital sampler is updated.
                if (pressureConfiguration == null)
                {
                    logger.error("NO PRESSURE-CONFIGURATION FOUN FOR SAMPLER-MASK=%s.. POSSIBLE JNI PROBLEMS?", samplerMask);
                    continue;
                }
                var pressureType = 0;
                var idFiller = 0;
                var samplerID = 0;
                var inputID = configuration.SamplerInputID;
                if (inputID != null)
                {
                    // Input 6 gives type 4, unit 3. Input 5 gives type 4, unit 4. Input 3 gives
                    // type 3, unit 1. Input 0 gives type 5, unit 3. Any other value leaves type,
                    // unit and sampler id at 0. For example, input 5 yields pressureType 4 and
                    // idFiller 4, with the sampler id derived from the mask and type 4.
                    switch (inputID.Value)
                    {
                        case 6:
                            pressureType = 4;
                            idFiller = 3;
                            samplerID = IPressureSamplerID.getPressureAnalogSamplerID(samplerMask, pressureType);
                            break;

                        case 5:
                            pressureType = 4;
                            idFiller = 4;
                            samplerID = IPressureSamplerID.getPressureAnalogSamplerID(samplerMask, pressureType);
                            break;

                        case 3:
                            pressureType = 3;
                            idFiller = 1;
                            samplerID = IPressureSamplerID.getPressureAnalogSamplerID(samplerMask, pressureType);
                            break;

                        case 0:
                            pressureType = 5;
                            idFiller = 3;
                            samplerID = IPressureSamplerID.getPressureAnalogSamplerID(samplerMask, pressureType);
                            break;
                    }
                }

              
                // When the input id is null or unmapped, pressureType is still 0, and the analog
                // step depends on whether type 0 is available. The lookup itself only runs with a
                // non-null input id, so a null id always leads to the logging branch.
                if (customization.isAvailableSamplerType(pressureType))
                {
                    AnalogPressureSampler analog = null;
                    if (inputID != null)
                    {
                        analog = action.getAnalogSampler(pressureType, samplerID);
                    }
                    if (analog == null)
                    {
                        // Masks whose sampler number is above 8 are logged at debug level instead
                        // of error, since those numbers are treated as digital-only.
                        if (SamplerUtility.getSamplerByMask(samplerMask.Value) > 8)
                        {
                            logger.debug("NO ANALOG-PRESSURE-SAMPLER FOUND FOR SAMPLERS > 8 (ONLY DIGITALS)");
                        }
                        else
                        {
                            logger.error("NO ANALOG-PRESSURE-SAMPLER FOUND FOR TYPE=%s SAMPLER=%s IN DEVICE-CONFIGURATION", pressureType, samplerID);
                        }
                    }
                    else
                    {
                            // idFiller is passed as the unit and inputID as the scale, which
                            // becomes SamplerInput and the ADC input for the range calculation.
                            pushAnalogSampler(analog, configuration, pressureConfiguration, pressureType, idFiller, inputID);
                    }
                }

                // samplerID is reassigned to the plain sampler number for the mask. The digital
                // lookup runs whether or not the analog branch succeeded.
                samplerID = SamplerUtility.getSamplerByMask(samplerMask.Value);
                var digital = action.getDigitalSampler(samplerID);
                if (digital == null)
                {
                    logger.error("NO DIGITAL-PRESSURE-SAMPLER FOUND FOR SAMPLER=%s SAMPLER-MASK=%s IN DEVICE-CONFIGURATION", samplerID, samplerMask);
                    continue;
                }
                var type = digital.Type;
                // A digital sampler with no Type is skipped, because its type is what gets checked
                // against the customization.
                if (type == null)
                {
                    continue;
                }
                if (customization.isAvailableSamplerType(type.Value))
                {
                    pushDigitalSampler(digital, configuration, pressureConfiguration);
                }
            }

            // The deny pass runs once, after all entries are filled. G3P is tested first, so a
            // class matching both would get the G3P rules.
            if (g3Device)
            {
                denyG3PSamplers();
            }
            else if (g4Device)
            {
                denyG4PSamplers();
            }
            return ok;
        }

        /// <summary>
        /// Stores the raw message on the action, ensures a ready device, copies the status and
        /// machine monitors onto the device and extras, then runs the three sampler fillers.
        /// </summary>
        public bool pushBinDeviceSmartMonitor(BinDeviceSmartMonitor message)
        {
            if (message == null)
            {
                return false;
            }
            var ok = true;
            PressureDevice pressureDevice = action.PressureDevice;
            action.PressureSmartMonitor = message;
            if (pressureDevice == null)
            {
                pressureDevice = new PressureDevice();
                action.PressureDevice = pressureDevice;
            }
            pressureDevice.Ready = true;
           
            var g4Device = false;
            if (action != null && action.Birth != null)
            {
                g4Device = IDeviceClass.isG4PDevice(action.Birth.DeviceClass);
            }
            var monitor = message.Monitor;

            if (monitor != null)
            {
                pressureDevice.Battery = monitor.Battery;
                // The device mask is reset to 0 on every monitor update rather than taken from the
                // message.
                pressureDevice.DeviceMask = 0;
                pressureDevice.BootMask = monitor.BootstrapMask;
                pressureDevice.RestartCounter = monitor.SystemRestartCounter;
                pressureDevice.MonitorStatusMask = monitor.MonitorStatusMask;
                var list = action.Extras;
                // Missing readings are written as 0 rather than left at their old values. Extra
                // ids 3, 2 and 1 match those configured in pushBinDeviceConfiguration.
                list.getSampler(3).SamplerValue = monitor.Dbm.HasValue ? (float)monitor.Dbm : 0;
                list.getSampler(2).SamplerValue = monitor.GsmSQ.HasValue ? (float)monitor.GsmSQ : 0;
                list.getSampler(1).SamplerValue = monitor.Battery.HasValue ? (float)monitor.Battery : 0;
            }
            var machine = message.MachineMonitor;
            if (machine != null)
            {
                // On G4P devices the device's ExternalBattery field is not updated, but the
                // voltage is still written to extra 4 below.
                if (!g4Device)
                {
                    pressureDevice.ExternalBattery = machine.ExternalBatteryVoltage;
                }
               
                pressureDevice.DeviceDateTime = machine.DeviceDateTime;
                pressureDevice.LastEventConfirm = machine.LastEventConfirm;
                pressureDevice.LastEventFetch = machine.LastEventFetch;
                pressureDevice.LastListenerOpen = machine.LastListenerOpen;
                pressureDevice.LastModbusCommand = machine.LastModbusCommand;
                pressureDevice.LastModemRestart = machine.LastModemRestart;
                pressureDevice.LastScadaContact = machine.LastScadaContact;
                pressureDevice.DeviceScadaID = machine.ScadaID;
                pressureDevice.SystemLifeTime = machine.SystemLifeTime;
                pressureDevice.UnconfirmedEventCounter = machine.UnconfirmedEventCounter;
                pressureDevice.ListenerMirror = machine.ListenerMirror;
                pressureDevice.ListenerScada = machine.ListenerScada;
                pressureDevice.SocketMirror = machine.SocketMirror;
                pressureDevice.SocketScada = machine.SocketScada;
                pressureDevice.DeviceStatusMask = machine.DeviceStatusMask;
                pressureDevice.ModemStatusMask = machine.ModemStatusMask;
                action.Extras.getSampler(4).SamplerValue = machine.ExternalBatteryVoltage.HasValue ? (float)machine.ExternalBatteryVoltage : 0;
            }

            // Analog, contact and counter fillers run in that order. Contact and counter both
            // write CurrentState on Digitals, so for a mask present in both maps the counter state
            // is the one kept.
            var filler = new AnalogSamplerMonitorFiller(this, message.AnalogSamplers);
            filler.execute();
            var contact = new ContactSamplerMonitorFiller(this, message.DigitalSamplers);
            contact.execute();
            var counter = new CounterSamplerMonitorFiller(this, message.CounterSamplers);
            counter.execute();

            return ok;
        }

        /// <summary>
        /// Returns false for a null or empty list and otherwise true, even when entries are
        /// skipped. Each entry with an input is applied to the active analog sampler for that
        /// input.
        /// </summary>
        public virtual bool pushListCalibrations(IList<BinCalibration> list)
        {
            if (list == null || list.Count == 0)
            {
                return false;
            }
            foreach (BinCalibration calibration in list)
            {
                var input = calibration.Input;
                if (input != null)
                {
                    // The calibration input is zero-based while sampler numbers start at 1. Input
                    // 0 becomes sampler 1, and that sampler's mask is used for the lookup.
                    var mask = SamplerUtility.getMaskBySampler(input.Value + 1);
                    var analog = action.getActiveAnalogSampler(mask);
                    if (analog == null)
                    {
                        logger.error("NO ANALOG-PRESSURE-SAMPLER FOUND FOR SAMPLER-MASK %s IN ACTIVA-ANALOG-SAMPLERS", mask);
                        continue;
                    }
                    // A sampler that is not a type sensor has its sensor code, data and type
                    // cleared. A type sensor only receives sensor data when the calibration
                    // carries some, otherwise it keeps what it had.
                    if (!analog.TypeSensor)
                    {
                        var sensorData = calibration.SensorData;
                        analog.SensorCode = null;
                        analog.SensorData = null;
                        analog.SensorType = null;
                    }
                    else
                    {
                        var sensorData = calibration.SensorData;
                        if (sensorData != null)
                        {
                            analog.SensorCode = sensorData.SensorCode;
                            analog.SensorData = sensorData;
                        }
                    }
                    // The correction is replaced only when present, so an entry without correction
                    // data keeps the previous correction.
                    var correctionData = calibration.CorrectionData;
                    if (correctionData != null)
                    {
                        analog.Correction = correctionData;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes extra sampler 4 through the common extra path, then overwrites its scale with the
        /// value converted from raw using the stored birth.
        /// </summary>
        private void pushExternalBatterySampler(int? scadaAddress, string operatorCode, int? externalBatteryScale, bool denied)
        {
            pushExtraSampler(scadaAddress, operatorCode, 4, denied);
            var external = action.Extras.getSampler(4);
            externalBatteryScale = IFidoExternalBatteryScale.getValueFromRaw(externalBatteryScale, action.Birth);
            external.ExternalBatteryScale = externalBatteryScale;
        }

        /// <summary>
        /// A null or non-positive SCADA address is normalised to 0, and the sampler is active (1)
        /// only for a positive address. For example, address -5 becomes 0 with Active 0, while
        /// address 120 stays 120 with Active 1.
        /// </summary>
        private void pushExtraSampler(int? scadaAddress, string operatorCode, int? extraSamplerID, bool denied)
        {
            if (scadaAddress == null || scadaAddress <= 0)
            {
                scadaAddress = 0;
            }
            var extra = action.Extras.getSampler(extraSamplerID);
            extra.ScadaAddress = scadaAddress;
            extra.OperatorCode = operatorCode;
            extra.Active = (scadaAddress > 0) ? 1 : 0;
            extra.Denied = denied;
        }

        /// <summary>
        /// A sampler is active only when its configuration flags are positive and it has a positive
        /// communication id. An inactive sampler gets SCADA address 0 and an empty operator code.
        /// </summary>
        private void pushAnalogSampler(AnalogPressureSampler analog, SamplerConfiguration configuration, SamplerConfigurationPressure pressureConfiguration, int type, int unit, int? scale)
        {
            analog.SamplerActive = configuration.Flags != null && configuration.Flags.GetValueOrDefault() > 0;
            if (analog.SamplerActive)
            {
                analog.SamplerActive = pressureConfiguration.CommunicationSamplerID != null && pressureConfiguration.CommunicationSamplerID.GetValueOrDefault() > 0;
            }
            analog.SamplerInput = scale;
            analog.Type = type;
            analog.ScadaAddress = analog.SamplerActive ? pressureConfiguration.CommunicationSamplerID : 0;
            analog.OperatorCode = analog.SamplerActive ? pressureConfiguration.AnalogOperatorCode : "";
            analog.StabilizationTime = pressureConfiguration.SettlingDelay;
            analog.Unit = unit;
            // Bands arrive in thousandths and are scaled by getFloatValue, so 2500 becomes 2.5.
            // The authority ranges feed the outer HighHigh and LowLow bands, and the device ranges
            // feed the inner bands.
            analog.HighHighBand = getFloatValue(configuration.AuthorityUpRange);
            analog.HighLowBand = getFloatValue(configuration.DeviceUpRange);
            analog.LowHighBand = getFloatValue(configuration.DeviceDownRange);
            analog.LowLowBand = getFloatValue(configuration.AuthorityDownRange);
            analog.DeadBand = getFloatValue(pressureConfiguration.DeadBand);
            // A missing offset, limit or full scale is treated as 0 in the ADC range calculation.
            var offset = (configuration.Offset != null) ? (int)configuration.Offset : 0;
            var limit = (configuration.Limit != null) ? (int)configuration.Limit : 0;
            var fullScale = (configuration.FullScale != null) ? (int)configuration.FullScale : 0;

            // scale is cast without a null check. The caller only finds an analog sampler after a
            // non-null input id, which is what gets passed here.
            var downRange = AnalogPressureSampler.getRangeMinFromAdc((int)scale, offset, limit, fullScale);
            var upRange = AnalogPressureSampler.getRangeMaxFromAdc((int)scale, offset, limit, fullScale);
            // Ranges above 1000 are divided by 1000, while a range of exactly 1000 or less is kept
            // as computed.
            if (downRange > 1000)
            {
                downRange /= 1000;       
            }
            if (upRange > 1000)
            {
                upRange /= 1000;        
            }
            analog.OperativeDownRange = downRange;
            analog.OperativeUpRange = upRange;

            // Hands the updated sampler back to the action after all fields are set.
            action.pushAnalogSampler(analog);
        }

        /// <summary>
        /// A digital sampler is active when its communication id is positive, and its unit is fixed
        /// at 9. Polarity is 2 when the invert-state bit is set and 1 otherwise. The type is only
        /// decided for active samplers, so an inactive one keeps its previous Type.
        /// </summary>
        private void pushDigitalSampler(DigitalPressureSampler digital, SamplerConfiguration configuration, SamplerConfigurationPressure pressureConfiguration)
        {
            digital.SamplerActive = pressureConfiguration.CommunicationDigitalID != null && pressureConfiguration.CommunicationDigitalID.GetValueOrDefault() > 0;
            digital.ScadaAddress = digital.SamplerActive ? pressureConfiguration.CommunicationDigitalID : 0;
            digital.OperatorCode = digital.SamplerActive ? pressureConfiguration.DigitalOperatorCode : "";
            digital.Unit = 9;
            // A null pulse-option mask counts as 0, meaning no bits are set, which gives polarity
            // 1 and no counter flag.
            int r = (pressureConfiguration.PulseOptionMask == null) ? 0 : pressureConfiguration.PulseOptionMask.Value;
            digital.Polarity = ((r & IPulseOptionMask.PULSE_OPTION_INVERT_STATE) != 0) ? 2 : 1;
            digital.Multiplier = pressureConfiguration.PulseCountTick;
            if (digital.SamplerActive)
            {
                // Ids 3000 to 3999 inclusive are always pulse (type 2). Outside that range, the
                // counter bit decides. For example, id 3005 gives type 2, id 1005 with the counter
                // bit gives 2, and without it gives 1.
                var pulse = pressureConfiguration.CommunicationDigitalID >= 3000 && pressureConfiguration.CommunicationDigitalID <= 3999;
                if (!pulse)
                {
                    pulse = (r & IPulseOptionMask.PULSE_OPTION_COUNTER) != 0;
                }
                digital.Type = pulse ? 2 : 1;
            }
            action.pushDigitalSampler(digital);
        }

        /// <summary>
        /// Converts a value in thousandths to a float, for example 1234 becomes 1.234. Null becomes
        /// 0.
        /// </summary>
        public float getFloatValue(int? value)
        {
            if (value != null)
            {
                return value.Value / 1000.0f;
            }
            return 0;
        }

        /// <summary>
        /// Returns the value unscaled, but as a float. Null becomes 0.
        /// </summary>
        public float getIntValue(int? value)
        {
            if (value != null)
            {
                return value.Value;
            }
            return 0;
        }

        /// <summary>
        /// Applies the G3P limits to sensors, transmitters, temperatures and digitals. Unlike the
        /// G4P pass, extras are not included.
        /// </summary>
        private void denyG3PSamplers()
        {
            denySamplers(action.Sensors.ListSampler, false);
            denySamplers(action.Transmitters.ListSampler, false);
            denySamplers(action.Temperatures.ListSampler, false);
            denySamplers(action.Digitals.ListSampler, false);
        }

        /// <summary>
        /// Applies the G4P limits to the same four collections plus the extras.
        /// </summary>
        private void denyG4PSamplers()
        {
            denySamplers(action.Sensors.ListSampler, true);
            denySamplers(action.Transmitters.ListSampler, true);
            denySamplers(action.Temperatures.ListSampler, true);
            denySamplers(action.Digitals.ListSampler, true);
            denySamplers(action.Extras.ListSampler, true);
        }

        /// <summary>
        /// Skips a null or empty collection. Each sampler's Type must be non-null, since its value
        /// is read directly. These passes only ever set Denied to true and never clear it.
        /// </summary>
        private void denySamplers<T1>(IDictionary<int?, T1> listSamplers, bool g4p) where T1 : PressureSampler
        {
            if (listSamplers != null && listSamplers.Count > 0)
            {
                foreach (KeyValuePair<int?, T1> pair in listSamplers)
                {
                    int? iD = pair.Key;
                    var sampler = pair.Value as PressureSampler;
                    if (sampler != null)
                    {
                        if (g4p)
                        {
                            denyG4PSampler(sampler, sampler.Type.Value, iD);
                        }
                        else
                        {
                            denyG3PSampler(sampler, sampler.Type.Value, iD);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Under G3P rules, type 4 samplers above id 2 are denied, every type 5 sampler is denied,
        /// type 3 above id 1, types 1 and 2 above id 4, and type 6 above id 3. A null id compares
        /// false, so it is never denied except for type 5.
        /// </summary>
        private void denyG3PSampler(PressureSampler sampler, int type, int? samplerID)
        {
            switch (type)
            {
                case 4:
                    if (samplerID > 2)
                    {
                        sampler.Denied = true;
                    }
                    break;

                case 5:
                    sampler.Denied = true;
                    break;

                case 3:
                    if (samplerID > 1)
                    {
                        sampler.Denied = true;
                    }
                    break;

                case 1:
                case 2:
                    if (samplerID > 4)
                    {
                        sampler.Denied = true;
                    }
                    break;

                case 6:
                    if (samplerID > 3)
                    {
                        sampler.Denied = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// G4P rules match G3P except for types 1 and 2: type 1 is denied above id 2 and type 2
        /// above id 1. For example, a type 1 sampler with id 3 survives under G3P but is denied
        /// here.
        /// </summary>
        private void denyG4PSampler(PressureSampler sampler, int type, int? samplerID)
        {
            switch (type)
            {
                case 4:
                    if (samplerID > 2)
                    {
                        sampler.Denied = true;
                    }
                    break;

                case 5:
                    sampler.Denied = true;
                    break;

                case 3:
                    if (samplerID > 1)
                    {
                        sampler.Denied = true;
                    }
                    break;

                case 1:
                    if (samplerID > 2)
                    {
                        sampler.Denied = true;
                    }
                    break;

                case 2:
                    if (samplerID > 1)
                    {
                        sampler.Denied = true;
                    }
                    break;

                case 6:
                    if (samplerID > 3)
                    {
                        sampler.Denied = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Shared loop for applying monitor readings. It walks a map from sampler mask to monitor and
    /// resolves each sampler through the subclass. It sets the event counter to 1 and the common
    /// value, then lets the subclass fill type-specific fields. A mask with no matching sampler is
    /// skipped without logging. It returns false for a null or empty map and true otherwise.
    /// </summary>
    public abstract class ElrarexSamplerMonitorFiller<V, S, T> where V : IElrarexSamplerValue where S : PressureSampler where T : IElrarexSamplerMonitor
    {
        private readonly BinHeaderFidoDomainConverter outerInstance;

        /// <summary>
        /// Keyed by sampler mask. Subclasses decide how a mask maps to a sampler.
        /// </summary>
        private HashMap<int, T> mapMonitors;

        internal ElrarexSamplerMonitorFiller(BinHeaderFidoDomainConverter outerInstance, HashMap<int, T> mapMonitors)
        {
            this.outerInstance = outerInstance;
            this.mapMonitors = mapMonitors;
        }

        public bool execute()
        {
            if (mapMonitors == null || mapMonitors.Count == 0)
            {
                return false;
            }
            var ok = true;
            foreach (KeyValuePair<int, T> pair in mapMonitors)
            {
                var samplerMask = pair.Key;
                var value = pair.Value.ElrarexSamplerValue;
                S pressureSampler = getPressureSampler(samplerMask);
                if (pressureSampler != null)
                {
                    pressureSampler.UnconfirmedEventCounter = 1;
                    // Counter values are stored as-is, while other values arrive in thousandths.
                    // The same raw 1500 becomes 1500 for a counter but 1.5 otherwise.
                    if (value.ElrarexSamplerCounterValue)
                    {
                        pressureSampler.SamplerValue = (float)value.ElrarexSamplerValue;
                    }
                    else
                    {
                        pressureSampler.SamplerValue = outerInstance.getFloatValue(value.ElrarexSamplerValue);
                    }
                    // The cast assumes the monitor's value object is the subclass's value type V.
                    fill(pressureSampler, (V)value);
                }
            }
            return ok;
        }

        public abstract S getPressureSampler(int? samplerMask);

        public abstract void fill(S sampler, V value);
    }

    /// <summary>
    /// Resolves samplers among the action's active analog samplers by mask. Corrected and driver
    /// values are copied unscaled, while thresholds are scaled from thousandths.
    /// </summary>
    public class AnalogSamplerMonitorFiller : ElrarexSamplerMonitorFiller<AnalogSamplerValue, AnalogPressureSampler, AnalogSamplerMonitor>
    {
        /// <summary>
        /// Kept separately because the base class's reference is private and both overrides need
        /// the action.
        /// </summary>
        private readonly BinHeaderFidoDomainConverter outerInstance;

        internal AnalogSamplerMonitorFiller(BinHeaderFidoDomainConverter outerInstance, HashMap<int, AnalogSamplerMonitor> mapMonitors) : base(outerInstance, mapMonitors)
        {
            this.outerInstance = outerInstance;
        }

        public override void fill(AnalogPressureSampler sampler, AnalogSamplerValue value)
        {
            sampler.CorrectedValue = outerInstance.getIntValue(value.CorrectedValue);
            sampler.DriverValue = outerInstance.getIntValue(value.DriverValue);
            sampler.CurrentHighThreshold = outerInstance.getFloatValue(value.HighBandValue);
            sampler.CurrentLowThreshold = outerInstance.getFloatValue(value.LowBandValue);
        }

        public override AnalogPressureSampler getPressureSampler(int? samplerMask)
        {
            return outerInstance.action.getActiveAnalogSampler(samplerMask);
        }
    }

    /// <summary>
    /// Converts the mask to a sampler number and looks it up in the action's digital samplers. It
    /// then sets the current state from the driver's returned value.
    /// </summary>
    public class ContactSamplerMonitorFiller : ElrarexSamplerMonitorFiller<DigitalSamplerValue, DigitalPressureSampler, DigitalSamplerMonitor>
    {
        private readonly BinHeaderFidoDomainConverter outerInstance;

        internal ContactSamplerMonitorFiller(BinHeaderFidoDomainConverter outerInstance, HashMap<int, DigitalSamplerMonitor> mapMonitors) : base(outerInstance, mapMonitors)
        {
            this.outerInstance = outerInstance;
        }

        public override void fill(DigitalPressureSampler sampler, DigitalSamplerValue value)
        {
            sampler.CurrentState = value.DriverReturnedValue;
        }

        public override DigitalPressureSampler getPressureSampler(int? samplerMask)
        {
            var digitalRaw = SamplerUtility.getSamplerByMask(samplerMask.Value);
            return outerInstance.action.Digitals.getSampler(digitalRaw);
        }
    }

    /// <summary>
    /// Uses the same digital lookup as the contact filler but takes the state from the counter's
    /// current state. Because it runs after the contact filler, its state wins for any shared mask.
    /// </summary>
    public class CounterSamplerMonitorFiller : ElrarexSamplerMonitorFiller<CounterSamplerValue, DigitalPressureSampler, CounterSamplerMonitor>
    {
        private readonly BinHeaderFidoDomainConverter outerInstance;

        internal CounterSamplerMonitorFiller(BinHeaderFidoDomainConverter outerInstance, HashMap<int, CounterSamplerMonitor> mapMonitors) : base(outerInstance, mapMonitors)
        {
            this.outerInstance = outerInstance;
        }

        public override void fill(DigitalPressureSampler sampler, CounterSamplerValue value)
        {
            sampler.CurrentState = value.CurrentState;
        }

        public override DigitalPressureSampler getPressureSampler(int? samplerMask)
        {
            var digitalRaw = SamplerUtility.getSamplerByMask(samplerMask.Value);
            return outerInstance.action.Digitals.getSampler(digitalRaw);
        }
    }
}
