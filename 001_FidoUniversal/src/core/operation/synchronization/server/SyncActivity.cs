/*
 * Sends locally recorded review actions to the server in six phases by action mode and reports
 * progress to the operation listener. A caller chooses the phases with setSyncronizationTypes and
 * can supply an external list for manual measures. doSync then walks the phases in a fixed order,
 * querying the data store for each enabled mode and passing the list to putActions. putActions
 * sends each action through putAction, which converts it into a chain of text messages and stops
 * at the first one the server does not accept. Accepted actions are marked with state 3 locally.
 * The nested listener turns per-action counts into a phase number and a percentage.
 */
using System;
using System.Collections.Generic;
using TorneLor.io;
using GalviNia.io;
using GalviNia.io.@file;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.mask;
using GalviNia.message.txt;
using GalviNia.message.txt.device;
using FidoUniversal.domain;
using FidoUniversal.utility;

namespace FidoUniversal.core.operation.synchronization.server
{
    /// <summary>
    /// The phase flags and the external list persist between runs until clear is called, so a
    /// second doSync repeats the same phases unless the caller resets them.
    /// </summary>
    public class SyncActivity : SyncServer<TxtActivity>
    {
        /// <summary>
        /// True only from the start of doSync's phases until its finally block; read through
        /// OnProgress.
        /// </summary>
        private bool onProgress = false;

        private IFidoSynchronizationListener syncListener;
        
        private bool syncInstallation, syncMonitor, syncAccuracy, syncMeasure, syncOperatorMeasure, syncUninstallation;
        /// <summary>
        /// Running result of doSync: set true at the start and ANDed with each enabled phase's
        /// result. One failed phase makes the whole run fail without stopping the later phases.
        /// </summary>
        private bool operationSuccess;

        /// <summary>
        /// When non-empty, used in place of the data store query for the manual-measure phase;
        /// these actions are sent as given, with no filtering by state.
        /// </summary>
        private IList<ReviewAction> listExternalOperatorMeasureActions;

        public SyncActivity(CoreContext context, EthernetBridge bridge, string domainName = null)
            : base(context, bridge, domainName)
        {
            syncListener = new IFidoSynchronizationListener(this);
        }

        /// <summary>
        /// Only the flags are stored here; nothing is sent until doSync runs.
        /// </summary>
        public virtual void setSyncronizationTypes(bool syncInstallation, bool syncMonitor, bool syncAccuracy, bool syncMeasure, bool syncOperatorMeasure, bool syncUninstallation)
        {
            this.syncInstallation = syncInstallation;
            this.syncMonitor = syncMonitor;
            this.syncAccuracy = syncAccuracy;
            this.syncMeasure = syncMeasure;
            this.syncOperatorMeasure = syncOperatorMeasure;
            this.syncUninstallation = syncUninstallation;
        }

        protected override bool doSync()
        {
            Logger LOGGER = context.Logger;

            operationSuccess = true;

            bool complete = true;

            LOGGER.debug("START ACTIVITY-SYNCRONIZATION OPERATION");

            IList<ReviewAction> list = null;

            int type = 0;

            ReviewAction filter = new ReviewAction();
            // Only actions in state 1 are selected. putActions moves accepted ones to state 3, so
            // they no longer match this filter on a later run.
            filter.ActionState = 1;

            // Six matches the six phase blocks below. Each block calls onPhaseComplete once, so
            // currentPhase goes from 0 to 6.
            syncListener.reset(6);

            try
            {
                onProgress = true;

                //INSTALLAZIONE

                if (syncInstallation) 
                {
                    LOGGER.debug("START SYNCRONIZE DEVICE-INSTALLATION");

                    type = (Constants.TYPE_ACTIVITY_ACTION_MODE_INSTALLATION);
                    filter.ActionMode = type;
                    // The filter object is reused across phases and only ActionMode is changed, so
                    // ActionState stays 1 for every query.
                    list = currentDS.listActions(filter, true);
                    complete = putActions(list, type, LOGGER);
                    operationSuccess &= complete;

                    if (complete)
                    {
                        LOGGER.debug("DEVICE-INSTALLATION SYNCRONIZATION COMPLETE");
                    }
                    else
                    {
                        LOGGER.error("DEVICE-INSTALLATION SYNCRONIZATION ERROR!");
                    }
                }
                else
                {
                    // A disabled phase still calls putActions with null, so the listener reports
                    // it as a 0% success step and the phase numbering stays aligned. Its result is
                    // ignored, and complete keeps the previous phase's value.
                    putActions(null, Constants.TYPE_ACTIVITY_ACTION_MODE_INSTALLATION, LOGGER);
                }

                // onPhaseComplete ignores its argument and only advances the phase counter.
                syncListener.onPhaseComplete(complete);

                //MONITOR
                if (syncMonitor)
                {
                    LOGGER.debug("START SYNCRONIZE DEVICE-MONITOR");

                    type = (Constants.TYPE_ACTIVITY_ACTION_MODE_MONITOR);
                    filter.ActionMode = type;
                    list = currentDS.listActions(filter, true);
                    complete = putActions(list, Constants.TYPE_ACTIVITY_ACTION_MODE_MONITOR, LOGGER);
                    operationSuccess &= complete;

                    if (complete)
                    {
                        LOGGER.debug("DEVICE-MONITOR SYNCRONIZATION COMPLETE");
                    }
                    else
                    {
                        LOGGER.error("DEVICE-MONITOR SYNCRONIZATION ERROR!");
                    }
                }
                else
                {
                    putActions(null, Constants.TYPE_ACTIVITY_ACTION_MODE_MONITOR, LOGGER);
                }

                syncListener.onPhaseComplete(complete);

                //MEASURE
                if (syncMeasure)
                {
                    LOGGER.debug("START SYNCRONIZE POINT-MEASURE-INSERT");

                    type = (Constants.TYPE_ACTIVITY_ACTION_MODE_MEASURE_POINT);
                    filter.ActionMode = type;
                    list = currentDS.listActions(filter, true);
                    complete = putActions(list, type, LOGGER);
                    operationSuccess &= complete;

                    if (complete)
                    {
                        LOGGER.debug("POINT-MEASURE-INSERT SYNCRONIZATION COMPLETE");
                    }
                    else
                    {
                        LOGGER.error("POINT-MEASURE-INSERT SYNCRONIZATION ERROR!");
                    }
                }
                else
                {
                    putActions(null, Constants.TYPE_ACTIVITY_ACTION_MODE_MEASURE_POINT, LOGGER);
                }

                syncListener.onPhaseComplete(complete);

                //OPERATOR WORK MEASURE
                if (syncOperatorMeasure)
                {
                    LOGGER.debug("START SYNCRONIZE OPERATOR-MANUAL-MEASURE-INSERT");

                    // A supplied external list takes priority. A null or empty one falls back to
                    // querying the data store like the other phases, and filter.ActionMode is only
                    // set in that fallback.
                    if (listExternalOperatorMeasureActions != null && listExternalOperatorMeasureActions.Count > 0)
                    {
                        type = (Constants.TYPE_ACTIVITY_ACTION_MODE_MEASURE_MANUAL);
                        list = listExternalOperatorMeasureActions;
                    }
                    else
                    {
                        type = (Constants.TYPE_ACTIVITY_ACTION_MODE_MEASURE_MANUAL);
                        filter.ActionMode = type;
                        list = currentDS.listActions(filter, true);
                    }

                    complete = putActions(list, type, LOGGER);
                    operationSuccess &= complete;

                    if (complete)
                    {
                        LOGGER.debug("OPERATOR-MANUAL-MEASURE-INSERT SYNCRONIZATION COMPLETE");
                    }
                    else
                    {
                        LOGGER.error("OPERATOR-MANUAL-MEASURE-INSERT SYNCRONIZATION ERROR!");
                    }
                }
                else
                {
                    putActions(null, Constants.TYPE_ACTIVITY_ACTION_MODE_MEASURE_MANUAL, LOGGER);
                }

                syncListener.onPhaseComplete(complete);

                //ACCURACY
                if (syncAccuracy)
                {
                    // The accuracy flag drives the OPERATOR_MEASURE mode, which the listener
                    // labels Accuracy. This phase runs after the manual-measure phase, not in the
                    // order the flags are passed to setSyncronizationTypes.
                    LOGGER.debug("START SYNCRONIZE OPERATOR-MEASURE");

                    type = (Constants.TYPE_ACTIVITY_ACTION_MODE_OPERATOR_MEASURE);
                    filter.ActionMode = type;
                    list = currentDS.listActions(filter, true);
                    complete = putActions(list, type, LOGGER);
                    operationSuccess &= complete;

                    if (complete)
                    {
                        LOGGER.debug("OPERATOR-MEASURE SYNCRONIZATION COMPLETE");
                    }
                    else
                    {
                        LOGGER.error("OPERATOR-MEASURE SYNCRONIZATION ERROR!");
                    }
                }
                else
                {
                    putActions(null, Constants.TYPE_ACTIVITY_ACTION_MODE_OPERATOR_MEASURE, LOGGER);
                }

                syncListener.onPhaseComplete(complete);

                // UNINSTALLAZIONE

                if (syncUninstallation)
                {
                    LOGGER.debug("START SYNCRONIZE DEVICE-UNINSTALLATION");

                    type = (Constants.TYPE_ACTIVITY_ACTION_MODE_UNINSTALLATION);
                    filter.ActionMode = type;
                    list = currentDS.listActions(filter, true);
                    complete = putActions(list, type, LOGGER);
                    operationSuccess &= complete;

                    if (complete)
                    {
                        LOGGER.debug("DEVICE-UNINSTALLATION SYNCRONIZATION COMPLETE");
                    }
                    else
                    {
                        LOGGER.error("DEVICE-UNINSTALLATION SYNCRONIZATION ERROR!");
                    }
                }
                else
                {
                    putActions(null, Constants.TYPE_ACTIVITY_ACTION_MODE_UNINSTALLATION, LOGGER);
                }

                syncListener.onPhaseComplete(complete);

                LOGGER.debug("END ACTIVITY-SYNCRONIZATION OPERATION");

                if (!operationSuccess)
                {
                    LOGGER.error("ACTIVITY-SYNCRONIZATION OPERATION END WITH ERRORS!");
                }
            }
            catch (Exception e)
            {
                // An exception, for example from a data store call or from an action whose
                // ReviewActionID is null, skips the remaining phases and marks the run failed.
                LOGGER.error("EXCEPTION DURING FIDO-ACTIVITY-SYNCRONIZATION");
                LOGGER.exception(e);
                operationSuccess = false;
            }
            finally
            {
                // Runs on every path and reports 100% even when the run failed, so only the return
                // value tells the outcome.
                syncListener.onSynchronizationComplete(operationSuccess);
                onProgress = false;
            }

            return operationSuccess;
        }

        /// <summary>
        /// Sends each action in order, reports progress after each one and carries on past
        /// failures. It returns false if any non-null action was not accepted. For example, with
        /// four actions where the second fails, the listener sees 25% Success, then 50%, 75% and
        /// 100% all tagged Error, and false is returned.
        /// </summary>
        private bool putActions(IList<ReviewAction> list, int type, Logger LOGGER)
        {
            bool complete = true;

            int length = 0, progress = 0;

            // Reports 0% before any sending, so the listener sees the phase start even when the
            // list is empty.
            syncListener.setProgress(progress, length, type, complete);

            if (list != null && list.Count > 0)
            {
                length = list.Count;

                LOGGER.debug("START SYNCRONIZING {0} ACTIVITIES", length);

                foreach (ReviewAction l in list)
                {
                    // Null entries are skipped but still counted, so the percentage still reaches
                    // 100.
                    if (l == null)
                    {
                        syncListener.setProgress(++progress, length, type, complete);
                        continue;
                    }
                    if (putAction(l, LOGGER))
                    {
                        // The local state changes only after the server accepted every message of
                        // the action. A partly sent action keeps its old state and still matches
                        // the state-1 filter on a later run.
                        currentDS.updateActionState(l.ReviewActionID.Value, 3);
                        l.ActionState = 3;
                        LOGGER.debug("ACTIVITY WITH ID %d SYNCRONIZED", l.ReviewActionID);
                    }
                    else
                    {
                        LOGGER.error("ACTIVITY WITH ID %d NOT SYNCRONIZED", l.ReviewActionID);
                        complete = false;
                    }
                    syncListener.setProgress(++progress, length, type, complete);
                }
            }
            else
            {
                // A null or empty list counts as a successful phase with total 0, which the
                // listener turns into 0%.
                syncListener.setProgress(progress, length, type, true);
            }

            return complete;
        }

        /// <summary>
        /// Sends one action as a sequence of messages, in this order: the activity itself, its
        /// review measures, its review accuracies, the device configuration if there is one, its
        /// sampler configurations and finally the user review. It returns at the first message the
        /// server does not accept, and the earlier messages stay sent.
        /// </summary>
        public virtual bool putAction(ReviewAction action, Logger LOGGER)
        {
            bool complete = false;

            TxtActivity txtActivity = FidoDomainConverter.getTxtActivity(action);

            // A missing stop time is set to the local current time on the message being sent.
            if (!txtActivity.ActivityDateTimeStop.HasValue)
            {
                txtActivity.ActivityDateTimeStop = DateTime.Now;
            }

            // The status is forced to 3 whatever value the conversion produced.
            txtActivity.ActivityStatus = 3;

            complete = putTxtMessage<TxtActivity>(txtActivity, "ACTIVITY");
            if (!complete)
            {
                return complete;
            }

            foreach (TxtActivityUserReviewMeasure msg in FidoDomainConverter.getTxtActivityUserReviewMeasure(action))
            {
                complete = putTxtMessage<TxtActivityUserReviewMeasure>(msg, "ACTIVITY-USER-REVIEW-MEASURE");
                if (!complete)
                {
                    break;
                }
            }
            if (!complete)
            {
                return complete;
            }

            foreach (TxtActivityUserReviewAccuracy msg in FidoDomainConverter.getTxtActivityUserReviewAccuracy(action))
            {
                complete = putTxtMessage<TxtActivityUserReviewAccuracy>(msg, "ACTIVITY-USER-REVIEW-ACCURACY");
                if (!complete)
                {
                    break;
                }
            }
            if (!complete)
            {
                return complete;
            }

            TxtActivityDeviceConfiguration txtActivityDeviceConfiguration = FidoDomainConverter.getTxtActivityDeviceConfiguration(action);
            // When there is no device configuration, nothing is sent and complete stays true from
            // the previous step.
            if (txtActivityDeviceConfiguration != null)
            {
                complete = putTxtMessage<TxtActivityDeviceConfiguration>(txtActivityDeviceConfiguration, "ACTIVITY-DEVICE-CONFIGURATION");
            }
            if (!complete)
            {
                return complete;
            }

            foreach (TxtActivitySamplerConfiguration msg in FidoDomainConverter.getTxtActivitySamplerConfiguration(action))
            {
                complete = putTxtMessage<TxtActivitySamplerConfiguration>(msg, "ACTIVITY-SAMPLER-CONFIGURATION");
                if (!complete)
                {
                    break;
                }
            }
            if (!complete)
            {
                return complete;
            }

            // Sent only after every earlier message was accepted; its result alone decides the
            // return value.
            TxtActivityUserReview txtActivityUserReview = FidoDomainConverter.getTxtActivityUserReview(action, true);
            complete = putTxtMessage<TxtActivityUserReview>(txtActivityUserReview, "ACTIVITY-USER-REVIEW");
           
            return complete;
        }

        /// <summary>
        /// A request counts as accepted only if a header came back and reports success; a null
        /// header counts as a failure.
        /// </summary>
        private bool putTxtMessage<M>(M message, string description) where M : TxtMessage
        {
            TxtHeader header = this.putTxtRequest<M>(message, description);
            return header != null && header.ResponseSuccess;
        }

        /// <summary>
        /// Uploads photo files one at a time over the base class's serverBridge, with block and
        /// packet sizes from the configuration (defaults 10 and 1024). An empty path, a missing
        /// file or a failed transfer initialization is logged and skipped without changing success.
        /// Only a failed putFile sets success to false and stops the loop.
        /// </summary>
        private bool putPhotos(List<ReviewPhoto> listPhotos, Logger LOGGER)
        {
            bool success = true;

            FileTransferBridge transferBridge = new FileTransferBridge(serverBridge, LOGGER);
            transferBridge.BlockSize = context.configuration.GetIntegerValue("FileTransfer.BlockSize", 10);
            transferBridge.PacketSize = context.configuration.GetIntegerValue("FileTransfer.PacketSize", 1024);

            foreach (ReviewPhoto photo in listPhotos)
            {
                if (photo.PhotoPath != null && photo.PhotoPath.Length > 0)
                {
                    AFile photoFile = new AFile(photo.PhotoPath);
                    if (photoFile.exists())
                    {
                        if (transferBridge.initServerCommunication())
                        {
                            LOGGER.debug("STARTING TRANSFER PHOTO ID {0}", photo.ReviewPhotoID);
                            success = transferBridge.putFile(photoFile, IFileTransferMode.MODE_NORMAL, (IFileTransferListener)null);
                            LOGGER.debug(success, (object)"TRANSFER PHOTO ID {0}", photo.ReviewPhotoID);
                        }
                        else
                        {
                            LOGGER.error("FAILED SERVER TRANSFER INITIALIZATION");
                        }
                    }
                    else
                    {
                        LOGGER.error("PHOTO FILE {0} NOT EXIST!", photo.PhotoPath);
                    }
                }
                if (!success)
                {
                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// Lets callers check whether doSync is currently running its phases.
        /// </summary>
        public virtual bool OnProgress
        {
            get
            {
                return onProgress;
            }
        }

        public virtual IList<ReviewAction> ListExternalOperatorMeasureActions
        {
            get
            {
                return listExternalOperatorMeasureActions;
            }
            set
            {
                listExternalOperatorMeasureActions = value;
            }
        }

        /// <summary>
        /// Resets the external list and all six phase flags, so the next doSync runs no phases
        /// until setSyncronizationTypes is called again. onProgress and the last result are left as
        /// they are.
        /// </summary>
        public virtual void clear()
        {
            listExternalOperatorMeasureActions = null;
            syncInstallation = false;
            syncMonitor = false;
            syncAccuracy = false;
            syncMeasure = false;
            syncOperatorMeasure = false;
            syncUninstallation = false;
        }

        /// <summary>
        /// Turns per-action counts into calls on the operation listener. Each call carries a phase
        /// number out of the total set by reset, a label built from the action mode plus _Success
        /// or _Error, and a percentage.
        /// </summary>
        private class IFidoSynchronizationListener
        {
            private SyncActivity source;

            private int totalPhases, currentPhase;

            public IFidoSynchronizationListener(SyncActivity source)
            {
                this.source = source;
            }

            public void setProgress(int progress, int total, int type, bool success)
            {
                // An unknown type leaves the label empty, so it is reported as just _Success or
                // _Error.
                string description = "";
                switch (type)
                {
                    case Constants.TYPE_ACTIVITY_ACTION_MODE_INSTALLATION:
                        description = "Installation";
                        break;
                    case Constants.TYPE_ACTIVITY_ACTION_MODE_MONITOR:
                        description = "Monitor";
                        break;
                    case Constants.TYPE_ACTIVITY_ACTION_MODE_OPERATOR_MEASURE:
                        description = "Accuracy";
                        break;
                    case Constants.TYPE_ACTIVITY_ACTION_MODE_MEASURE_POINT:
                        description = "MeasureInsert";
                        break;
                    case Constants.TYPE_ACTIVITY_ACTION_MODE_MEASURE_MANUAL:
                        description = "ManualMeasures";
                        break;
                    case Constants.TYPE_ACTIVITY_ACTION_MODE_UNINSTALLATION:
                        description = "Uninstallation";
                        break;
                }
                if (success)
                {
                    description = description + "_Success";
                }
                else
                {
                    description = description + "_Error";
                }
                // For example, 3 of 8 actions gives 37.5. A total of 0 gives 0 instead of dividing
                // by zero.
                double progressPerCent = 0;
                if (total > 0)
                {
                    progressPerCent = ((progress * 100.0) / total);
                }
                // currentPhase counts from 0; phases are reported from 1, so the first is 1 of 6.
                source.listener.onProgress(currentPhase + 1, totalPhases, description, progressPerCent, null);
            }

            /// <summary>
            /// The success flag is not used; a phase's outcome shows only in the labels of its
            /// setProgress calls.
            /// </summary>
            public void onPhaseComplete(bool success)
            {
                currentPhase++;
            }

            /// <summary>
            /// Must be called before the first phase so that currentPhase starts again at 0 on
            /// every run.
            /// </summary>
            public void reset(int totalPhases)
            {
                currentPhase = 0;
                this.totalPhases = totalPhases;
            }

            /// <summary>
            /// Reports a single finished step at 100% whether or not the run succeeded.
            /// </summary>
            public void onSynchronizationComplete(bool success)
            {
                source.listener.onProgress(1, 1, "", 100, null);
            }
        }
    }
}
