/*
 * Reads a whole text source into a list of row objects. The source is a local file opened through
 * AFile, or the first entry of a zip when compressed is set, and a web URL when no local stream
 * was obtained. execute reads all the text at once, splits it on '\n' and trims a trailing '\r'
 * from each line. It then passes each line and its index to an IFileFilter and collects the
 * non-null results in ListRows. ErrorOnLastResult and ListRows describe the latest execute.
 */
namespace TorneLor.io
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
	using System.Net;
	using System.Text;

	using DateTimeHelperClass = TorneLor.utility.DateTimeHelperClass;
	using ZipInputStream = ICSharpCode.SharpZipLib.Zip.ZipInputStream;

    public class FileReader
	{
		protected internal bool errorOnLastResult;
		protected internal IFileFilter fileFilter;
		private string inputFile;
		private readonly string inputUrl;
		private readonly Encoding charset;
		protected internal IList listRows;
		private readonly bool compressed;

		public FileReader(string inputFile, string inputUrl, IFileFilter filter, Encoding charset) : this(inputFile, inputUrl, filter, charset, false)
		{
		}

		public FileReader(string inputFile, string inputUrl, IFileFilter filter, Encoding charset, bool compressed)
		{
			this.inputFile = inputFile;
			this.inputUrl = inputUrl;
			this.charset = charset;
			this.compressed = compressed;

			// Without a filter, each line is kept as its own string.
			if (filter == null)
			{
				filter = new StringFileFilter(this);
			}
			this.fileFilter = filter;
		}

		private class StringFileFilter : IFileFilter
		{
			private readonly FileReader outerInstance;

			internal StringFileFilter(FileReader outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public virtual object filter(int rowIndex, string rowContent)
			{
				return rowContent;
			}
		}

		public virtual IList ListRows
		{
			get
			{
				return listRows;
			}
		}

		public virtual bool ErrorOnLastResult
		{
			get
			{
				return errorOnLastResult;
			}
		}

		/// <summary>
		/// A new Input takes effect on the next execute.
		/// </summary>
		public virtual string Input
		{
			get
			{
				return inputFile;
			}
			set
			{
				this.inputFile = value;
			}
		}

		/// <summary>
		/// Copies the stream into memory in chunks of 8192 chars. It decodes with charset, or with
		/// StreamReader's default UTF-8 with byte-order-mark detection when charset is null.
		/// Returns null on any read error.
		/// </summary>
		private string fastStreamReading(Stream stream)
		{
		  bool returned = false;
		  StreamReader reader = null;
		  StringWriter target = null;
		  try
		  {
			long time = DateTimeHelperClass.CurrentUnixTimeMillis();
			if (charset != null)
			{
			  reader = new StreamReader(stream, charset);
			}
			else
			{
			  reader = new StreamReader(stream);
			}
			target = new StringWriter();
			char[] buffer = new char[8192];
			int count;
			while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
			{
			target.Write(buffer, 0, count);
			}

			// Disposing the reader also closes the stream. Nulling both keeps the finally block
			// from disposing them again.
			reader.Dispose();
			stream = null;
			reader = null;
			returned = true;
			time = DateTimeHelperClass.CurrentUnixTimeMillis() - time;
		  }
		  catch (System.Exception)
		  {
			returned = false;
		  }
		  finally
		  {
			// On failure, the reader is disposed if it was created; otherwise the raw stream is.
			if (reader != null)
			{
			  reader.Dispose();
			}
			else if (stream != null)
			{
			  stream.Dispose();
			}
		  }

		  string retorno = null;
			if (returned && target != null)
			{
			  retorno = target.ToString();
			}
		  return retorno;
		}

		public virtual void execute()
		{
			// Each run starts from a cleared flag and an empty list, reusing the previous list
			// object when there is one.
			this.errorOnLastResult = false;
			if (listRows != null)
			{
				listRows.Clear();
			}
			else
			{
				listRows = new List<object>();
			}

			try
			{
				Stream isFile = null;

				if (inputFile != null)
				{
					AFile file = new AFile(inputFile);
					isFile = file.OpenFile(false);
					if ((isFile != null) && compressed)
					{
						// Only the first zip entry is read.
						ZipInputStream zis = new ZipInputStream(isFile);
						zis.GetNextEntry();
						isFile = zis;
					}
				}

				if (isFile == null)
				{
					if (inputUrl == null)
					{
						throw new System.Exception("STREAM " + inputUrl + " NOT FOUND!");
					}
					else
					{
						// Web fallback runs only when the local file could not be opened; a
						// failure reaches the catch below and marks the result as an error.
						isFile = WebRequest.Create(inputUrl).GetResponseAsync().Result.GetResponseStream();
						int pos = inputUrl.LastIndexOf("/", System.StringComparison.Ordinal);
						string ts = inputUrl.Substring(pos, inputUrl.Length - pos);
					}
				}

				long time = DateTimeHelperClass.CurrentUnixTimeMillis();
				string fastReading = this.fastStreamReading(isFile);
				time = DateTimeHelperClass.CurrentUnixTimeMillis() - time;

				// Texts equal to "", "\n" or "\n\r" produce no rows.
				bool ultimaLinha = fastReading == null || fastReading.Equals("") || fastReading.Equals("\n") || fastReading.Equals("\n\r");
				if (!ultimaLinha)
				{
					int begin = 0;
					int length = fastReading.Length;
					int rowIndex = 0;
					do
					{
						int indexEndLine = fastReading.IndexOf('\n', begin);
						// A final '\n' leaves begin at length, so no empty last row is added.
						// "a\nb\n" gives "a" and "b", while inner empty lines such as the one in
						// "a\n\nb" are kept.
						if (begin >= length)
						{
							ultimaLinha = true;
							break;
						}

						string currentLine = fastReading.Substring(begin, ((indexEndLine == -1 ? length : indexEndLine)) - begin);

						if (currentLine != null && currentLine.Length > 0 && currentLine[currentLine.Length - 1] == '\r')
						{
							currentLine = currentLine.Substring(0, currentLine.Length - 1);
						}

						// rowIndex counts every line, including lines the filter drops by
						// returning null.
						Object entrie = fileFilter.filter(rowIndex, currentLine);
						if (entrie != null)
						{
							listRows.Add(entrie);
						}

						if (indexEndLine == -1)
						{
							ultimaLinha = true;
							break;
						}

						++rowIndex;
						begin = indexEndLine + 1;
					} while (!ultimaLinha);
				}
				else
				{
					listRows.Clear();
				}
			}
			catch (System.Exception)
			{
				// A failure discards any rows already added, so ListRows must be checked for null.
				this.errorOnLastResult = true;
				listRows = null;
			}
		}
	}
}
