using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PCLStorage;
using TorneLor.io;

namespace TorneLor.util
{
	/// <summary>
	/// MD5 digests, as lowercase hex text, of a text, a file or a whole folder.
	/// </summary>
	public static class DigestorMD5
	{
		public static string digestMD5(string text)
		{
			return digestMD5(Encoding.UTF8.GetBytes(text));
		}

		public static string digestMD5(byte[] bytes)
		{
			using (MD5 md5 = MD5.Create())
			{
				return toHex(md5.ComputeHash(bytes));
			}
		}

		public static string digestMD5(AFile file)
		{
			return fileMD5(file.AbsolutePath, null, true);
		}

		/// <summary>
		/// Adds the file's bytes to the digest (a new one when null); when finish is set, returns the
		/// hex digest, otherwise null so that more content may follow.
		/// </summary>
		public static string fileMD5(string path, HashAlgorithm digest, bool finish)
		{
			HashAlgorithm md5 = digest ?? MD5.Create();
			using (Stream stream = File.OpenRead(path))
			{
				byte[] buffer = new byte[8192];
				int count;
				while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					md5.TransformBlock(buffer, 0, count, null, 0);
				}
			}
			if (!finish)
			{
				return null;
			}
			md5.TransformFinalBlock(new byte[0], 0, 0);
			return toHex(md5.Hash);
		}

		/// <summary>
		/// One digest over the names and contents of the folder's files in name order, and of its
		/// subfolders' when recursive.
		/// </summary>
		public static string directoryMD5(IFolder folder, bool recursive)
		{
			using (MD5 md5 = MD5.Create())
			{
				addFolder(md5, folder.Path, recursive);
				md5.TransformFinalBlock(new byte[0], 0, 0);
				return toHex(md5.Hash);
			}
		}

		private static void addFolder(HashAlgorithm md5, string path, bool recursive)
		{
			foreach (string file in Directory.GetFiles(path).OrderBy(f => f, System.StringComparer.Ordinal))
			{
				byte[] name = Encoding.UTF8.GetBytes(Path.GetFileName(file));
				md5.TransformBlock(name, 0, name.Length, null, 0);
				fileMD5(file, md5, false);
			}
			if (recursive)
			{
				foreach (string dir in Directory.GetDirectories(path).OrderBy(f => f, System.StringComparer.Ordinal))
				{
					addFolder(md5, dir, true);
				}
			}
		}

		private static string toHex(byte[] hash)
		{
			StringBuilder builder = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				builder.Append(b.ToString("x2"));
			}
			return builder.ToString();
		}
	}
}
