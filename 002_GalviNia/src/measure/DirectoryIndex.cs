/*
 * Keeps a stored set of file or directory entries, each with a name, a last-modified number and a
 * checksum, and reports whether a current entry differs from the stored one. DirectoryIndex builds
 * on FileStorageIndex and passes it a converter that writes each entry as one
 * "name;lastModified;checksum" row and reads such rows back. The storage file location comes from
 * the key object and device flag given to the constructor. FileKey orders and matches entries by
 * name alone, and recalc refreshes its checksum from the file or directory content.
 */
using System;
using GalviNia.logger;
using System.Collections.Concurrent;
using GalviNia.io;
using System;
using System.IO;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.bin;
using GalviNia.utility;
using System;
using System.Linq;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.utility;
using TorneLor.io;
using TorneLor.utility;
using TorneLor.util;

namespace GalviNia.measure
{
	using CompareUtility = TorneLor.utility.CompareUtility;
	using FileSystemUtil = TorneLor.util.FileSystemUtility;
	using DigestorMD5 = TorneLor.util.DigestorMD5;
	using StringUtility = GalviNia.utility.StringUtility;


	public class DirectoryIndex : FileStorageIndex<DirectoryIndex.FileKey>
	{
		public class FileKey : IComparable<FileKey>
		{
			internal string checksum;
			internal long lastModified;
			internal string name;

			public FileKey()
			{
			}

			public FileKey(string name) : this()
			{
				this.name = name;
			}

			public virtual AFile File
			{
				get
				{
					return new AFile(name);
				}
			}

			public virtual string Name
			{
				get
				{
					return name;
				}
				set
				{
					name = value;
				}
			}


			public virtual long LastModified
			{
				get
				{
					return lastModified;
				}
				set
				{
					lastModified = value;
				}
			}


			public virtual string Checksum
			{
				get
				{
					return checksum;
				}
				set
				{
					checksum = value;
				}
			}


			/// <summary>
			/// Only the name takes part, so two keys with equal names compare as 0 even when their
			/// times or checksums differ.
			/// </summary>
			virtual public int CompareTo(FileKey o)
			{
				return CompareUtility.compare(0, name, o.Name);
			}

			/// <summary>
			/// Pass true to hash a single file and false to hash a directory. Only checksum is
			/// refreshed here; lastModified keeps whatever value it had.
			/// </summary>
			virtual public void recalc(bool file)
			{
				AFile curFile = File;
				// Returns without changing checksum when the path is not an existing file or
				// directory, so the old value stays.
				if (file ? !System.IO.File.Exists(curFile.Path) : !FileSystemUtil.existDirectory(File.Path))
				{
					return;
				}

				if (file)
				{
					checksum = DigestorMD5.fileMD5(curFile.Path, null, true);
				}
				else
				{
		   		// The folder lookup is asynchronous, and .Result blocks the calling thread until
		   		// it completes.
		   		checksum = DigestorMD5.directoryMD5(PCLStorage.FileSystem.Current.GetFolderFromPathAsync(curFile.Path, System.Threading.CancellationToken.None).Result, true);
				}
			}

			public override string ToString()
			{
				return name;
			}
		}


		private class DirectoryConverter : IFileConverter<BinHeader, FileKey>
		{
			/// <summary>
			/// Returns null for blank text, for text that does not split into exactly three fields,
			/// or when building the key throws. For example, "a.txt;12345;abc" gives Name "a.txt",
			/// LastModified 12345 and Checksum "abc". "a.txt;x;abc" still gives a key, with
			/// LastModified 0, because parseLong does not throw.
			/// </summary>
			virtual public FileKey convert(string text, int row)
			{
				if (text == null || text.Trim().Length == 0)
				{
					return null;
				}

				string[] split = StringUtility.splitText(text, ';');
				if (split == null || split.Length != 3)
				{
					return null;
				}
				FileKey key = null;
				try
				{
					key = new FileKey();
					key.Name = split[0];
					key.LastModified = parseLong(split[1]);
					key.Checksum = split[2];
				}
				catch (Exception e)
				{
					key = null;
				}
	
				return key;
			}

			/// <summary>
			/// Writes the same three-field layout that convert reads, with the fields in the same
			/// order.
			/// </summary>
			virtual public string text(FileKey key)
			{
				AStringBuilder sb = new AStringBuilder();
				sb.Append(key.Name).Append(";");
				sb.Append(key.LastModified).Append(";");
				sb.Append(key.Checksum);
				return sb.ToString();
			}

			 /// <summary>
			 /// Null, empty or unparsable text yields 0. Parsing runs under the static MUTEX, which
			 /// every instance shares.
			 /// </summary>
			 internal virtual long parseLong(string text)
			{
				if (text == null || text.Length == 0)
				{
					return 0;
				}
				long ret = 0;
				lock (MUTEX)
				{
					try
					{
						ret = long.Parse(text);
					}
					catch (Exception e)
					{
						ret = 0;
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Together with key, this is passed unchanged to FileSystem.getDirectoryIndex to locate
		/// the storage file.
		/// </summary>
		private readonly bool device;
		private readonly object key;
		private static readonly object MUTEX = new object();

		/// <summary>
		/// The base index is always created with device id 0.
		/// </summary>
		public DirectoryIndex(object key, bool device, Logger logger, string name) : base(0, logger, name, new DirectoryConverter())
		{
			this.key = key;
			this.device = device;
		}

		/// <summary>
		/// True when the stored entry with the same name differs in time or checksum, or when none
		/// is found. The whole set is searched for the entry with the same name.
		/// </summary>
		public virtual bool hasFileChanges(FileKey current)
		{
				// This is a linear scan over the in-memory keys, matched through CompareTo, so
				// only the name decides which stored entry is found.
				FileKey first = Keys.FirstOrDefault(k => k != null && k.CompareTo(current) == 0);
	
				bool ret = true;
				if (first != null)
				{
					// The time comparison is passed as the first argument of the checksum
					// comparison, and only a final result of 0 counts as unchanged.
					ret = CompareUtility.compare(CompareUtility.compare(0, first.LastModified, current.LastModified), first.Checksum, current.Checksum) != 0;
				}
				return ret;
		}

		/// <summary>
		/// The deviceID argument is ignored, and the location depends only on key, device and name.
		/// </summary>
		public override AFile getFileIndex(int? deviceID, string name)
		{
			return FileSystem.getDirectoryIndex(key, device, name);
		}
	}
}
