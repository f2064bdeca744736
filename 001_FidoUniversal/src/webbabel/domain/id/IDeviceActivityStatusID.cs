/*
 * Status codes for whether a device is installed, with a localized name lookup and a check of
 * uninstallation periods against a measurement window.
 */
using System;
using System.Collections.Generic;
using FidoUniversal.webbabel;
using TorneLor.bundle;
using TorneLor.utility;


namespace FidoUniversal.webbabel.domain.id
{
	/// <summary>
	/// Summary description for IDeviceActivityStatusID.
	/// </summary>
	public sealed class IDeviceActivityStatusID
	{
		public const int STATUS_INSTALLED = 0;
		public const int STATUS_UNINSTALLED = 1;

		/// <summary>
		/// A null status counts as installed.
		/// </summary>
		public static bool isInstalled( int? status )
		{
			return ( status ==null || (int)status == STATUS_INSTALLED );
		}

        /// <summary>
        /// Starts from entry 0 of IDX.DeviceActivityStatus and swaps in entry 1 or 2 of
        /// IDX.ActivityStatus for the two known codes; null or any other code keeps the first text.
        /// </summary>
        public static string getName(int? status, IResourceBundleContext bundle)
		{
            string statusStr = bundle.getStringArray("IDX.DeviceActivityStatus", 0);
			if( status != null )
			{
                switch( (int)status )
                {
                    case STATUS_INSTALLED: statusStr = bundle.getStringArray("IDX.ActivityStatus", 1); break;
                    case STATUS_UNINSTALLED: statusStr = bundle.getStringArray("IDX.ActivityStatus", 2); break;
                }
			}
			return statusStr;
		}

        /// <summary>
        /// Gives false once any period overlaps the window: it must start no later than
        /// stopMeasureDate and either have no stop or stop no earlier than startMeasureDate. A
        /// period from day 3 to day 8 overlaps a window from day 6 to day 12; a null or empty list
        /// gives true.
        /// </summary>
        public static bool isInstalled(IList<DeviceUninstallationPeriod> listPeriods, DateTime startMeasureDate, DateTime stopMeasureDate)
        {
            bool isInstalled = true;
            if (listPeriods != null && listPeriods.Count > 0)
            {
                foreach (DeviceUninstallationPeriod period in listPeriods)
                {
                    if (period.StartDateTime > stopMeasureDate)
                        continue;
                    if (period.StopDateTime != null && period.StopDateTime < startMeasureDate)
                        continue;

                    isInstalled = false;
                    break;
                }
            }

            return isInstalled;
        }

	}
}
