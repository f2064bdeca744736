/*
 * Writes listRows to outputFile as UTF-8 text without a byte order mark, one row's ToString per
 * line ended by '\n', with null rows as empty lines. Compressed output puts that text in a single
 * zip entry. execute catches any exception and reports it only through ErrorOnLastResult, which
 * each call resets.
 */
namespace TorneLor.io
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Text;

	using ZipEntry = ICSharpCode.SharpZipLib.Zip.ZipEntry;
	using ZipOutputStream = ICSharpCode.SharpZipLib.Zip.ZipOutputStream;

	/// <summary>
	/// Writes each row of a list as one text line; compressed output is a zip holding one entry,
	/// as <seealso cref="FileReader"/> reads it.
	/// </summary>
	public class FileWriter
	{
		protected internal bool errorOnLastResult;
		private readonly string outputFile;
		private readonly IList listRows;
		private readonly bool append;
		private readonly bool compressed;

		public FileWriter(string outputFile, IList listRows, bool append, bool compressed)
		{
			this.outputFile = outputFile;
			this.listRows = listRows;
			this.append = append;
			this.compressed = compressed;
		}

		public virtual bool ErrorOnLastResult
		{
			get
			{
				return errorOnLastResult;
			}
		}

		public virtual void execute()
		{
			this.errorOnLastResult = false;
			try
			{
				AFile file = new AFile(outputFile);
				// Append is passed only for plain text, because a zip must be written whole.
				using (Stream stream = file.OpenFile(true, append && !compressed))
				{
					if (!append || compressed)
					{
						// Truncating stops old bytes past the new end from surviving an overwrite.
						stream.SetLength(0);
					}
					Stream target = stream;
					ZipOutputStream zip = null;
					if (compressed)
					{
						zip = new ZipOutputStream(stream);
						string name = file.Name;
						// For example, "log.zip" gives the entry "log", while "log.txt" stays
						// "log.txt".
						if (name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
						{
							name = name.Substring(0, name.Length - 4);
						}
						zip.PutNextEntry(new ZipEntry(name));
						target = zip;
					}
					StreamWriter writer = new StreamWriter(target, new UTF8Encoding(false));
					if (listRows != null)
					{
						foreach (object row in listRows)
						{
							writer.Write(row == null ? "" : row.ToString());
							writer.Write('\n');
						}
					}
					// Flushing rather than disposing the writer keeps the zip open, so CloseEntry
					// and Finish can still run.
					writer.Flush();
					if (zip != null)
					{
						zip.CloseEntry();
						zip.Finish();
					}
				}
			}
			catch (Exception)
			{
				// A failure may leave a partly written file behind.
				this.errorOnLastResult = true;
			}
		}
	}
}
