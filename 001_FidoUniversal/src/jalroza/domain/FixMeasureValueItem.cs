/*
 * Holds one fixed value record: min and max values with their timestamps, an average, a sqm value
 * and two out times, with the average stored in the inherited Value. ToString renders the record
 * as one line of right-aligned fields, each followed by ';'. copy produces a new item carrying the
 * same values.
 */
namespace FidoUniversal.jalroza.domain
{
	using System;
	using System.Text;

	using DateFormatter = TorneLor.util.DateFormatter;
	using MathUtil = TorneLor.util.MathUtil;


	public class FixMeasureValueItem : MeasureValueItem, IMeasureValueItem
	{
		protected internal double? minValue;
		protected internal DateTime? minValueDate;
		protected internal double? maxValue;
		protected internal DateTime? maxValueDate;
		protected internal double? sqmValue;
		protected internal double? minOutTime;
		protected internal double? maxOutTime;

		public FixMeasureValueItem()
		{
		}

		public override double? MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				this.minValue = value;
			}
		}
		public virtual DateTime? MinValueDate
		{
			get
			{
				return minValueDate;
			}
			set
			{
				this.minValueDate = value;
			}
		}
		/// <summary>
		/// Has no field of its own and reads and writes the inherited Value, so setting either one
		/// changes both.
		/// </summary>
		public override double? AvgValue
		{
			get
			{
				return Value;
			}
			set
			{
				this.Value = value;
			}
		}
		public override double? MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				this.maxValue = value;
			}
		}
		public virtual DateTime? MaxValueDate
		{
			get
			{
				return maxValueDate;
			}
			set
			{
				this.maxValueDate = value;
			}
		}
		public virtual double? SqmValue
		{
			get
			{
				return sqmValue;
			}
			set
			{
				this.sqmValue = value;
			}
		}
		public virtual double? MinOutTime
		{
			get
			{
				return minOutTime;
			}
			set
			{
				this.minOutTime = value;
			}
		}
		public virtual double? MaxOutTime
		{
			get
			{
				return maxOutTime;
			}
			set
			{
				this.maxOutTime = value;
			}
		}

		/// <summary>
		/// Min, avg and max are padded to width 7, sqm to 6 and both out times to 5; dates and
		/// times come from DateFormatter without padding. Every field, including the last, ends in
		/// ';'.
		/// </summary>
		public override string ToString()
		{
			StringBuilder buff = new StringBuilder();
			buff.Append(createChunk(MathUtil.formatThreeValue(minValue, true), 7)).Append(";");
			buff.Append(DateFormatter.toPSM010Date(minValueDate)).Append(";");
			buff.Append(DateFormatter.toPSM010Time(minValueDate)).Append(";");
			buff.Append(createChunk(MathUtil.formatThreeValue(AvgValue, true), 7)).Append(";");
			buff.Append(createChunk(MathUtil.formatThreeValue(maxValue, true), 7)).Append(";");
			buff.Append(DateFormatter.toPSM010Date(maxValueDate)).Append(";");
			buff.Append(DateFormatter.toPSM010Time(maxValueDate)).Append(";");
			buff.Append(createChunk(MathUtil.formatTwoValue(sqmValue, false), 6)).Append(";");
			buff.Append(createChunk(MathUtil.formatOneValue(minOutTime, false), 5)).Append(";");
			buff.Append(createChunk(MathUtil.formatOneValue(maxOutTime, false), 5)).Append(";");
			return buff.ToString();
		}

		/// <summary>
		/// Left-pads with spaces up to lenght characters, and longer values are kept whole rather
		/// than cut. For example, "1.5" at width 7 becomes four spaces followed by "1.5". A null
		/// value throws when its Length is read.
		/// </summary>
		protected internal virtual string createChunk(string value, int lenght)
		{
			StringBuilder buff = new StringBuilder();
			int delta = lenght - value.Length;
			if (delta > 0)
			{
				for (int i = 0; i < delta; i++)
				{
					buff.Append(" ");
				}
			}
			buff.Append(value);
			return buff.ToString();
		}

		/// <summary>
		/// Assigns AvgValue and the seven fields declared in this class; nothing else is set on the
		/// new item.
		/// </summary>
		public override IMeasureValueItem copy()
		{
			return new FixMeasureValueItem
			{
				AvgValue = this.AvgValue,
				MaxOutTime = this.maxOutTime,
				MaxValue = this.maxValue,
				MaxValueDate = this.maxValueDate,
				MinOutTime = this.minOutTime,
				MinValue = this.minValue,
				MinValueDate = this.minValueDate,
				SqmValue = this.sqmValue
			};
		}
	}

}
