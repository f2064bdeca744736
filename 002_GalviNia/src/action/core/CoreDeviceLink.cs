/*
 * Runs a whole device session: it logs a start activity and the device, serves a fixed ordered
 * list of core requests, then sends an exit request and closes the bridge. getListRequests builds
 * that list, which begins and ends with a CoreSmartMonitor and puts firmware before the
 * configurator. serveRequests serves the list depth-first, running each request's own follow-up
 * requests before moving to the next. The elapsed time is logged twice, once under the device ID
 * and once with the ID cleared, and the final activity records status 3 for success or 4 for
 * failure, plus the duration in whole seconds.
 */
using System.Collections.Generic;
using GalviNia.account;
using GalviNia.core;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.mask;
using GalviNia.message.txt;
using GalviNia.service;
using TorneLor.utility;

namespace GalviNia.action.core
{
	public class CoreDeviceLink : CoreRequest
	{
		public CoreDeviceLink(CoreInstance instance)
			: base(instance)
		{

		}

		protected internal override int RequestMask
		{
			get
			{
				return ICoreRequestMask.REQUEST_DEVICE_LINK;
			}
		}

		private IList<IRequest> getListRequests(CoreInstance instance)
		{
			List<IRequest> list = new List<IRequest>();

			list.Add(new CoreSmartMonitor(instance, true));
			list.Add(new CoreUserInstallation(instance));
			list.Add(new CoreFirmware(instance));
			list.Add(new CoreMeasureCalendar(instance));

			BinTrackMeasure trackMeasure = new BinTrackMeasure();
			list.Add(new CoreTrackMeasure(instance, trackMeasure));

			list.Add(new CoreConfigurator(instance));
			list.Add(new CoreInbox(instance));
			list.Add(new CoreSmartMonitor(instance, false));

			return list;
		}

		protected internal override void putRequest(ServiceBridge io, DeviceAccount device, Logger logger)
		{
			logger.DeviceID = device.DeviceID;

			// WE LOG THE START/STOP ACTIVITIES...
			TxtActivity activity = new TxtActivity();
			// Status 1 marks the start; the same activity object is pushed again at the end with
			// status 3 or 4.
			activity.ActivityStatus = 1;
			pushActivity(activity);

			// WE PUSH ON DEVICE ACTIVITY FOR THE CLIENT..
			TxtWrapper deviceActivity = new TxtWrapper();
			deviceActivity.Value = device;
			deviceActivity.ValueID = 5;
			pushActivity(deviceActivity);

			bool success = true; /// On flagSet by default we are success..

			long time = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis();

			try
			{
				IList<IRequest> list = getListRequests(Instance);
				success = serveRequests(io, logger, list);

				if (success)
				{
					logger.info("SUCCESSFULLY SERVED ALL REQUESTS");
				}
				else
				{
					logger.error("ERRORS SERVING REQUESTS");
				}
			}

			catch (System.Exception throwable)
			{
				logger.exception(throwable);
			}

			finally
			{

				// An exit request and close are sent only while the bridge is still open; a bridge
				// already closed here counts as failure.
				if (io.Open)
				{
					if (!putExitRequest())
					{
						success = false;
					}

					io.close();
				}
				else
				{
					success = false;
				}
			}

			time = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis() - time;
			logger.info(string.Format("CORE CONNECTION TIME {0}", TorneLor.utility.DateUtility.formatMilliseconds(time)), TorneLor.utility.DateUtility.formatMilliseconds(time));

			activity.ActivityStatus = success ? 3 : 4;
			// Milliseconds are truncated to whole seconds, for example 125400 ms gives 125.
			activity.ActivityTime = (int)(time / 1000);
			pushActivity(activity);

			closeActivity();

			// NO DEVICE SHOULD APPEAR HERE..
			int? saveDeviceID = logger.DeviceID;
			logger.DeviceID = null;
			logger.info(string.Format("CORE CONNECTION TIME {0}", TorneLor.utility.DateUtility.formatMilliseconds(time)), TorneLor.utility.DateUtility.formatMilliseconds(time));
			logger.DeviceID = saveDeviceID;
		}

		/// <summary>
		/// Returns true for a null or empty list. It stops at the first request found with the
		/// bridge closed. An exception in one request is logged, marks the result false and does
		/// not stop the remaining requests.
		/// </summary>
		private bool serveRequests(EthernetBridge io, Logger logger, IList<IRequest> list)
		{
			if (list == null || list.Count == 0)
			{
				return true;
			}

			bool success = true;

			foreach (IRequest request in list)
			{
				bool open = io.Open;

				if (!open)
				{
					break;
				}

				if (request != null)
				{
					try
					{
						request.putRequest();
						IList<IRequest> requestList = request.ListRequests;

						// Recursion serves the requests a request produced right after it, before
						// its next sibling.
						if (!serveRequests(io, logger, requestList))
						{
							success = false;
						}
					}
					catch (System.Exception e)
					{
						logger.exception(e);
						logger.error(string.Format("ERRORS DURING REQUEST \"{0}\"..", request), request);

						success = false;
					}
				}
			}

			return success;
		}
	}
}
