/*
 * Scan settings: a BLE flag or a URL target, a timeout, and whether to auto-connect.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class ScanDeviceOptions
    {
        public Boolean bleScan;
        public String url;
        public int scanTimeout;
        public Boolean autoconnect;
    }
}
