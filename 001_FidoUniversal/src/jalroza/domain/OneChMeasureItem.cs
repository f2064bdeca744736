/*
 * Carries one channel's summary statistics (min, avg, mode, max, sqm, and level limits with their
 * out-of-level times and counts) plus unit and device identifiers. Most numeric setters pass the
 * value through MathUtil.toNaN, while the AsDatabase and Nullable getters return it through
 * MathUtil.toNull, so the stored and outgoing forms can differ. nullValuesToNan and
 * nanValuestoNull convert min, avg and max between the two forms in place. invertSign flips the
 * sign of the statistics through the nested InvertOneChMeasureItem, which writes back through the
 * same setters.
 */
using System;

using MathUtil = TorneLor.util.MathUtil;

namespace FidoUniversal.jalroza.domain
{

	public class OneChMeasureItem
	{
		public OneChMeasureItem()
		{
			// VariabilityID starts at 0 rather than null; the other fields keep their type
			// defaults.
			variabilityID = new double?(0);
		}

		private string measureUnit;

		private int? unit;

		private double? min;

		private System.DateTime minDateTime;

		private double? avg;

		private double? mode;

		private double? max;

		private System.DateTime maxDateTime;

		private double? sqm;

		private double? minLevel;

		private double? minLevelOutTime;

		private double? maxLevel;

		private double? maxLevelOutTime;

		private double? variabilityID;

		private string measureUnitSetting;

		private double? cntMinLevelOutTime;

		private double? cntMaxLevelOutTime;

		private int? deviceID;

		private int? samplerID;

		public virtual string MeasureUnit
		{
			get
			{
				return measureUnit;
			}
			set
			{
				measureUnit = value;
			}
		}


		public virtual double? Min
		{
			get
			{
				return min;
			}
			set
			{
				// Min and the other statistic setters route through MathUtil.toNaN. Read
				// MinAsDatabase or NullableMin when the value goes to storage, since the raw
				// getter returns the stored form unchanged.
				min = MathUtil.toNaN(value);
			}
		}


		public virtual double? MinAsDatabase
		{
			get
			{
				return MathUtil.toNull(min);
			}
		}


		public virtual System.DateTime MinDateTime
		{
			get
			{
				return minDateTime;
			}
			set
			{
				this.minDateTime = value;
			}
		}


		public virtual double? Avg
		{
			get
			{
				return avg;
			}
			set
			{
				avg = MathUtil.toNaN(value);
			}
		}


		public virtual double? AvgAsDatabase
		{
			get
			{
				return MathUtil.toNull(avg);
			}
		}


		public virtual double? Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = MathUtil.toNaN(value);
			}
		}


		public virtual double? ModeAsDatabase
		{
			get
			{
				return MathUtil.toNull(mode);
			}
		}


		public virtual double? Max
		{
			get
			{
				return max;
			}
			set
			{
				max = MathUtil.toNaN(value);
			}
		}


		public virtual double? MaxAsDatabase
		{
			get
			{
				return MathUtil.toNull(max);
			}
		}


		public virtual System.DateTime MaxDateTime
		{
			get
			{
				return maxDateTime;
			}
			set
			{
				this.maxDateTime = value;
			}
		}


		public virtual double? Sqm
		{
			get
			{
				return sqm;
			}
			set
			{
				sqm = MathUtil.toNaN(value);
			}
		}


		public virtual double? SqmAsDatabase
		{
			get
			{
				return MathUtil.toNull(sqm);
			}
		}


		public virtual double? MinLevel
		{
			get
			{
				return minLevel;
			}
			set
			{
				minLevel = MathUtil.toNaN(value);
			}
		}


		public virtual double? MinLevelAsDatabase
		{
			get
			{
				return MathUtil.toNull(minLevel);
			}
		}


		public virtual double? MinLevelOutTime
		{
			get
			{
				return minLevelOutTime;
			}
			set
			{
				minLevelOutTime = MathUtil.toNaN(value);
			}
		}


		public virtual double? MinLevelOutTimeAsDatabase
		{
			get
			{
				return MathUtil.toNull(minLevelOutTime);
			}
		}


		public virtual double? MaxLevel
		{
			get
			{
				return maxLevel;
			}
			set
			{
				maxLevel = MathUtil.toNaN(value);
			}
		}


		public virtual double? MaxLevelAsDatabase
		{
			get
			{
				return MathUtil.toNull(maxLevel);
			}
		}


		public virtual double? MaxLevelOutTime
		{
			get
			{
				return maxLevelOutTime;
			}
			set
			{
				maxLevelOutTime = MathUtil.toNaN(value);
			}
		}


		public virtual double? MaxLevelOutTimeAsDatabase
		{
			get
			{
				return MathUtil.toNull(maxLevelOutTime);
			}
		}


		public virtual double? VariabilityID
		{
			get
			{
				return variabilityID;
			}
			set
			{
				variabilityID = value;
			}
		}


		/// <summary>
		/// Touches only min, avg and max; sqm, mode, the levels and their out-of-level values are
		/// left as they are.
		/// </summary>
		public virtual void nullValuesToNan()
		{
			if (!min.HasValue)
			{
				min = new double?(double.NaN);
			}
			if (!avg.HasValue)
			{
				avg = new double?(double.NaN);
			}
			if (!max.HasValue)
			{
				max = new double?(double.NaN);
			}

		}

		/// <summary>
		/// The inverse of nullValuesToNan for the same three fields: a NaN becomes null, while a
		/// real number or an existing null is kept.
		/// </summary>
		public virtual void nanValuestoNull()
		{
			if (min.HasValue && double.IsNaN(min.Value))
			{
				min = null;
			}
			if (avg.HasValue && double.IsNaN(avg.Value))
			{
				avg = null;
			}
			if (max.HasValue && double.IsNaN(max.Value))
			{
				max = null;
			}

		}

		public virtual double? NullableMin
		{
			get
			{
				return MathUtil.toNull(min);
			}
		}

		public virtual double? NullableAvg
		{
			get
			{
				return MathUtil.toNull(avg);
			}
		}

		public virtual double? NullableMax
		{
			get
			{
				return MathUtil.toNull(max);
			}
		}

		public virtual double? NullableSqm
		{
			get
			{
				return MathUtil.toNull(sqm);
			}
		}

		public virtual double? NullableMinLevelOutTime
		{
			get
			{
				return MathUtil.toNull(minLevelOutTime);
			}
		}

		public virtual double? NullableMaxLevelOutTime
		{
			get
			{
				return MathUtil.toNull(maxLevelOutTime);
			}
		}

		public virtual string MeasureUnitSetting
		{
			get
			{
				return measureUnitSetting;
			}
			set
			{
				measureUnitSetting = value;
			}
		}


		/// <summary>
		/// Unlike the statistic setters, the two count setters store the value as given, without
		/// MathUtil.toNaN.
		/// </summary>
		public virtual double? CntMaxLevelOutTime
		{
			get
			{
				return cntMaxLevelOutTime;
			}
			set
			{
				cntMaxLevelOutTime = value;
			}
		}


		public virtual double? CntMaxLevelOutTimeAsDatabase
		{
			get
			{
				return MathUtil.toNull(cntMaxLevelOutTime);
			}
		}


		public virtual double? CntMinLevelOutTime
		{
			get
			{
				return cntMinLevelOutTime;
			}
			set
			{
				cntMinLevelOutTime = value;
			}
		}


		public virtual double? CntMinLevelOutTimeAsDatabase
		{
			get
			{
				return MathUtil.toNull(cntMinLevelOutTime);
			}
		}

		/// <summary>
		/// Mutates this item in place. A null or NaN min, avg or max is handed to the setter as NaN
		/// by getInvertValue.
		/// </summary>
		public virtual void invertSign()
		{
			(new InvertOneChMeasureItem(this, this)).execute();
		}

		private class InvertOneChMeasureItem
		{
			private readonly OneChMeasureItem outerInstance;

			public InvertOneChMeasureItem(OneChMeasureItem outerInstance, OneChMeasureItem item)
			{
				this.outerInstance = outerInstance;
				this.item = item;
			}

			internal OneChMeasureItem item;

			/// <summary>
			/// Negating reverses order, so the old max becomes the new min and the reverse, and
			/// each timestamp moves with its value. For example, Min 2 at t1 and Max 5 at t2 become
			/// Min -5 at t2 and Max -2 at t1. All three values are read before any setter runs, so
			/// no read sees a half-inverted item.
			/// </summary>
			public virtual void execute()
			{
				double? minValue = getInvertValue(item.Max);
				DateTime minDateTime = item.MaxDateTime;

				double? avgValue = getInvertValue(item.Avg);

				double? maxValue = getInvertValue(item.Min);
				DateTime maxDateTime = item.MinDateTime;

				item.Min = minValue;
				item.MinDateTime = minDateTime;
				item.Avg = avgValue;
				item.Max = maxValue;
				item.MaxDateTime = maxDateTime;

				// The level limits are not negated, only swapped, and only when both are set and
				// MaxLevel is below MinLevel. For example, MinLevel 3 and MaxLevel 1 become
				// MinLevel 1 and MaxLevel 3, with each out-of-level time and count following its
				// limit. A null or NaN limit fails the comparison and leaves the limits untouched.
				double? maxLevel = item.MaxLevel;
				double? minLevel = item.MinLevel;

				if (maxLevel != null && minLevel != null && maxLevel < minLevel)
				{
					double? maxLevelOutTime = item.MaxLevelOutTime;
					double? cntMaxLevelOutTime = item.CntMaxLevelOutTime;

					double? minLevelOutTime = item.MinLevelOutTime;
					double? cntMinLevelOutTime = item.CntMinLevelOutTime;

					item.MinLevel = maxLevel;
					item.MinLevelOutTime = maxLevelOutTime;
					item.CntMinLevelOutTime = cntMaxLevelOutTime;

					item.MaxLevel = minLevel;
					item.MaxLevelOutTime = minLevelOutTime;
					item.CntMaxLevelOutTime = cntMinLevelOutTime;
				}
			}

			/// <summary>
			/// Returns NaN for null or NaN input and the negated value otherwise, e.g. 4.5 gives
			/// -4.5; the result is never null.
			/// </summary>
			internal virtual double getInvertValue(double? value)
			{
				double result = double.NaN;

				if (value != null && !double.IsNaN((double)value))
				{
					result = (double)value * -1;
				}

				return result;
			}

		}

		public virtual int? DeviceID
		{
			get
			{
				return deviceID;
			}
			set
			{
				deviceID = value;
			}
		}


		public virtual int? SamplerID
		{
			get
			{
				return samplerID;
			}
			set
			{
				samplerID = value;
			}
		}


		public virtual int? Unit
		{
			set
			{
				unit = value;
			}
			get
			{
				return unit;
			}
		}

	}
}
