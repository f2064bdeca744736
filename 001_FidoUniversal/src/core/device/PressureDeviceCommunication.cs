/*
 * Reads a pressure device's configuration in a fixed order: device configuration, sampler
 * configuration, per-sampler calibration data, then the smart monitor. All four results then go to
 * onDeviceConfiguration. Each GET starts from a template message filled by blow(). The sampler set
 * in the template is chosen from the birth record: twelve samplers for the expander class, seven
 * for G3P or G4P, and the message's own default otherwise. Smart-monitor requests carry the
 * multimeterModeReading flag in their status mask.
 */
using TorneLor.utility;
using FidoUniversal.domain;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.utility;
using System.Collections.Generic;
using System.Threading;

namespace FidoUniversal.core.device
{
    internal class PressureDeviceCommunication : DeviceCommunication
    {
        public PressureDeviceCommunication(CoreContext context) : base(context)
        {
            multimeterModeReading = false;
        }

        /// <summary>
        /// Copied into the multimeter-mode status bit of every smart-monitor request.
        /// </summary>
        private bool multimeterModeReading;


        public BinDeviceConfiguration newGetBinDeviceConfiguration()
        {
            // The pressure section is filled by ClassUtility.blow before it is attached, and the
            // outer message is blown after that.
            DeviceConfigurationPressure pressureConfiguration = new DeviceConfigurationPressure();
            ClassUtility.blow(pressureConfiguration);

            DeviceConfiguration configuration = new DeviceConfiguration();
            configuration.DeviceConfigurationPressure = pressureConfiguration;


            BinDeviceConfiguration binMessage = new BinDeviceConfiguration();
            binMessage.Configuration = configuration;
            binMessage.blow();
            return binMessage;
        }


        private BinSamplerConfiguration newGetBinSamplerConfiguration()
        {
            BinSamplerConfiguration binMessage = new BinSamplerConfiguration();


            // The order of checks decides precedence. A device that passes hasExpanderDevice asks
            // for samplers 1 to 12 even if it is also G3P or G4P, G3P and G4P ask for 1 to 7, and
            // any other device uses the blow() default.
            if (hasExpanderDevice())
            {
                binMessage.blowSamplers(
                        ISampler.SAMPLER_1,
                        ISampler.SAMPLER_2,
                        ISampler.SAMPLER_3,
                        ISampler.SAMPLER_4,
                        ISampler.SAMPLER_5,
                        ISampler.SAMPLER_6,
                        ISampler.SAMPLER_7,
                        ISampler.SAMPLER_8,
                        ISampler.SAMPLER_9,
                        ISampler.SAMPLER_10,
                        ISampler.SAMPLER_11,
                        ISampler.SAMPLER_12);
            }
            else if (G3PorG4P)
            {
                binMessage.blowSamplers(
                        ISampler.SAMPLER_1,
                        ISampler.SAMPLER_2,
                        ISampler.SAMPLER_3,
                        ISampler.SAMPLER_4,
                        ISampler.SAMPLER_5,
                        ISampler.SAMPLER_6,
                        ISampler.SAMPLER_7);
            }
            else
            {
                binMessage.blow();
            }
            return binMessage;
        }

        public bool hasExpanderDevice()
        {
            // Returns false when no birth record is available, as G3PorG4P also does.
            return birth != null && IDeviceClassMask.isG2PExpander12Digital(birth.DeviceClass, birth.DeviceClassMask);
        }

        public bool G3PorG4P
        {
            get
            {
                return birth != null && (IDeviceClass.isG3PDevice(birth.DeviceClass) || IDeviceClass.isG4PDevice(birth.DeviceClass));
            }
        }
        

        //retrieve sampler configuration
        public override bool requestConfiguration(CancellationToken cancellationToken)
        {
            // Each step runs only if the previous one succeeded. Calibration results do not affect
            // success, but the monitor result does. onDeviceConfiguration is called even on
            // failure, with null for every step not reached. For example, if the sampler request
            // fails, the device configuration is passed along with null samplers, monitor and
            // calibrations.
            bool success = false;
            BinSamplerConfiguration samplersConfiguration = null;
            BinDeviceConfiguration deviceConfiguration = null;
            BinDeviceSmartMonitor deviceMonitor = null;
            IList<BinCalibration> oDeviceSensorData = null;

            deviceConfiguration = putPressureDeviceConfiguration();
            success = deviceConfiguration != null;

            if (success)
            {
                samplersConfiguration = putPressureSamplersConfiguration();
                success = samplersConfiguration != null;
            }

            if (success)
            {
                oDeviceSensorData = putPressureListBinCalibrations(samplersConfiguration);
                deviceMonitor = putPressureSmartMonitor();
                success = deviceMonitor != null;
            }

            onDeviceConfiguration(deviceConfiguration, samplersConfiguration, deviceMonitor, oDeviceSensorData, false);

            return success;
        }



        //PRESSURE
        /// <summary>
        /// Multimeter mode reading field is an internal field which should be read by applications, hence not
        /// part of the server protocol documentation. When the Multimeter Mode Reading option in the Device
        /// Configuration is enabled, the device continues to show the instanteneous reading and does not
        /// manage the alarm and warning threshold (or the equivalent expression functions), independently from
        /// the status of the condition regarding the threshold (or the associated expression functions). They can
        /// show the old reading, or no reading at all. Field is true when in Multimeter Mode, independently from
        /// the reason when the Multimeter Mode status switched to on, no matter if the device is stopped (it
        /// should stop) or running.
        /// </summary>
        public override BinDeviceSmartMonitor putPressureSmartMonitor()
        {
            BinDeviceSmartMonitor binMessage = null;

            // The whole exchange runs under MUTEX_MESSAGE, unlike the device and sampler
            // configuration reads. birth is dereferenced for logging, so it must be set before the
            // call.
            lock (MUTEX_MESSAGE)

            {
                logger.debug(
                        "REQUESTING-PRESSURE-SMART-MONITOR-FOR DEVICE-CONFIGURATION FOR DEVICE %s",
                        birth.DeviceID);

                BinDeviceSmartMonitor message = new BinDeviceSmartMonitor();
                message.blow();

                // Set after blow(), so the request carries the field's current value whatever
                // blow() left in that bit.
                message.Monitor.setMonitorStatusMaskBit(IMonitorStatusMask.MONITOR_STATUS_MULTIMETER_MODE_READING, multimeterModeReading);


                BinHeader responseMessage = putBinRequest<BinDeviceSmartMonitor>(
                        IModifier.MODIFIER_GET, message, DEVICE_TIMEOUT, "DEVICE-SMART-MONITOR", true);

                binMessage = getBinMessage<BinDeviceSmartMonitor>(responseMessage);
            }

            return binMessage;
        }


        public override IList<BinCalibration> putPressureListBinCalibrations(BinSamplerConfiguration samplersConfiguration)
        {
            // An empty list, never null, comes back when no sampler configuration is present.
            IList<BinCalibration> oDeviceSensorData = new List<BinCalibration>();
            if (samplersConfiguration != null && samplersConfiguration.ListSamplerConfigurations != null && !samplersConfiguration.ListSamplerConfigurations.Empty)
            {
                if (samplersConfiguration.ListSamplerConfigurations.Count > 8)
                    logger.debug("SKIPPING SENSOR DATA FOR SAMPLERS > 8");

                int nId = 0;


                // One message is reused for every sampler, and only Input changes between
                // requests.
                BinCalibration message = new BinCalibration();
                message.Calibrate = 10;
                message.blow();

                logger.debug(
                        "REQUESTING CALIBRATION-DATA FOR DEVICE %s", birth.DeviceID);
                foreach (var item in samplersConfiguration.ListSamplerConfigurations)
                {
                    nId++;

                    logger.info("GetDeviceConfigurationProgressMultiSensorData");


                    int? mask = item.Key;
                    if (mask != null)
                    {
                        // Entries with a null key are skipped, and so are samplers that map above
                        // 8. Failed replies are dropped without a log entry, so the result can be
                        // shorter than the sampler list.
                        int sampler = SamplerUtility.getSamplerByMask(mask.Value);
                        //Skip sensor data for samplers 8 range
                        if (sampler <= 8)
                        {
                            // Input is zero-based. Sampler 3 is sent as Input 2, and the log adds
                            // 1 back to show 3.
                            message.Input = sampler - 1;


                            BinHeader responseMessage = putBinRequest(IModifier.MODIFIER_GET, message, DEVICE_TIMEOUT, "CALIBRATION-DATA", true);

                            BinCalibration responseCalibration = getBinMessage<BinCalibration>(responseMessage);

                            if (responseCalibration != null)
                            {
                                if (responseCalibration.SensorData != null)
                                {
                                    logger.debug("SUCCESSFULLY LOADED SENSOR-DATA OF SENSOR %s FOR SAMPLER-ID %s",
                                            responseCalibration.SensorData.SensorCode,
                                            (responseCalibration.Input + 1));
                                }

                                if (responseCalibration.CorrectionData != null)
                                {
                                    logger.debug("SUCCESSFULLY LOADED CORRECTION-DATA AS \"%s\" FOR SAMPLER-ID %s",
                                            responseCalibration.CorrectionData, responseCalibration.Input + 1);

                                }

                                oDeviceSensorData.Add(responseCalibration);
                            }
                        }
                    }
                }
            }

            return oDeviceSensorData;
        }

        public override BinDeviceConfiguration putPressureDeviceConfiguration()
        {
            logger.info("GET BIN_DEVICE_CONFIGURTATION..");
            // birth is dereferenced here, so a birth record must exist before this read runs.
            logger.debug("REQUESTING-PRESSURE-DEVICE-CONFIGURATION FOR DEVICE %s", birth.DeviceID);

            BinDeviceConfiguration message = newGetBinDeviceConfiguration();

            // The parsed reply is returned, or null when getBinMessage yields none.
            // requestConfiguration treats that null as failure.
            BinHeader responseMessage = putBinRequest<BinDeviceConfiguration>(IModifier.MODIFIER_GET, message, DEVICE_TIMEOUT, "DEVICE-CONFIGURATION", true);

            return getBinMessage<BinDeviceConfiguration>(responseMessage);
        }

        public override BinSamplerConfiguration putPressureSamplersConfiguration()
        {
            // birth must be set here because of this log call. newGetBinSamplerConfiguration also
            // reads it to pick the sampler set.
            logger.debug("REQUESTING-PRESSURE-SAMPLER-CONFIGURATION FOR DEVICE %s", birth.DeviceID);

            BinSamplerConfiguration message = newGetBinSamplerConfiguration();

            BinHeader responseMessage = putBinRequest<BinSamplerConfiguration>(IModifier.MODIFIER_GET, message, DEVICE_TIMEOUT, "SAMPLER-CONFIGURATION", true);

            return getBinMessage<BinSamplerConfiguration>(responseMessage);
        }
    }
}
