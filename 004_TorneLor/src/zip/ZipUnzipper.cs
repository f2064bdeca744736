/*
 * Extracts a zip archive. An existing folder as the target gets every entry. Any other target path
 * is overwritten with the bytes of the archive's first file entry.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace TorneLor.zip
{
	/// <summary>
	/// Zip archives through SharpZipLib.
	/// </summary>
	public class ZipUnzipper : IUnzipper
	{
		public virtual void Extract(string archivePath, string targetPath)
		{
			if (Directory.Exists(targetPath))
			{
				new FastZip().ExtractZip(archivePath, targetPath, null);
				return;
			}
			// The entry is buffered and the archive stream closed before writing, so targetPath
			// may be the archive itself.
			byte[] content = null;
			using (ZipInputStream zip = new ZipInputStream(File.OpenRead(archivePath)))
			{
				ZipEntry entry;
				while ((entry = zip.GetNextEntry()) != null && !entry.IsFile)
				{
				}
				if (entry == null)
				{
					throw new IOException("NO FILE IN ARCHIVE " + archivePath);
				}
				using (MemoryStream memory = new MemoryStream())
				{
					zip.CopyTo(memory);
					content = memory.ToArray();
				}
			}
			File.WriteAllBytes(targetPath, content);
		}
	}
}
