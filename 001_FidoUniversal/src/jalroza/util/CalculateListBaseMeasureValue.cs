/*
 * Computes summary statistics for one channel of a measure from an ordered list of samples, and
 * writes them back onto the channel and measure objects. execute runs a fixed sequence.
 * beginResult resets the accumulators, orders the thresholds and renumbers the sample offsets.
 * Each sample then goes through the subclass's processValue. Finally endResult lets the subclass
 * finish its sums before variability, mode and the middle value are derived. Subclasses share the
 * protected accumulator fields and feed a histogram of rounded values through putModeValue, which
 * the base class owns.
 */
namespace FidoUniversal.jalroza.util
{

	using MeasureItem = FidoUniversal.jalroza.domain.MeasureItem;
	using MeasureValueItem = FidoUniversal.jalroza.domain.MeasureValueItem;
	using OneChMeasureItem = FidoUniversal.jalroza.domain.OneChMeasureItem;
	using TorneLor.utility;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Subclasses implement the three hooks; execute calls them only when the list is non-empty.
	/// </summary>
	public abstract class CalculateListBaseMeasureValue<T> : ICalculateListBaseMeasureValue where T : MeasureValueItem
	{

		/// <summary>
		/// Decimal places used to bucket values for the mode: 1.236 and 1.24 both land in bucket
		/// 1.24.
		/// </summary>
		private const int MODE_PRECISION = 2;

		protected internal IList<T> listValues;
		protected internal int modeValuesCount;
		protected internal OneChMeasureItem channel;
		protected internal MeasureItem measure;

		//RESULTS
		protected internal double minValue;
		protected internal System.DateTime minDate;
		protected internal double avgValue;
		protected internal double avgValue60 = 0;
		protected internal double maxValue;
		protected internal System.DateTime maxDate;
		protected internal double minOutRangeTime;
		protected internal double maxOutRangeTime;
		protected internal double sumMinOutRangeTime;
		protected internal double sumMaxOutRangeTime;
		protected internal double onceMinOutRange;
		protected internal double onceMaxOutRange;
		protected internal double sqmValue;
		protected internal double variabilityID;
		protected internal double measureNumber;

		//PARAMETERS:
		protected internal double minThreshold;
		protected internal double maxThreshold;
		protected internal double timeBase;
		private double minContinuativeLimit;
		private double maxContinuativeLimit;

		/// <summary>
		/// Keys are values rounded by modeRound; each bucket keeps the unrounded values. mapKey and
		/// mapValue remember the last bucket touched, so consecutive values in one bucket skip the
		/// lookup.
		/// </summary>
		protected internal IMap<double?, IList<double?>> mapModeValues = new SortedMap<double?, IList<double?>>();
		private double? mapKey;
		private IList<double?> mapValue;

		public CalculateListBaseMeasureValue(IList<T> list, MeasureItem measure, OneChMeasureItem channel)
		{
			this.listValues = list;
			this.channel = channel;
			this.measure = measure;

			// Continuity limit for out-of-range runs: 60 by default, 1 when the measure starts on
			// or after a fixed cutoff, and 60 again if reading the start throws.
			double tempContinuaLimit = 60;
			try
			{
				System.DateTime measureDateFrom = this.measure.FromDateTime;
				if (measureDateFrom.Ticks >= DateUtility.toDate(2011, 1, 1).Ticks)
				{
					tempContinuaLimit = 1; //1 SAMPLE
				}
			}
			catch (Exception)
			{
				tempContinuaLimit = 60;
			}

			this.minContinuativeLimit = this.maxContinuativeLimit = tempContinuaLimit;
		}

		protected internal abstract void initializeResult();

		protected internal abstract void terminateResult();

		protected internal abstract void processValue(T value, int cnt);

		protected internal virtual double MinContinuativeLimit
		{
			get
			{
				return minContinuativeLimit;
			}
		}

		protected internal virtual double MaxContinuativeLimit
		{
			get
			{
				return maxContinuativeLimit;
			}
		}

		public virtual void execute()
		{
			// With a null or empty list nothing else runs and no channel or measure field is
			// written.
			mapModeValues.Clear();
			modeValuesCount = 0;

			if (listValues != null && listValues.Count > 0)
			{
				int cnt = 0;

				beginResult();
				// Set after beginResult, which zeroes it, and before the loop, so processValue can
				// already divide by the sample count.
				measureNumber = listValues.Count;
				foreach (T value in listValues)
				{
					// cnt starts at 1, so the first sample's date is FromDateTime plus one
					// timeBase.
					processValue(value, ++cnt);
				}
				endResult();
			}
		}

		/// <summary>
		/// Rounds to approx+1 digits, truncates one digit toward zero and adjusts on the dropped
		/// digit. For approx 2: 1.236 gives 1236, then 123, then 124 for the 6, so 1.24. -1.236
		/// gives -1.24. -1.235 has remainder -5, which is not below -5, so it gives -1.23.
		/// </summary>
		private double modeRound(double n, int approx)
		{
			double ris = 0;
			double scale = Math.Pow(10, approx + 1);
			long tmp3 = (long)Math.Round(n * scale);
			long num = tmp3 / 10;
			if ((tmp3 >= 0) && ((tmp3 % 10) >= 5))
			{
				++num;
			}
			else if ((tmp3 < 0) && ((tmp3 % 10) < -5))
			{
				--num;
			}
			ris = num / Math.Pow(10, approx);
			return ris;
		}

		protected internal virtual void putModeValue(double value)
		{
			if (double.IsNaN(value))
			{
				return;
			}

			double valueNew = modeRound(value, CalculateListBaseMeasureValue<T>.MODE_PRECISION);

			if (!(mapKey.HasValue) || mapKey != valueNew)
			{
				mapKey = valueNew;
				mapValue = mapModeValues[mapKey];
				if (mapValue == null)
				{
					mapValue = new List<double?>();
					mapModeValues[mapKey] = mapValue;
				}
			}
			// The bucket is chosen by the rounded value but the raw value is stored; NaN is
			// neither stored nor counted.
			mapValue.Add(value);

			modeValuesCount++;
		}

		/// <summary>
		/// Returns every key whose bucket has the largest count, in the map's iteration order. For
		/// example, buckets 1.00:3, 1.10:5 and 1.20:5 give [1.10, 1.20]; an empty histogram gives
		/// an empty list.
		/// </summary>
		protected internal virtual IList<double?> Mode
		{
			get
			{
				IList<double?> list = new List<double?>();
				int? maxCount = -1;
				System.Text.StringBuilder sbLog = new System.Text.StringBuilder();
				foreach (KeyValuePair<double?, IList<double?>> entry in mapModeValues)
				{
					double? key = entry.Key;
					IList<double?> value = entry.Value;
					sbLog.Append(key).Append("; ").Append(value.Count).Append("; \r\n");
					if (value.Count == maxCount)
					{
						list.Add(key);
					}
					if (value.Count > maxCount)
					{
						list.Clear();
						list.Add(key);
						maxCount = value.Count;
					}
				}
				return list;
			}
		}

		protected internal virtual double? Modal
		{
			get
			{
				// Middle of all stored values, found from bucket counts alone, so the result is a
				// rounded key. pos is the 0-based middle index (for even n, the lower one); each
				// bucket covers indexes cntS to cntE-1.
				bool isEven = ((modeValuesCount % 2) == 0);
				int pos = modeValuesCount / 2;
				if (isEven)
				{
					--pos;
				}

				IList<double?> listKeys = new List<double?>();
				int cntS = 0, cntE = 0;
				foreach (KeyValuePair<double?, IList<double?>> entry in mapModeValues)
				{
					double? key = entry.Key;
					IList<double?> value = entry.Value;
					cntE += value.Count;
					// Example with n=4 and buckets 1.0:2 and 2.0:2: pos 1 is in the first bucket,
					// and pos 2 is not, so the next bucket adds 2.0 and the result is 1.5.
					if (pos >= cntS && pos < cntE)
					{
						listKeys.Add(key);

						//I'M COVERING THE FIRST
						if (!(isEven))
						{
							break;
						}
						//I'M IN A ODD POSITION
						++pos;
						// Clearing isEven makes the next matching bucket stop the loop after the
						// second key.
						isEven = false;
						if (pos >= cntS && pos < cntE)
						{
							break;
						}
					}
					cntS = cntE;
				}

				double? result = null;
				if (listKeys.Count == 1)
				{
					result = listKeys[0];
				}
				else
				{
					double sum = 0;
					for (int i = 0; i < listKeys.Count; ++i)
					{
						sum += listKeys[i].Value;
					}
					result = sum / listKeys.Count;
				}
				result = MathUtility.round(result.Value, 2);
				return result;
			}
		}

		private void beginResult()
		{
			// Starting extremes at double.MaxValue and double.MinValue lets the first sample
			// replace both.
			minValue = double.MaxValue;
			avgValue = 0.0;
			maxValue = double.MinValue;
			minOutRangeTime = 0;
			maxOutRangeTime = 0;
			sumMinOutRangeTime = 0;
			sumMaxOutRangeTime = 0;
			sqmValue = 0;
			variabilityID = 0;
			measureNumber = 0;

			//SET MIN - MAX THRESHOLD... SWAPPING
			minThreshold = (double)channel.MinLevel;
			maxThreshold = (double)channel.MaxLevel;
			// The swap is written back, so the channel's levels change as a side effect.
			if (minThreshold > maxThreshold)
			{
				double tmp = minThreshold;
				minThreshold = maxThreshold;
				maxThreshold = tmp;
				channel.MinLevel = minThreshold;
				channel.MaxLevel = maxThreshold;
			}

			timeBase = (double)measure.TimeBase;

			onceMaxOutRange = 0;
			onceMinOutRange = 0;

			if (listValues != null && listValues.Count > 0)
			{
				T value = listValues[0];
				// The returned long is used as DateTime ticks for the new start. Offsets are then
				// renumbered in the passed list as 0, timeBase*1000, and so on (for timeBase 0.5:
				// 0, 500, 1000).
				long measureDate = measure.getMeasureDateTime(value.Offset, false);
				measure.FromDateTime = new System.DateTime(measureDate);
				long tempBase = (long)(1000 * timeBase);
				long tempOffset = 0;
				foreach (T value1 in listValues)
				{
					value1.Offset = tempOffset;
					tempOffset += tempBase;
				}
			}

			initializeResult();
		}

		private void endResult()
		{
			// Runs first because it sets avgValue, which both the variability class and
			// channel.Avg read.
			terminateResult();
			//recalc VID
			variabilityID = recalcVariability(avgValue);
			channel.Min = MathUtility.round(minValue, 3);
			channel.MinDateTime = minDate;
			channel.Avg = MathUtility.round(avgValue, 3);
			channel.Max = MathUtility.round(maxValue, 3);
			channel.MaxDateTime = maxDate;
			channel.MinLevelOutTime = minOutRangeTime;
			channel.MaxLevelOutTime = maxOutRangeTime;
			channel.CntMinLevelOutTime = onceMinOutRange;
			channel.CntMaxLevelOutTime = onceMaxOutRange;
			channel.Sqm = MathUtility.round(sqmValue, 3);
			channel.VariabilityID = variabilityID;

			//EXPECTED END DATE
			double delta = measureNumber * timeBase * 1000;
			System.DateTime toTime = measure.FromDateTime.AddMilliseconds(delta);
			measure.ToDateTime = toTime;

			//MEASURE EFFECTIVE NUMBER
			int lMeasureNumber = (int) measureNumber;
			measure.MeasureNumber = lMeasureNumber;

			//LOAD MODE AND MODAL
			IList<double?> module = Mode;
			if (module != null && module.Count > 0)
			{
				// Of tied modes, only the first is stored.
				channel.Mode = module[0];
			}

			double? modal = Modal;
		}

		/// <summary>
		/// Returns 1 if at least 95% of samples lie within ±10% of the average, 2 if within ±25%,
		/// otherwise 3, and 0 for an empty list. For average 20 the bands are 18–22 and 15–25.
		/// </summary>
		protected internal virtual double recalcVariability(double average)
		{
			double newValue = 0;
			if (listValues != null && listValues.Count > 0)
			{
				double limit = 0.95; //95%;
				IList<T> tempList = listValues;
				int? variabilityMeasureType = measure.MeasureTypeID;
				// Measure type 1 with timeBase 1 is judged on 60-sample block means against their
				// own mean.
				if (variabilityMeasureType.HasValue && variabilityMeasureType.Value == 1 && timeBase == 1)
				{
					tempList = (IList<T>)gen60List(tempList);
					average = avgValue60;
				}

				if (isInVariability(tempList, average, limit, -0.1, 0.1))
				{
					newValue = 1; //STABLE
				}
				else if (isInVariability(tempList, average, limit, -0.25, 0.25))
				{
					newValue = 2; //VARIABLE
				}
				else
				{
					newValue = 3; //INSTABLE
				}
			}
			return newValue;
		}

		protected internal virtual bool isInVariability(IList<T> myList, double average, double limit, double lbound, double ubound)
		{
			double cnt = 0;
			lbound = average + (average * lbound);
			ubound = average + (average * ubound);

			// A negative average inverts the bounds: average -10 gives -9 and -11, used as -11 to
			// -9, both inclusive.
			if (lbound > ubound)
			{
				double tmp = lbound;
				lbound = ubound;
				ubound = tmp;
			}

			foreach (T value in myList)
			{
				double sample = (double)value.Value;
				if (sample >= lbound && sample <= ubound)
				{
					cnt++;
				}
			}
			cnt = cnt / myList.Count;
			return (cnt >= limit);
		}

		/// <summary>
		/// Returns one item per block of 60 consecutive samples, holding the block mean. A shorter
		/// last block (150 samples give 60, 60, 30) is averaged over its own size. avgValue60 is
		/// the unweighted mean of the block means.
		/// </summary>
		protected internal virtual IList<MeasureValueItem> gen60List(IList<T> list)
		{
			double average = 0;
			IList<MeasureValueItem> listAvg60 = new List<MeasureValueItem>();
			//ALL POSSIBLE subLIST OF 60 ELEMENTS
			IEnumerator<T> iterator = list.GetEnumerator();
			bool hasNext = iterator.MoveNext();
			while (hasNext)
			{
				double cnt = 0;
				double sum = 0;
				////FOR EVERY ELEMENTS  detect THE AVG VAL
				for (cnt = 0; cnt < 60 && hasNext; ++cnt)
				{
					T value2 = iterator.Current;
					sum += value2.Value.Value;
					hasNext = iterator.MoveNext();
				}
				// cnt counts the samples added to this block.
				sum = sum / cnt;
				average += sum;
				MeasureValueItem avg_sample = new MeasureValueItem();
				avg_sample.Value = sum;
				listAvg60.Add(avg_sample);
			}
			avgValue60 = (average / listAvg60.Count);

			return listAvg60;
		}

	}

}
