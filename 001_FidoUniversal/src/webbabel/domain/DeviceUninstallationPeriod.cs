/*
 * Plain data holder for one uninstallation period of a device: a nullable device ID plus start and
 * stop times, each with a public virtual getter and setter. It has no logic of its own, and
 * DeviceItem keeps a list of these in ListUninstallationPeriod.
 */
using System;

namespace FidoUniversal.webbabel.domain
{
    public class DeviceUninstallationPeriod
    {
        private int? deviceID = null;
        /// <summary>
        /// Both times hold default(DateTime) until set, and nothing here checks that start comes
        /// before stop.
        /// </summary>
        private DateTime startDateTime = default(DateTime);
        private DateTime stopDateTime = default(DateTime);

        public virtual int? DeviceID
        {
            get
            {
                return this.deviceID;
            }
            set
            {
                this.deviceID = value;
            }
        }
        public virtual DateTime StartDateTime
        {
            get
            {
                return this.startDateTime;
            }
            set
            {
                this.startDateTime = value;
            }
        }
        public virtual DateTime StopDateTime
        {
            get
            {
                return this.stopDateTime;
            }
            set
            {
                this.stopDateTime = value;
            }
        }
    }
}
