/*
 * Holds an ordered list of wildcard patterns and tests a name against them, stopping at the first
 * pattern that matches and recording its position.
 */
namespace TorneLor.matcher
{
	using System.Collections.Generic;
	using StringUtility = TorneLor.utility.StringUtility;

	public class ArrayStringMatcher
	{

		private readonly IList<StringMatcher> list = new List<StringMatcher>();
		/// <summary>
		/// After match, this is the index of the first matching pattern, or the pattern count when
		/// none matches. Example: {"*.txt","*.csv"} with "a.csv" gives 1. Setting patterns resets
		/// it to -1.
		/// </summary>
		private int matchIndex = 0;

		public ArrayStringMatcher()
		{
		}

		public ArrayStringMatcher(params string[] matchers)
		{
		  if (matchers != null && matchers.Length > 0)
		  {
			matchIndex = -1;
			list.Clear();
			foreach (string strMatcher in matchers)
			{
			  // Null entries are skipped, so indexes count only the kept patterns.
			  if (strMatcher != null)
			  {
				  list.Add(new StringMatcher(strMatcher));
			  }
			}
		  }
		}

		public virtual IList<string> ListMatchers
		{
			get
			{
				// Pattern texts are rebuilt from the parsed matchers.
				IList<string> mmatchers = new List<string>();
				if (list != null && list.Count > 0)
				{
				  foreach (StringMatcher strMatcher in list)
				  {
					  mmatchers.Add(strMatcher.ToString());
				  }
				}
				return mmatchers;
			}
			set
			{
			  matchIndex = -1;
				list.Clear();
			  if (value != null && value.Count > 0)
			  {
				  foreach (string strMatcher in value)
				  {
					if (strMatcher != null)
					{
						StringMatcher objMatcher = new StringMatcher(strMatcher);
						list.Add(objMatcher);
					}
				  }
			  }
			}
		}

		public virtual bool Empty
		{
			get
			{
				return list == null || list.Count == 0;
			}
		}

		public virtual int MatchIndex
		{
			get
			{
				return matchIndex;
			}
			set
			{
				this.matchIndex = value;
			}
		}

		public override string ToString()
		{
		  if (!(list == null || list.Count == 0))
		  {
			  return StringUtility.formatCollection((System.Collections.IList) list, ",");
		  }
		  return "[]";
		}

		public virtual bool match(string name, bool ignoreCase)
		{
		  bool matchFound = false;
		  // With no patterns, the result is false and MatchIndex keeps its previous value.
		  if (list != null && list.Count > 0)
		  {
			  matchIndex = 0;
			foreach (StringMatcher objMatcher in list)
			{
			  if (objMatcher.match(name, ignoreCase))
			  {
				matchFound = true;
				break;
			  }
			  matchIndex++;
			}
		  }

		  return matchFound;
		}
	}

}
