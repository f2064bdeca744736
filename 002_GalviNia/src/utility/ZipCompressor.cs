/*
 * Compresses folders into zip archives on a background loop. queue adds a folder path to one
 * shared queue, refusing null and paths already waiting or in progress. run takes one item at a
 * time, writes every file found recursively in the folder into a zip named after the folder, and
 * can delete the folder once that succeeded. Folders that failed are collected for
 * listNotCompressed. The queue is guarded by the lock on typeof(ZipCompressor), the set of pending
 * paths by its own lock, and a path leaves that set only after run has finished with it.
 */
using PCLStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorneLor.util;
using TorneLor.utility;
using GalviNia.logger;
using GalviNia.utility;
using TorneLor.id;
using ICSharpCode.SharpZipLib.Zip;

namespace GalviNia.utility
{
    public class ZipCompressor :IMonitorable
    {

        private static readonly ZipCompressor SINGLETON = new ZipCompressor();
        /// <summary>
        /// Every source whose compression threw, appended on each failure, so the same folder can
        /// appear more than once.
        /// </summary>
        private static readonly IList<string> LIST_NOT_COMPRESSED = new List<string>();
        /// <summary>
        /// Last ZipItem index handed out; the first item gets 1.
        /// </summary>
        private static int LAST_ITEM_ID = 0;
        private readonly Logger LOGGER = new Logger(2, "ZipCompressor");
        private readonly Queue<ZipItem> QUEUE = new Queue<ZipItem>(1000);
        /// <summary>
        /// Sources currently queued or being compressed; queue rejects a source found here, and run
        /// removes it in its finally block.
        /// </summary>
        private readonly HashSet<string> QUEUED_FILES = new HashSet<string>();

        private ZipCompressor()
        {
            // While the static initializer builds SINGLETON the field is still null, so that one
            // construction passes and any later one throws.
            if (SINGLETON != null)
            {
                throw new InvalidOperationException("SINGLETON IS ALREADY DEFINED!");
            }
        }

        public bool Working
        {
            get { return true; }
        }

        public bool forcefullyKill()
        {
            return true;
        }

        /// <summary>
        /// Loops forever; each pass takes one item and uses a fresh logger instance.
        /// </summary>
        public void run()
        {
            bool exit = false;
            while (!exit)
            {
                Logger logger = LOGGER.newLoggerInstance();
                ZipItem taken = null;
                try
                {
                    lock (typeof(ZipCompressor))
                    {
                        // Uses the same lock as queue. On an empty queue Dequeue throws
                        // InvalidOperationException, which the outer catch logs before the next
                        // pass.
                        taken = QUEUE.Dequeue();
                    }
                    string source = taken.Source;
                    bool compressed = false;
                    logger.debug(string.Format("SERVING SOURCE [{0}] ..", new object[]{source}), new object[]{source});
                    if (taken.Source == null)
                    {
                        logger.error(string.Format("SOURCE {0} DOES NOT EXIST!", new object[]{taken.Source}), new object[]{taken.Source});
                    }
                    else
                    {
                        IFolder folder = FileSystem.Current.GetFolderFromPathAsync(taken.Source).Result;
                        if (folder != null)
                        {
                            // The destination is the folder name plus .zip in the directory
                            // returned by getDirParentDir; if a file already exists there, it is
                            // deleted first.
                            IFile zip = FileSystem.Current.GetFileFromPathAsync(TorneLor.util.FileSystemUtility.getDirParentDir(folder.Path) + folder.Name + ".zip").Result;
                            if (zip != null)
                            {
                                logger.error(string.Format("FOUND DESTINATION {0} ALREADY EXIST...TRYING DELETE!", new object[]{zip.Name}), new object[]{zip.Name});
                                logger.info(TorneLor.util.FileSystemUtility.deleteFile(zip.Path), "DELETE FILE", new object[0]);
                            }
                            // ReplaceExisting also covers an earlier file that the delete above
                            // did not remove.
                            zip = FileSystem.Current.GetFolderFromPathAsync(TorneLor.util.FileSystemUtility.getDirParentDir(folder.Path)).Result.CreateFileAsync(folder.Name + ".zip", CreationCollisionOption.ReplaceExisting).Result;
                            logger.debug(string.Format("DIRECTORY COMPRESSION INTO {0}", new object[]{zip.Name}), new object[]{zip.Name});
                            ZipOutputStream stream = null;
                            try
                            {
                                try
                                {
                                    stream = new ZipOutputStream(zip.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result);
                                    stream.SetComment(string.Format("COMPRESSED BYAUTOMA @ {0}", TorneLor.util.DateFormatter.toDateTime(DateTime.Now)));
                                    List<string> items = new List<string>();
                                    TorneLor.util.FileSystemUtility.listDirectoryRecursive(source, items);
                                    foreach (string filepath in items)
                                    {
                                        compress(FileSystem.Current.GetFileFromPathAsync(filepath).Result, stream);
                                    }
                                    // Set only after every file has been written; any exception
                                    // leaves it false and records the source.
                                    compressed = true;
                                }
                                catch (Exception e)
                                {
                                    compressed = false;
                                    logger.exception(e);
                                    logger.error("ERRORS COMPRESSING FILE DUE PREVIOUS ERROR", new object[0]);
                                    LIST_NOT_COMPRESSED.Add(source);
                                }
                            }
                            finally
                            {
                                if (stream != null)
                                {
                                    stream.Dispose();
                                }
                            }
                        }
                        // The source folder is deleted only after a successful compression, and
                        // only if the item asked for it.
                        if (compressed && taken.DeleteAfterCompress)
                        {
                            logger.debug(string.Format("DELETING FILE {0} AFTER COMPRESSION", new object[]{source}), new object[]{source});
                            logger.info(deleteDirectory(logger, source), "DELETE FILE ALREADY COMPRESSED", new object[0]);
                        }
                    }
                    continue;
                }
                catch (Exception e)
                {
                    logger.exception(e);
                    logger.error("EXCEPTION TAKING QUEUE MESSAGE FROM QUEUE DUE PREVIOUS ERRORS!", new object[0]);
                    continue;
                }
                finally
                {
                    // Runs after both success and failure, so the same source can be queued again.
                    if (taken != null)
                    {
                        if (taken.Source != null)
                        {
                            lock (QUEUED_FILES)
                            {
                                string filename = taken.Source;
                                QUEUED_FILES.Remove(filename);
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Entries are named by full path. Read errors are passed on to the caller, so a failed
        /// file fails the whole folder.
        /// </summary>
        private void compress(IFile file, ZipOutputStream output)
        {
            // The entry is opened first, then the file is copied into it in 10 KB chunks until
            // Read returns 0.
            ZipEntry entry = new ZipEntry(file.Path);
            output.PutNextEntry(entry);
            try
            {
                using (var inp = file.OpenAsync(PCLStorage.FileAccess.Read).Result)
                {
                    byte[] buffer = new byte[10 * 1024];//10KB
                    int n = 0;
                    while ((n = inp.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, n);
                    }
                    inp.Flush();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private bool deleteDirectory(Logger logger, string directory)
        {
            bool result = TorneLor.util.FileSystemUtility.deleteDirectory(directory);
            logger.debug(result, string.Format("DELETE SOURCE {0}", new object[]{directory}), new object[]{directory});
            return result;
        }

        private static int nextItemID()
        {
            lock (typeof(ZipCompressor))
            {
                // Called from ZipItem's constructor while queue already holds this lock; Monitor
                // locks are reentrant, so the call does not block.
                return LAST_ITEM_ID = LAST_ITEM_ID + 1;
            }
        }

        public static bool hasPendingMessages()
        {
            return SINGLETON.QUEUE.Count > 0;
        }

        public static bool flush()
        {
            bool result = true;
            // Empties the queue and always returns true.
            SINGLETON.QUEUE.Clear();
            return result;
        }

        /// <summary>
        /// Returns false for a null source or one already pending, and true once the item has been
        /// enqueued.
        /// </summary>
        public static bool queue(string source, bool deleteAfterCompress, bool algorith7zip)
        {
            lock (typeof(ZipCompressor))
            {
                if (source == null)
                {
                    return false;
                }
                lock (SINGLETON.QUEUED_FILES)
                {
                    string filename = source;
                    if (SINGLETON.QUEUED_FILES.Contains(filename))
                    {
                        return false;
                    }
                    SINGLETON.QUEUED_FILES.Add(filename);
                }
                bool result = false;
                Logger logger = SINGLETON.LOGGER.newLoggerInstance();
                ZipItem item = new ZipItem(source, deleteAfterCompress, algorith7zip);
                try
                {
                    SINGLETON.QUEUE.Enqueue(item);
                    result = true;
                }
                catch (Exception e)
                {
                    logger.exception(e);
                    logger.error("EXCEPTION PUSHING QUEUE MESSAGE INTO QUEUE DUE PREVIOUS ERRORS!", new object[0]);
                    result = false;
                }
                return result;
            }
        }

        public static IList<string> listNotCompressed()
        {
            // Returns a copy, so callers cannot change the shared list through it.
            List<string> result = new List<string>();
            result.AddRange(LIST_NOT_COMPRESSED);
            return result;
        }

        /// <summary>
        /// One queued request; Index comes from nextItemID, so items are numbered in queue order
        /// starting at 1.
        /// </summary>
        private class ZipItem
        {

            internal ZipItem(string source, bool deleteAfterCompress, bool algorith7zip)
            {
                Index = nextItemID();
                Source = source;
                Algorith7zip = algorith7zip;
                DeleteAfterCompress = deleteAfterCompress;
            }

            public virtual int Index { get; private set; }

            public virtual string Source { get; private set; }

            public virtual bool DeleteAfterCompress { get; private set; }

            public virtual bool Algorith7zip { get; private set; }

        }

    }
}
