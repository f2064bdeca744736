/*
 * Mirrors the server's installation hierarchy into the local database by walking it node by node
 * over the EthernetBridge. doSync builds a checksum tree from the local rows, sends the revision,
 * then calls installationSynchronization on an empty root node. That method skips a node whose
 * server checksum ends with the local one and stores point nodes directly. Otherwise it requests
 * the node's children, collects the streamed replies, asks again for missing progressives, deletes
 * local rows not among them and recurses into each child. totalPoints and progressivePoints are
 * shared across the recursion for progress reports, and doSync resets them when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.txt;
using TorneLor.utility;
using FidoUniversal.jalroza.domain;
using FidoUniversal.domain.synchronization;
using GalviNia.message.mask;
using FidoUniversal.utility;
using FidoUniversal.domain.Filters;
using FidoUniversal.domain;
using FidoUniversal.db;
using Newtonsoft.Json;
using GalviNia.io;

namespace FidoUniversal.core.operation.synchronization.server
{
    /// <summary>
    /// Classe di sincronizzazione delle installazioni
    /// </summary>
    public class SyncInstallations : SyncServer<TxtInstallation>
    {
        /// <summary>
        /// Scope values written into the request node: the root request uses SCOPE_NEXT_FROM_POINT
        /// and requests for missing progressives use SCOPE_TO_POINT.
        /// </summary>
        private const int SCOPE_TO_POINT = 2;
        private const int SCOPE_NEXT_FROM_POINT = 3;

        /// <summary>
        /// Values of InstallationType that deleteOtherInstallations switches on to choose which ID
        /// level to compare.
        /// </summary>
        private const int TYPE_ZONE = 0;
        private const int TYPE_MANAGER = 1;
        private const int TYPE_PLANT = 2;
        private const int TYPE_SYSTEM = 3;
        private const int TYPE_POINT = 4;

        private const int REQUEST_INSTALLATION = 1;
        private const int REQUEST_ACK_CLOSE = 8;

        private const int SYNCHRONIZATION_TYPE_INSTALLATION = 2;

        /// <summary>
        /// Bit positions set in SynchronizationProgress.StateMask through BitMaskUtility.setBitSet.
        /// </summary>
        private const int STATE_FINISH_SUCCESS = 1;
        private const int STATE_FINISH_ERROR = 2;
        private const int STATE_ON_PROGRESS = 3;

        /// <summary>
        /// Adapter that turns SynchronizationProgress counts into a percentage and forwards it to
        /// the operation's listener.
        /// </summary>
        private class IFidoSynchronizationListener
        {
            private SyncInstallations source;

            public IFidoSynchronizationListener(SyncInstallations source)
            {
                this.source = source;
            }

            public void onSynchronizationProgress(comFidoUniversal.domain.synchronization.SynchronizationProgress progress)
            {
                int counter = progress.Counter;
                int total = progress.Total;
                // Stays 0 when total is 0, so there is no division by zero; with counter 30 and
                // total 120 the percentage is 25.0.
                double percentage = 0;
                if (total > 0)
                    percentage = counter * 100.0 / total;

                source.listener.onProgress(1, 1, "", percentage);
            }

            /// <summary>
            /// The success flag is not used here: completion always reports 100 percent.
            /// </summary>
            public void onSynchronizationComplete(bool success)
            {
                source.listener.onProgress(1, 1, "", 100.0);
            }
        }

        /// <summary>
        /// Checksum tree of the local installations, rebuilt at the start of each doSync and
        /// consulted for every node during the recursion.
        /// </summary>
        private InstallationTree tree = new InstallationTree();

        private bool onProgress = false;

        private IFidoSynchronizationListener syncListener;
        /// <summary>
        /// totalPoints comes from the first reply that carries NetTotalPoints; progressivePoints
        /// grows as points are stored or whole subtrees are skipped.
        /// </summary>
        private int totalPoints = 0;
        private int progressivePoints = 0;
        private bool operationSuccess = false;


        public SyncInstallations(CoreContext context, EthernetBridge bridge, String domainName = null) 
            : base(context, bridge, domainName)
        {
            syncListener = new IFidoSynchronizationListener(this);
        }


        protected override bool doSync()
        {
            Logger logger = context.Logger;
            // Records whether the bridge was closed before the run, so the finally block closes it
            // again only in that case.
            bool wasClosed = !this.serverBridge.Open;

            operationSuccess = false;

            InstallationProgress instProgress = new InstallationProgress();

            try
            {
                onProgress = true;

                if (!OpenCommunication())
                {
                    onProgress = false;

                    logger.error("ABORTING INSTALLATION-UPDATER DUE UNABLE TO OPEN COMMUNICATION!");

                    sendSyncronizationComplete(false, instProgress);

                    syncListener.onSynchronizationComplete(false);

                    return false;
                }

                logger.info("START INSTALLATIONS SYNCHRONIZATION");
                logger.info("FIDO DEFAULT CHARSET %s", Encoding.Default.BodyName);

                // ------------------ SYNCRO START -----------------

                EthernetBridge bridge = this.serverBridge;

                // An empty Installation is passed as the listing filter, and the result is
                // converted to the message type the tree works on.
                IList<TxtInstallation> localInstallations = currentDS.listInstallations(new Installation()).ToTxtInstallations();

                tree.refresh(localInstallations, ITxtInstallationMask.INCLUDE_ALL_MASK);
                
                // Checksum of the whole local tree; it goes into the root node that starts the
                // recursion.
                string checksum = tree.getChecksum(null);

                TxtInstallation parentInstallation = new TxtInstallation();

                parentInstallation.Checksum = checksum;
                parentInstallation.Scope = SCOPE_NEXT_FROM_POINT;

                // The revision must be accepted before any installation request; if it is refused,
                // the hierarchy is not walked and the run reports failure.
                operationSuccess = sendRevision();

                if (operationSuccess)
                {
                    operationSuccess = this.installationSynchronization(bridge, parentInstallation, instProgress);

                    if (operationSuccess)
                    {
                        logger.info("SUCCESSFULLY COMPLETE SYNCHRONIZATION.");

                        if (operationSuccess)
                        {
                            // Infine aggiorno la data di ultima sincronizzazione
                            parentInstallation = new TxtInstallation();
                            parentInstallation.RefreshDateTime = DateTime.Now;
                        }
                    }
                    else
                        logger.error("FAILURE SYNCHRONIZING INSTALLATIONS DUE PREVIOUS ERRORS");
                }
                // ------------------  SYNCRO STOP  -----------------
            }
            catch (Exception e)
            {
                logger.error("EXCEPTION DURING FIDO-INSTALLATION-UPDATER");

                logger.exception(e);

                operationSuccess = false;
            }
            finally
            {
                // Completion is reported before the counters are reset below, so the final message
                // still carries this run's progressivePoints and totalPoints.
                sendSyncronizationComplete(operationSuccess, instProgress);
                syncListener.onSynchronizationComplete(operationSuccess);

                onProgress = false;


                if (wasClosed)
                {
                    logger.debug("CLOSING COMMUNICATION DUE PREVIOUSLY FOUND CLOSED..");

                    CloseCommunication();

                    logger.info("COMMUNICATION CLOSED DUE PREVIOUSLY FOUND CLOSED.");
                }

                // Resetting lets the next run take totalPoints again from the first reply that
                // carries NetTotalPoints.
                totalPoints = 0;
                progressivePoints = 0;
            }

            return this.operationSuccess;
        }


        /// <summary>
        /// Overload for a buffer of children keyed by progressive; only the values are used.
        /// </summary>
        private int deleteOtherInstallations(TxtInstallation parent, IDictionary<int?, TxtInstallation> listChildren, InstallationProgress progress)
        {
            return deleteOtherInstallations(parent, listChildren.Values, progress);
        }

        /// <summary>
        /// Deletes local rows under the parent whose ID at the child level is not among the IDs of
        /// the children just received, and returns how many rows were removed.
        /// </summary>
        private int deleteOtherInstallations(TxtInstallation parent, ICollection<TxtInstallation> listChildren, InstallationProgress progress)
        {
            // Point nodes have no children, so nothing is deleted and 0 is returned.
            if (parent.PointID != null && parent.PointID > 0)
                // Non c'è nulla da fare poichè non esistono points gerarchicamente inferiori
                return 0;

            Logger logger = context.Logger;

            IList<int?> notInListIDs = new List<int?>();

            foreach (TxtInstallation inst in listChildren)
            {
                // parent.InstallationType picks the ID field collected from each child: for
                // TYPE_PLANT each child adds its PlantID.
                switch (parent.InstallationType)
                {
                    case TYPE_ZONE:
                        notInListIDs.Add(inst.ZoneID);
                        break;
                    case TYPE_MANAGER:
                        notInListIDs.Add(inst.ManagerID);
                        break;
                    case TYPE_PLANT:
                        notInListIDs.Add(inst.PlantID);
                        break;
                    case TYPE_SYSTEM:
                        notInListIDs.Add(inst.SystemID);
                        break;
                    case TYPE_POINT:
                        notInListIDs.Add(inst.PointID);
                        break;
                }
            }

            FilterInstallation filter = new FilterInstallation();

            // The scope field comes from the level above: for TYPE_PLANT the deletion is limited
            // to parent.ManagerID and removes plants not in the list. For TYPE_ZONE no scope field
            // is set, so the filter carries only NotInList.
            switch (parent.InstallationType)
            {
                case TYPE_MANAGER:
                    filter.ZoneID = parent.ZoneID;
                    logger.debug("DELETING OTHER-INSTALLATIONS OF ZONEID=%s AND MANAGERID NOT IN LIST (%s)", parent.ZoneID, notInListIDs);
                    break;
                case TYPE_PLANT:
                    filter.ManagerID = parent.ManagerID;
                    logger.debug("DELETING OTHER-INSTALLATIONS OF MANAGERID=%s AND PLANTID NOT IN LIST (%s)", parent.ManagerID, notInListIDs);
                    break;
                case TYPE_SYSTEM:
                    filter.PlantID = parent.PlantID;
                    logger.debug("DELETING OTHER-INSTALLATIONS OF PLANTID=%s AND SYSTEMID NOT IN LIST (%s)", parent.PlantID, notInListIDs);
                    break;
                case TYPE_POINT:
                    filter.SystemID = parent.SystemID;
                    logger.debug("DELETING OTHER-INSTALLATIONS OF SYSTEMID=%s AND POINTID NOT IN LIST (%s)", parent.SystemID, notInListIDs);
                    break;
            }

            filter.NotInList = notInListIDs;

            int validRowDeleted = this.currentDS.deleteInstallationByFilter(filter);

            if (validRowDeleted > 0)
            {
                progress.incRemoveInstallations(validRowDeleted);
                logger.debug("SUCCESSFULLY DELETED {0} INSTALLATIONS.", validRowDeleted);
            }

            return validRowDeleted;
        }

        /// <summary>
        /// Before a system's children are requested, all local rows of that system are deleted, so
        /// its points are stored again from the replies. Nodes without a valid SystemID and point
        /// nodes are left alone and 0 is returned.
        /// </summary>
        private int deleteSystemInstallations(TxtInstallation installation, InstallationProgress progress)
        {
            if (installation.SystemID == null || installation.SystemID < 1 || installation.PointID != null && installation.PointID > 0)
                return 0;

            Logger logger = context.Logger;

            FilterInstallation filter = new FilterInstallation();

            filter.SystemID = installation.SystemID;

            logger.debug("DELETING SYSTEM-INSTALLATIONS OF SYSTEMID {0}", installation.SystemID);

            int validRowDeleted = this.currentDS.deleteInstallationByFilter(filter);

            if (validRowDeleted > 0)
            {
                progress.incRemoveInstallations(validRowDeleted);
                logger.debug("SUCCESSFULLY DELETED {0} SYSTEM-INSTALLATIONS.", validRowDeleted);
            }

            return validRowDeleted;
        }

        /// <summary>
        /// Stores one point row and counts the outcome. Non-point nodes return true without
        /// touching the database, so the caller can treat them as stored.
        /// </summary>
        private bool storePointInstallation(TxtInstallation installation, InstallationProgress progress)
        {
            if (installation.PointID == null || installation.PointID < 1)
                return true;

            bool validSuccess = true;

            Logger logger = context.Logger;

            logger.debug("STORING POINT #{0} {1} INFORMATIONS.", installation.PointID, installation.Point);

            try
            {
                Installation fidoInst = FidoDomainConverter.ToFidoInstallation(installation);

                validSuccess = this.currentDS.storeInstallation(fidoInst);

                if (validSuccess)
                    progress.incSuccessStoreInstallations();
                else
                    progress.incFailureStoreInstallations();
            }
            catch (Exception e)
            {
                // An exception from conversion or storage is logged and turned into a false result
                // instead of stopping the whole synchronization.
                logger.error("ERRORS WHILE STORING INSTALLATION [ID:{0}, NAME:{1}]", installation.PointID, installation.Point);
                logger.exception(e);

                validSuccess = false;
            }

            return validSuccess;
        }


        /// <summary>
        /// Metodo per sincronizzare le aree e di conseguenza tutti i suoi figli
        /// </summary>
        /// <param name="bridge">oggetto per gestire le comunicazioni</param>
        /// <returns>true se la sincronizzazione è andata a buon fine</returns>
        private bool installationSynchronization(EthernetBridge bridge, TxtInstallation parent, InstallationProgress progress)
        {
            parent.Progressive = null; // Required to update zones information
            parent.Size = null;

            Logger logger = context.Logger; 

            // nel caso in cui si tratta di aree "locali" devo recuperare le informazioni
            // necessarie per cominciare la verifica del checksum
            string localChecksum = this.tree.getChecksum(parent);

            string remoteChecksum = parent.Checksum;

            // A node counts as in sync when the server checksum ends with the local one: remote
            // "AB12CD" and local "12CD" match. The reference comparison means a checksum object
            // compared with itself never matches. On a match the whole subtree is skipped and its
            // NodePointCount is added to progress.
            if (remoteChecksum != null && localChecksum != null && (object)remoteChecksum != (object)localChecksum
                && remoteChecksum.EndsWith(localChecksum, StringComparison.Ordinal))
            {
                progressivePoints += parent.NodePointCount.Value;
                
                notifyProgress(progressivePoints, totalPoints);

                logger.info("COMPARING DATABASE CRC {0} AND SERVER CRC {1} SUCCESS.", localChecksum, remoteChecksum);

                progress.incChecksumMatching();

                return true;
            }

            // The request sent below carries the local checksum rather than the one received for
            // this node.
            parent.Checksum = localChecksum;

            // Points are leaves: they are stored directly and count as one step of progress,
            // whether or not storing succeeded.
            if (parent.PointID != null && parent.PointID > 0)
            {
                bool stored = storePointInstallation(parent, progress);
                progressivePoints++;
                return stored;
            }

            // Runs before the request, so a system node's local points are cleared before its
            // children are streamed in.
            deleteSystemInstallations(parent, progress);

            logger.info("SYNCHRONIZING (CRC {0}) ZONEID={1}, MANAGERID={2}, PLANTID={3}, SYSTEMID={4}, POINTID={5}..",
                parent.Checksum, parent.ZoneID, parent.ManagerID, parent.PlantID, parent.SystemID, parent.PointID);


            // A closed bridge stops this branch of the recursion with false, and the failure
            // propagates to every caller above it.
            if (!bridge.Open)
            {
                logger.error("UNABLE TO REQUEST INSTALLATION DUE CONNECTION ALREADY CLOSED!");
                return false;
            }

            ///
            ///Request of Installation
            ///

            TxtHeader request = bridge.newTxtRequest(REQUEST_INSTALLATION, parent);

            // putTxtRequest returns null for a closed bridge, no reply, or a failure or exception
            // reply, so only a streaming or success response gets past this point.
            TxtHeader response = this.putTxtRequest(parent, "INSTALLATION");

            if (response == null)
            {
                logger.error("ERRORS SYNCHRONIZING INSTALLATION-PARENT \"{0}\"!", parent);
                return false;
            }
            else
            {
                if (response.ResponseStreaming)
                {
                    // The first streaming reply carries Size, the number of children that will
                    // follow.
                    TxtInstallation installation = response.getContent<TxtInstallation>();

                    // Only the first reply that carries NetTotalPoints sets the total; later
                    // replies in the recursion do not change it.
                    if(totalPoints == 0 && installation.NetTotalPoints != null)
                        totalPoints = installation.NetTotalPoints.Value;

                    int total = installation.Size.Value;

                    // valore che uso per contenere i vari messaggi e dopo il lock applicare l'elaborazione
                    SortedMap<int?, TxtInstallation> buffer = new SortedMap<int?, TxtInstallation>();

                    bool hasClosed = false;
                    // Budget of ten empty or unexpected messages. Each one decrements cnt, and
                    // when cnt reaches 0 the loop ends and whatever was buffered is checked
                    // against Size.
                    int cnt = 10;

                    // same_countdown is logged and then decremented for each duplicate
                    // progressive: five duplicates are tolerated and the sixth drives it to -1 and
                    // aborts.
                    int max_countdown = 5,  // Forzo l'uscita dopo un tot di "same"
                        same_countdown = max_countdown;
                    
                    while (cnt > 0 && !hasClosed && bridge.Open)
                    {
                        response = bridge.takeTxtMessage<TxtInstallation>(typeof(TxtInstallation));

                        // The server's closing message must be acknowledged with
                        // REQUEST_ACK_CLOSE; if the acknowledgement fails, the node fails.
                        if (response != null && response.ResponseClosing)
                        {
                            // valid response
                            if (!bridge.replyTxtRequest(REQUEST_ACK_CLOSE, response))
                            {
                                getLogger().error("ERRORS REPLYING INSTALLATION STREAMING-CLOSING");
                                return false;
                            }

                            getLogger().info("SUCCESSFULLY REPLIED INSTALLATION STREAMING-CLOSING.");

                            hasClosed = true;
                        }
                        else if (response != null && response.ResponseStreaming)
                        {
                            installation = response.getContent<TxtInstallation>();

                            getLogger().debug("STREAMING INSTALLATION {0}/{1} RECEIVED.", installation.Progressive, installation.Size);

                            if (buffer.ContainsKey(installation.Progressive))
                            {   // Apply timeout if same Progressive if matches
                                getLogger().error("RECOGNIZED ALREADY EXISTING PROGRESSIVE SAME-COUNTDOWN {0}!", same_countdown--);

                                if (same_countdown < 0)
                                {
                                    getLogger().error("ABORT INSTALLATION DUE MAX-SAME-COUNTDOWN RECOGNIZED!");
                                    return false;
                                }
                            }
                            else
                            {
                                buffer[installation.Progressive] = installation;

                                progress.incStreamingInstallations();
                            }
                        }
                        else if (cnt-- > 0)
                        {
                            if (response == null)
                                getLogger().error("UNRECEIVED STREAMING MESSAGE FOUND, REMAINING COUNTDOWN #{0}..", cnt);
                            else
                                getLogger().error("MISMATCHED STREAMING MESSAGE FOUND, REMAINING COUNTDOWN #{0}..", cnt);
                        }
                        else
                        {
                            getLogger().error("FORCEFULLY EXIT DUE MAX MISMATCHED STREAMING COUNTDOWN RAISED!");
                            return false;
                        }
                    } // end while

                    bool validSuccess = true;

                    // More distinct progressives than the announced Size is treated as an error
                    // and fails the node.
                    if (buffer.Count > total)
                    {
                        getLogger().error("FORCEFULLY EXIT DUE OVERFLOW INSTALLATION RAISED COMPARING %s ELEMENTS WITH %s ELEMENTS!", buffer.Count, total);
                        return false;
                    }
                    else if (buffer.Count < total)
                    {   // Ritrovo i progressivi mancanti ...
                        // Missing progressives are requested one by one. With total 4 and buffer
                        // holding 1, 2 and 4, only progressive 3 is requested, with Scope
                        // SCOPE_TO_POINT, Progressive 3 and Size 4 on the parent.
                        IList<int?> progressiveRequired = new List<int?>();

                        // Progressives 1 to total are checked, so with total 4 the ids 1, 2, 3
                        // and 4 are looked at.
                        for (int id = 1; id <= total; id++)
                        {
                            installation = buffer[id];
                            
                            if (installation == null)
                                progressiveRequired.Add(id);
                        }
                        if (installation == null)
                            //Instance Default are in masked
                            installation = new TxtInstallation();

                        parent.Scope = SCOPE_TO_POINT;

                        foreach (int? id in progressiveRequired)
                        {
                            // installation is the last buffered or received child, and each new
                            // reply replaces it; Progressive and Size are set on the parent that
                            // is actually sent.
                            parent.Progressive = id;
                            parent.Size = total;

                            response = this.putTxtRequest(parent, "INSTALLATION-REQUEST");

                            // A single failed follow-up request fails the whole node, and the
                            // children already buffered are not processed.
                            if (response == null)
                            {
                                getLogger().error("ERRORS REQUESTING PROGRESSIVE {0} INSTALLATION..", id);
                                return false;
                            }

                            installation = response.getContent<TxtInstallation>();
                            buffer[id] = installation;
                            progress.incRequestInstallations();
                        }
                    }

                    // Elimino le installazioni che potrebbero risultare esterne
                    deleteOtherInstallations(parent, buffer, progress);

                    // Applico le modifiche tramite algoritmo
                    DateTime refreshDateTime = DateTime.Now;

                    foreach (TxtInstallation child in buffer.Values)
                    {
                        child.UpdateDateTime = refreshDateTime;

                        // Depth-first recursion: the first child that fails stops the loop, and
                        // the remaining siblings are not synchronized.
                        if (!installationSynchronization(bridge, child, progress))
                        {
                            getLogger().error("ERRORS SYNCHRONIZING INSTALLATION \"{0}\"", child);

                            validSuccess = false;
                            break;
                        }
                    }

                    notifyProgress(progressivePoints, totalPoints);

                    return validSuccess;
                }
                else if (response.ResponseSuccess)
                {
                    // Aggiorno checksum remot e in caso di differenze riapplico di nuovo la logica esecutiva rimuovendo eventiali posizioni locali eventualmente diverse
                    TxtInstallation remoteInstallation = response.getContent<TxtInstallation>();

                    if (totalPoints == 0 && remoteInstallation.NetTotalPoints != null)
                        totalPoints = remoteInstallation.NetTotalPoints.Value;

                    // When the server confirms the checksum, the run is treated as finished:
                    // progress jumps to totalPoints.
                    if (response.ModifierVerify)
                    {
                        logger.info("CHECKSUM MATCH BETWEEN REQUEST \"%s\" (CRC: %s) AND RESPONSE \"%s\" (CRC: %s)",
                            request, request.getContent<TxtInstallation>().Checksum, response, response.getContent<TxtInstallation>().Checksum);

                        progress.incVerifyInstallations();
                        progressivePoints = totalPoints;
                        notifyProgress(progressivePoints, totalPoints);

                        return true;
                    }
                    else
                        logger.info("CHECKSUM NOT MATCH BETWEEN REQUEST \"%s\" (CRC: %s) AND RESPONSE \"%s\" (CRC: %s)",
                            request, request.getContent<TxtInstallation>().Checksum, response, response.getContent<TxtInstallation>().Checksum);
                    
                    // Local rows at this level other than the one returned are deleted, and the
                    // returned node is then synchronized through the same recursion.
                    deleteOtherInstallations(parent, new TxtInstallation[] { remoteInstallation }, progress);

                    bool success = installationSynchronization(bridge, remoteInstallation, progress);

                    progress.incSuccessInstallations();

                    return success;
                }
            }

            // Reached when the response is neither streaming nor success.
            getLogger().error("RESPONSE MISMATCH ON INSTALLATION \"{0}\"", parent);
            return false;
        }



        /// <summary>
        /// Reports intermediate progress with only the STATE_ON_PROGRESS bit set. The nested
        /// listener turns the counts into a percentage, so 30 of 120 becomes 25.0.
        /// </summary>
        private void notifyProgress(int progressive, int total)
        {
            comFidoUniversal.domain.synchronization.SynchronizationProgress progress = new comFidoUniversal.domain.synchronization.SynchronizationProgress();
            progress.Type = SYNCHRONIZATION_TYPE_INSTALLATION;
            progress.Counter = progressive;
            progress.Total = total;
            progress.StateMask = BitMaskUtility.setBitSet(STATE_ON_PROGRESS, 0, true);

            this.syncListener.onSynchronizationProgress(progress);
        }

        /// <summary>
        /// Final report: the counter is progressivePoints on success and 0 on failure, and exactly
        /// one of the FINISH_SUCCESS or FINISH_ERROR bits is set.
        /// </summary>
        private void sendSyncronizationComplete(bool success, InstallationProgress instProgress)
        {
            comFidoUniversal.domain.synchronization.SynchronizationProgress progress = new comFidoUniversal.domain.synchronization.SynchronizationProgress();
            progress.Type = SYNCHRONIZATION_TYPE_INSTALLATION;
            progress.Counter = success ? progressivePoints : 0;
            progress.Total = totalPoints;

            int stateMask = 0;

            if (success)
                stateMask = BitMaskUtility.setBitSet(STATE_FINISH_SUCCESS, stateMask, true);
            else
                stateMask = BitMaskUtility.setBitSet(STATE_FINISH_ERROR, stateMask, true);

            progress.StateMask = stateMask;

            this.syncListener.onSynchronizationProgress(progress);
        }

        /// <summary>
        /// Converts each database Installation in order. A null list yields null rather than an
        /// empty list.
        /// </summary>
        private IList<TxtInstallation> convertInstallations(IList<Installation> listInstallation)
        {
            if (listInstallation == null)
                return null;

            IList<TxtInstallation> ret = new List<TxtInstallation>();

            foreach (Installation inst in listInstallation)
            {
                TxtInstallation txtInst = inst.ToTxtInstallation();

                ret.Add(txtInst);
            }

            return ret;
        }
    }
}
