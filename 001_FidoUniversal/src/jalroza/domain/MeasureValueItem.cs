/*
 * Holds one sampled value with an offset and two spike-boundary values. The min, average and max
 * views all return that same value, so a single reading answers the same queries as a resampled
 * one.
 */
using MathUtil = TorneLor.util.MathUtil;

namespace FidoUniversal.jalroza.domain
{
	public class MeasureValueItem : IMeasureValueItem
	{
		protected internal double? value;
		protected internal long offset;
		protected internal double? lastValueBeforeSpike;
		protected internal double? firstValueAfterSpike;

		public MeasureValueItem()
		{
		}

		public virtual double? Value
		{
			set
			{
				this.value = value;
			}
			get
			{
				return value;
			}
		}


		public override string ToString()
		{
			return MathUtil.formatThreeValue(value, true) + ";";
		}

		public virtual long Offset
		{
			set
			{
				offset = value;
			}
			get
			{
				return offset;
			}
		}


		/// <summary>
		/// The setter does nothing. A plain item has no separate minimum, so MinValue, AvgValue and
		/// MaxValue all read back Value, and writes to them are dropped.
		/// </summary>
		public virtual double? MinValue
		{
			set
			{
			}
			get
			{
				return Value;
			}
		}


		public virtual double? AvgValue
		{
			set
			{
			}
			get
			{
				return Value;
			}
		}


		public virtual double? MaxValue
		{
			set
			{
			}
			get
			{
				return Value;
			}
		}


		/// <summary>
		/// Only Value is carried over; offset and both spike values stay at their defaults in the
		/// copy.
		/// </summary>
		public virtual IMeasureValueItem copy()
		{
			MeasureValueItem item = new MeasureValueItem();
			item.Value = value;

			return item;
		}

		public virtual double? LastValueBeforeSpike
		{
			set
			{
				this.lastValueBeforeSpike = value;
			}
			get
			{
				return lastValueBeforeSpike;
			}
		}


		public virtual double? FirstValueAfterSpike
		{
			set
			{
				this.firstValueAfterSpike = value;
			}
			get
			{
				return firstValueAfterSpike;
			}
		}
	}
}
