using System;


namespace FidoUniversal.domain.fido
{
    /// <summary>
    /// Device identity as readable texts for the firmware update page.
    /// </summary>
    public class DeviceTextInfo
    {
        public String deviceClass;
        public String deviceClassMask;
        public String deviceCustomization;
        public int boardRevision;
        public int firmwareVersion;
    }
}
