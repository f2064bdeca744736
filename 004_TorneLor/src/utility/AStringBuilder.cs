/*
 * Wraps a System.Text.StringBuilder so that each mutating call returns the same wrapper for
 * chaining. Most typed Append and Insert overloads box their argument and pass it to AppendV or
 * InsertV, which write the text "null" for a null reference rather than leaving the buffer
 * unchanged. Overloads that take ranges, repeat counts or format strings, plus the properties,
 * indexer and query methods, pass straight to the inner builder, so its exceptions and limits
 * apply as they are.
 */
using System;

namespace TorneLor.utility
{
	public class AStringBuilder
	{
		/// <summary>
		/// Every member reads or writes this builder, and it is never reassigned after
		/// construction; Clear empties it in place.
		/// </summary>
		private System.Text.StringBuilder _buffer;

		public AStringBuilder()
		{
			_buffer = new System.Text.StringBuilder();
		}

		public AStringBuilder(int capacity)
		{
			_buffer = new System.Text.StringBuilder(capacity);
		}

		public AStringBuilder(String value)
		{
			_buffer = new System.Text.StringBuilder(value);
		}

		public AStringBuilder(int capacity, int maxCapacity)
		{
			// maxCapacity caps how far the builder may grow; an append or insert that would pass
			// it throws from StringBuilder.
			_buffer = new System.Text.StringBuilder(capacity, maxCapacity);
		}

		public AStringBuilder(String value, int capacity)
		{
			_buffer = new System.Text.StringBuilder(value, capacity);
		}

		[System.Security.SecuritySafeCritical]
		public AStringBuilder(String value, int startIndex, int length, int capacity)
		{
			// Starts with value.Substring(startIndex, length), so that range must lie inside value
			// or the StringBuilder constructor throws.
			_buffer = new System.Text.StringBuilder(value, startIndex, length, capacity);
		}

		public Char this[int index]
		{
			get
			{
				// index must be in 0..Length-1, otherwise the StringBuilder indexer throws.
				return _buffer[index];
			}
			set
			{
				_buffer[index] = value;
			}
		}

		public int Capacity
		{
            get
            {
                return _buffer.Capacity;
            }
		}

		public int Length
		{
            get
            {
                return _buffer.Length;
            }
            set
            {
            	// Shrinking cuts the text off; growing pads it with '\0' characters, as
            	// StringBuilder.Length does.
            	_buffer.Length = value;
            }
		}

		public int MaxCapacity
		{
            get
            {
                return _buffer.MaxCapacity;
            }
		}

		[System.Security.SecuritySafeCritical]
		public AStringBuilder Append(Char[] value)
		{
			// A null array goes through AppendV so it writes "null"; otherwise its characters are appended.
			if (value == null) return AppendV(value);
			_buffer.Append(value);
			return this;
		}

		public AStringBuilder Append(bool value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(decimal value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(double value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(short value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(int value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(long value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(Object value)
		{
			return AppendV(value);
		}

		[CLSCompliant(false)]
		public AStringBuilder Append(sbyte value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(float value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(String value)
		{
			// Unlike StringBuilder.Append(string), a null string is written as the four characters
			// "null" because it goes through AppendV.
			return AppendV(value);
		}

		public AStringBuilder Append(byte value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(ushort value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(uint value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(ulong value)
		{
			return AppendV(value);
		}

		public AStringBuilder Append(Char value)
		{
			return AppendV(value);
		}

		/// <summary>
		/// value arrives boxed, so one null check covers null strings and objects alike. A non-null
		/// value is written by StringBuilder.Append(object) as value.ToString(), which for double,
		/// float and decimal follows the current culture, so 1.5 may come out as "1,5".
		/// </summary>
		private AStringBuilder AppendV(Object value)
		{
			if (value == null)
			{
				_buffer.Append("null");
			}
			else
			{
				_buffer.Append(value);
			}
            return this;
		}

		public AStringBuilder Append(Char value, int repeatCount)
		{
			_buffer.Append(value, repeatCount);
            return this;
		}

		public AStringBuilder Append(Char[] value, int startIndex, int charCount)
		{
			// These range overloads pass their arguments through unchanged, so a null array or
			// string is not turned into "null" here.
			_buffer.Append(value, startIndex, charCount);
            return this;
		}

		public AStringBuilder Append(String value, int startIndex, int count)
		{
			_buffer.Append(value, startIndex, count);
            return this;
		}

		public AStringBuilder AppendFormat(String format, params Object[] args)
		{
			// Without a provider the current culture formats the arguments; placeholders such as
			// {0} are resolved by StringBuilder, and a malformed format throws FormatException.
			_buffer.AppendFormat(format, args);
            return this;
		}

		public AStringBuilder AppendFormat(IFormatProvider provider, String format, params Object[] args)
		{
			_buffer.AppendFormat(provider, format, args);
            return this;
		}

		public AStringBuilder AppendLine()
		{
			_buffer.AppendLine();
            return this;
		}

		public AStringBuilder AppendLine(String value)
		{
			_buffer.AppendLine(value);
            return this;
		}

		public AStringBuilder Clear()
		{
			_buffer.Clear();
            return this;
		}

		public void CopyTo(int sourceIndex, Char[] destination, int destinationIndex, int count)
		{
			_buffer.CopyTo(sourceIndex, destination, destinationIndex, count);
		}

		public int EnsureCapacity(int capacity)
		{
			return _buffer.EnsureCapacity(capacity);
		}

		/// <summary>
		/// A null sb gives false without touching either buffer.
		/// </summary>
		public bool Equals(AStringBuilder sb)
		{
			// This compares the inner StringBuilder with the other wrapper's buffer.
			return sb != null && _buffer.Equals(sb._buffer);
		}

		public AStringBuilder Insert(int index, bool value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, ulong value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, uint value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, byte value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, string value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, float value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, sbyte value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, ushort value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, long value)
		{
			return InsertV(index, value);
		}

		/// <summary>
		/// A null char array inserts "null"; otherwise its characters are inserted.
		/// </summary>
		public AStringBuilder Insert(int index, char[] value)
		{
			if (value == null) return InsertV(index, value);
			_buffer.Insert(index, value);
			return this;
		}

		public AStringBuilder Insert(int index, object value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, decimal value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, char value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, short value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, int value)
		{
			return InsertV(index, value);
		}

		public AStringBuilder Insert(int index, double value)
		{
			return InsertV(index, value);
		}

		/// <summary>
		/// Follows the same null rule as AppendV, inserting "null" at index; index must lie in
		/// 0..Length or StringBuilder throws.
		/// </summary>
		private AStringBuilder InsertV(int index, object value)
		{
			if (value == null) 
			{
				_buffer.Insert(index, "null");
			}
			else
			{
				_buffer.Insert(index, value);
			}            
        	return this;
		}

		public AStringBuilder Insert(int index, string value, int count)
		{
			// count is the number of copies to insert, so Insert(0, "ab", 3) puts "ababab" at the
			// front.
			_buffer.Insert(index, value, count);
        	return this;
		}

		public AStringBuilder Insert(int index, char[] value, int startIndex, int charCount)
		{
			_buffer.Insert(index, value, startIndex, charCount);
        	return this;
		}

		public AStringBuilder Remove(int startIndex, int length)
		{
			// Removes length characters from startIndex on; the whole range must fit inside the
			// current text.
			_buffer.Remove(startIndex, length);
        	return this;
		}

		public AStringBuilder Replace(char oldChar, char newChar)
		{
			_buffer.Replace(oldChar, newChar);
        	return this;
		}

		public AStringBuilder Replace(String oldValue, String newValue)
		{
			// Replaces every match in the whole buffer; a null newValue deletes the matches, while
			// a null or empty oldValue throws from StringBuilder.
			_buffer.Replace(oldValue, newValue);
        	return this;
		}

		public AStringBuilder Replace(String oldValue, String newValue, int startIndex, int count)
		{
			_buffer.Replace(oldValue, newValue, startIndex, count);
        	return this;
		}

		public AStringBuilder Replace(char oldChar, char newChar, int startIndex, int count)
		{
			_buffer.Replace(oldChar, newChar, startIndex, count);
        	return this;
		}

		public override String ToString()
		{
			// Builds a new string on each call and leaves the buffer as it is for further edits.
			return _buffer.ToString();
		}

		public String ToString(int startIndex, int length)
		{
			return _buffer.ToString(startIndex, length);
		}
	}
}
