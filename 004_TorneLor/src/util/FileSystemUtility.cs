/*
 * Wraps the asynchronous PCLStorage file system in blocking static helpers for deleting, creating,
 * listing and measuring files and folders, plus plain string helpers for paths. Each call waits on
 * its task with Result or Wait, so a method returns only after the storage operation has finished.
 * deleteAll is the recursive core: it lists files with listCompleteDirFilenames and folders with
 * listDirs, deletes each entry not excluded through deleteFile or a recursive call, and removes
 * the folder itself with deleteDirectory only when everything inside went. Directory paths get a
 * trailing "/" from completeDirectoryName before lookups.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Threading;
using PCLStorage;
using System.Linq;
using TorneLor.matcher;
using IO = System.IO;

namespace TorneLor.util
{
	public class FileSystemUtility
	{
		/// <summary>
		/// Appended to directory paths and placed between segments in makeDir; createDirectories
		/// uses PortablePath.DirectorySeparatorChar instead.
		/// </summary>
		private static readonly string FILE_SEPARATOR = "/";

		
		/// <summary>
		/// Delete file
		/// </summary>
		/// <param name="absolutePath">file absolute path</param>
		/// <returns>true if file was deleted successfully</returns>

		public static bool deleteFile(string absolutePath)
		{
			// A null or empty path counts as nothing to delete and reports success.
			if (absolutePath == null || absolutePath.Length == 0)
			{
				return true;
			}
			try
			{
				// Result blocks until the lookup finishes; a missing file or any other failure
				// surfaces as an exception and becomes false below.
				IFile file = FileSystem.Current.GetFileFromPathAsync(absolutePath).Result;
				// The delete task is waited on, so true means the delete finished.
				file.DeleteAsync().Wait();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true for an empty path or a finished delete; false when looking up the
		/// folder or deleting it throws.
		/// </summary>
		public static bool deleteDirectory(string path)
		{
			if (path == null || path.Length == 0)
			{
				return true;
			}

			path = completeDirectoryName(path);

			try
			{
				IFolder folder = FileSystem.Current.GetFolderFromPathAsync(path).Result;
				// A lookup that returns null is treated as already gone, so the method still
				// reports true.
				if (folder != null)
					folder.DeleteAsync().Wait();
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}

		public static bool deleteAll(string path, params string[] excludePatterns)
		{
			if (path == null || path.Length == 0)
			{
				return true;
			}

			path = completeDirectoryName(path);

			ExistenceCheckResult result = FileSystem.Current.LocalStorage.CheckExistsAsync(path).Result;

			// A path that LocalStorage reports as NotFound needs no work, so the call succeeds at
			// once.
			if (result == PCLStorage.ExistenceCheckResult.NotFound)
			{
				// no file exist
				return true;
			}

			// Set when any file or folder matches an exclude pattern; the folder holding it must
			// then survive, so the final deleteDirectory is skipped.
			bool hasExcludedFiles = false;
			ArrayStringMatcher matcher = new ArrayStringMatcher(excludePatterns);


			// Despite its name this is a success flag: it starts true and turns false once any
			// deletion fails.
			bool countErrors = true;

			// delte files first
			IList<string> files = listCompleteDirFilenames(path);
			if (files != null && files.Count > 0)
			{
				foreach (string f in files)
				{
					if (matcher.match(f, true))
					{
						hasExcludedFiles = true;
					} else
					{
						// deleteFile is called before the &&, so every remaining file is still
						// attempted after an earlier failure.
						countErrors = deleteFile(f) && countErrors;
					}
				}
			}


			// next delte directories
			IList<string> dirs = listDirs(path);
			if (dirs == null)
			{
				// listDirs returns null when the folder listing throws, which counts as a failure
				// and keeps this folder.
				countErrors = false;
			}
			if (dirs != null && dirs.Count > 0)
			{
				foreach (string dir in dirs)
				{
					if (matcher.match(dir, true))
					{
						hasExcludedFiles = true;
					} else
					{
						// Recursion applies the same exclude patterns inside the subfolder, and
						// its result is folded in the same way as a file deletion.
						countErrors = deleteAll(dir, excludePatterns) && countErrors;
					}
				}
			}

			if (!hasExcludedFiles && countErrors)
			{
				// The folder itself is removed only when nothing was excluded and every inner
				// deletion succeeded; that removal's result becomes the return value.
				countErrors = deleteDirectory(path);
			}
			return countErrors;
			
		}

		/// <summary>
		/// Check if directory exists
		/// </summary>
		/// <param name="path"> directory path</param>
		/// <returns></returns>
		public static bool existDirectory(string path)
		{
			if (path == null || path.Length == 0)
			{
				return false;
			}

			// Appends "/" before the lookup, the same normalisation completeDirectoryName does.
			if (!path.EndsWith(FILE_SEPARATOR, StringComparison.Ordinal))
			{
				path = path + FILE_SEPARATOR;
			}

			try
			{
				IFolder folder = FileSystem.Current.GetFolderFromPathAsync(path).Result;
				return folder != null;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static string completeDirectoryName(string dir)
		{

			// Null and empty input are returned unchanged; otherwise "/" is appended once, so
			// "a/b" and "a/b/" both give "a/b/".
			if (dir == null || dir.Length == 0)
			{
				return dir;
			}

			if (!dir.EndsWith(FILE_SEPARATOR, StringComparison.Ordinal))
			{
				dir += FILE_SEPARATOR;
			}

			return dir;
		}

		public static void createDirectories(string directory)
		{

			string[] o1 = null;

			try
			{
				// IgnorePatternWhitespace drops the unescaped space from the pattern, so it splits
				// on a backslash or a forward slash: "a/b/c" gives "a", "b", "c". A null directory
				// makes Split throw ArgumentNullException, which the ArgumentException catch also
				// takes, leaving o1 null.
				o1 = Regex.Split(directory, "\\\\|/ ", RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
			}
			catch (System.ArgumentException e)
			{
			}

			if (o1 == null)
			{
				return;
			}

			// The first segment is taken as an existing root; only the later segments are created.
			string currentRoot = o1[0] + PortablePath.DirectorySeparatorChar;

			for (int n = 1; n < o1.Length; n++)
			{
				string name = o1[n];

				// Each step opens the current folder, creates the next segment or opens it if
				// present, and continues from the returned folder's path, so "a/b/c" creates b
				// under a and then c under a/b.
				currentRoot = FileSystem.Current.GetFolderFromPathAsync(currentRoot).Result.CreateFolderAsync(name, CreationCollisionOption.OpenIfExists).Result.Path;
				currentRoot += PortablePath.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// Make directory if not exists 
		/// </summary>
		/// <param name="root">path</param>
		/// <param name="paths">sub directory names</param>
		/// <returns>
		/// directory path</returns>
		public static string makeDir(string root, params string[] paths)
		{
			if (root == null || root.Length == 0)
			{
				return root;
			}


			String result = completeDirectoryName(root);
			// The root is created from the raw argument, while sub-paths are appended to its
			// trailing-separator form.
			createDirectories(root);


			if (paths == null || paths.Length == 0)
			{
				return result;
			}
			for (int i = 0; i < paths.Length; i++)
			{
				string path = paths[i];
				// Each sub-path is created under the path built so far: root "/data" with paths
				// "x", "y" creates /data/x, then /data/x/y, and returns "/data/x/y/".
				createDirectories(result + path);
				result = result + path + FILE_SEPARATOR;
			}

			result = completeDirectoryName(result);
			return result;
		}
	
		/// <summary>
		/// List complete directory filenames
		/// </summary>
		/// <param name="path"></param>
		/// <param name="patterns"></param>
		/// <returns></returns>
		public static IList<string> listCompleteDirFilenames(string path, params string[] patterns)
		{
			IList<string> result = new List<string>();
			// No patterns means every file, through the single pattern "*".
			if (patterns == null || patterns.Length == 0)
			{
				patterns = new string[]{"*"};
			}
			foreach (var p in patterns)
			{
				StringMatcher matcher = new StringMatcher(p);
				// The folder is fetched again for each pattern, and a file whose name matches
				// several patterns is added once per pattern; lookup exceptions are not caught
				// here.
				IFolder folder = FileSystem.Current.GetFolderFromPathAsync(path, CancellationToken.None).Result;
				if (folder != null)
				{
					// Patterns are matched against the bare file name while the full path is
					// collected.
					var files = folder.GetFilesAsync(CancellationToken.None).Result.Where(file => matcher.match(file.Name, true));
					// Add only matching files
					foreach (IFile file in files)
					{
						result.Add(file.Path);
					}
				}
			}
			return result;
		}

		///
		/// <summary>
		/// Returns path sub directories partial paths
		/// </summary>
		/// <param name="path"></param>
		/// <returns> partial path list</returns>

		public static List<string> listDirs(string path)
		{
			List<string> list = new List<string>();
			// The folder is resolved through LocalStorage.GetFolderAsync with the given path,
			// unlike deleteDirectory, which uses FileSystem.Current.GetFolderFromPathAsync.
			IFolder folder = FileSystem.Current.LocalStorage;
			try
			{
				IList<IFolder> folders = folder.GetFolderAsync(path, CancellationToken.None).Result.GetFoldersAsync(CancellationToken.None).Result;
				list.AddRange((from IFolder folderl in folders select folderl.Path).ToList());
				return list;
			}
			catch (Exception e)
			{
				// Null, not an empty list, signals that the folder could not be read; deleteAll
				// relies on that difference.
				return null;
			}
		}

		/// <summary>
		/// Returns path folder list files and folders
		/// </summary>
		/// <param name="path"></param>
		/// <param name="outputPaths"></param>
		public static void listDirectoryRecursive(string path, List<string> outputPaths)
		{
			// Any failure at one level ends that level silently; paths gathered before it stay in
			// outputPaths.
			try
			{
				IFolder folder = FileSystem.Current.LocalStorage.GetFolderAsync(path, CancellationToken.None).Result;
				// first add files
				IList<IFile> files = folder.GetFilesAsync(CancellationToken.None).Result;
				// A folder's own files are added before descending, so they precede those of its
				// subfolders; folder paths themselves are never added.
				outputPaths.AddRange((from IFile file in files select file.Path).ToList());
				IList<IFolder> folders = folder.GetFoldersAsync(CancellationToken.None).Result;
				// now add each file in each folder
				foreach (IFolder folderl in folders)
				{
					listDirectoryRecursive(folderl.Path, outputPaths);
				}
			}
			catch (Exception e)
			{
			}
		}

		public static string getFilePath(string path, string filename)
		{
			// Either part missing gives null; otherwise "dir" and "f.txt" give "dir/f.txt".
			if (path == null || path.Length == 0 || filename == null || filename.Length == 0)
			{
				return null;
			}
			path = completeDirectoryName(path);

			return path + filename;
		}

		public static string getDirParentDir(string path)
		{
			if (path == null || path.Length == 0)
			{
				return path;
			}
			// Path.GetDirectoryName drops the last segment, so "a/b/c.txt" gives the a/b folder
			// part.
			return IO.Path.GetDirectoryName(path);
		}

		/// <summary>
		/// Get filename path
		/// </summary>
		/// <param name="filepath"></param>
		/// <returns></returns>
		public static string getFilename(string filepath)
		{
			if (filepath == null || filepath.Length == 0)
			{
				return null;
			}
			// Path.GetFileName returns the part after the last separator, so a path ending in a
			// separator yields an empty string.
			return IO.Path.GetFileName(filepath);
		}

		public static long FileLength(IFile file)
		{
			// The length is found by copying the whole file into memory and counting the bytes, so
			// memory use grows with file size.
			using (IO.Stream stream = file.OpenAsync(FileAccess.Read).Result) {
				using (IO.MemoryStream ms = new IO.MemoryStream()) {
					stream.CopyTo(ms);
					return ms.Length;
				}
			}
		}

		public static long FileLength(TorneLor.io.AFile file)
		{
			// Same byte-counting approach for AFile, on the stream returned by OpenFile.
			using (IO.Stream stream = file.OpenFile(false)) {
				using (IO.MemoryStream ms = new IO.MemoryStream()) {
					stream.CopyTo(ms);
					return ms.Length;
				}
			}
		}
	}
}
