/*
 * A ChannelIO whose state, streams, timeout, description and timeout check throw
 * NotSupportedException when used. Callers such as a ZigBeeBridge therefore cannot open, read or
 * write through it.
 */
using GalviNia.logger;
using System;
using System.IO;

namespace GalviNia.io.zigbee
{
    public class ZigBeeIO : ChannelIO
    {
        public ZigBeeIO(Logger logger) : base(logger)
        {
        }

        public override bool Open =>
            throw new NotSupportedException("Not supported yet.");

        public override Stream InputStream =>
            throw new NotSupportedException("Not supported yet.");

        public override Stream OutputStream =>
            throw new NotSupportedException("Not supported yet.");

        public override int SoTimeout
        {
            get => throw new NotSupportedException("Not supported yet.");
            set => throw new NotSupportedException("Not supported yet.");
        }

        public override string Description =>
            throw new NotSupportedException("Not supported yet.");

        public override bool close()
        {
            // base.close runs first, so whatever it releases is handled before
            // NotSupportedException reaches the caller.
            base.close();
            throw new NotSupportedException("Not supported yet.");
        }

        public override bool hasTimeoutException()
        {
            throw new NotSupportedException("Not supported yet.");
        }
    }
}
