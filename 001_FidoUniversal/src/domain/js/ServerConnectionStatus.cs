/*
 * Snapshot of a server session's progress, with one field per stage, each holding an
 * IServerConnectionStatus connection code. The constructor sets every stage to not started, and
 * errorText stays null until assigned.
 */
using System;

using FidoUniversal.domain.id;


namespace FidoUniversal.domain.js
{
    public class ServerConnectionStatus
    {
        /// <summary>
        /// Shortcuts to connection codes 2 (success) and 3 (error).
        /// </summary>
        public const int SUCCESS = IServerConnectionStatus.CONNECTION_SUCCESS;
        public const int FAILED = IServerConnectionStatus.CONNECTION_ERROR;

        public int connectionState;
        public int dataTransferStatus;
        public int deviceConnectionStatus;
        public int deviceDisconnectionStatus;
        public int deviceReadyStatus;
        public String errorText;
        public int gsmSQ;


        /// <summary>
        /// gsmSQ starts at -1 rather than the default 0, so a missing reading is distinguishable
        /// from a reading of 0.
        /// </summary>
        public ServerConnectionStatus()
        {
            this.connectionState = IServerConnectionStatus.CONNECTION_NOT_STARTED;
            this.dataTransferStatus = IServerConnectionStatus.CONNECTION_NOT_STARTED;
            this.deviceConnectionStatus = IServerConnectionStatus.CONNECTION_NOT_STARTED;
            this.deviceDisconnectionStatus = IServerConnectionStatus.CONNECTION_NOT_STARTED;
            this.deviceReadyStatus = IServerConnectionStatus.CONNECTION_NOT_STARTED;
            this.gsmSQ = -1;
        }
    }
}
