/*
 * Wraps PCLStorage file access in synchronous helpers that block on the async calls with Wait and
 * Result, with async variants next to them. It also has array copy and fill helpers. The
 * path-based Open overloads resolve an IFile through FileSystem.Current and hand it to Open(IFile,
 * FileAccess), which gives null for a null file. ReadAllBytes, Exists and Length are built on
 * these. Because tasks are waited on, a failed lookup or open comes out of Wait as an
 * AggregateException.
 */
namespace GalviNia.io.file
{
	using System;
	using System.IO;
	using System.Threading.Tasks;
	using TorneLor.io;
	using Logger = GalviNia.logger.Logger;
	using FileAccess = PCLStorage.FileAccess;

	internal static class Arrays
	{
		/// <summary>
		/// newLength must not exceed original.Length, since Array.Copy reads newLength items from
		/// original. A smaller value truncates.
		/// </summary>
		internal static T[] CopyOf<T>(T[] original, int newLength)
		{
			T[] copy = new T[newLength];
			Array.Copy(original, copy, newLength);
			return copy;
		}

		/// <summary>
		/// Copies the half-open range [fromIndex, toIndex). For example, 2 and 5 give three items,
		/// original[2] to original[4].
		/// </summary>
		internal static T[] CopyOfRange<T>(T[] original, int fromIndex, int toIndex)
		{
			int newLength = toIndex - fromIndex;
			T[] copy = new T[newLength];
			Array.Copy(original, fromIndex, copy, 0, newLength);
			return copy;
		}

		internal static void Fill<T>(T[] array, T value)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = value;
			}
		}

		/// <summary>
		/// Writes value into [fromIndex, toIndex): the item at toIndex is left untouched, and
		/// fromIndex &gt;= toIndex writes nothing.
		/// </summary>
		internal static void Fill<T>(T[] array, int fromIndex, int toIndex, T value)
		{
			for (int i = fromIndex; i < toIndex; i++)
			{
				array[i] = value;
			}
		}
	}

	public static class File
	{
		public static PCLStorage.IFile Open(string path)
		{
			var task = PCLStorage.FileSystem.Current.GetFileFromPathAsync(path);
			task.Wait();
			return task.Result;
		}

		public static Stream Open(string path, FileAccess mode)
		{
			Stream stream = null;
			var task = PCLStorage.FileSystem.Current.GetFileFromPathAsync(path);
			task.Wait();
			// A null lookup result gives a null stream instead of an exception.
			if (task.Result != null)
			{
				stream = Open(task.Result, mode);
			}
			return stream;
		}

		public static Stream Open(PCLStorage.IFile file, FileAccess mode)
		{
			Stream stream = null;
			if (file != null)
			{
				var task = file.OpenAsync(mode);
				task.Wait();
				stream = task.Result;
			}
			return stream;
		}

		public static async Task<PCLStorage.IFile> OpenAsync(string path)
		{
			return await PCLStorage.FileSystem.Current.GetFileFromPathAsync(path);
		}

		public static async Task<Stream> OpenAsync(string path, FileAccess mode)
		{
			var result = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(path);
			// Unlike Open(string, FileAccess), the lookup result is used here without a null
			// check.
			return await result.OpenAsync(mode);
		}

		public static byte[] ReadAllBytes(PCLStorage.IFile file)
		{
			byte[] bytes = null;
			if (file != null)
			{
				// A stream of length zero gives null, not an empty array. A single Read may return
				// fewer bytes than the length.
				using (Stream stream = Open(file, FileAccess.Read))
				{
					if (stream.Length > 0)
					{
						bytes = new byte[stream.Length];
						stream.Read(bytes, 0, bytes.Length);
					}
				}
			}
			return bytes;
		}

		public static byte[] ReadAllBytes(AFile file)
		{
			byte[] bytes = null;
			if (file != null)
			{
				using (Stream stream = file.OpenFile(false))
				{
					if (stream.Length > 0)
					{
						bytes = new byte[stream.Length];
						stream.Read(bytes, 0, bytes.Length);
					}
				}
			}
			return bytes;
		}

		public static bool Exists(string path)
		{
			// True only when the path lookup yields a non-null IFile. The file itself is not
			// opened.
			return (Open(path) != null);
		}

		public static bool Exists(PCLStorage.IFile file)
		{
			return (Open(file.Path) != null);
		}

		public static void Delete(PCLStorage.IFile file)
		{
			file.DeleteAsync().Wait();
		}

		public static long Length(PCLStorage.IFile file)
		{
			long length = 0;
			// Length opens the file for reading just to get its size.
			using (Stream stream = Open(file, FileAccess.Read))
			{
				// Open gives null for a null file, and using accepts a null resource, so the
				// length then stays 0.
				if (stream != null)
				{
					length = stream.Length;
				}
			}
			return length;
		}

		public static long Length(AFile file)
		{
			long length = 0;
			using (Stream stream = file.OpenFile(false))
			{
				if (stream != null)
				{
					length = stream.Length;
				}
			}
			return length;
		}
	}
}
