/*
 * Gathers the pressure device configuration, sampler configuration, calibrations and smart monitor
 * data from a device as a stoppable operation. It pushes each stage's status to
 * "onDeviceConfigurationRequest" listeners. doRun runs the stages in order, each only if the
 * previous one returned data and no cancellation was requested. At the end it feeds everything to
 * the current ReviewAction and puts that action's pressure monitor view into the container.
 * putAction separately serialises a ReviewAction into text messages framed by start and end
 * markers, compresses them, writes them to the device as user data, and marks the action synced on
 * success.
 */
using TorneLor.utility;
using FidoUniversal.core.device;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.utility;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.txt;
using GalviNia.message.txt.device;
using System;
using System.Collections.Generic;
using static FidoUniversal.utility.FidoDomainConverter;
using static FidoUniversal.utility.FidoJSDomainConverter;

namespace FidoUniversal.core.operation.async
{
    public class DevicePressureContactRequest : StoppableAsyncOperation
    {
        /// <summary>
        /// Built anew by each doRun and sent to listeners again at every stage change; its status
        /// fields hold in-progress or completed for each stage.
        /// </summary>
        public DevicePressureContactContainer contactContainer;

        public DevicePressureContactRequest(CoreContext context, DeviceCommunication device) 
            : base(context, device, "onDeviceConfigurationRequest")
        { }

        protected internal override bool doRun()
        {
            var logger = new Logger("DEVICE PRESSURE CONTACT REQUEST");

            var cancellationToken = cancellationSource.Token;

            contactContainer = new DevicePressureContactContainer();
            contactContainer.isConfigurationEnable = false;

            contactContainer.status.requestState = DevicePressureContactStatus.STATUS_REQUEST_IN_PROGRESS;

            // Taken from the device before the first notification so listeners see the battery
            // type from the start.
            contactContainer.isExternalBattery = device.isExternalBattery();

            notifyAsync(contactContainer);

            ReviewAction action = context.currentAction;

            BinSamplerConfiguration samplerConfiguration = null;
            BinDeviceConfiguration deviceConfiguration = null;
            BinDeviceSmartMonitor deviceSmartMonitor = null;
            IList<BinCalibration> fileCalibrations = null;

            // Starts true so the first stage runs unless cancellation was already requested.
            var result = true;

            // Each of the following blocks runs only while every earlier stage returned data and
            // no cancellation came in; otherwise its else branch marks a status field completed
            // and notifies, so listeners are not left with a stage shown in progress.
            if (result && !cancellationToken.IsCancellationRequested)
            {
                deviceConfiguration = device.putPressureDeviceConfiguration();
                result = (deviceConfiguration != null);
            }
            else
            {
                contactContainer.status.requestState = DevicePressureContactStatus.STATUS_REQUEST_COMPLETED;
                notifyAsync(contactContainer);
            }

            if (result && !cancellationToken.IsCancellationRequested)
            {
                contactContainer.status.deviceConfigurationStatus = DevicePressureContactStatus.STATUS_REQUEST_IN_PROGRESS;
                notifyAsync(contactContainer);

                samplerConfiguration = device.putPressureSamplersConfiguration();
                result = (samplerConfiguration != null);
            }
            else
            {
                contactContainer.status.deviceConfigurationStatus = DevicePressureContactStatus.STATUS_REQUEST_COMPLETED;
                notifyAsync(contactContainer);
            }

            if (result && !cancellationToken.IsCancellationRequested)
            {
                contactContainer.status.sensorConfigurationStatus = DevicePressureContactStatus.STATUS_REQUEST_IN_PROGRESS;
                notifyAsync(contactContainer);

                // Calibrations are read using the sampler configuration from the previous stage;
                // only the smart monitor result decides whether this stage succeeded, so the
                // calibration list is passed on whatever it holds.
                fileCalibrations = device.putPressureListBinCalibrations(samplerConfiguration);
                deviceSmartMonitor = device.putPressureSmartMonitor();
                result = (deviceSmartMonitor != null);
            }
            else
            {
                contactContainer.status.sensorConfigurationStatus = DevicePressureContactStatus.STATUS_REQUEST_COMPLETED;
                notifyAsync(contactContainer);
            }

            if (result && !cancellationToken.IsCancellationRequested)
            {
                contactContainer.status.monitorStatus = DevicePressureContactStatus.STATUS_REQUEST_IN_PROGRESS;
                notifyAsync(contactContainer);

                // All four results reach the current action, read at the start of the run, in one
                // call.
                action.onDeviceConfiguration(device.birth, deviceConfiguration, samplerConfiguration, deviceSmartMonitor, fileCalibrations, false, logger);

                var pressureMonitorDevice = action.toPressureMonitorDevice();
                contactContainer.monitor = pressureMonitorDevice;

                // The overall request is marked completed only here on the success path, after the
                // monitor view is in the container.
                contactContainer.status.requestState = DevicePressureContactStatus.STATUS_REQUEST_COMPLETED;
                notifyAsync(contactContainer);
            }
            else
            {
                contactContainer.status.monitorStatus = DevicePressureContactStatus.STATUS_REQUEST_COMPLETED;
                contactContainer.status.requestState = DevicePressureContactStatus.STATUS_REQUEST_COMPLETED;
                notifyAsync(contactContainer);
            }

            return result;
        }

        /// <summary>
        /// Returns false for a null action. Otherwise it builds one text block: the start marker,
        /// then one serialised message per line for the activity (stamped completed at the current
        /// time), each user review measure and accuracy entry, the device configuration if present,
        /// each sampler configuration and the user review. The end marker closes the block. The
        /// text is logged, compressed with TextZipper and written; ActionState becomes Sync only if
        /// the write succeeds.
        /// </summary>
        public virtual bool putAction(ReviewAction action)
        {
            if (action == null)
                return false;

            var userText = "";
            var actionText = new AStringBuilder();

            actionText.Append("#START-ACTION");

            var activityText = getTxtActivity(action);

            activityText.ActivityDateTimeStop = DateTime.Now;
            activityText.ActivityStatus = TxtActivity.REVIEW_STATUS_COMPLETED;

            pushMessage(actionText, activityText);

            IList<TxtActivityUserReviewMeasure> listUserReviewMeasure = getTxtActivityUserReviewMeasure(action);
            if (listUserReviewMeasure != null && listUserReviewMeasure.Count > 0)
            {
                foreach (var element in listUserReviewMeasure)
                {
                    pushMessage(actionText, element);
                }
            }

            IList<TxtActivityUserReviewAccuracy> listUserReviewAccuracy = getTxtActivityUserReviewAccuracy(action);
            if (listUserReviewAccuracy != null && listUserReviewAccuracy.Count > 0)
            {
                foreach (var element in listUserReviewAccuracy)
                {
                    pushMessage(actionText, element);
                }
            }

            var deviceConfigurationText = getTxtActivityDeviceConfiguration(action);
            if (deviceConfigurationText != null)
            {
                pushMessage(actionText, deviceConfigurationText);
            }

            foreach (TxtActivitySamplerConfiguration activitySamplerConfigurationText in getTxtActivitySamplerConfiguration(action))
            {
                pushMessage(actionText, activitySamplerConfigurationText);
            }

            var userReviewText = getTxtActivityUserReview(action, false);
            // Host and port come from configuration, defaulting to "localhost" and 40005 when the
            // keys are absent.
            userReviewText.AssistantHostname = context.configuration.GetStringValue("Application.AssistantHostname", "localhost");
            userReviewText.AssistantPort = context.configuration.GetIntegerValue("Application.AssistantPort", 40005);
            pushMessage(actionText, userReviewText);

            // The end marker goes on its own line because pushMessage starts every message with a
            // line break.
            actionText.Append("\r\n#END-ACTION");

            userText = actionText.ToString();

            Logger.info("PUTTING USER DATA {0} TO DEVICE", userText);

            userText = TorneLor.zip.TextZipper.encode(userText);

            Logger.info("COMPRESSED USER DATA IS {0}", userText);

            var result = device.putUserData(userText);
            if (result)
            {
                action.ActionState = ReviewAction.Sync;
            }
            return (result);
        }

        /// <summary>
        /// Wraps a message in a TxtHeader to get its text form and appends it after a line break,
        /// keeping one message per line after the start marker.
        /// </summary>
        private void pushMessage(AStringBuilder buffer, TxtMessage message)
        {
            TxtHeader header = new TxtHeader();
            header.Message = message;

            string serialized = header.MessageAsText;
            buffer.AppendLine();
            buffer.Append(serialized);
        }
    }
}
