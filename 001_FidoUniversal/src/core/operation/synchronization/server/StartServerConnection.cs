/*
 * Opens the TCP connection to the synchronization server as a single operation. execute reads the
 * host name and port from the configuration and connects through EthernetIO. On success it wraps
 * the open connection in an EthernetBridge, exposed through ServerBridge for later operations to
 * use. Each failure path sets a different operationError value and returns false, and the listener
 * is told the operation finished on every path.
 */
using System;
using TorneLor.io;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.io.file;
using GalviNia.logger;
using GalviNia.message.txt;

namespace FidoUniversal.core.operation.synchronization.server
{
    public class StartServerConnection : BaseOperation
    {
        public EthernetBridge ServerBridge { get; set; }

        public StartServerConnection(CoreContext context)
            : base(context)
        {
        }

        public override bool execute()
        {
            bool success = false;

            try
            {
                string hostnameServer = context.configuration.GetStringValue("Modem.ServerHostname", null);
                int serverPort = context.configuration.GetIntegerValue("Modem.ServerPort", -1);

                // A null or empty host name skips the connection attempt and sets error 7. So does
                // a port left at its default of -1, or any value below 1.
                if (hostnameServer != null && !hostnameServer.Equals(string.Empty) && serverPort > 0)
                {
                    EthernetIO ethIO = new EthernetIO(context.Logger);
                    success = ethIO.connect( hostnameServer, serverPort, 5000);
                    if (success)
                    {
                        ServerBridge = new EthernetBridge(ethIO);
                    }
                    else
                    {
                        operationError = 2;
                        Logger.error("ERROR CONNECTING TO {0}:{1}", hostnameServer, serverPort);
                    }
                }
                else
                {
                    operationError = 7;
                    Logger.error("MISSING CONNECTION PARAMETERS");
                }
            }
            catch (Exception e)
            {
                Logger.exception(e);
                Logger.error("ERROR SERVER CONNECTION");
                operationError = 1;
            }
            finally
            {
                this.listener.onComplete();
            }

            return success;
        }
    }
}
