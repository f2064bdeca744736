/*
 * Extends the single-value item with its own minimum and maximum, while the average is stored in
 * the inherited Value, so AvgValue and Value are the same slot.
 */
using System.Text;

using MathUtil = TorneLor.util.MathUtil;

namespace FidoUniversal.jalroza.domain
{
	public class ResampledMeasureValueItem : MeasureValueItem
	{
		public ResampledMeasureValueItem()
		{
		}
		protected internal double? minValue;

		protected internal double? maxValue;

		public override double? MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}


		public override double? MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}


		public override double? AvgValue
		{
			set
			{
				Value = value;
			}
			get
			{
				return Value;
			}
		}


		/// <summary>
		/// Each field is right-aligned in a seven-character column and followed by a semicolon, in
		/// min, avg, max order.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(string.Format("{0,7}",MathUtil.formatThreeValue(minValue, true))).Append(";");
			sb.Append(string.Format("{0,7}",MathUtil.formatThreeValue(AvgValue, true))).Append(";");
			sb.Append(string.Format("{0,7}",MathUtil.formatThreeValue(maxValue, true))).Append(";");

			return sb.ToString();
		}


		/// <summary>
		/// Copies only the three statistics; offset and spike values are not carried over.
		/// </summary>
		public override IMeasureValueItem copy()
		{
			ResampledMeasureValueItem copiedItem = new ResampledMeasureValueItem();

			copiedItem.AvgValue = AvgValue;
			copiedItem.MaxValue = MaxValue;
			copiedItem.MinValue = MinValue;

			return copiedItem;
		}
	}
}
