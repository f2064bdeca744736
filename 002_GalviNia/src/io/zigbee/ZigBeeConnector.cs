/*
 * A DeviceConnector for a gateway. It creates a ZigBeeBridge from the gateway's logger and keeps
 * the server port it was given. It then replaces the bridge's logger with the connector's own
 * Logger. BridgeDescription, accept, close and connect throw NotSupportedException, so anything
 * that calls them on this connector fails at once.
 */
using TorneLor.utility;
using GalviNia.gateway;
using System;

namespace GalviNia.io.zigbee
{
    public class ZigBeeConnector : DeviceConnector
    {
        private readonly ZigBeeBridge bridge;
        private int serverPort;

        public ZigBeeConnector(GatewayService<DeviceConnector, GatewayContext> gateway, int serverPort) : base(gateway)
        {
            this.bridge = new ZigBeeBridge(gateway.Logger);
            this.bridge.Logger = Logger;
            this.serverPort = serverPort;
        }

        public override string BridgeDescription =>
            throw new NotSupportedException("Not supported yet.");

        protected internal override IDeviceBridge accept(LockMutex incomingMutex)
        {
            throw new NotSupportedException("Not supported yet.");
        }

        protected internal override bool close()
        {
            throw new NotSupportedException("Not supported yet.");
        }

        protected internal override IDeviceBridge connect(GalviNia.message.common.DeviceConnection connection)
        {
            throw new NotSupportedException("Not supported yet.");
        }
    }
}
