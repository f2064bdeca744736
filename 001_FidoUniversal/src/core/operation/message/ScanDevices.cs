/*
 * Scans for devices over BLE or Ethernet, as the options select, and puts the found list (or null)
 * on the message. With autoconnect set, it starts communication when exactly one device is found.
 */
using System.Collections.Generic;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.jsLayer;

namespace FidoUniversal.core.operation.message
{
    public class ScanDevices : MessageOperation<ScanDeviceOptions>
    {
        public ScanDevices(CoreContext context, Message message)
            : base(context, message)
        {
        }

        protected override bool doExecute(ScanDeviceOptions options) {
            IList<SimpleDevice> discoveredDevices = null;

            if (options.bleScan)
            {
                // BLE scanning needs location permission. Without it no scan runs, the list stays
                // null, error 11 is recorded and the operation fails.
                if (XamDeviceManager.Instance.CheckLocationPermission())
                {
                    discoveredDevices = context.deviceManager.ScanBleDevices(10000);
                }
                else
                {
                    Logger.error("MISSING LOCATION PERMISSION");
                    operationError = 11;
                }
            }
            else
            {
                discoveredDevices = context.deviceManager.ScanEthernetDevices(options.url, 10000);
            }

            pushData(discoveredDevices);

            var success = discoveredDevices != null;

            // Autoconnect acts only on a single result; with none or several, no device is
            // connected. Success does not depend on whether this connect works.
            if (options.autoconnect && discoveredDevices != null && discoveredDevices.Count == 1)
            {
                var connected = context.deviceManager.StartDeviceCommunication(discoveredDevices[0]);
                discoveredDevices[0].connected = connected;
            }
            return success;
        }
    }
}
