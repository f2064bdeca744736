/*
 * Import contract for track measures, run per device or per domain with paired start and stop
 * calls that report success. Measure and activity batches go through doTrackMeasure and
 * doActivity, and getMinImportDate gives the earliest import date for a key.
 */
namespace GalviNia.measure
{
	using System;
	using System.Collections.Generic;
	using GalviNia.logger;
	using GalviNia.message.bin;
	using GalviNia.message.txt;

	public interface ITrackMeasureExecutor
	{
		string CurrentDomain { get; }

		bool startDeviceImport(int? deviceID, Logger logger);

		bool stopDeviceImport(int? deviceID, bool success, Logger logger);

		void startDevicesImport(Logger logger);

		void stopDevicesImport(Logger logger);

		bool doTrackMeasure(SortedSet<BinHeader> list, Logger logger, Logger fixLogger, BinMeasureCalendarEvent @event);

		bool doActivity(IList<TxtMessage> list, Logger logger);

		bool startDomainImport(string domain, Logger logger);

		bool stopDomainImport(string domain, bool success, Logger logger);

		void startDomainsImport(Logger logger);

		void stopDomainsImport(Logger logger);

		DateTime getMinImportDate(object key);
	}
}
