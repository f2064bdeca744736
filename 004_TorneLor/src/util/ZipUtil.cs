/*
 * Builds a zip archive from a list of PCLStorage files with SharpZipLib, either into a caller's
 * stream or into a target file. The file overload assembles the whole archive in memory first and
 * then overwrites the target with it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PCLStorage;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace TorneLor.util
{
	public class ZipUtil
	{
		public const int BUFFER = 2048;

		public static bool ZipFiles(IList<IFile> listFiles, IFile file)
		{
			using (MemoryStream outMemoryStream = new MemoryStream())
			{
				bool result = ZipFiles(listFiles, outMemoryStream);
				// ReadAndWrite does not truncate, so the stream is emptied before the zip data
				// is written.
				using (Stream ostream = file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result)
				{
					ostream.SetLength(0);
					outMemoryStream.Position = 0;
					outMemoryStream.CopyTo(ostream);
				}
				return result;
			}
		}
        
		public static bool ZipFiles(IList<IFile> listFiles, System.IO.Stream outStream) 
		{
			ZipOutputStream out1 = new ZipOutputStream(outStream);

			foreach (IFile sourceFile in listFiles)
			{
				byte[] buffer;
				// Each file is read fully once only to learn its size for the entry, then opened
				// again to copy its bytes into the archive.
				using (Stream inputStream = sourceFile.OpenAsync(PCLStorage.FileAccess.Read).Result)
				{
					using (MemoryStream outMemory = new MemoryStream())
					{
						inputStream.CopyTo(outMemory);
						buffer = outMemory.ToArray();
					}
				}
				// Entries are named by the bare file name, without folders.
				ZipEntry entry = new ZipEntry(sourceFile.Name) {
					DateTime = DateTime.Now, Size = buffer.Length
				};
				out1.PutNextEntry(entry);
				byte[] buf = new byte[ 4096 ];
				using (Stream istream = sourceFile.OpenAsync(PCLStorage.FileAccess.Read).Result)
				{
					StreamUtils.Copy(istream, out1, buf);
				}
				out1.CloseEntry();
			}
			// Finish writes the end of the archive without closing outStream, so the in-memory
			// stream can still be read; errors propagate, so true is the only value returned.
			out1.Finish();
			return true;
		}
	}
}
