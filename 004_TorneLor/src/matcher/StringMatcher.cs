/*
 * Matches names against patterns in which '*' stands for any run of characters and '?' for one
 * character. A pattern is parsed once into a linked chain of TextMatch nodes (literal text, '?' or
 * '*') and cached by its text. matches walks the chain left to right, each node consuming text
 * from where the previous node stopped. A star takes the text up to the first occurrence of the
 * next literal, and no other split is tried. A match succeeds only when the last node ends exactly
 * at the end of the name.
 */
namespace TorneLor.matcher
{
	using System;
	using System.Collections.Generic;
	using AStringBuilder = TorneLor.utility.AStringBuilder;
	using TorneLor.utility;

	public class StringMatcher
	{

		/// <summary>
		/// Every StringMatcher built from the same pattern text shares one parsed chain. A lookup
		/// that throws is treated as a miss.
		/// </summary>
		private static readonly CacheMap<string, IList<TextMatch>> CACHE = new CacheMap<string, IList<TextMatch>>(1000);

		private readonly IList<TextMatch> list;

		public StringMatcher(string name)
		{
			list = getListTextMatches(name);
		}

		public override string ToString()
		{
			if (list != null)
			{
				return StringUtility.formatCollection((System.Collections.IList) list, "");
			}
			return "[]";
		}

		private IList<TextMatch> getListTextMatches(string name)
		{
			if (name == null)
			{
				name = "";
			}

			IList<TextMatch> theList = null;
			try
			{
				theList = CACHE.get(name);
			}
			catch (Exception)
			{
				theList = null;
			}
			if (theList == null)
			{
			  theList = new List<TextMatch>();
			  // A null or empty pattern becomes a single EmptyMatch, which consumes the whole name
			  // and so matches anything.
			  if (name.Equals(""))
			  {
				theList.Add(new EmptyMatch(this));
			  }
			  else
			  {
				 TextParser objParser = new TextParser(this, name, theList);
				 objParser.execute();
				 // Links are set after parsing because a star needs its Next node to know where to
				 // stop.
				 objParser.populateNextPrevious();
			  }
			  CACHE.put(name, theList);
			}
			return theList;
		}

		public virtual bool match(string name, bool ignoreCase)
		{

		  return matches(name, ignoreCase, true) != null;
		}

		/// <summary>
		/// Returns the text taken by each '*' and '?', plus literal names when onlyJolly is false,
		/// or null when the name does not fit. Example, "a*c" on "abc": "a" reaches 1, the star
		/// finds "c" at 2 and records "b", then "c" reaches 3, the end, giving ["b"].
		/// </summary>
		public virtual IList<string> matches(string name, bool ignoreCase, bool onlyJolly)
		{
			if (name == null)
			{
				name = "";
			}

			bool completeMatch = false;
		  IList<string> returned = new List<string>();
		  int start = 0;
		  int max = name.Length;
		  IEnumerator<TextMatch> iterator = list.GetEnumerator();
		  while (iterator.MoveNext())
		  {
			TextMatch match = iterator.Current;
			try
			{
			  int end = match.match(start, name, ignoreCase);
			  if (match.JollyMatch)
			  {
				string jolly = name.Substring(start, end - start);
				returned.Add(jolly);
			  }
			  else if (!onlyJolly)
			  {
				returned.Add(match.Name);
			  }
			  start = end;
			}
			catch (Exception)
			{
			  // A literal mismatch returns -1 directly. A star that finds no next literal returns
			  // -1, which makes the Substring above throw, and running out of text also throws.
			  // Each case ends the walk as no match.
			  start = -1; // not match
			}

			if (start == -1)
			{
				break;
			}
			// The whole name is taken by the last matcher; later ones (a trailing "*") still run.
			else if (start == max && match.End)
			{
			  completeMatch = true;
			  break;
			}
		  }

		  // Running out of nodes before the name is used up, as with "a" on "ab", is also no
		  // match.
		  if (!completeMatch)
		  {
			  returned = null;
		  }

		  return returned;
		}

		private class TextParser
		{
			private readonly StringMatcher outerInstance;

			 internal readonly IList<TextMatch> output;
			 internal readonly string text;

			 internal TextParser(StringMatcher outerInstance, string text, IList<TextMatch> output)
			 {
				 this.outerInstance = outerInstance;
				this.text = text;
				this.output = output;
			 }

			 /// <summary>
			 /// Splits the pattern at each '*' and '?' and turns the text between them into literal
			 /// nodes, so "a*?b" yields literal a, star, char and literal b.
			 /// </summary>
			 public virtual void execute()
			 {
				AStringBuilder buffer = new AStringBuilder();
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					switch (c)
					{
						case '*':
							buffer = populateTextMatch(buffer);
							output.Add(new JollyStarMatch(outerInstance));
							break;
						case '?':
							buffer = populateTextMatch(buffer);
							output.Add(new JollyCharMatch(outerInstance));
							break;
						default:
							buffer.Append(c);
							break;
					}
				}

				populateTextMatch(buffer);
			 }

			 internal virtual AStringBuilder populateTextMatch(AStringBuilder buffer)
			 {
				// A fresh builder is returned only after text was flushed, so consecutive
				// wildcards add no empty literal.
				AStringBuilder ret = buffer;
				string text = buffer.ToString();
				if (text != null && text.Length > 0)
				{
					TextMatch tm = new TextMatch(outerInstance, text);
					output.Add(tm);
					ret = new AStringBuilder();
				}
				return ret;
			 }

			public virtual void populateNextPrevious()
			{
			  TextMatch last = null;
			  foreach (TextMatch tm in output)
			  {
				 tm.Previous = last;
				 if (last != null)
				 {
					last.Next = tm;
				 }
				 last = tm;
			  }
			}
		}

		private class EmptyMatch : TextMatch
		{
			private readonly StringMatcher outerInstance;

			internal EmptyMatch(StringMatcher outerInstance) : base(outerInstance, null)
			{
				this.outerInstance = outerInstance;
			}

			public override int match(int startIndex, string text, bool ignoreCase)
			{
				return text.Length;
			}

			public override string ToString()
			{
				return "";
			}
		}

		private class JollyCharMatch : TextMatch
		{
			private readonly StringMatcher outerInstance;

			internal JollyCharMatch(StringMatcher outerInstance) : base(outerInstance, null)
			{
				this.outerInstance = outerInstance;
			}

			public override bool JollyMatch
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// Consumes one character. At the end of the name, the Substring in matches throws, so
			/// '?' always needs a character.
			/// </summary>
			public override int match(int startIndex, string text, bool ignoreCase)
			{
				return startIndex+1;
			}

			public override string ToString()
			{
				return "?";
			}
		}

		private class JollyStarMatch : TextMatch
		{
			private readonly StringMatcher outerInstance;

			internal JollyStarMatch(StringMatcher outerInstance) : base(outerInstance, null)
			{
				this.outerInstance = outerInstance;
			}

			public override bool JollyMatch
			{
				get
				{
					return true;
				}
			}

			public override int match(int startIndex, string text, bool ignoreCase)
			{
			  // Stops at the first occurrence of the next node's literal at or after startIndex.
			  // When the next node is a wildcard with no name, the star takes nothing; as the last
			  // node it takes the rest. With ignoreCase, both texts are lower-cased before the
			  // ordinal search.
			  TextMatch next = this.Next;

			  int end = -1;
			  if (next == null)
			  {
				  end = text.Length;
			  }
			  else
			  {
				string textNext = next.Name;
				if (textNext == null || textNext.Length == 0)
				{
					end = startIndex;
				}
				else
				{
				  if (ignoreCase)
				  {
					string treatedTextFinal = text.ToLower();
					string end2 = textNext.ToLower();
					end = (treatedTextFinal.IndexOf(end2, startIndex, System.StringComparison.Ordinal));
				  }
				  else
				  {
					end = (text.IndexOf(textNext, startIndex, System.StringComparison.Ordinal));
				  }
				}
			  }

			  return end;
			}

			public override string ToString()
			{
				return "*";
			}
		}

		/// <summary>
		/// Literal node, and the base of the wildcard nodes, which carry a null name; Previous and
		/// Next form the chain.
		/// </summary>
		private class TextMatch
		{
			private readonly StringMatcher outerInstance;

			 internal readonly string name;
			 internal TextMatch next = null;
			 internal TextMatch previous = null;

			 internal TextMatch(StringMatcher outerInstance, string name)
			 {
				 this.outerInstance = outerInstance;
				 this.name = name;
			 }

			public virtual bool JollyMatch
			{
				get
				{
					return false;
				}
			}

			 public virtual bool Start
			 {
				 get
				 {
					return previous == null;
				 }
			 }

			 public virtual bool End
			 {
				 get
				 {
					return next == null;
				 }
			 }

			 public virtual TextMatch Previous
			 {
				 get
				 {
					 return previous;
				 }
				 set
				 {
					previous = value;
				 }
			 }


			 public virtual TextMatch Next
			 {
				 get
				 {
					 return next;
				 }
				 set
				 {
					next = value;
				 }
			 }


			 public virtual string Name
			 {
				 get
				 {
					return name;
				 }
			 }

			 public override string ToString()
			 {
				return name;
			 }

			/// <summary>
			/// Compares the next name.Length characters with the literal, using current-culture
			/// case folding when ignoreCase is set. Too little remaining text makes Substring
			/// throw, which matches treats as no match.
			/// </summary>
			public virtual int match(int startIndex, string text, bool ignoreCase)
			{
			  bool found = false;
			  int max = startIndex + name.Length;
			  string textRight = text.Substring(startIndex, max - startIndex);
			  if (ignoreCase)
			  {
				found = textRight.Equals(name, StringComparison.CurrentCultureIgnoreCase);
			  }
			  else
			  {
				found = textRight.Equals(name);
			  }
			  if (!found)
			  {
				return -1;
			  }
			  else
			  {
				  return max;
			  }
			}
		}

	}

}
