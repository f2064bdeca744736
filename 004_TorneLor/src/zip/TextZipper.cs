using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace TorneLor.zip
{
	/// <summary>
	/// Packs a text into a shorter one: the UTF-8 bytes deflated with GZip, then Base64.
	/// </summary>
	public static class TextZipper
	{
		public static string encode(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			using (MemoryStream memory = new MemoryStream())
			{
				using (GZipStream gzip = new GZipStream(memory, CompressionMode.Compress))
				{
					gzip.Write(bytes, 0, bytes.Length);
				}
				return Convert.ToBase64String(memory.ToArray());
			}
		}
	}
}
