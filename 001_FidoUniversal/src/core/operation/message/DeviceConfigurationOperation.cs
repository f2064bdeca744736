/*
 * Sends a user request over an Ethernet bridge and gathers the users the server streams back.
 * doExecute builds a TxtUser carrying one permission, wraps it in a TxtHeader with a fresh request
 * ID and hands it to syncUsers. syncUsers connects, posts the request, follows a streaming reply
 * through UserStreamingListener and reports progress up to 100 along the way. doExecute returns
 * true whenever syncUsers returns. getCrc turns a user list into a fixed-format text and its
 * CRC32.
 */
using System.Collections.Generic;
using System.Linq;
using TorneLor.utility;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.jsLayer;
using GalviNia.crc;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.txt;

namespace FidoUniversal.core.operation.message {
    public class DeviceConfigurationOperation : MessageOperation<InstallationConfigurationItem> {
        /// <summary>
        /// Host and port come from environment variables when these are set; a port value that does
        /// not parse as an int falls back to the default.
        /// </summary>
        private static readonly string TEST_SERVER = System.Environment.GetEnvironmentVariable("FIDO_TEST_SERVER_HOST") ?? "203.0.113.10";
        private static readonly int TEST_PORT = int.TryParse(System.Environment.GetEnvironmentVariable("FIDO_TEST_SERVER_PORT"), out int port) ? port : 40005;

        /// <summary>
        /// Per-instance counter; genRequestID pre-increments it, so the first ID issued is 2.
        /// </summary>
        private int REQUESTID = 1;

        public int genRequestID()
        {
            return ++REQUESTID;
        }

        public DeviceConfigurationOperation(CoreContext context, Message message) : base(context, message)
        {
        }

        protected override bool doExecute(InstallationConfigurationItem data) {
            var logger = new Logger("EthernetAssistantBridgeTest");

            var user = new TxtUser();

            // Zero written in base 16 is the string "0".
            user.Checksum = System.Convert.ToString(0, 16);

            var permission = new TxtUserPermission();
            permission.blow();

            var listPermission = new List<TxtUserPermission> {permission};

            user.pushPermissions(listPermission);

            var header = new TxtHeader();
            header.OperationID = user.OperationID;
            header.RequestID = genRequestID();
            header.Message = user;
            header.MessageType = 1;


            syncUsers(header, logger);

            return true;
        }

        private List<TxtUser> syncUsers(TxtHeader header, Logger logger) {

            List<TxtUser> listUsers = null;
            
            // Progress goes 0, 10, 20, 80 and 90, then 100 with zeroed counters; steps between 0
            // and 90 are reported only as far as the exchange gets.
            listener.onProgress(1,1,null,0);
            
            var bridge = new EthernetBridge(logger);

            // If the connect fails, control drops straight to closing the bridge, and the method
            // returns null.
            if (bridge.connect(TEST_SERVER, TEST_PORT)) {

                listener.onProgress(1, 1, null, 10);

                var responseHeader = bridge.putTxtRequest<TxtUser>(header, typeof (TxtUser));

                if (responseHeader != null) {
                    // Only the streaming branch fills the list, so a plain success reply yields
                    // null here.
                    if (responseHeader.ResponseSuccess || responseHeader.ResponseStreaming) {
                        if (!responseHeader.ResponseSuccess) {

                            listener.onProgress(1, 1, null, 20);

                            var streamingListener = new UserStreamingListener();
                            // takeStreaming reads the stream off the same bridge and hands each
                            // TxtUser to UserStreamingListener.
                            var stb = new TxtStreamingBridge<EthernetIO>(bridge, logger);

                            if (stb.takeStreaming(streamingListener, typeof (TxtUser))) {

                                listener.onProgress(1, 1, null, 80);
                                var map = streamingListener.listUsers;

                                // A missing or empty map leaves the result null rather than an
                                // empty list.
                                if (map != null && map.Count > 0) {
                                    listUsers = new List<TxtUser>();
                                    listUsers.AddRange(map.Values);
                                }
                            }
                        }
                    }
                }
            }

            listener.onProgress(1, 1, null, 90);
            // Close runs on every path that returns normally, including a failed connect.
            bridge.close();
            listener.onProgress(0, 0, null, 100);
            return listUsers;
        }

        /// <summary>
        /// Builds text of the form N_count[{user}P_count[{permission}...]...] from the non-null
        /// users and returns its CRC32; a null or empty list gives null. Example: one user without
        /// permissions gives "N_1[{u-f-p-o-m}]".
        /// </summary>
        private int? getCrc(List<TxtUser> listUsers) {
            int? result = null;

            var sb = new AStringBuilder();
            sb.Append("N_").Append(listUsers == null ? 0 : listUsers.Count).Append("[");

            if (listUsers != null && listUsers.Count > 0) {
                foreach (var user in
                    listUsers.Where(user => user != null)) {
                    sb.Append("{");
                    sb.Append(user.Username).Append("-");
                    sb.Append(user.Fullname).Append("-");
                    sb.Append(user.Password).Append("-");
                    sb.Append(user.OperatorID).Append("-");
                    sb.Append(user.RightsMask);
                    sb.Append("}");

                    if (user.hasPermissions()) {
                        var list = user.listPermissions();
                        sb.Append("P_").Append(list == null ? 0 : list.Count).Append("[");

                        foreach (var permission in list) {
                            sb.Append("{");
                            sb.Append(permission.ItemID).Append("-");
                            sb.Append(permission.ItemTypeID).Append("-");
                            sb.Append(permission.RightTypeID).Append("-");
                            sb.Append(permission.ParentID).Append("-");
                            sb.Append(permission.ChildID);
                            sb.Append("}");
                        }

                        sb.Append("]");
                    }
                }

                sb.Append("]");

                result = new CRC32().calculate(sb.ToString());
            }

            return result;
        }

        /// <summary>
        /// Collects streamed users keyed by Username. A repeated Username is refused with false,
        /// and the first copy is kept.
        /// </summary>
        private class UserStreamingListener : IStreamingListener<TxtUser> {
            public SortedMap<string, TxtUser> listUsers = new SortedMap<string, TxtUser>();

            public bool onMessageStreaming(TxtUser user) {
                if (listUsers.ContainsKey(user.Username)) {
                    return false;
                }
                listUsers[user.Username] = user;
                return true;
            }

            /// <summary>
            /// Does nothing, so a stream error leaves the users already collected in place.
            /// </summary>
            public void onError() {
            }
        }
    }
}
