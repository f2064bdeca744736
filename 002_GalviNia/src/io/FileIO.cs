/*
 * Wraps one AFile obtained from a FileSystem and gives it reference-counted release, an
 * owner-based lock flag, whole-file reads and line-oriented access. Every read goes through
 * fastStreamReading, which loads the whole content. takeln splits that content into lines and
 * passes each line to an IFileConverter, and atRow, contains and take(int) are built on takeln.
 * Writes go through put, and the putln variants format the text or add a line ending before
 * calling it. Most members synchronize on the instance, and identity, ordering and hashing all
 * come from Fullname.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.utility;
using System.Linq;
using TorneLor.io;
using TorneLor.matcher;
using TorneLor.util;
using TorneLor.utility;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.io
{
    public class FileIO : IComparable<FileIO>
	{
		/// <summary>
		/// Identity converter that makes takeln return the raw lines; the row number is ignored.
		/// </summary>
		public class StringConverter : IFileConverter<string, string>
		{
			private readonly FileIO outerInstance;

			public StringConverter(FileIO outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public virtual string convert(string text, int row)
			{
				return text;
			}

			public virtual string text(string element)
			{
				return element;
			}
		}

		private readonly AFile file;
		private readonly FileSystem fileSystem;
		/// <summary>
		/// Set and cleared only inside lock(owner) and unlock(owner) while holding the instance
		/// monitor.
		/// </summary>
		private bool locked = false;
		private object owner;
		/// <summary>
		/// Count of extra holders; incReference raises it and dispose lowers it toward zero.
		/// </summary>
		private int reference;
		/// <summary>
		/// Only appears in ToString output.
		/// </summary>
		private readonly int? requestID;

		public FileIO(int? requestID, FileSystem fileSystem, AFile file)
		{
			this.requestID = requestID;
			this.fileSystem = fileSystem;
			this.file = file;
			reference = 0;
		}

		public virtual Logger Logger
		{
			get
			{
				return fileSystem.Logger;
			}
		}

		public virtual string Name
		{
			get
			{
				return file.Name;
			}
		}

		public virtual bool Locked
		{
			get
			{
				lock (this)
				{
					return locked;
				}
			}
		}

		public virtual string Fullname
		{
			get
			{
				return file.Path;
			}
		}

		public virtual int Reference
		{
			get
			{
				return reference;
			}
		}

		public virtual AFile File
		{
			get
			{
				return file;
			}
		}

		/// <summary>
		/// Orders by full path, which is the order SortedSet uses in the static Equals.
		/// </summary>
		public virtual int CompareTo(FileIO o)
		{
			return Fullname.CompareTo(o.Fullname);
		}

		/// <summary>
		/// Compares two collections as path-ordered sets: the same reference gives true, and a
		/// single null gives false. A non-sorted input is copied into a SortedSet, which keeps one
		/// entry per distinct path. Then the counts are checked and the entries are walked in
		/// pairs. For example, [b, a] and a sorted {a, b} both become a, b and compare equal.
		/// </summary>
		public static bool Equals(ICollection<FileIO> collection1, ICollection<FileIO> collection2)
		{

			if (collection1 == collection2)
			{
				return true;
			}

			if (collection1 == null || collection2 == null)
			{
				return false;
			}

			SortedSet<FileIO> set1 = null;
			SortedSet<FileIO> set2 = null;

			if (collection1 is SortedSet<FileIO>)
			{
				set1 = (SortedSet<FileIO>) collection1;
			}
			else
			{
				set1 = new SortedSet<FileIO>(collection1);
			}

			if (collection2 is SortedSet<FileIO>)
			{
				set2 = (SortedSet<FileIO>) collection2;
			}
			else
			{
				set2 = new SortedSet<FileIO>(collection2);
			}

			if (set1.Count != set2.Count)
			{
				return false;
			}

			IEnumerator<FileIO> enum_1 = set1.GetEnumerator();
			IEnumerator<FileIO> enum_2 = set2.GetEnumerator();

			bool eq = true;

			while (enum_1.MoveNext() && enum_2.MoveNext())
			{
				FileIO e1 = enum_1.Current;
				FileIO e2 = enum_2.Current;

				if (e1.CompareTo(e2) != 0)
				{
					eq = false;
					break;
				}
			}

			return eq;
		}

		/// <summary>
		/// Disposes each non-null element and then clears the collection so it no longer holds
		/// released instances; null or empty returns at once.
		/// </summary>
		public static void disposeAll(ICollection<FileIO> list)
		{

			if (list == null || list.Count == 0)
			{
				return;
			}

			IEnumerator<FileIO> it = list.GetEnumerator();

			while (it.MoveNext())
			{
				FileIO file = it.Current;

				if (file != null)
				{
					file.dispose();
				}
			}

			list.Clear();
		}

		public static void disposeAll(FileIO file)
		{
			if (file == null)
			{
				return;
			}

			file.dispose();
		}

		public virtual bool atRow(int index, string text, bool sensitive)
		{

			// The row limit covers the indexed line, so only the lines up to and including it are read.
			IList<string> list = takeln(index < 0 ? -1 : index + 1);

			bool match = false;

			if (list != null && list.Count > 0)
			{
				string test = null;

				if (index < 0)
				{
					test = list[list.Count - 1];
				}
				else if (index < list.Count)
				{
					test = list[index];
				}
				else
				{
					test = null;
				}

                if (test != null) {
					if (sensitive)
					{
						match = test.Equals(text);
					}
					else
					{
						match = test.Equals(text, StringComparison.OrdinalIgnoreCase);
					}
                }
			}

			return match;
		}

		public virtual bool mkDirs()
		{

			if (File == null)
			{
				return false;
			}

			// Creates directories for the file's own path.
			FileSystemUtility.createDirectories(File.Path);

			return true;
		}

		/// <summary>
		/// Reading failures come back as null, both from fastStreamReading and from any exception
		/// here.
		/// </summary>
		public virtual string take()
		{
			string text = null;

			try
			{
				text = fastStreamReading( file );
			}
			catch (Exception)
			{
				text = null;
			}

			return text;
		}

		public override string ToString()
		{

			AStringBuilder strb = new AStringBuilder();

			// With requestID 7 and reference 2 this yields "#7 (rc2) " followed by the file's text
			// form.
			strb.Append("#").Append(requestID).Append(" (rc").Append(reference).Append(") ").Append(file);

			if (locked)
			{
				strb.Append(" *LOCKED*");
			}

			return strb.ToString();
		}

		/// <summary>
		/// Each call needs a matching dispose before the instance is handed back to the FileSystem.
		/// </summary>
		virtual internal void incReference()
		{
			reference++;
		}

		/// <summary>
		/// The count never goes below zero, and release happens whenever it ends at zero. For
		/// example, with reference 2 the first dispose leaves 1, and the second leaves 0 and calls
		/// fileSystem.dispose. A call at 0 releases immediately.
		/// </summary>
		public virtual void dispose()
		{
			lock (this)
			{

				if (reference > 0)
				{
					reference--;
				}

				if (reference <= 0)
				{
                    fileSystem.dispose(this);
				}

			}
		}

		/// <summary>
		/// Not reentrant: a second lock call fails and logs, even from the same owner.
		/// </summary>
		public virtual bool @lock(object owner)
		{
			lock (this)
			{

				Logger logger = Logger;

				if (locked)
				{
					logger.error(string.Format("FILE \"{0}\" ALREADY LOCKED FROM {1}", this, this.owner), this, this.owner);
					return false;
				}

				locked = true;
				this.owner = owner;

				return true;
			}
		}

        public virtual bool @lock ()
        {
            lock (this)
            {
				return false ;
            }
        }

		/// <summary>
		/// The owner must be the same reference that was passed to lock; a mismatch logs both
		/// owners and leaves the lock held.
		/// </summary>
		public virtual bool unlock(object owner)
		{
			lock (this)
			{

				Logger logger = Logger;

				if (!locked)
				{
					logger.error(string.Format("UNABLE TO UNLOCK FILE \"{0}\" DUE FILE ALREADY UNLOCKED!", this), this);
					return false;
				}

				if (this.owner != owner)
				{
					logger.error(string.Format("UNABLE TO UNLOCK FILE \"{0}\" DUE OWNER MISMATCH, ", this) + string.Format("EXPECTED {0} BUT FOUND {1}!", this.owner, owner), this, this.owner, owner);
					return false;
				}

				locked = false;
				this.owner = null;

				return true;
			}
		}

		/// <summary>
		/// Move, copy and delete delegate to the FileSystem while holding the instance monitor; the
		/// destination is wrapped in a new AFile.
		/// </summary>
		public virtual bool move(string destination)
		{
			lock (this)
			{
				return fileSystem.move(file, new AFile(destination));
			}
		}


		public virtual bool copy(string destination)
		{
			lock (this)
			{
				return fileSystem.copy(file, new AFile(destination));
			}
		}


		public virtual bool delete()
		{
			lock (this)
			{
				return fileSystem.delete(file);
			}
		}

		public virtual bool putln<H, M>(Header<M, H> header)
			where H : Header<M, H>
			where M : Message<H, M>
		{
			lock (this)
			{
				// The text goes through putln with no parameters, so braces in it are written as
				// they are rather than formatted.
				string text = header.MessageAsText ;
				return putln(text);
			}
		}

		/// <summary>
		/// All messages are joined into one block, each followed by a line break, and written with
		/// a single put; a null or empty collection writes nothing and returns false.
		/// </summary>
		public virtual bool putln<H, M>(ICollection<H> list)
			where H : Header<M, H>
			where M : Message<H, M>
		{
			lock (this)
			{

				if (list == null || list.Count == 0)
				{
					return false;
				}

				AStringBuilder strb = new AStringBuilder();

				IEnumerator<H> it = list.GetEnumerator();

				while (it.MoveNext())
				{
					H header = it.Current;

					string text = header.MessageAsText;
					strb.Append(text).AppendLine();
				}

				return put(strb.ToString());
			}
		}

		/// <summary>
		/// Formatting happens only when parameters are supplied. Success is judged by the writer's
		/// Error flag. A write slower than 1000 ms is logged at info, and a failure is logged as an
		/// error and returns false.
		/// </summary>
		public virtual bool put(string format, params object[] parameters)
		{
			lock (this)
			{

				Logger logger = Logger;

				long startLong = DateTimeHelperClass.CurrentUnixTimeMillis();
                string text = format;
				if (parameters != null && parameters.Length > 0)
				{
                    text = StringUtility.format(format, parameters);
				}

				FilePackedWriter fpwr = new FilePackedWriter(text, file, false, true);
				fpwr.execute();

				bool ret = !fpwr.Error;

				if (ret)
				{
					startLong = DateTimeHelperClass.CurrentUnixTimeMillis() - startLong;

					if (startLong > 1000L)
					{
						logger.info(string.Format("FILE {0} CORRECTLY UPDATED IN {1} MILLISECONDS... BUSY TIMES! :(", this, startLong), this, startLong);
					}
				}
				else
				{
					logger.error(string.Format("EXCEPTION DURING WRITING LINE INTO FILE {0}", this), this);
				}

				return ret;
			}
		}

		public virtual bool putln(string format, params object[] parameters)
		{
			lock (this)
			{

				string text = format;
				if (parameters != null && parameters.Length > 0)
				{
					text = StringUtility.format(format, parameters);
				}

				// The line ending is always CRLF, whatever the platform.
				text += "\r\n";

				return put(text);
			}
		}

		public virtual string take(int maxRows)
		{
			lock (this)
			{

				// Lines come back without their terminators, so the concatenation below joins them
				// with no separator.
				IList<string> list = takeln(-1);

				if (list == null || list.Count == 0)
				{
					return null;
				}

				AStringBuilder strb = new AStringBuilder(1024);

				IEnumerator<string> it = list.GetEnumerator();

				while (it.MoveNext())
				{

					string text = it.Current;
					strb.Append(text);
				}

				return strb.ToString();
			}
		}

		/// <summary>
		/// Returns raw lines through the identity StringConverter.
		/// </summary>
		public virtual IList<string> takeln(int maxRows)
		{
			lock (this)
			{
				StringConverter conv = new StringConverter(this);
				return takeln<string, string>(maxRows, conv);
			}
		}

		public virtual List<H> takeln<H, M>(int maxRows, Type headerClass)
			where H : Header<M, H>
			where M : Message<H, M>
		{
			lock (this)
			{
                HeaderConverter<M, H> conv = new HeaderConverter<M, H>(headerClass);
				// The cast holds because the core takeln builds a List; on failure it passes null
				// through.
				return (List<H>)takeln<H, M>(maxRows, conv);
			}
		}

		/// <summary>
		/// Splits the whole file on '\n' and strips one trailing '\r' from each line. A maxRows of
		/// zero or less means no limit. A null from the converter is skipped but still uses up a
		/// row. Any exception is logged and returns null. For example, "a\r\nb\nc" with maxRows 2
		/// yields "a" and "b".
		/// </summary>
		public virtual IList<H> takeln<H, M>(int maxRows, IFileConverter<M, H> converter)
		{
			lock (this)
			{

				Logger logger = Logger;

				IList<H> ret = new List<H>();
				try
				{

					if (file == null)
					{
						throw new FileNotFoundException(file.Path + " NOT FOUND!");
					}

					Stopwatch watch = new Stopwatch();
					watch.Start();
					string text = fastStreamReading(this.file) ;
					watch.Stop();
					long elapsed = watch.ElapsedMilliseconds ;

					if (elapsed > 1000L)
					{
						logger.debug(string.Format("FILE {0} CORRECTLY READ IN {1} MILLISECOND.... BUSY TIMES! :(", Fullname, elapsed), Fullname, elapsed);
					}

					// Content that is only empty or a single line break counts as no lines and
					// gives an empty list.
					bool eof = text == null || text.Equals("") ||  text.Equals("\n") || text.Equals("\r\n");

					if (!eof)
					{
						int from = 0;
						int len = text.Length;
						int row = 0;

						do
						{
							int to = text.IndexOf('\n', from);

							// Stops after a trailing newline: for "a\n" the second pass starts at
							// the end, so no empty last line is produced.
							if (from >= len)
							{
								eof = true;
								break;
							}

							string line = text.Substring(from, ((to==-1)?len:to) - from);

							if (line.Length > 0 && line[line.Length - 1] == '\r')
							{
								line = line.Substring(0, line.Length - 1);
							}

							H header = converter.convert(line, row);

							if (header != null)
							{
								ret.Add(header);
							}

							if (to == -1)
							{
								eof = true;
							}
							else if (maxRows > 0 && row >= maxRows - 1)
							{
								eof = true;
							}
							else
							{
								row++;
								from = to + 1;
							}

						} while (!eof);

					}
					else
					{
						ret.Clear();
					}

				}
				catch (Exception e)
				{
					logger.exception(e);
					ret = null;
				}

				return ret;
			}
		}

		/// <summary>
		/// Decodes as ISO-8859-1, where each byte maps to one char, and copies the content in
		/// 8192-char chunks. Streams closed on the success path are nulled so the finally block
		/// closes them only after a failure. Returns null on any error, while an empty file gives
		/// an empty string. Reads slower than 500 ms are logged.
		/// </summary>
		private string fastStreamReading(AFile file)
		{
			bool result = false;

			StreamReader strr = null;
			System.IO.Stream istr = null;
			StringWriter strw = null;

			try
			{
				long startLong = DateTimeHelperClass.CurrentUnixTimeMillis();

                istr = file.OpenFile (false);
				strr = new StreamReader(istr, Encoding.GetEncoding("ISO-8859-1"));

				strw = new StringWriter() ;

				char[] buffer = new char[8192] ;
				int n;

				while ((n = strr.Read(buffer, 0, buffer.Length)) > 0) {
					strw.Write(buffer, 0, n);
				}

				istr.Dispose (); istr = null;
				strr.Dispose (); strr = null;
				result = true;

				startLong = DateTimeHelperClass.CurrentUnixTimeMillis() - startLong;
				Logger logger = Logger;

				if (startLong > 500L)
				{
					logger.info(string.Format("FILE \"{0}\" FAST-READED IN {1} MILLISECONDS... BUSY TIMES! :(", file, startLong), file, startLong);
				}
			}
			catch (Exception e)
			{
                LoggingException.exception(e);
				result = false;
			}
			finally
			{
				try
				{
					if (istr != null)
					{
						istr.Dispose ();
					}
					if (strr != null)
					{
						strr.Dispose ();
					}
				}
				catch (Exception)
				{
					// DO NOTHING
				}
			}

			string text = null;

			if (result && strw != null) {
                text = strw.ToString ();
            }

			return text;
		}

		/// <summary>
		/// Hash comes from the full path, so equal paths give equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return Fullname.GetHashCode();
		}

		/// <summary>
		/// Instances of the same runtime type count as equal when their path hash codes match.
		/// </summary>
		public override bool Equals(object obj)
		{

			if (obj == null)
			{
				return false;
			}

			if (this.GetType() != obj.GetType())
			{
				return false;
			}

			FileIO other = (FileIO) obj;
			return GetHashCode() == other.GetHashCode();
		}

		public virtual bool exists()
		{
			return file.exists();
		}

		/// <summary>
		/// Tests each line with a StringMatcher built from the pattern and stops at the first
		/// match; an unreadable or empty file gives false.
		/// </summary>
		public virtual bool contains(string pattern, bool ignoreCase)
		{
			IList<string> list = takeln(-1);

			if (list == null || list.Count == 0)
			{
				return false;
			}

			bool found = false;

			StringMatcher sm = new StringMatcher(pattern);

			IEnumerator<string> it = list.GetEnumerator();

			while (it.MoveNext())
			{
				String test = it.Current;

				if (sm.match(test, ignoreCase))
				{
					found = true;
					break;
				}
			}

			return found;
		}

		/// <summary>
		/// Copies the text of another file, got from FileSystem.Instance, into this one through
		/// put. With overwrite, an unreadable source returns false before anything changes, and an
		/// existing target is deleted first. Any exception raised along the way is logged and gives
		/// false.
		/// </summary>
		public virtual bool write(AFile copy, bool overwrite)
		{
			bool ret = false;

			FileIO fileCopy = null;

			try
			{

				fileCopy = FileSystem.Instance.get(copy);

				string text = fileCopy.take();

				if (overwrite && text == null)
				{
					return false;
				}

				if (overwrite && exists() && !delete())
				{
					LoggingException.throwException(string.Format("UNABLE TO DELETE FILE {0} DUE PREVIOUS ERRORS", File), File);
				}

				ret = put(text);

			}
			catch (Exception e)
			{
                LoggingException.exception(e);
				ret = false;
			}
			finally
			{
				// Disposing in finally releases the source handle even after the early return.
				if (fileCopy != null)
				{
					fileCopy.dispose();
				}
			}

			return ret;
		}

	}
}
