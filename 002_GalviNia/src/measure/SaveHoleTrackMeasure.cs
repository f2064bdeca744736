/*
 * Stores a track measure as a page file for one device and key. saveTrackMeasure first looks for
 * pages matching the status pattern for the measure's date range. With overwrite set it locks and
 * deletes each one; without it, any match stops the save. storeOnePage then writes the header to a
 * page file. For a present, non-report page, that file may be an existing open page, which is then
 * renamed to cover the combined range. The stored file's path is returned, or null if the save did
 * not happen.
 */
using TorneLor.io;
using TorneLor.matcher;
using TorneLor.util;
using TorneLor.utility;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.id;
using System;
using System.Collections.Generic;

namespace GalviNia.measure
{
	public class SaveHoleTrackMeasure
	{
		public virtual string saveTrackMeasure(Logger logger, int deviceID, BinHeader header, BinTrackMeasure measure, BinMeasureKey key, bool overwrite)
		{
			// Cleared when an exisiting page cannot be deleted or when pages exist without
			// overwrite; a cleared flag makes the method return null without storing.
			bool unclosed = true;
			string pattern = FileSystem.getPageStatusPattern(deviceID, key, measure.BeginDateTime, measure.EndDateTime);

			AFile directory = FileSystem.getPageDirectory(deviceID, key);

			long millis = DateTimeHelperClass.CurrentUnixTimeMillis();
			SortedSet<FileIO> page_io_set = FileSystem.Instance.listFiles(directory, pattern);

			if (page_io_set != null && page_io_set.Count > 0 && overwrite)
			{
				foreach (FileIO io in page_io_set)
				{
					// The lock is owned by this instance; if any page is already locked, the
					// method returns null at once and later pages in the set are not handled.
					if (!io.@lock(this))
					{
						io.dispose();
						logger.error("PAGE ALREADY LOCKED!");
						return null;
					}

					try
					{
						if (io.exists())
						{
							logger.error(string.Format("ALERT! TRACK MEASURE PAGE \"{0}\" ALREADY EXIST! OVERWRITING..", io), io);

							if (!io.delete())
							{
								logger.throwException(string.Format("UNABLE TO DELETE TRACK MEASURE PAGE \"{0}\" ALREADY EXISTING!", io), io);
							}
						}
					}
					catch (Exception exc)
					{
						// Any exception raised while checking or deleting a page is logged and
						// cancels the store, but the loop still unlocks and moves on to the
						// remaining pages.
						logger.exception(exc);
						unclosed = false;
					}
					finally
					{
						io.unlock(this);
						io.dispose();
					}
				}

				FileIO.disposeAll(page_io_set);

				// The millis variable now holds the elapsed deletion time rather than a start
				// timestamp.
				millis = DateTimeHelperClass.CurrentUnixTimeMillis() - millis;
				logger.debug(string.Format("DELETING ALREADY EXISTING FILE IN {0} MILLISECONDS", millis), millis);
			}
			else if (page_io_set != null && page_io_set.Count > 0)
			{
				// Matching pages exist and overwrite is off, so the existing pages are kept and
				// nothing is stored.
				unclosed = false;
			}

			if (!unclosed)
			{
				return null;
			}

			return storeOnePage(logger, header, measure, key);
		}

		private string storeOnePage(Logger logger, BinHeader header, BinTrackMeasure measure, BinMeasureKey key)
		{
			string newName = null;
			AFile mergedFile = null;

			// The default target is a fresh page named from the measure's own begin, end and
			// status.
			AFile file = FileSystem.getDevicePage((int)header.DeviceID, key, measure.BeginDateTime, measure.EndDateTime, measure.PageStatus);

			if (measure.PageType != IPageType.PAGE_TYPE_REPORT && measure.PageStatus == IPageStatus.PAGE_PRESENT && key.hasDates() && measure.hasDates())
			{
				AFile directory = FileSystem.getPageDirectory((int)header.DeviceID, key);

				// This pattern leaves the start open and fixes the end at this measure's begin, so
				// it matches a present page that ends where this measure starts.
				string open_pattern = FileSystem.getDevicePagePattern((int)header.DeviceID, key, null, measure.BeginDateTime, IPageStatus.PAGE_PRESENT, true);
				ISet<FileIO> page_io_set = FileSystem.Instance.listFiles(directory, open_pattern);
				if (page_io_set != null && page_io_set.Count > 0)
				{
					// Merging happens only on exactly one match whose name yields exactly one
					// captured parameter, the start. Example: an existing page spans S to B and
					// the measure spans B to E. The header is appended to the S–B page, which is
					// then moved to the S–E name.
					if (page_io_set.Count == 1)
					{
						newName = CollectionUtility.getFirstOrDefault(page_io_set).File.Name;

						StringMatcher matcher = new StringMatcher(open_pattern);
						IList<string> @params = matcher.matches(newName, true, true);
						if (@params != null && @params.Count == 1)
						{
							DateTime newStart = DateUtility.parseReverseShortDateTime(@params[0]);
							newName = FileSystem.getDevicePagePattern((int)header.DeviceID, key, newStart, measure.EndDateTime, measure.PageStatus, false);
							mergedFile = FileSystem.getDevicePage((int)header.DeviceID, key, newStart, measure.EndDateTime, measure.PageStatus);
							file = FileSystem.getDevicePage((int)header.DeviceID, key, newStart, measure.BeginDateTime, measure.PageStatus);
						}
					}
					else
					{
						logger.error(string.Format("MMMH... FOUND MULTIPLE PAGES HAVING PATTERN \"{0}\" INTO \"{1}\"... WHY?", open_pattern, directory), open_pattern, directory);
					}
				}
			}

			bool result = false;
			long millis = DateTimeHelperClass.CurrentUnixTimeMillis();

			FileIO io = FileSystem.Instance.get(file);

			// A locked target makes the method return null without writing.
			if (!io.@lock(this))
			{
				io.dispose();
				logger.error("PAGE ALREADY LOCKED!");
				return null;
			}

			try
			{
				result = io.putln(header);
			}
			catch (Exception exc)
			{
				logger.exception(exc);
				result = false;
			}
			finally
			{
				io.unlock(this);
				io.dispose();
			}

			FileIO.disposeAll(io);

			// On a merge, a successful write is followed by a move to the merged name, and the
			// returned path becomes that of mergedFile.
			if (result && newName != null)
			{
				string oldName = io.Fullname;
				result = io.move(newName);
				if (result)
				{
					file = mergedFile;
				}
			}

			millis = DateTimeHelperClass.CurrentUnixTimeMillis() - millis;
			// The log names the merged page when there is one, otherwise the written file.
			string tempName = newName ?? file?.Name;
			logger.debug(result, string.Format("STORE PAGE {0} IN {1} MILLISECONDS", tempName, millis), tempName, millis);

			if (!result)
			{
				// Any failed write or move ends in null, so callers only get a path for a page
				// that was fully stored.
				file = null;
			}

			return (file != null ? file.Path : null);
		}
	}
}
