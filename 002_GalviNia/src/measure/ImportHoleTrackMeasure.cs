/*
 * Reads the track-measure page files of one measure key from a device directory and keeps the
 * headers whose operation id is 104. It orders them in an OrderSet with BinTrackHeaderComparator
 * and then runs PopulatePageIncomplete over the set. That class is an Intersector whose getEntry
 * and getCorrectEntry callbacks build PAGE_INCOMPLETE and PAGE_MISSING headers with message type
 * 8. Entries it pushes are added to the output set after the base pass. If an incomplete entry was
 * produced and the caller did not accept incomplete results, the pages are released and null is
 * returned. getListTrackMeasures repeats the read for each key and logs per-key counts of page
 * status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.utility;
using TorneLor.io;
using TorneLor.utility;

namespace GalviNia.measure
{
	using DateTimeHelperClass = TorneLor.utility.DateTimeHelperClass;
	using StringUtility = GalviNia.utility.StringUtility;


	public class ImportHoleTrackMeasure
	{
		private readonly Logger logger;

		public ImportHoleTrackMeasure(Logger logger)
		{
			this.logger = logger;
		}

		/// <summary>
		/// deviceID must have a value even when devicePath is given, because the file pattern is
		/// always built from deviceID.Value. devicePath, when not null, only changes which
		/// directory is listed. If no matching pages are read, an empty set is returned rather than
		/// null.
		/// </summary>
		public virtual SortedSet<BinHeader> getSetTrackMeasures(int? deviceID, BinMeasureKey key, bool incomplete, bool compact, string devicePath)
		{
			long begin = DateTimeHelperClass.CurrentUnixTimeMillis();

			BinTrackHeaderComparator comparator = new BinTrackHeaderComparator(this);

			//FIND IN FILESYSTEM ALL PAGE FILES ON DIRECTORY
			IList<BinHeader> temp = new List<BinHeader>();
			string pattern = FileSystem.getPageSamplerPattern(deviceID.Value, key);

			AFile directory = null;
			if (devicePath != null)
			{
				directory = FileSystem.getPageDirectory(devicePath, key);
			}
			else
			{
				directory = FileSystem.getPageDirectory(deviceID.Value, key);
			}

			SortedSet<FileIO> pages = FileSystem.Instance.listFiles(directory, pattern);
			if (pages != null && pages.Count > 0)
			{
				logger.debug("READING %s FILES HAVING PATTERN \"%s\" IN DIRECTORY \"%s\"", pages.Count, pattern, directory); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$

				IEnumerator<FileIO> it = pages.GetEnumerator();
				int cnt = 0;
				long bg = DateTimeHelperClass.CurrentUnixTimeMillis();
				int mod = 10;
				while (it.MoveNext())
				{
					FileIO file = it.Current;
					if (file.exists())
					{
					   // Every 10th existing file, the time since the last checkpoint is measured
					   // and logged only if it exceeds 1000 ms. For example, if files 1 to 10 take
					   // 1500 ms, one line is logged with 10, 1500 and pages.Count minus 10. cnt
					   // counts only files that exist, while the remaining count uses all listed
					   // pages.
					   if ((++cnt) % mod == 0)
					   {
					      bg = DateTimeHelperClass.CurrentUnixTimeMillis() - bg;
					      if (bg > 1000)
					      {
					         logger.debug("READ %s PAGE-FILES IN %s MILLISECONDS, REMAINING %s FILES TO READ..", mod, bg, pages.Count - cnt); //$NON-NLS-1$
					      }
					      bg = DateTimeHelperClass.CurrentUnixTimeMillis();
					   }

						try
						{
							if (!file.@lock(this))
							{
								logger.throwException("UNABLE TO LOCK \"%s\" TRACK MEASURE PAGE", file); //$NON-NLS-1$
							}
	
							// The whole page file is read as BinHeader rows.
							IList<BinHeader> list = file.takeln<BinHeader, BinMessage>(-1, typeof(BinHeader));
							if (list == null || list.Count == 0)
							{
								logger.throwException("TRACK MEASURE PAGE \"%s\" CONTAIN EMPTY FILE", file); //$NON-NLS-1$
							}
	
							int i = 0;
							foreach (BinHeader header in list)
							{
								i++;
								// Headers without operation id 104 are logged with their 1-based
								// position in the file and left out.
								if (!header.hasOperationID(104))
								{
									logger.error("MISMATCHING TRACK MEASURE #%d \"%s\" IN FILE \"%s\"!", i, header, file); //$NON-NLS-1$
									continue;
								}
	
								temp.Add(header);
							}
						}
						catch (Exception e)
						{
							// Any exception while reading one file discards the headers collected
							// from every earlier file and stops the loop, so the caller gets an
							// empty set.
							logger.exception(e);
							logger.error("READING MEASURE KEY \"%s\" ABORTED DUE PREVIOUS ERRROS!", key); //$NON-NLS-1$
							temp.Clear();
							file.unlock(this);
							file.dispose();
							break;
						}
						finally
						{
							file.unlock(this);
							file.dispose();
						}
					}
				}

				FileIO.disposeAll(pages);
			}

			// Headers are ordered by the measures they contain, through BinTrackHeaderComparator,
			// not by the order in which the files were read.
			SortedSet<BinHeader> set = new OrderSet<BinHeader>(comparator);
			foreach (BinHeader header in temp)
			{
				set.Add(header);
			}
			if (pages != null)
			{
				pages.Clear();
			}
			pages = null;

			if (set != null && set.Count > 0)
			{
				begin = DateTimeHelperClass.CurrentUnixTimeMillis() - begin;
				logger.debug("CORRECTLY READ %s PAGES IN %s MILLISECONDS", set.Count, begin); //$NON-NLS-1$

				PopulatePageIncomplete integrator = new PopulatePageIncomplete(this, key, set, logger);
				integrator.execute();

				// With incomplete false, finding any incomplete entry clears the pages and returns
				// null, not an empty set.
				if (!incomplete && integrator.Incomplete)
				{
					logger.info("FOUND INCOMPLETE IN KEY \"%s\", RESULT WILL BE EMPTY.", key); //$NON-NLS-1$
					disposeListTrack(set);
					set = null;
				}
			}
			return set;
		}

		/// <summary>
		/// The Intersector runs against the output set. New entries are buffered in temp through
		/// pushEntry and added only after the base pass returns, so the output set does not change
		/// while that pass runs.
		/// </summary>
		private class PopulatePageIncomplete : Intersector<BinHeader>
		{
			private readonly ImportHoleTrackMeasure outerInstance;

			internal readonly BinMeasureKey key;
			internal readonly IList<BinHeader> temp;
			internal bool incomplete;

			internal PopulatePageIncomplete(ImportHoleTrackMeasure outerInstance, BinMeasureKey key, SortedSet<BinHeader> output, Logger logger) : base(output, logger)
			{
				this.outerInstance = outerInstance;

				this.key = key;
				this.temp = new List<BinHeader>();
				incomplete = false;
			}

			/// <summary>
			/// The requested key's begin and end times give the range that the page times are
			/// compared against.
			/// </summary>
			protected internal override DateTime? CompareBeginDateTime
			{
				get
				{
					return key.BeginDateTime;
				}
			}

			protected internal override DateTime? CompareEndDateTime
			{
				get
				{
					return key.EndDateTime;
				}
			}

			public virtual bool Incomplete
			{
				get
				{
					return incomplete;
				}
			}

			protected internal override string RequestAsText
			{
				get
				{
					return StringUtility.format("%s", key); //$NON-NLS-1$
				}
			}

			protected internal override bool IntersectionCorrection
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// Each header's times are read from the BinTrackMeasure it contains.
			/// </summary>
			protected internal override DateTime? getBeginDateTime(BinHeader entry)
			{
				return entry.getContent<BinTrackMeasure>().BeginDateTime;
			}

			protected internal override DateTime? getEndDateTime(BinHeader entry)
			{
				return entry.getContent<BinTrackMeasure>().EndDateTime;
			}

			/// <summary>
			/// Any call marks the run as incomplete, which getSetTrackMeasures checks through
			/// Incomplete. The new header has PAGE_INCOMPLETE status and the requested key.
			/// </summary>
			protected internal override BinHeader getEntry(DateTime? beginDateTime, DateTime? endDateTime, BinHeader previous, BinHeader current)
			{
					BinTrackMeasure measure = new BinTrackMeasure();
					measure.BeginDateTime = beginDateTime;
					measure.EndDateTime = endDateTime;
					measure.Key = key;
					measure.PageStatus = IPageStatus.PAGE_INCOMPLETE;

					BinHeader header = new BinHeader();
					header.Message = measure;
					header.MessageType = 8;
		
					incomplete = true;
					return header;
			}

			public override void execute()
			{
					// The flag and buffer are reset first, so Incomplete reflects only this run.
					incomplete = false;
					temp.Clear();
					base.execute();
					if (temp.Count > 0)
					{
					   addAll(temp);
					}

					temp.Clear();			
			}
			protected internal override void pushEntry(BinHeader entry)
			{
				temp.Add(entry);
			}

			/// <summary>
			/// If the content cannot be turned into text, a fixed marker string is returned instead
			/// of throwing.
			/// </summary>
			protected internal override string getElementAsText(BinHeader entry)
			{
				string text = null;
				try
				{
					text = entry.getContent<BinTrackMeasure>().ToString();
				}
				catch (Exception e)
				{
					text = "*ERRORS DURING STRINGING*"; //$NON-NLS-1$
				}
				return text;
			}

			/// <summary>
			/// Builds a PAGE_MISSING header for the given times. Unlike getEntry, it does not set
			/// incomplete.
			/// </summary>
			protected internal override BinHeader getCorrectEntry(DateTime beginDateTime, DateTime endDateTime, BinHeader current)
			{
				BinTrackMeasure measure = new BinTrackMeasure();
				measure.BeginDateTime = beginDateTime;
				measure.EndDateTime = endDateTime;
				measure.Key = key;
				measure.PageStatus = IPageStatus.PAGE_MISSING;

				return new BinHeader()
				{
					Message = measure, MessageType = 8
				};
			}
		}

		private class BinTrackHeaderComparator : IComparer<BinHeader>
		{
			private readonly ImportHoleTrackMeasure outerInstance;

			internal readonly BinTrackMeasureComparator comparator;

			internal BinTrackHeaderComparator(ImportHoleTrackMeasure outerInstance)
			{
				this.outerInstance = outerInstance;

				this.comparator = new BinTrackMeasureComparator(true, true, true);
			}

			/// <summary>
			/// Identical references return 0 without reading the content. Otherwise the contained
			/// BinTrackMeasure objects are compared.
			/// </summary>
			public virtual int Compare(BinHeader o1, BinHeader o2)
			{
				if (o1 == o2)
				{
					return 0;
				}

				BinTrackMeasure t1 = o1.getContent<BinTrackMeasure>();
				BinTrackMeasure t2 = o2.getContent<BinTrackMeasure>();
				return comparator.Compare(t1, t2);
			}
		}

		/// <summary>
		/// Iterates over a ToList copy so that removing headers does not break the loop. For each
		/// header it clears the page's measure headers and every measure's reports. Exceptions for
		/// a single header, such as one without a page, are swallowed, and the next header is
		/// processed.
		/// </summary>
		private void disposeListTrack(ICollection<BinHeader> list)
		{
			foreach (BinHeader header in list.ToList())
			{
				list.Remove(header);
				try
				{
					Page page = header.getContent<BinTrackMeasure>().Page;
					page.ListMeasureHeaders.Clear();
					foreach (PageMeasure measure in page.ListMeasures)
					{
						measure.ListReports.Clear();
					}
				}
				catch (Exception e)
				{
				}
			}
			list.Clear();
		}

		/// <summary>
		/// Returns null when listKeys is null or empty. Pages are read with incomplete set to true,
		/// so incompleteness never drops a key. Keys with no pages are left out. The
		/// SortedDictionary puts the result in the order of BinMeasureKey's default comparer. A key
		/// listed twice is read twice but stored once.
		/// </summary>
		public virtual IList<BinHeader> getListTrackMeasures(int? deviceID, ICollection<BinMeasureKey> listKeys)
		{
			if (listKeys == null || listKeys.Count == 0)
			{
				return null;
			}

			IDictionary<BinMeasureKey, SortedSet<BinHeader>> dict = new SortedDictionary<BinMeasureKey, SortedSet<BinHeader>>();
			foreach (BinMeasureKey key in listKeys)
			{
				SortedSet<BinHeader> set = getSetTrackMeasures(deviceID, key, true, true, null);
				if (set != null && set.Count > 0)
				{
					dict[key] = set;
				}
			}

			List<BinHeader> tracks = new List<BinHeader>();
			foreach (KeyValuePair<BinMeasureKey, SortedSet<BinHeader>> entry in dict)
			{
				BinMeasureKey key = entry.Key;
				ICollection<BinHeader> pages = entry.Value;
				if (pages == null || pages.Count == 0)
				{
					logger.error("MEASURE KEY \"%s\" ISN'T PRESENT INTO FILESYSTEM!", key); //$NON-NLS-1$
					continue;
				}

				tracks.AddRange(pages);

				int cntIct = 0;
				int cntPre = 0;
				int cntOk = 0;
				int cntBad = 0;

				foreach (BinHeader header in pages)
				{
					// Headers without a status are skipped and counted in no group.
					int? pageStatus = header.getContent<BinTrackMeasure>().PageStatus;
					if (pageStatus == null)
					{
						continue;
					}
					// Statuses other than the four listed are counted nowhere. Any of them, or a
					// null status, keeps cntOk below pages.Count.
					switch (pageStatus)
					{
						case IPageStatus.PAGE_PRESENT:
							cntOk++;
							break;

						case IPageStatus.PAGE_INCOMPLETE:
							cntIct++;
							break;

						case IPageStatus.PAGE_MISSING:
							cntPre++;
							break;

						case IPageStatus.PAGE_CORRUPTED:
							cntBad++;
							break;

						default:
					   		break;
					}
				}

				// For example, with 5 pages, 3 present and 2 missing, neither of the first two
				// branches applies. The last branch then logs 3 presents, 2 missings, 0 corrupteds
				// and 0 incompletes.
				if (cntOk == pages.Count)
				{
					logger.info("MEASURE KEY \"%s\" CONTAINS %d PRESENT PAGES", key, cntOk); //$NON-NLS-1$
				}
				else if (cntOk == 0) //$NON-NLS-1$
				{
					logger.error("MEASURE KEY \"%s\" DOES NOT EXIST DUE NO PRESENT, %d MISSINGS, %d CORRUPTEDS AND %d INCOMPLETES PAGES", key, cntPre, cntBad, cntIct); //$NON-NLS-1$
				}
				else //$NON-NLS-1$
				{
					logger.error("MEASURE KEY \"%s\" CONTAINS %d PRESENTS, %d MISSINGS, %d CORRUPTEDS AND %d INCOMPLETES PAGES", key, cntOk, cntPre, cntBad, cntIct); //$NON-NLS-1$
				}
			}

			return tracks;
		}
	}
}
