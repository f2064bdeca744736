/*
 * Runs a device firmware update as a stoppable background operation and reports each stage to the
 * "onFirmwareUpdateProgress" listener. doRun reads the current firmware version, pauses request
 * syncing on bridged devices, and hands the image to the device with onUpdateProgress as the
 * callback. It then reconnects, either by stopping and restarting communication or by waiting for
 * a bridge connection event. After reconnecting it rereads the firmware version and reports
 * success only when that equals the version of the image sent. currentStatus, currentFirmware and
 * currentProgress are shared by the worker, the update callback and notifyProgress, which sends
 * all three together.
 */
using FidoUniversal.core.device;
using FidoUniversal.domain.js;
using FidoUniversal.jsLayer;
using GalviNia.logger;
using static FidoUniversal.core.device.DeviceCommunication;
using static FidoUniversal.core.device.FirmwareUpdateDeviceListener;

namespace FidoUniversal.core.operation.async
{
    public class DeviceFirmwareUpdate : StoppableAsyncOperation
    {
        /// <summary>
        /// Status code sent with each progress notification; starts at Status_Ready, moves through
        /// preparing and rebooting, and ends at success, failure or aborted.
        /// </summary>
        public int currentStatus;
        public int currentFirmware;
        public ProgressData currentProgress;

        /// <summary>
        /// Signalled by the bridge connection event handler so doBridgeReconnectPhase can stop
        /// waiting; created unsignalled.
        /// </summary>
        private readonly System.Threading.ManualResetEvent waitConnection;

        public DeviceFirmwareUpdate(CoreContext context, DeviceCommunication device) : base(context, device, "onFirmwareUpdateProgress")
        {
            currentStatus = Status_Ready;
            currentProgress = new ProgressData();
            waitConnection = new System.Threading.ManualResetEvent(false);
        }

        protected internal override bool doRun()
        {
            var result = true;

            currentStatus = Status_Preparing;
            notifyProgress();

            var cancellationToken = cancellationSource.Token; 
            var devData = context.deviceManager.GetSimpleDeviceInfo(); 
            // A device that reports no version is shown as firmware 0.
            currentFirmware = devData.firmwareVersion ?? 0;

            var fwToUpdate = context.currentAction.FirmwareToUpdate;

            if (fwToUpdate != null)
            {
                // Sync requests are paused for the transfer; doAfterUpdatePhase turns them back on
                // whether or not the update succeeds.
                doBeforeUpdatePhase();

                // Blocks until the device finishes; onUpdateProgress is called along the way and
                // may set Aborted or Failure, which stays as the final status if this returns
                // false.
                result = CurrentDevice.updateFirmware(fwToUpdate, onUpdateProgress, cancellationToken);
    
                if (result)
                {
                    Logger.debug("NOTIFY REBOOT ON PROGRESS");
                    currentStatus = Status_Rebooting;
                    notifyProgress();

                    result = doReconnectPhase(devData);

                    // Failure is the default from here on; only a successful reconnect followed by
                    // a matching version read replaces it with Success, so a failed reconnect,
                    // missing device info or a version mismatch all report Failure.
                    currentStatus = Status_Failure;

                    if (result)
                    { 
                        SimpleDevice newDevData = context.deviceManager.GetSimpleDeviceInfo();
                        if (newDevData != null)
                        {
                            currentFirmware = newDevData.firmwareVersion ?? 0;

                            // Example: an image of version 210 and a device reporting 210 after
                            // the reboot gives Success; a device still on 205 logs the mismatch
                            // and keeps Failure.
                            if (fwToUpdate.FirmwareVersion == currentFirmware)
                            {
                                currentStatus = Status_Success;
                            }
                            else
                            {
                                Logger.error("UPDATED FIRMWARE {0} NOT MATCH FIRMWARE VERSION {1}", currentFirmware, fwToUpdate.FirmwareVersion);
                            }
                        }
                    }

                    notifyProgress();
                }

                doAfterUpdatePhase();
            }
            else
            {
                result = false;
                Logger.error("FIRMWARE TO UPDATE NOT FOUND!!!");
            }

            return result;
        }

        private void doBeforeUpdatePhase()
        {
            if (CurrentDevice.BridgingCommunication)
            {
                context.deviceManager.ToggleRequestMask(SyncDeviceListener.SYNC_MASK, false);
                Logger.debug("REQUEST-SYNC DISABLED");
            }
        }

        private void doAfterUpdatePhase()
        {
            if (CurrentDevice.BridgingCommunication)
            {
                context.deviceManager.ToggleRequestMask(SyncDeviceListener.SYNC_MASK, true);
                Logger.debug("REQUEST-SYNC ENABLED");
            }
        }

        /// <summary>
        /// Chooses how the device comes back after the reboot: bridged devices wait for a
        /// connection event, others are stopped and restarted directly.
        /// </summary>
        private bool doReconnectPhase(SimpleDevice simpleDevice)
        {
            var result = false;

            if (CurrentDevice.BridgingCommunication)
            {
                result = doBridgeReconnectPhase(simpleDevice);
            }
            else
            {
                result = doBleReconnectPhase(simpleDevice);
            }

            return result;
        }

        /// <summary>
        /// Stops communication, then tries to start it again up to five times, sleeping one second
        /// before each try, so the device gets at least one and at most about five seconds to
        /// return. The disconnect result is only logged.
        /// </summary>
        private bool doBleReconnectPhase(SimpleDevice simpleDevice)
        {
            var result = context.deviceManager.StopDeviceCommunication(simpleDevice);
            Logger.debug(result, "DISCONNECT DEVICE");

            result = false;
            int getInfoRetry = 0, getInfoRetryMax = 5;
            do
            {
                TorneLor.utility.MonitorUtility.sleeping(1000);
                ++getInfoRetry;

                result = context.deviceManager.StartDeviceCommunication(simpleDevice);
                Logger.debug(result, "CONNECT DEVICE ON TRY {0}", getInfoRetry);

            }
            while (!result && getInfoRetry < getInfoRetryMax);

            return result;
        }

        private bool doBridgeReconnectPhase(SimpleDevice simpleDevice)
        {
            var result = false;

            Logger.debug("BRIDGE RECONNECT PHASE...");

            // Clears the device state so SimpleDevice reads null until a fresh connection fills
            // it; the check at the end of this method relies on that.
            CurrentDevice.Clear();

            // The handler is attached before sync is re-enabled, so a connection event raised as
            // soon as sync resumes still reaches it.
            context.deviceManager.ElrarexDeviceConnected += DeviceManager_ElrarexDeviceConnected;

            // Sync is re-enabled here, before the wait, and not only in doAfterUpdatePhase.
            context.deviceManager.ToggleRequestMask(SyncDeviceListener.SYNC_MASK, true);
            Logger.debug("REQUEST-SYNC ENABLED");

            // Reset clears any earlier signal. The wait ends at the event or after 60 seconds, and
            // the outcome is judged by SimpleDevice rather than by whether the event fired.
            waitConnection.Reset();
            waitConnection.WaitOne(60000);

            context.deviceManager.ElrarexDeviceConnected -= DeviceManager_ElrarexDeviceConnected;

            result = (CurrentDevice.SimpleDevice != null);

            Logger.debug(result, "CONNECT DEVICE");

            return result;
        }

        private void DeviceManager_ElrarexDeviceConnected(object sender, ElrarexDeviceConnectedEventArgs e)
        {
            Logger.debug("ON ELRAREX-DEVICE-CONNECTED...");
            waitConnection.Set();
        }

        /// <summary>
        /// Turns device update callbacks into progress data. ON_PROGRESS example: Complete 30 of
        /// Total 120 gives 25 percent, and Total 0 leaves the percentage at 0 instead of dividing
        /// by zero. ON_COMPLETE changes the status only for stopped or failed updates; success is
        /// decided later in doRun. Every callback sends a notification.
        /// </summary>
        private void onUpdateProgress(FirmwareUpdateStatus status, FirmwareUpdateArgs args)
        {
            switch (status)
            {
                case FirmwareUpdateStatus.ON_START:
                    currentStatus = Status_Preparing;
                    currentProgress.currentStep = 0;
                    currentProgress.totalSteps = 0;
                    currentProgress.currentStepPercentage = 0;
                    break;
                case FirmwareUpdateStatus.ON_PROGRESS:
                    double WorkDone = 0;
                    if (args.Total != 0)
                    {
                        WorkDone = (args.Complete * 100d) / args.Total;
                    }
                    currentProgress.currentStepPercentage = WorkDone;
                    currentProgress.currentStep = args.Complete;
                    currentProgress.totalSteps = args.Total;
                    currentProgress.remainingSeconds = args.RemainingSeconds;
                    break;
                case FirmwareUpdateStatus.ON_COMPLETE:
                    if (args.Stopped)
                    {
                        currentStatus = Status_Aborted;
                    }
                    else if (!args.Success)
                    {
                        currentStatus = Status_Failure;
                    }
                    break;
            }

            notifyProgress();
        }

        /// <summary>
        /// Sends status, firmware version and progress as one anonymous object; the progress object
        /// is the same instance each time, updated in place.
        /// </summary>
        private void notifyProgress()
        {
            object tuple = new { 
                statusCode = currentStatus, 
                firmwareVersion = currentFirmware, 
                progressData = currentProgress
            };
            notifyAsync(tuple);
        }
    }
}
