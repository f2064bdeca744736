/*
 * Event data holding a connection status code, a success flag and descriptive text.
 */
using System;

namespace FidoUniversal.core.device
{
    public class DeviceConnectionEventArgs : EventArgs
    {
        public int ConnectionStatus { get; set; }

        public Boolean Success { get; set; }

        public String InfoText { get; set; }
    }
}
