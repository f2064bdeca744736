/*
 * A MessageBridge over a ZigBeeIO channel. It can be built from an existing channel or from a
 * logger that creates a new channel. Only getStatisticsType returns a value (16); StatisticsType
 * and connect throw NotSupportedException.
 */
using GalviNia.logger;
using GalviNia.message.common;
using System;

namespace GalviNia.io.zigbee
{
    public class ZigBeeBridge : MessageBridge<ZigBeeIO>
    {
        private const int BACKLOG = 1000;
        public const int CONNECT_TIMEOUT = 3000;

        public ZigBeeBridge(ZigBeeIO channel) : base(channel)
        {
        }

        public ZigBeeBridge(Logger logger) : base(new ZigBeeIO(logger))
        {
        }

        public int? StatisticsType =>
            throw new NotSupportedException("Not supported yet.");

        public override bool connect(DeviceConnection connection)
        {
            throw new NotSupportedException("Not supported yet.");
        }

        public override int? getStatisticsType()
        {
            return 16;
        }
    }
}
