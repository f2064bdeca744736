/*
 * Walks a directory tree depth-first and queues each matching file for compression.
 * processDirectory first calls processFiles on the current directory. processFiles filters names
 * through the include patterns, the optional exclude matcher and a .zip check, hands each
 * remaining file to ZipCompressor.queue, and ends with ZipCompressor.flush. After the
 * subdirectories are done, the files ZipCompressor lists as not compressed go to a FileWriter for
 * NOT-COMPRESSED.txt in the root input directory. execute starts the walk at the constructor's
 * input directory.
 */
using TorneLor.io;
using TorneLor.matcher;
using TorneLor.util;
using GalviNia.logger;
using PCLStorage;
using System.Collections.Generic;
using System.Threading;

namespace GalviNia.utility
{
	public class FileZipperOperation
	{
		private readonly bool deleteAfterCompression;
		private readonly string[] excludePatterns;
		private readonly string[] includePatterns;
		private readonly string inputDirectory;
		private readonly Logger logger;

		public FileZipperOperation(string inputDirectory, string[] includePatterns, string[] excludePatterns, bool deleteAfterCompression, Logger logger)
		{
			this.logger = logger;
			this.inputDirectory = inputDirectory;
			this.includePatterns = includePatterns;
			this.excludePatterns = excludePatterns;
			this.deleteAfterCompression = deleteAfterCompression;
		}

		public virtual void execute()
		{
			processDirectory(inputDirectory);
		}

		public virtual void processDirectory(string directory)
		{
			logger.debug(string.Format("PROCESSING DIRECTORY {0}", directory), directory);
			processFiles(directory);
			IList<string> listDirs = FileSystemUtility.listDirs(directory);
			// A leaf directory returns here, so the not-compressed check below runs only in
			// directories that have subdirectories.
			if (listDirs == null || listDirs.Count == 0)
			{
				logger.debug(string.Format("NO SUB DIRECTORIES FOUND IN INPUT DIR {0}", directory), directory);
				return;
			}
			int totalCount = listDirs.Count;
			int count = 0;
			logger.debug(string.Format("ANALYZING {0} SUB DIRECTORIES USING INPUT DIR {1}", listDirs.Count, directory), listDirs.Count, directory);
			foreach (string subDir in listDirs)
			{
				processDirectory(subDir);
				count ++;
				logger.info(string.Format("PROCESSED {0} OF {1} SUB DIRECTORIES", count, totalCount), count, totalCount);
			}
			// This check runs after each level's recursion, not just once at the top, and every
			// call targets the same file under the root inputDirectory rather than the current
			// directory.
			IList<string> notCompressed = ZipCompressor.listNotCompressed();
			if (notCompressed.Count == 0)
			{
				logger.debug("NO FILES UNCOMPRESSED");
				return;
			}
			string notCompressedFile = FileSystemUtility.getFilePath(inputDirectory, "NOT-COMPRESSED.txt");
			logger.error(string.Format("SOME FILES ARE UNCOMPRESSED DUE PREVIOUS ERRORS. LOGGED IN FILE {0}", notCompressedFile), notCompressedFile);
			(new FileWriter(notCompressedFile, (System.Collections.IList)notCompressed, false, false)).execute();
		}

		public virtual void processFiles(string directory)
		{
			// The matcher is rebuilt for each directory; it stays null when there are no exclude
			// patterns, which turns the exclude test off.
			ArrayStringMatcher excludeMatcher = null;
			if (excludePatterns != null && excludePatterns.Length != 0)
			{
				excludeMatcher = new ArrayStringMatcher(excludePatterns);
			}
			IList<string> fileList = FileSystemUtility.listCompleteDirFilenames(directory, includePatterns);
			if (fileList == null || fileList.Count == 0)
			{
				logger.debug(string.Format("NO FILES FOUND IN DIR {0}. SKIPPING", directory), directory);
				return;
			}
			logger.debug(string.Format("ZIPPING {0} FILES IN DIR {1}", fileList.Count, directory), fileList.Count, directory);
			IEnumerator<string> iterator = fileList.GetEnumerator();
			int totalCount = fileList.Count;
			int count = 0;
			while (iterator.MoveNext())
			{
				string file = iterator.Current;
				string filename = FileSystemUtility.getFilename(file);
				// Excludes match the bare filename, not the full path. Skipped files still advance
				// count, so the progress count can reach totalCount.
				if (excludeMatcher != null && excludeMatcher.match(filename, true))
				{
					logger.debug(string.Format("FOUND EXCLUDE FILE {0}. SKIPPING!", filename), filename);
					count++;
					continue;
				}
				// Lowercasing first means ".ZIP" and ".Zip" are skipped too.
				if (file.ToLower().EndsWith(".zip", System.StringComparison.Ordinal))
				{
					logger.debug(string.Format("FOUND ALREADY COMPRESSED FILE {0}. SKIPPING!", filename), filename);
					count++;
					continue;
				}
				logger.debug(string.Format("COMPRESSING FILE {0}", filename), filename);

				// Blocks on the async PCLStorage lookup with .Result to get the path ZipCompressor
				// expects; a failed lookup throws out of this method instead of reaching the queue
				// result.
				string localPath = FileSystem.Current.LocalStorage.GetFileAsync(file, CancellationToken.None).Result.Path;
				// A false return is only logged, and the loop goes on with the next file.
				if (!ZipCompressor.queue(localPath, deleteAfterCompression, false))
				{
					logger.error(string.Format("ERRORS COMPRIMING FILE {0}!!!", filename), filename);
				}
				count++;
				logger.debug(string.Format("PROCESSED {0} OF {1} TOTAL FILES", count, totalCount), count, totalCount);
			}
			// Flush runs once per directory after all its files are queued, and only when the
			// directory had files, because an empty list returns earlier.
			if (!ZipCompressor.flush())
			{
				logger.error("ERRORS FLUSHING FILES!!!");
			}
		}
	}

}
