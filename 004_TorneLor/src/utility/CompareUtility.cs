using System;

namespace TorneLor.utility
{
	/// <summary>
	/// <para>Classe utilitaria para comparar inclusive com NULL.
	/// Metodo adicional para as premissas :
	/// 1) time enable between COMPARE1 AND COMPARE2 buscar no intervalo da data de inicio ate a data de termino.
	///    : inicio eh a  data do arquivo e termino tem que ser compare1 &lt; x &lt; compare2
	///    Se compare1 == null ou data1 == null, a contiguidade com ele eh desprezada.
	/// 2) as date range DOESN'T between COMPARE1 AND COMPARE2 buscar no intervalo que o compare1 &lt; x &lt; compare2 nao toca.
	///    : no caso do arquivo, data de inicio do arquivo tem que ser menor que o compare2 e o termino tem que ser maior que o compare1
	///    se compare1 == null ou data == null, nao eh possivel ter desconsideracao, entao a condicao para de valer.
	/// </para>
	/// </summary>
	public sealed class CompareUtility
	{

		/// <summary>
		/// Verifica se os objetos sao iguais, inclusive com NULL.
		/// </summary>
		public static bool areEquals(Object o1, Object o2)
		{
			// Two unequal objects that are not IComparable also give -1, so this returns false for
			// them.
			return compare(0, o1, o2) == 0;
		}

		/// <summary>
		/// Valida se o periodo  passado tem contiguidade com a data de entrada.
		/// </summary>
		public static bool isTouch(DateTime? compare1, DateTime? compare2, DateTime? date1, DateTime? date2)
		{
			bool valid = false;
			if ((compare1 == null) && (compare2 == null))
			{
				valid = true;
			}
			else if ((date1 == null) && (date2 == null))
			{
				valid = true;
			}
			else
			{
				// A null bound is replaced by a value just inside the long range so that open ends
				// still compare strictly; the offsets (MinValue + 1 for compare1, MinValue + 2 for
				// date1) make an open compare1 always lie before any date1.
				long time1Compare = compare1 == null ? long.MinValue + 1 : compare1.Value.Ticks;
				long time2Compare = compare2 == null ? long.MaxValue : compare2.Value.Ticks;
				long time1 = date1 == null ? long.MinValue + 2 : date1.Value.Ticks;
				long time2 = date2 == null ? long.MaxValue - 1 : date2.Value.Ticks;
				int compare1_leq_0 = compare(0, time1Compare, time2);
				int compare2_gtr_0 = compare(0, time2Compare, time1);
				// The test is strict on both sides, so two periods that only share an end point do
				// not touch.
				valid = (compare1_leq_0 < 0) && (compare2_gtr_0 > 0);
			}
			return valid;
		}

		/// <summary>
		/// Valida se o periodo de entrada esta contido no periodo passado.
		/// </summary>
		public static bool isBetween(DateTime? compare1, DateTime? compare2, DateTime? date1, DateTime? date2)
		{
			bool valid = false;
			if ((compare1 == null) && (compare2 == null))
			{
				valid = true;
			}
			else if ((date1 == null) && (date2 == null))
			{
				valid = true;
			}
			else
			{
				// Here both null ends map to the same extreme, so an open date end is only
				// contained by an open compare end.
				long time1Compare = compare1 == null ? long.MinValue : compare1.Value.Ticks;
				long time2Compare = compare2 == null ? long.MaxValue : compare2.Value.Ticks;
				long time1 = date1 == null ? long.MinValue : date1.Value.Ticks;
				long time2 = date2 == null ? long.MaxValue : date2.Value.Ticks;
				int compare1_leq_0 = compare(0, time1Compare, time1);
				int compare2_gtr_0 = compare(0, time2Compare, time2);
				// Containment includes the end points: compare1 <= date1 and date2 <= compare2.
				valid = (compare1_leq_0 <= 0) && (!(compare2_gtr_0 < 0));
			}
			return valid;
		}

		public static int compare(int result, Object o1, Object o2)
		{
			return compare(result, o1, o2, false);
		}

		public static int compare(int result, Object o1, Object o2, bool nullAfter)
		{
			// A result that is not zero is passed through, so calls can be chained for compare on
			// more than one key.
			if (result != 0)
			{
				return result;
			}
			if (o1 == o2)
			{
				result = 0;
			}
			else if ((o1 == null) && (o2 == null))
			{
				result = 0;
			}
			else if ((o1 == null) && (o2 != null))
			{
				// By default null sorts first; nullAfter puts null last.
				result = nullAfter ? 1 : -1;
			}
			else if ((o2 == null) && (o1 != null))
			{
				result = nullAfter ? -1 : 1;
			}
			else // V: maneira generica de testar se eh comparavel
			{
				try
				{
					IComparable comparable1 = (IComparable) o1;
					IComparable comparable2 = (IComparable) o2;
					// Values of different types, or ones that are not IComparable, throw, and the
					// catch turns that into -1, so the order between them is not symmetric.
					result = comparable1.CompareTo((object) comparable2);
				}
				catch (Exception)
				{
					result = -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Faz o split da String formatada do VSA Enumerable.
		/// </summary>
		private static String[] getStringArrayKey(String text)
		{
			String[] texts = null;
			if ((text != null) && (text.Length > 0))
			{
				// Splits on commas or semicolons.
				texts = StringHelperClass.Split(text, "[,;]", true);
				if (texts == null)
				{
					texts = new String[]{text};
				}
				for (int i = 0; i < texts.Length; i++)
				{
					texts[i] = texts[i].Trim();
				}
			}
			return texts;
		}

		private static bool hasText(String pattern, String text)
		{
			bool valid = pattern.Equals(text);
			// A pattern such as "3-7" is read as an inclusive number range; a reversed range such
			// as "7-3" is swapped first.
			if (!valid && (pattern.IndexOf('-') != -1))
			{
				String[] keys = StringHelperClass.Split(pattern, "[-]", true);
				if ((keys != null) && (keys.Length == 2))
				{
					double? subtext = MathUtility.parseDouble(text);
					if (subtext != null)
					{
						double? key1 = MathUtility.parseDouble(keys[0]);
						double? key2 = MathUtility.parseDouble(keys[1]);
						if ((key1 != null) && (key2 != null) && (key1 > key2))
						{
							double? a = key1;
							key1 = key2;
							key2 = a;
						}
						// A range end that does not parse is treated as unbounded on that side.
						valid = ((key1 == null) || (key1 <= subtext)) && ((key2 == null) || (key2 >= subtext));
					}
				}
			}

			return valid;
		}
	}

}
