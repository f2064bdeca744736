/*
 * Loads the stored samples of one measure from its per-channel files into the measure's channel
 * lists. execute first checks that the measure type and cause mask are chartable, clearing both
 * lists if not. It then derives the sampling period, stores it as TimeBase, picks a row parser for
 * the measure type and calls readMeasure for the first, the second or both channels. readMeasure
 * finds the file through the file system and reads it with a FileReader that feeds each row to the
 * parser, then copies the parsed items into the list. Each parser splits a row on semicolons, maps
 * columns to a value item, stamps it with a growing time offset and stops at the first row
 * containing FINE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TorneLor.io;
using TorneLor.util;
using TorneLor.utility;

using FidoUniversal.jalroza.domain;
using FidoUniversal.jalroza.domain.id;
using FidoUniversal.jalroza.domain.mask;

namespace FidoUniversal.jalroza.util
{
    public class MeasureReader
	{
		
		/// <summary>
		/// Values for channelID: BOTH_CHANNELS reads both files, FIRST_CHANNEL or SECOND_CHANNEL
		/// reads one, and any other value reads neither.
		/// </summary>
		public static readonly int BOTH_CHANNELS = 0;
		
		public static readonly int FIRST_CHANNEL = 1;
		
		public static readonly int SECOND_CHANNEL = 2;
		
		protected internal DualChMeasureItem measure;
		
		protected internal IJalroZaFileSystem fileSystem;
		
		/// <summary>
		/// Set when a channel file exists but its reader reports an error; reset at the start of
		/// each execute.
		/// </summary>
		protected internal bool errorDuringReading;
		protected internal int channelID;


	   	public MeasureReader(DualChMeasureItem measure, IJalroZaFileSystem fileSystem, int channelID)
		{
			this.channelID = channelID;
			this.measure = measure;
			this.fileSystem = fileSystem;
		}


        public virtual void execute()
        {
			
			long elapsedTime = Environment.TickCount;
			errorDuringReading = false;
			// Measures that are not chartable end with emptied lists and no file access, and
			// ErrorDuringReading stays false.
			if (!IChartable.isChartable(measure.MeasureTypeID, measure.MeasureCauseMask))
			{
				if (measure.ListCh1MeasureValue != null)
				{
					measure.ListCh1MeasureValue.Clear();
				}
				
				if (measure.ListCh2MeasureValue != null)
				{
					measure.ListCh2MeasureValue.Clear();
				}
				return ;
			}
			
			try
			{
				// SAMPLE CONVERTER DEFAULT 1000 MILLIS
				long sampleEveryMillisec = 1000;
				if (measure.MeasureTypeID != null)
				{
					// Types not listed keep the 1000 ms default here, but they get no parser
					// below, so execute throws for them.
					switch (measure.MeasureTypeID.GetValueOrDefault())
					{
						
                        case 0: case 1: sampleEveryMillisec = 1000; break;
							
						case 3: sampleEveryMillisec = 50; break;
							
						case 4: sampleEveryMillisec = 60000; break;
							
						
					}
				}
				
				// IMPROVE SAMPLE CONVERTER
				DateTime fromDateTime = measure.FromDateTime;
				DateTime toDateTime = measure.ToDateTime;
				if (measure.MeasureNumber != null)
				{
					// With a sample count and a positive span, the period is the span divided by
					// the count: 600000 ms over 1200 samples gives 500 ms, and TimeBase becomes
					// 0.5 seconds.
					if (measure.MeasureNumber.GetValueOrDefault() > 0 && toDateTime.Ticks > fromDateTime.Ticks)
					{
						sampleEveryMillisec = (long) (toDateTime - fromDateTime).TotalMilliseconds;
						sampleEveryMillisec /= measure.MeasureNumber.Value;
					}
				}
				// Integer division gives 0 when there are more samples than milliseconds, so the
				// period is held at 1 ms or more.
				if (sampleEveryMillisec < 1)
					sampleEveryMillisec = 1;
				measure.TimeBase = (sampleEveryMillisec / 1000.0);
				
				int? pointID = measure.PointID;
				fileSystem.makeRootDir(pointID);
				
				MeasureFileFilter measureFilter = null;

				// Types 0 and 1 use one value column, and type 4 uses the ten-column layout. Type
				// 3 uses a min/avg/max layout when the CAUSE_RESAMPLED_INTENSIVE bit of the cause
				// mask is set, and one value column otherwise.
				switch (measure.MeasureTypeID.Value)
				{

                    case 3:
						if (IMeasureCauseMask.isMaskSet(measure.MeasureCauseMask, IMeasureCauseMask.CAUSE_RESAMPLED_INTENSIVE))
							measureFilter = new ResampledIntensiveFileFilter(this, sampleEveryMillisec);
						else
							measureFilter = new LongFileFilter(this, sampleEveryMillisec);
						break;

                    case 0: case 1:
						measureFilter = new LongFileFilter(this, sampleEveryMillisec);
						break;

					case 4:
						measureFilter = new FixFileFilter(this, sampleEveryMillisec);
						break;

				}
				
				if (measureFilter == null)
				{
					throw new System.Exception("UNKNOW FILE FORMAT!");
				}
				
				bool firstChannel = (channelID == BOTH_CHANNELS || channelID == FIRST_CHANNEL);
				bool secondChannel = (channelID == BOTH_CHANNELS || channelID == SECOND_CHANNEL);
				
				if (firstChannel)
				{
					if (measure.ListCh1MeasureValue == null)
					{
						measure.ListCh1MeasureValue = new List<IMeasureValueItem>();
					}
					
					// A failed read sets the error flag but does not stop the second channel from
					// being read.
					if (!readMeasure(1, measure.ListCh1MeasureValue, measureFilter))
					{
						errorDuringReading = true;
					}
					// The same parser serves both channels, so clear resets its offset and end
					// flag; the second channel's offsets start again at 0.
					measureFilter.clear();
				}
				
				if (secondChannel)
				{
					if (measure.ListCh2MeasureValue == null)
					{
						measure.ListCh2MeasureValue = new List<IMeasureValueItem>();
					}
					
					if (!readMeasure(2, measure.ListCh2MeasureValue, measureFilter))
					{
						errorDuringReading = true;
					}
					measureFilter.clear();
				}
			}
			catch (Exception ex)
			{
                // Any exception, including the unknown-format one, reaches the caller as an
                // ArgumentException with the original as inner exception.
                throw new ArgumentException("", ex);
			}
			
			elapsedTime = Environment.TickCount - elapsedTime;
		}
		
		
		/// <summary>
		/// Returns true when the file is absent, leaving the list untouched; otherwise it clears
		/// the list first and adds the parsed rows only if the reader reported no error.
		/// </summary>
		protected internal virtual bool readMeasure(int channelID, IList list, IFileFilter filter)
		{
			int? pointID = measure.PointID;
			int? measureID = measure.MeasureID;
			// Files are located by point ID, falling back to the first channel's device ID when
			// the measure has no point.
			int? deviceID = pointID;
			if (deviceID == null && measure.Channel1 != null)
			{
				deviceID = measure.Channel1.DeviceID;
			}
			
			String filepath = fileSystem.getFilePath(deviceID, measureID, channelID);
			AFile file = new AFile(filepath);
			if (!file.exists())
				return true;
			list.Clear();
			// A .zip ending, in any letter case, makes the reader treat the file as compressed.
			bool isZip = filepath.ToLower().EndsWith(".zip", StringComparison.Ordinal);
			FileReader fr = new FileReader(filepath, null, filter, null, isZip);
			fr.execute();
			bool result = !fr.ErrorOnLastResult;
			if (result)
				CollectionUtility.addRange(list, fr.ListRows);
			fr = null;
			return result;
		}

		public virtual bool ErrorDuringReading
		{
			get
			{
				return errorDuringReading;
			}
			
		}
		
		/// <summary>
		/// Parses rows that hold a single value in column 0 into plain value items.
		/// </summary>
		private class LongFileFilter:MeasureFileFilter
		{
			private readonly MeasureReader outerInstance;
			public const int VALUE_INDEX = 0;
			
			internal LongFileFilter(MeasureReader outerInstance, long sampleEveryMillisec):base(outerInstance, sampleEveryMillisec)
			{
				this.outerInstance = outerInstance;
			}
			
			
			protected internal override MeasureValueItem getMeasureValueItem(int index, String[] row)
			{
				
				MeasureValueItem mvi = new MeasureValueItem();
                double? value = parseNumber(row[VALUE_INDEX]);
				mvi.Value = value;
				
				return mvi;
			}
		}
		
		/// <summary>
		/// Parses three-column rows, min, avg and max in that order, into resampled items.
		/// </summary>
		private class ResampledIntensiveFileFilter:MeasureFileFilter
		{
			private readonly MeasureReader outerInstance;
			public const int MIN_INDEX = 0;
			public const int AVG_INDEX = 1;
			public const int MAX_INDEX = 2;
			
			internal ResampledIntensiveFileFilter(MeasureReader outerInstance, long sampleEveryMillisec):base(outerInstance, sampleEveryMillisec)
			{
				this.outerInstance = outerInstance;
			}
			
			
			protected internal override MeasureValueItem getMeasureValueItem(int index, String[] row)
			{
                double? value = null;
				
				ResampledMeasureValueItem mvi = new ResampledMeasureValueItem();

				value = parseNumber(row[MIN_INDEX]);
				mvi.MinValue = value;

				value = parseNumber(row[AVG_INDEX]);
				mvi.AvgValue = value;

				value = parseNumber(row[MAX_INDEX]);
				mvi.MaxValue = value;


				return mvi;
			}
		}
		
		/// <summary>
		/// Parses ten-column rows: min with its date and time, avg, max with its date and time,
		/// SQM, and the min and max out-time values.
		/// </summary>
		private class FixFileFilter:MeasureFileFilter
		{
			private readonly MeasureReader outerInstance;
			public const int MIN_INDEX = 0;
			public const int MIN_DATE_INDEX = 1;
			public const int MIN_TIME_INDEX = 2;
			public const int AVG_INDEX = 3;
			public const int MAX_INDEX = 4;
			public const int MAX_DATE_INDEX = 5;
			public const int MAX_TIME_INDEX = 6;
			public const int SQM_INDEX = 7;
			public const int MIN_OUT_TIME_INDEX = 8;
			public const int MAX_OUT_TIME_INDEX = 9;
			
			internal FixFileFilter(MeasureReader outerInstance, long sampleEveryMillisec):base(outerInstance, sampleEveryMillisec)
			{
				this.outerInstance = outerInstance;
			}
			
			
			protected internal override MeasureValueItem getMeasureValueItem(int index, String[] row)
			{
                double? value = null;
		        DateTime? valueDate = null;
				
				FixMeasureValueItem mvi = new FixMeasureValueItem();

				value = parseNumber(row[MIN_INDEX]);
				mvi.MinValue = value;
				valueDate = parsePSM010DateTime(row[MIN_DATE_INDEX], row[MIN_TIME_INDEX]);
				mvi.MinValueDate = valueDate;
				
				value = parseNumber(row[AVG_INDEX]);
				mvi.AvgValue = value;
				
				value = parseNumber(row[MAX_INDEX]);
				mvi.MaxValue = value;
				valueDate = parsePSM010DateTime(row[MAX_DATE_INDEX], row[MAX_TIME_INDEX]);
				mvi.MaxValueDate = valueDate;
				
				value = parseNumber(row[SQM_INDEX]);
				mvi.SqmValue = value;
				
				value = parseNumber(row[MIN_OUT_TIME_INDEX]);
				mvi.MinOutTime = value;
				
				value = parseNumber(row[MAX_OUT_TIME_INDEX]);
				mvi.MaxOutTime = value;

				return mvi;
			}
		}
		
		/// <summary>
		/// Row handling shared by the parsers: an instance keeps a running offset and an end flag
		/// across the rows of one file, so it must be cleared between files.
		/// </summary>
		private abstract class MeasureFileFilter:IFileFilter
		{
			private readonly MeasureReader outerInstance;
			/// <summary>
			/// Once set, every later row yields null until clear is called.
			/// </summary>
			internal bool exit = false;
			
			protected internal abstract MeasureValueItem getMeasureValueItem(int index, String[] row);
			
			
			internal long sampleEveryMillisec;
			
			internal long offset;
			
			internal MeasureFileFilter(MeasureReader outerInstance, long sampleEveryMillisec)
			{
				this.outerInstance = outerInstance;
				this.sampleEveryMillisec = sampleEveryMillisec;
				offset = 0;
			}
			
			public virtual void  clear()
			{
				offset = 0;
				exit = false;
			}
			
			/// <summary>
			/// Returns the offset before advancing it, so with a 500 ms period the rows get 0, 500,
			/// 1000 and so on.
			/// </summary>
			internal virtual long incOffset()
			{
				long r = offset;
				offset += sampleEveryMillisec;
				return r;
			}
			
			public virtual Object filter(int index, String rowContent)
			{
				if (exit)
					return null;
				
				// The first row containing FINE ends the data: it and every later row yield null,
				// and MeasureWriter puts such a marker row before its summary rows.
				if (rowContent.IndexOf("FINE", StringComparison.Ordinal) != - 1)
				{
					exit = true;
					return null;
				}
				
				String[] rowContentArray = null;
				// Rows without a semicolon are passed on as a one-element array.
				if (rowContent.Contains(";"))
				{
					rowContentArray = rowContent.Split(';');
				}
				else
				{
					rowContentArray = new String[] { rowContent };
				}
				MeasureValueItem mvi = getMeasureValueItem(index, rowContentArray);
				mvi.Offset = incOffset();
				return mvi;
			}
			
			protected internal virtual double? parseNumber(String text)
			{
				return MathUtil.parseDouble(text);
			}
			
			/// <summary>
			/// Expects six-character day-month-year and hour-minute-second strings; the two-digit
			/// year is added to 2000, and any parse or length problem gives null instead of an
			/// exception.
			/// </summary>
			protected internal virtual DateTime? parsePSM010DateTime(String date, String time)
			{
                DateTime? result = null;
				try
				{
					// Each field is two characters, because Substring takes a length, here 2.
					int dd = Convert.ToInt32(date.Substring(0, (2) - (0)));
					int mm = Convert.ToInt32(date.Substring(2, (4) - (2)));
					int yy = 2000 + Convert.ToInt32(date.Substring(4, (6) - (4)));
					int hh = Convert.ToInt32(time.Substring(0, (2) - (0)));
					int ii = Convert.ToInt32(time.Substring(2, (4) - (2)));
					int ss = Convert.ToInt32(time.Substring(4, (6) - (4)));
					result = DateUtil.toDateTime(yy, mm, dd, hh, ii, ss);
				}
				catch (Exception)
				{
					result = null;
				}
				
				return result;
			}
		}
	}
}
