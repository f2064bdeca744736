/*
 * Wraps a path string in a file object whose queries and operations are carried out by one shared
 * AFileSystem on top of PCLStorage. AFile keeps the normalized path and its prefix length, and
 * AFileSystem uses that prefix to tell absolute paths from relative ones. Relative paths are
 * looked up under the PCLStorage local storage folder. Lookups block on the task's Result.
 * Creation, rename, delete, open and lookup catch their failures and report them as false or null
 * instead of throwing. Existence and type checks query storage on every call, so nothing is cached
 * between calls.
 */
namespace TorneLor.io
{
	using PCLStorage;

	using System.Collections.Generic;
	using BitMaskUtility = TorneLor.utility.BitMaskUtility;

	public class AFile : System.IComparable<AFile>
	{

	  /// <summary>
	  /// One AFileSystem instance serves every AFile. separatorChar and separator are read from it
	  /// during static initialization, so they must stay declared after fs.
	  /// </summary>
	  private static readonly AFileSystem fs = new AFileSystem();
	  private static readonly char separatorChar = fs.Separator;
	  public static readonly string separator = "" + separatorChar;

		/// <summary>
		/// Normalized path text. The prefix length below counts the leading characters that make it
		/// absolute: 0 means relative, and other values follow AFileSystem.prefixLength.
		/// </summary>
		private string path;
		private int prefixLength;

		/// <summary>
		/// Takes the path and prefix length as given, without normalizing. It is used for paths
		/// this class already produced, such as parents and absolute paths.
		/// </summary>
		private AFile(string pathname, int prefixLength)
		{
			path = pathname;
			this.prefixLength = prefixLength;
		}

		/// <summary>
		/// Builds a child from a name returned by AFileSystem.list. The name is joined to the
		/// parent path without normalizing, and the parent's prefix length is kept, so a child of a
		/// relative folder stays relative.
		/// </summary>
		private AFile(string child, AFile parent)
		{
			path = fs.resolve(parent.path, child);
			prefixLength = parent.prefixLength;
		}

		public AFile(string pathname)
		{
			path = fs.normalize(pathname);
			prefixLength = fs.prefixLength(path);
		}

		/// <summary>
		/// A null child throws. An empty parent path puts the child under the separator, so a
		/// parent of "" and a child "x" give "/x" with prefix length 1. A null parent makes the
		/// child the whole path.
		/// </summary>
		public AFile(AFile parent, string child)
		{
			if (child == null)
			{
				throw new System.NullReferenceException();
			}
			if (parent != null)
			{
				if (parent.path.Equals(""))
				{
					path = fs.resolve(fs.DefaultParent, fs.normalize(child));
				}
				else
				{
					path = fs.resolve(parent.path, fs.normalize(child));
				}
			}
			else
			{
				path = fs.normalize(child);
			}
			prefixLength = fs.prefixLength(path);
		}

		/// <summary>
		/// Same rules as the AFile overload, except that the parent is normalized here because it
		/// arrives as raw text.
		/// </summary>
		public AFile(string parent, string child)
		{
			if (child == null)
			{
				throw new System.NullReferenceException();
			}
			if (parent != null)
			{
				if (parent.Equals(""))
				{
					path = fs.resolve(fs.DefaultParent, fs.normalize(child));
				}
				else
				{
					path = fs.resolve(fs.normalize(parent), fs.normalize(child));
				}
			}
			else
			{
				path = fs.normalize(child);
			}
			prefixLength = fs.prefixLength(path);
		}

		internal int PrefixLength
		{
			get
			{
				return prefixLength;
			}
		}

		public string Path
		{
			get
			{
				return path;
			}
		}

		public string Name
		{
			get
			{
				// With no separator, LastIndexOf gives -1, so the whole path is the name; for
				// "/a/b" the name is "b".
				int index = this.path.LastIndexOf(separatorChar);
				return this.path.Substring(index + 1);
			}
		}

		public string AbsolutePath
		{
			get
			{
				// Absolute paths come back unchanged; relative ones are joined under the local
				// storage folder path.
				return fs.resolve(this);
			}
		}

		public AFile getAbsoluteFile()
		{
			string absPath = AbsolutePath;
			// The prefix is recomputed because a relative path becomes absolute here.
			return new AFile(absPath, fs.prefixLength(absPath));
		}

		public bool exists()
		{
			// A path that is neither a file nor a folder, or whose lookup fails, has no flags set,
			// so all three checks return false.
			return ((fs.getBooleanAttributes(this)) & AFileSystem.BA_EXISTS) != 0;
		}

		public bool isDirectory()
		{
			return ((fs.getBooleanAttributes(this)) & AFileSystem.BA_DIRECTORY) != 0;
		}

		public bool isFile()
		{
			return ((fs.getBooleanAttributes(this)) & AFileSystem.BA_REGULAR) != 0;
		}

		public string getParent()
		{
			// Traces with prefix 1: "/a/b" gives "/a". In "/a" the only separator lies inside the
			// prefix, so the prefix "/" is returned. "/" is no longer than its prefix and gives
			// null. A relative single name such as "a" has no separator and also gives null.
			int index = path.LastIndexOf(separatorChar);
			if (index < prefixLength)
			{
				if ((prefixLength > 0) && (path.Length > prefixLength))
				{
					return path.Substring(0, prefixLength);
				}
				return null;
			}
			return path.Substring(0, index);
		}

		public AFile getParentFile()
		{
			string p = this.getParent();
			if (p == null)
			{
				return null;
			}
			// The parent starts with the same prefix, so this file's prefix length carries over.
			return new AFile(p, prefixLength);
		}

		public bool mkdir()
		{
			// Creates only the last level: the parent folder must already exist, and an existing
			// entry makes the call fail.
			return fs.createDirectory(this);
		}

		public bool mkdirs()
		{
			// Returns false when the path already exists, even when it is a directory, so false
			// does not mean the folder is missing.
			if (exists())
			{
				return false;
			}
			if (mkdir())
			{
				return true;
			}

			AFile canonFile = null;
			try
			{
				canonFile = this;
			}
			catch (System.Exception)
			{
				return false;
			}

			// Take "/a/b/c" with only "/a" present. mkdir on c fails, "/a/b".mkdirs creates b,
			// then c is created. A parent that already exists makes its mkdirs return false, which
			// is why exists() is also checked. A missing parent means failure.
			AFile parent = canonFile.getParentFile();
			return (parent != null) && ((parent.mkdirs() || parent.exists()) && canonFile.mkdir());
		}

		public bool renameTo(AFile dest)
		{
			return fs.rename(this, dest);
		}

		public bool createNewFile()
		{
		  return fs.createFile(this);
		}

		public bool delete()
		{
			return fs.delete(this);
		}

		public AFile[] listFiles()
		{
			// fs.list returns null unless this is an existing directory; file names come before
			// folder names.
			string[] fileArray = fs.list(this);
			if (fileArray == null)
			{
				return null;
			}
			int count = fileArray.Length;
			AFile[] retorno = new AFile[count];

			for (int i = 0;i < count;i++)
			{
				retorno[i] = new AFile(fileArray[i], this);
			}
			return retorno;
		}

		public AFile[] listFiles(AFilenameFilter filter)
		{
			string[] files = fs.list(this);
			if (files == null)
			{
				return null;
			}
			List<AFile> fileList = new List<AFile>();
			for (int i = 0; i < files.Length; i++)
			{
			  // The name filter receives the parent and the bare name, so no AFile is built for
			  // rejected entries. A null filter keeps every entry.
			  if ((filter == null) || filter.accept(this, files[i]))
			  {
				fileList.Add(new AFile(files[i], this));
			  }
			}
			return fileList.ToArray();
		}

		public AFile[] listFiles(AFileFilter filter)
		{
			string[] files = fs.list(this);
			if (files == null)
			{
				return null;
			}
			List<AFile> fileList = new List<AFile>();
			for (int i = 0; i < files.Length; i++)
			{
				// The file filter needs the child object, so one is built for each entry before
				// testing.
				AFile childFile = new AFile(files[i], this);
				if ((filter == null) || filter.accept(childFile))
				{
					fileList.Add(childFile);
				}
			}
			return fileList.ToArray();
		}

		public int CompareTo(AFile other)
		{
			// Ordering and Equals both use string.CompareTo on the paths, which compares by the
			// current culture rather than ordinally.
			return fs.compare(this, other);
		}

		/// <summary>
		/// Compared by path text, case-sensitive; GetHashCode is derived from the path text.
		/// </summary>
		public override bool Equals(object obj)
		{
			return ((obj != null) && (obj is AFile) && this.CompareTo((AFile) obj) == 0);
		}

		public override int GetHashCode()
		{
			return this.path.GetHashCode();
		}

		public override string ToString()
		{
			return this.Path;
		}

		public System.IO.Stream OpenFile(bool write)
		{
			// A missing file is created before opening, even for reading; null comes back when
			// opening or creating fails.
			return fs.open(this, write, false);
		}

		public System.IO.Stream OpenFile(bool write, bool append)
		{
			return fs.open(this, write, append);
		}

		public IFile GetFile()
		{
			// Null when no file exists at the path or the lookup fails.
			return fs.getFile(this);
		}
	}

	/// <summary>
	/// Path text rules and the PCLStorage calls that AFile relies on.
	/// </summary>
	internal class AFileSystem
	{
		/// <summary>
		/// Attribute bits combined by getBooleanAttributes and tested by AFile.exists, isDirectory
		/// and isFile.
		/// </summary>
		public const int BA_EXISTS = 0x01;
		public const int BA_REGULAR = 0x02;
		public const int BA_DIRECTORY = 0x04;
		public const int BA_HIDDEN = 0x08;

		private readonly char slash = PCLStorage.PortablePath.DirectorySeparatorChar;

		public virtual string DefaultParent
		{
			get
			{
				return "" + slash;
			}
		}

		public virtual char Separator
		{
			get
			{
				return slash;
			}
		}

		private bool isLetter(char c)
		{
			return ((c >= 'a') && (c <= 'z')) || ((c >= 'A') && (c <= 'Z'));
		}

		/// <summary>
		/// Rebuilds pathname from off onward, dropping trailing separators and collapsing runs of
		/// separators; the first off characters are copied unchanged. Example: "a//b/" with off 1
		/// and len 5. n drops to 4 and "a" is copied. Then '/' is kept, the second '/' skipped and
		/// 'b' kept, giving "a/b".
		/// </summary>
		private string normalize(string pathname, int len, int off)
		{
			char sep = this.slash;

			if (len == 0)
			{
				return pathname;
			}
			int n = len;
			for (; n > 0 && (pathname[n - 1] == sep); n--)
			{
			}
			if (n == 0)
			{
				// A path made only of separators becomes "/".
				return "/";
			}

			TorneLor.utility.AStringBuilder sb = new TorneLor.utility.AStringBuilder(pathname.Length);
			if (off > 0)
			{
					sb.Append(pathname.Substring(0, off));
			}
			char prevChar = (char) 0;
			for (int i = off; i < n; i++)
			{
				char c = pathname[i];
				if ((prevChar == sep) && (c == sep))
				{
					continue;
				}
				sb.Append(c);
				prevChar = c;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns the input unchanged when it has no doubled separator and no trailing one; an
		/// empty string stays empty. Otherwise it hands off to the rebuilding overload at the first
		/// doubled pair, or at the trailing separator. For example, "a/b/" resumes at off 3 and
		/// becomes "a/b".
		/// </summary>
		public string normalize(string pathname)
		{
			char sep = this.slash;
			int n = pathname.Length;
			char prevChar = (char) 0;
			for (int i = 0; i < n; i++)
			{
				char c = pathname[i];
				if ((prevChar == sep) && (c == sep))
				{
					return normalize(pathname, n, i - 1);
				}
				prevChar = c;
			}
			if (prevChar == sep)
			{
				return normalize(pathname, n, n - 1);
			}
			return pathname;
		}

		/// <summary>
		/// Counts the characters that make a path absolute; AFile and isAbsolute treat 0 as
		/// relative.
		/// </summary>
		public virtual int prefixLength(string path)
		{
			char sep = this.slash;
			int len = path.Length;
			if (len == 0)
			{
				return 0;
			}
			char c0 = path[0];
			char c1 = (len > 1) ? path[1] : (char) 0;
			if (c0 == sep)
			{
				if (c1 == sep)
				{
					return 2; // Absolute UNC pathname "//foo"
				}
				return 1; // Drive-relative "/foo"
			}
			if (isLetter(c0) && (c1 == ':'))
			{
				if ((len > 2) && (path[2] == sep))
				{
					return 3; // Absolute local pathname "z:\\foo"
				}
				return 2; // Directory-relative "z:foo"
			}
			return 0; // Completely relative
		}

		/// <summary>
		/// Joins parent and child with exactly one separator: a trailing separator on the parent is
		/// dropped, and one or two leading separators on the child are skipped. Example: "/a/" and
		/// "b" make index 2, and a 4-char array receives "/a", '/', "b", giving "/a/b". "/a" and
		/// "/b" also give "/a/b". An empty parent returns the child, and an empty child returns the
		/// parent.
		/// </summary>
		public virtual string resolve(string parent, string child)
		{
			int lenParent = parent.Length;
			if (lenParent == 0)
			{
				return child;
			}

			int lenChild = child.Length;
			if (lenChild == 0)
			{
				return parent;
			}

			string pathname = child;
			int prefixLength = 0;
			int index = lenParent;
			if (lenChild > 1 && pathname[0] == slash)
			{
				if (pathname[1] == slash)
				{
					prefixLength = 2;
				}
				else
				{
					prefixLength = 1;
				}

				// A child that is only one or two separators returns the parent, trimmed of a
				// trailing separator.
				if (lenChild == prefixLength)
				{
					if (parent[lenParent - 1] == slash)
					{
						return parent.Substring(0, lenParent - 1);
					}
					return parent;
				}
			}

			if (parent[lenParent - 1] == slash)
			{
				index--;
			}

			int pathLen = index + lenChild - prefixLength;
			char[] path = null;
			// If the child still starts with a separator after the skipped prefix, that separator
			// joins the two parts and none is added.
			if (child[prefixLength] == this.slash)
			{
				path = new char[pathLen];
				parent.CopyTo(0, path, 0, index);
				child.CopyTo(prefixLength, path, index, lenChild - prefixLength);
			}
			else
			{
				path = new char[pathLen+1];
				parent.CopyTo(0, path, 0, index);
				path[index] = this.slash;
				child.CopyTo(prefixLength, path, index + 1, lenChild - prefixLength);
			}

			return new string(path);
		}

		/* -- Path operations -- */

		internal bool isAbsolute(AFile f)
		{
			return (f.PrefixLength != 0);
		}

		internal string resolve(AFile f)
		{
			if (isAbsolute(f))
			{
				return f.Path;
			}
			// A relative path is placed under the local storage folder's path.
			return resolve(RootFolder.Path, f.Path);
		}

		internal IFolder RootFolder
		{
			get
			{
				return FileSystem.Current.LocalStorage;
			}
		}

		// -- Attribute accessors --


		internal int getBooleanAttributes(AFile aFile)
		{
			int rv = 0;

			// The file lookup runs first, then the folder lookup. The result is 0 when neither is
			// found or both lookups throw.
			if (getFile(aFile, false) != null)
			{
				rv = BitMaskUtility.setBitSet(BA_EXISTS, rv, true);
				rv = BitMaskUtility.setBitSet(BA_REGULAR, rv, true);
			}
			else if (getDir(aFile, false) != null)
			{
				rv = BitMaskUtility.setBitSet(BA_EXISTS, rv, true);
				rv = BitMaskUtility.setBitSet(BA_DIRECTORY, rv, true);
			}
			return rv;
		}



		/// <summary>
		/// Paths with prefix 0 are looked up under local storage, and the others by full path. Any
		/// exception becomes null.
		/// </summary>
		private IFile getFile(AFile file, bool logException)
		{
			IFile aFile = null;
			try
			{
				if (file.PrefixLength == 0)
				{
					aFile = RootFolder.GetFileAsync(file.Path).Result;

				}
				else
				{
					aFile = FileSystem.Current.GetFileFromPathAsync(file.Path).Result;
				}

			}
			catch (System.Exception)
			{
			}
			return aFile;
		}

		internal IFile getFile(AFile file)
		{
			return getFile(file, true);
		}

		/// <summary>
		/// A null file stands for the local storage root. This is how a single-segment relative
		/// path, whose getParentFile is null, finds its parent folder.
		/// </summary>
		private IFolder getDir(AFile file, bool logException)
		{
			IFolder aFolder = null;
			try
			{
				if (file != null)
				{
					if (file.PrefixLength == 0)
					{
						aFolder = RootFolder.GetFolderAsync(file.Path).Result;
					}
					else
					{
						aFolder = PCLStorage.FileSystem.Current.GetFolderFromPathAsync(file.Path).Result;
					}
				}
				else
				{
					aFolder = RootFolder;
				}
			}
			catch (System.Exception)
			{
			}
			return aFolder;
		}

		internal IFolder getDir(AFile file)
		{
			return getDir(file, true);
		}

		// -- File operations --

		internal bool createFile(AFile aFile)
		{
			return (createFileInt(aFile) != null);
		}

		private IFile createFileInt(AFile aFile)
		{
			IFile archive = null;
			try
			{
				// The parent folder must exist. FailIfExists makes an existing file a failure, so
				// createNewFile returns false for it.
				IFolder folder = getDir(aFile.getParentFile());
				if (folder != null)
				{
					archive = TorneLor.utility.MonitorUtility.doSync(folder.CreateFileAsync(aFile.Name.ToString(), CreationCollisionOption.FailIfExists));
				}
			}
			catch (System.Exception)
			{
			}
			return archive;
		}

		internal bool createDirectory(AFile aFile)
		{
			bool returned = false;
			try
			{
				AFile folderParentFile = aFile.getParentFile();
				IFolder folder = getDir(folderParentFile, false);
				if (folder != null)
				{
					// As with files, the parent must exist and an existing folder of that name
					// makes the result false.
					returned = (TorneLor.utility.MonitorUtility.doSync(folder.CreateFolderAsync(aFile.Name.ToString(), CreationCollisionOption.FailIfExists)) != null);
				}
			}
			catch (System.Exception)
			{
			}
			return returned;
		}

		internal bool rename(AFile source, AFile dest)
		{
			bool returned = false;
			try
			{
				// Only files are renamed or moved, so a folder source gives false. With the same
				// parent, the file is renamed in place and a name clash fails. With different
				// parents, it is moved into the destination parent's folder, replacing an existing
				// file there. A missing destination folder gives a null from getDir, and the
				// exception on .Path ends as false.
				IFile sourceFile = getFile(source);
				if (sourceFile != null)
				{
					AFile parentSource = source.getParentFile();
					AFile parentDest = dest.getParentFile();

					if ((parentSource != null) && (parentDest != null) && parentSource.Equals(parentDest))
					{
						returned = TorneLor.utility.MonitorUtility.doSync(sourceFile.RenameAsync(dest.Name.ToString(), NameCollisionOption.FailIfExists));
					}
					else
					{
						string directoryDest = getDir(parentDest).Path;
						directoryDest = PortablePath.Combine(directoryDest, dest.Name.ToString());
						returned = TorneLor.utility.MonitorUtility.doSync(sourceFile.MoveAsync(directoryDest, NameCollisionOption.ReplaceExisting));
					}
				}
			}
			catch (System.Exception)
			{
			}
			return returned;
		}

		internal bool delete(AFile aFile)
		{
			bool returned = false;
			int att = getBooleanAttributes(aFile);
			// Folders and files use different PCLStorage delete calls, so the type is checked
			// first. An entry that is neither falls to the file branch and returns false.
			if (BitMaskUtility.areBitsSet(BA_DIRECTORY, att))
			{
				IFolder folder = getDir(aFile);
				try
				{
					if (folder != null)
					{
						returned = TorneLor.utility.MonitorUtility.doSync(folder.DeleteAsync());
					}
				}
				catch (System.Exception)
				{
				}
			}
			else
			{
				IFile archive = getFile(aFile);
				try
				{
					if (archive != null)
					{
						returned = TorneLor.utility.MonitorUtility.doSync(archive.DeleteAsync());
					}
				}
				catch (System.Exception)
				{
				}
			}
			return returned;
		}

		internal string[] list(AFile aFile)
		{
			int att = getBooleanAttributes(aFile);
			// Both the exists and the directory bits must be set; any other entry gives null.
			if (BitMaskUtility.areBitsSet(BA_EXISTS | BA_DIRECTORY, att))
			{
				List<string> files = new List<string>();
				IFolder folder = getDir(aFile);

				IList<IFile> innerFiles = TorneLor.utility.MonitorUtility.doSync<IList<IFile>>(folder.GetFilesAsync());
				if (innerFiles != null && innerFiles.Count > 0)
				{
					foreach (IFile innerFile in innerFiles)
					{
						files.Add(innerFile.Name.ToString());
					}
				}

				IList<IFolder> innerFolders = TorneLor.utility.MonitorUtility.doSync<IList<IFolder>>(folder.GetFoldersAsync());
				if (innerFolders != null && innerFolders.Count > 0)
				{
					foreach (IFolder innerFolder in innerFolders)
					{
						files.Add(innerFolder.Name.ToString());
					}
				}
				return files.ToArray();
			}
			return null;
		}

		internal int compare(AFile f1, AFile f2)
		{
			// String.CompareTo on the raw path text; no normalization or resolution is applied
			// first.
			return f1.Path.CompareTo(f2.Path);
		}

		internal System.IO.Stream open(AFile aFile, bool write, bool append)
		{
			System.IO.Stream st = null;
			try
			{
				// A missing file is created first whatever the mode. If creation also fails, the
				// null file makes the open call throw, and the catch turns that into a null
				// result.
				IFile file = getFile(aFile, false);
				if (file == null)
				{
					file = createFileInt(aFile);
				}

				// Write mode opens ReadAndWrite, so the same stream can also be read; otherwise
				// the file opens Read only.
				st = TorneLor.utility.MonitorUtility.doSync(file.OpenAsync(write ? PCLStorage.FileAccess.ReadAndWrite : PCLStorage.FileAccess.Read));

				if ((st != null) && write && append)
				{
					// Append keeps the existing content and positions the stream at its end.
					st.Seek(st.Length, System.IO.SeekOrigin.Begin);
				}
				else if ((st != null) && write)
				{
					// Writing without append replaces the content, so no tail of a longer old file
					// remains.
					st.SetLength(0);
				}
			}
			catch (System.Exception)
			{
			}
			return st;
		}

	}
}
