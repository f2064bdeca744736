/*
 * Static helpers for sampler bitmasks and for converting between raw converter counts, millivolts
 * and displayed values. Samplers are numbered from 1, and sampler n maps to bit n-1. Counts use a
 * signed 24-bit range whose positive maximum is MAX_LIMIT (2^23 - 1).
 */
using System;
using System.Collections.Generic;
using TorneLor.utility;
using GalviNia.message.id;

namespace GalviNia.utility
{
	public class SamplerUtility
	{
		public const int MULTIPLEX_FULLSCALE = 1000;
		public const bool NEW_MAGNIFY_VERSION = true;

		public static readonly int MAX_LIMIT = (int) Math.Pow(2, 23) - 1;
		public static readonly int MAX_ADC = (int) Math.Pow(2, 23);

		/// <summary>
		/// For example, sampler 3 gives mask 4, and zero or a negative sampler gives 0.
		/// </summary>
		public static int getMaskBySampler(int sampler)
		{
			if (sampler <= 0)
			{
				return 0;
			}
			return (int) Math.Pow(2, sampler - 1);
		}

		/// <summary>
		/// Returns the 1-based position of the lowest set bit. For 12 (binary 1100), the loop sees
		/// 0, 0, then 1 and returns 3; a mask of 0 returns 0. The unsigned shift lets negative
		/// masks end the loop.
		/// </summary>
		public static int getSamplerByMask(int sampler)
		{
			int bit = 0;
			while (sampler != 0)
			{
				bit ++;
				int a = sampler & 1;
				sampler = (int)((uint)sampler >> 1);
				if (a == 1)
				{
					break;
				}
			}
			return bit;
		}

		public static int getShuntLimit(int millivolt, int fullscale)
		{
			int maxLimit = MAX_LIMIT;
			// For example, 5 mV on a fullscale of 20 gives 5 * 8388607 / 20 = 2097151.75, which
			// rounds to 2097152; getShuntVoltage does the reverse.
			return (int) MathUtility.round((double)millivolt * maxLimit / fullscale, 0);
		}

		public static int getShuntVoltage(int limit, int fullscale)
		{
			int maxLimit = MAX_LIMIT;
			return (int) MathUtility.round((double)fullscale * limit / maxLimit, 0);
		}

		public static string toBinary(int? samplerMask)
		{
			int mask = 0;
			if (samplerMask != null)
			{
				mask = samplerMask.Value;
			}
			AStringBuilder sb = new AStringBuilder();
			int[] samplers = ISampler.SAMPLERS;
			// The loop walks SAMPLERS from last to first and writes 1 for each set bit. Zeros are
			// written only for indexes below 8, so unset higher samplers vanish from the string. A
			// null mask counts as 0.
			for (int a = samplers.Length - 1; a >= 0; a--)
			{
				if ((samplers[a] & mask) != 0)
				{
					sb.Append("1");
				} else if (a < 8)
				{
					sb.Append("0");
				}
			}
			return sb.ToString();
		}

		private static bool isSimpleFullScale(double fullscale)
		{
			bool simpleFullScale = false;
			int Fullscale = (int) fullscale;
			switch (Fullscale)
			{
				case 20:
				case 50:
				case 100:
					simpleFullScale = true;
					break;
			}
			return simpleFullScale;
		}

		public static int getAdcValue(double limit, double offset, double fullscale, double value)
		{
			value *= 1000;
			limit = getLimit(limit);
			// value is multiplied by 1000 first. For example, limit 2^23, offset 0, fullscale
			// 20000 and value 10 give 10000 * 8388608 / 20000 = 4194304 before MathUtility.fix.
			return (int) MathUtility.fix(value * (limit - offset) / fullscale + offset);
		}

		private static double getLimit(double limit)
		{
			// A limit equal to -MAX_ADC is treated as +MAX_ADC.
			if (limit == MAX_ADC * -1)
			{
				limit = MAX_ADC;
			}
			return limit;
		}

		public static double getHumanValue(double limit, double offset, double fullscale, double value, bool magnify)
		{
			// Counts at or above 2^23 are read as negative 24-bit values; for example, 2^24 - 1
			// becomes -1.
			if (value >= MAX_ADC)
			{
				value -= MAX_ADC * 2;
			}
			double fakeLimit = getLimit(limit);
			double dataScale = fullscale * (value - offset) / (fakeLimit - offset);
			dataScale /= 1000;
			// Magnifying cancels the division by 1000. With fullscale 20000, offset 0, limit 2^23
			// and value 4194304, the result is 10, or 10000 when magnified.
			if (magnify)
			{
				dataScale *= 1000;
			}
			dataScale = MathUtility.round(dataScale, 3);
			return dataScale;
		}

		public static double getHumanValue(int input, double adc, bool magnify)
		{
			double offset = 0;
			double limit = MAX_ADC;
			double fullscale = 0;
			// An input outside 0 to 3 leaves fullscale at 0, so the result is 0.
			switch (input)
			{
				case 0: // 1/4
					fullscale = 250;
					break;
				case 1: // 20
					fullscale = 20000;
					break;
				case 2: // 50
					fullscale = 50000;
					break;
				case 3: // 100
					fullscale = 100000;
					break;
			}
			return getHumanValue(limit, offset, fullscale, adc, magnify);
		}

		public static double getHumanShuntValue(int shuntMilliAmpere, int shuntMilliVoltage, double milliVoltage, bool magnify)
		{
			// The product is already a double, so shuntMilliVoltage of 0 gives an infinite or NaN
			// value rather than an exception.
			double dataScale = shuntMilliAmpere * milliVoltage / shuntMilliVoltage;
			if (!magnify)
			{
				dataScale /= 1000;
			}
			dataScale = MathUtility.round(dataScale, 3);
			return dataScale;
		}

		public static int getFullScale(double scale)
		{
			return (int)(scale * 1000);
		}

		public static double getScale(double fullscale)
		{
			return fullscale / 1000;
		}

		/// <summary>
		/// Maps an input index to its range times 1000: 0 gives 250 and 3 gives 100000, while an
		/// unknown index gives 0.
		/// </summary>
		public static int getMilliVoltage(int input)
		{
			double max = 0;
			switch (input)
			{
				case 0:
					max = 0.25;
					break;
				case 1:
					max = 20;
					break;
				case 2:
					max = 50;
					break;
				case 3:
					max = 100;
					break;
			}
			return getFullScale(max);
		}

		public static bool isSamplerAC(int samplerMask)
		{
			// Only a mask exactly equal to one of these single bits counts; a combined mask
			// returns false.
			return samplerMask == ISampler.SAMPLER_2 || samplerMask == ISampler.SAMPLER_4 || samplerMask == ISampler.SAMPLER_6 || samplerMask == ISampler.SAMPLER_8;
		}

		public static IList<int> getListSamplersByMask(int samplerMask)
		{
			IList<int> samplers = new List<int>();
			if (BitMaskUtility.isAlmostOneBitSet(ISampler.SAMPLER_1, samplerMask))
			{
				samplers.Add(1);
			}
			if (BitMaskUtility.isAlmostOneBitSet(ISampler.SAMPLER_2, samplerMask))
			{
				samplers.Add(2);
			}
			if (BitMaskUtility.isAlmostOneBitSet(ISampler.SAMPLER_3, samplerMask))
			{
				samplers.Add(3);
			}
			if (BitMaskUtility.isAlmostOneBitSet(ISampler.SAMPLER_4, samplerMask))
			{
				samplers.Add(4);
			}
			if (BitMaskUtility.isAlmostOneBitSet(ISampler.SAMPLER_5, samplerMask))
			{
				samplers.Add(5);
			}
			if (BitMaskUtility.isAlmostOneBitSet(ISampler.SAMPLER_6, samplerMask))
			{
				samplers.Add(6);
			}
			if (BitMaskUtility.isAlmostOneBitSet(ISampler.SAMPLER_7, samplerMask))
			{
				samplers.Add(7);
			}
			if (BitMaskUtility.isAlmostOneBitSet(ISampler.SAMPLER_8, samplerMask))
			{
				samplers.Add(8);
			}
			return samplers;
		}

		public static int editSamplerMaskBySamplerID(int samplerMask, bool set, params int[] listSamplerID)
		{
			int newSamplerMask = samplerMask;
			if (listSamplerID != null && listSamplerID.Length > 0)
			{
				for (int a = 0; a < listSamplerID.Length; a ++)
				{
					// Each ID becomes a single-bit mask, which is set or cleared in turn; an ID of
					// zero or below gives mask 0. A null or empty list returns the mask unchanged.
					newSamplerMask = BitMaskUtility.setBitSet(getMaskBySampler(listSamplerID[a]), newSamplerMask, set);
				}
			}
			return newSamplerMask;
		}

		public static int getScaledFullscale(int fullscale, double scalingFactor)
		{
			// Math.Round defaults to banker's rounding, so 5 * 0.5 = 2.5 gives 2.
			return (int) Math.Round(fullscale * scalingFactor);
		}
	}
}
