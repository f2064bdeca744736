/*
 * Joins lists into text and splits text into lists or maps keyed by position. getString joins the
 * non-null items with a separator. getMap builds on getArray, which tries a series of delimiter
 * characters until one of them splits the text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TorneLor.utility
{
	public class ArrayUtility
	{
		public static String getString(Char jolly, params Object[] args)
		{
			IList list = args;
			return getString(jolly, list);
		}

		/// <summary>
		/// Null items are skipped and add no separator, so jolly ',' over [1, null, 2] gives "1,
		/// 2"; a null or empty list gives "".
		/// </summary>
		public static String getString(Char jolly, IList list)
		{
			AStringBuilder buffer = new AStringBuilder();
			if ((list != null) && (list.Count > 0)) 
			{
				IEnumerator i = list.GetEnumerator();
				bool separator = true;
				while (i.MoveNext()) 
				{
					Object value = i.Current;
					if (value != null)
					{
						if (separator == false)
						{
							buffer.Append(jolly);
							buffer.Append(" ");
						}
						separator = false;
						buffer.Append(value);
					}
				}
			}
			return buffer.ToString();
		}

		public static IList<String> getArray(String jolly, String text)
		{
			List<String> list = new List<String>();
			if ((text != null) && (text.Trim().Length > 0))
			{
				if ((jolly != null) && (jolly.Trim().Length > 0))
				{
					int length = jolly.Length;
					for (int i = 0; i < length; i++)
					{
						char delimiter = jolly[i];
						String[] texts = StringUtility.splitText(text, delimiter, true);
						if ((texts != null) && (texts.Length != 0))
						{
							// A delimiter that leaves the text in one piece is passed over unless
							// it is the last character in jolly, whose result is taken whatever
							// its size.
							if ((i != (length - 1)) && ((texts.Length == 1)))
							{
								continue; // V: allow };^
							}
							list.AddRange(texts);
							break;
						}
					}
				}
			}
			return list;
		}

		public static SortedMap<int?, String> getMap(String jolly, String text)
		{
			IList<String> list = getArray(jolly, text);
			SortedMap<int?, String> map = new SortedMap<int?, String>();
			if ((list != null) && (list.Count > 0))
			{
				int count = 0;
				IEnumerator<String> i = list.GetEnumerator();
				while (i.MoveNext()) 
				{
					String value = i.Current;
					if (value != null)
					{
						map[new int?(count)] = value;
					}
					// count also advances for null entries, so each map key stays the entry's
					// position in the split list.
					count++;
				}
			}
			return map;
		}
	}

}
