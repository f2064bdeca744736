/*
 * Holds one device registration for a domain and an application, with its status as an int.
 */
using System;

namespace FidoUniversal.domain
{

    public class RegisteredDevice
    {
        public int RegisteredDeviceID { get; set; }
        public int DomainID { get; set; }
        public string DeviceIdentifier { get; set; }
        public string DeviceInfo { get; set; }        
        public int RegistrationStatus { get; set; }
        public DateTime? RegisteredDateTime { get; set; }
        public int ApplicationID { get; set; }

        /// <summary>
        /// Names two status values taken from IRegistrationStatus; ACCEPTED takes the REGISTERED
        /// value, so both mean the same status.
        /// </summary>
        public static class RegistrationStatuses
        {
            public const int PENDING = id.IRegistrationStatus.PENDING;
            public const int ACCEPTED = id.IRegistrationStatus.REGISTERED;
        }
    }
}
