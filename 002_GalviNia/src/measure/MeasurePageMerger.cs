/*
 * Merges runs of consecutive page files of a measure into one file. MeasurePageMerger receives
 * page files one at a time through pushPage. It adds each page that continues the previous one
 * under the same measure key to the open MeasurePageChunk, and sets aside chunks that gained at
 * least one child. merge then asks every chunk to write its children's text through its parent's
 * file, rename that file to cover the whole run and delete the children. One text buffer is shared
 * by all chunks during a merge, and clear releases the pages and chunks.
 */
using System;
using System.Collections.Generic;
using TorneLor.io;
using TorneLor.util;
using TorneLor.utility;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.id;

namespace GalviNia.measure
{



    /// <summary>
    /// A parent page plus the pages that follow it without a break; the chunk can be merged only
    /// once it holds at least one child.
    /// </summary>
    public class MeasurePageChunk
    {
        /// <summary>
        /// Children are kept in push order, and isNextPage checks only the last one, so this order
        /// is the order of the run.
        /// </summary>
        private readonly IList<PageFileKey> children = new List<PageFileKey>();
        private PageFileKey parentPage;

        public virtual bool Mergeble
        {
            get
            {
                // almost one children page 
                return parentPage != null && children.Count > 0;
            }
        }

        public virtual PageFileKey ParentPage
        {
            get
            {
                return parentPage;
            }
            set
            {
                parentPage = value;
            }
        }

        public virtual IList<PageFileKey> Children
        {
            get
            {
                return children;
            }
        }

        public virtual void pushPage(PageFileKey page)
        {
            children.Add(page);
        }

        /// <summary>
        /// The caller owns temporary; it is emptied on entry, so one buffer can serve one chunk
        /// after another. The method returns false when there is no parent or no children.
        /// </summary>
        public virtual bool merge(Logger logger, AStringBuilder temporary)
        {
            if (temporary.Length > 0)
            {
                temporary.Remove(0, temporary.Length);
            }

            if (parentPage == null || children.Count == 0)
            {
                return false;
            }

            BinMeasureKey parentKey = parentPage.MeasureKey;
            AFile parentFile = parentPage.Source;
            FileIO parentIO = FileSystem.Instance.get(parentFile);

            PageFileKey page = null;
            PageFileKey lastMerged = null;
            IList<AFile> toDelete = new List<AFile>();
            bool error = false;

            IEnumerator<PageFileKey> fit = null;
            // The capacity is 16 plus the summed lengths of the child files; a file whose size
            // cannot be read is only logged and adds nothing.
            int STRINGBUILDER_CAPACITY = 16;
            fit = children.GetEnumerator();
            while (fit.MoveNext())
            {
                page = fit.Current;
                try
                {
                    AFile file = page.Source;
                    STRINGBUILDER_CAPACITY += (int)FileSystemUtility.FileLength(file);
                }
                catch (Exception exc)
                {
                    logger.exception(exc);
                    logger.error("ERRORS GETTING FILE SIZE DUE PREVIOUS EXCEPTION");
                }
            }
            temporary.EnsureCapacity(STRINGBUILDER_CAPACITY);
            fit = children.GetEnumerator();
            // The loop stops at the first child that fails to load. Children read before it are
            // still merged below, but the method then returns false.
            while (fit.MoveNext() && !error)
            {
                page = fit.Current;
                FileIO childIO = null;
                try
                {
                    // un-compress the children page
                    childIO = FileSystem.Instance.get(page.Source);
                    string content = childIO.take();
                    if (content != null && content.Length > 0)
                    {
                        temporary.Append(content);
                    }
                    toDelete.Add(page.Source);
                    lastMerged = page;
                }
                catch (Exception exc)
                {
                    logger.exception(exc);
                    logger.error("ERRORS LOADING PAGE FOR MERGING EXCEPTION");
                    error = true;
                }
                finally
                {
                    if (childIO != null)
                    {
                        childIO.dispose();
                    }
                }
            }
            page = lastMerged;
            // No child was read, so the parent is left untouched.
            if (toDelete.Count == 0)
            {
                logger.error("NO FILE TO DELETE SO NO FILE TO COMPRESS.");
                logger.error("NO FILE TO DELETE SO NO FILE TO COMPRESS.");
                logger.error("NO FILE TO DELETE SO NO FILE TO COMPRESS.");
                return false;
            }
            try
            {
                // all children pages are pushed into parentIO
                bool ok = parentIO.put(((object)temporary).ToString());
                if (!ok)
                {
                    logger.error($"ERRORS PUTTING PAGES TEXT INTO {parentFile}", parentFile);
                    error = true;
                }
                else
                {
                    // move iterately into child target
                    AFile wrongChildFile = FileSystem.getDevicePage(parentPage.DeviceID.Value, parentKey, parentPage.PageStartDateTime, page.PageEndDateTime, page.PageStatus);
                    if (wrongChildFile != null)
                    {
                        // A file already under the target name is deleted first, and the outcome
                        // of that delete is only logged.
                        logger.info(wrongChildFile.delete(), $"DELETE {wrongChildFile} DUE ALREADY EXIST", wrongChildFile);
                    }
                    if (!parentIO.move(wrongChildFile.Name))
                    {
                        logger.error($"ERRORS RENAMING FROM {parentIO.File} TO {wrongChildFile}", parentIO.File, wrongChildFile);
                        error = true;
                    }
                    else
                    {
                        // for security, delete file at last step

                        int deletedCount = 0;
                        // Children are deleted only after the parent has been written and renamed,
                        // so a failure in an earlier step leaves them on disk; the first failed
                        // delete stops this loop.
                        IEnumerator<AFile> tdit = toDelete.GetEnumerator();
                        while (tdit.MoveNext())
                        {
                            AFile file = tdit.Current;
                            if (!FileSystem.Instance.get(file).delete())
                            {
                                logger.error($"ERRORS DELETING FILE {file}", file);
                                error = true;
                                break;
                            }
                            deletedCount++;
                        }
                        logger.info(!error, "DELETE MERGEBLE FILES");
                        logger.debug($"DELETED {deletedCount} FILES DUE ALREADY MERGED", deletedCount);
                    }
                }
                logger.info(!error, string.Format("MERGE KEY=({0}, {1}) ", parentPage.KeyStartDateTime, parentPage.KeyEndDateTime) + string.Format("PAGE=({0}, {1}) FILES", page.PageStartDateTime, page.PageEndDateTime), parentPage.KeyStartDateTime, parentPage.KeyEndDateTime, page.PageStartDateTime, page.PageEndDateTime);
            }
            catch (Exception exc)
            {
                logger.exception(exc);
                logger.error("ERRORS MERGING FILE DUE PREVIOUS EXCEPTION");
                error = true;
            }
            finally
            {
                // Once the parent has been opened, parentIO is disposed and toDelete is cleared on
                // every path.
                if (parentIO != null)
                {
                    parentIO.dispose();
                }
                toDelete.Clear();
            }
            return !error;
        }

        /// <summary>
        /// This needs a parent page; with none, reading its MeasureKey throws
        /// NullReferenceException.
        /// </summary>
        public virtual bool hasSameKey(BinMeasureKey key)
        {
            return parentPage.MeasureKey.Equals(key);
        }

        /// <summary>
        /// True when the page has the same measure key and starts exactly where the last child
        /// ends, or where the parent ends if there are no children yet. Example: a last child
        /// ending at 10:20 accepts a page starting at 10:20 and rejects one starting at 10:25.
        /// </summary>
        public virtual bool isNextPage(PageFileKey currentPage)
        {
            bool toReturn = hasSameKey(currentPage.MeasureKey);
            if (toReturn)
            {
                PageFileKey previousPage = parentPage;
                if (children != null && children.Count > 0)
                {
                    previousPage = children[children.Count - 1];
                }
                toReturn = CompareUtility.areEquals(previousPage.PageEndDateTime, currentPage.PageStartDateTime);
            }
            return toReturn;
        }

        /// <summary>
        /// Clears every page the chunk holds and drops the parent, leaving an empty chunk.
        /// </summary>
        public virtual void clear()
        {
            if (children.Count > 0)
            {
                IEnumerator<PageFileKey> cit = children.GetEnumerator();
                while (cit.MoveNext())
                {
                    PageFileKey fk = cit.Current;
                    if (fk != null)
                    {
                        fk.clear();
                    }
                }
                children.Clear();
            }
            if (parentPage != null)
            {
                parentPage.clear();
            }
            parentPage = null;
        }
    }

    public class MeasurePageMerger
    {
        /// <summary>
        /// Closed chunks with at least one child, waiting for merge.
        /// </summary>
        private readonly IList<MeasurePageChunk> chunks = new List<MeasurePageChunk>();
        /// <summary>
        /// The open chunk that the next pushed page may extend.
        /// </summary>
        private MeasurePageChunk current;

        public virtual bool Mergeble
        {
            get
            {
                // almost one children page 
                return chunks.Count > 0 || ((current != null) && current.Mergeble);
            }
        }

        public virtual MeasurePageChunk Current
        {
            get
            {
                return current;
            }
            set
            {
                current = value;
            }
        }

        public virtual IList<MeasurePageChunk> Chunks
        {
            get
            {
                return chunks;
            }
        }

        /// <summary>
        /// Pages must arrive in time order: only a page continuing the open chunk's last page joins
        /// it, and any other page closes that chunk. Pages that are not present, or that lack key
        /// or page dates, are ignored; a file name that does not parse is logged.
        /// </summary>
        public virtual bool pushPage(AFile source, Logger logger)
        {
            bool toReturn = false;
            PageFileKey pageKey = GalviNia.io.FileSystem.getPageFileKey(source);
            if (pageKey != null)
            {
                if ((pageKey.PageStatus == IPageStatus.PAGE_PRESENT) && pageKey.hasKeyDates() && pageKey.hasPageDates())
                {
                    if ((current == null) || (!current.isNextPage(pageKey)))
                    {
                        if (current != null)
                        {
                            // A closed chunk with no children has nothing to merge, so it is
                            // cleared. Example: pushing A 10:00-10:10, then B 10:10-10:20, then C
                            // 11:00-11:10 keeps the A chunk with child B and opens a new chunk on
                            // C.
                            if (current.Mergeble)
                            {
                                chunks.Add(current);
                            }
                            else
                            {
                                current.clear();
                            }
                        }
                        current = new MeasurePageChunk();
                        current.ParentPage = pageKey;
                    }
                    else
                    {
                        current.pushPage(pageKey);
                    }
                }
            }
            else
            {
                logger.error($"DISCOVERED MISMATCHING FILE PAGE NAME FORMAT {source}", source);
            }
            return toReturn;
        }

        /// <summary>
        /// Every chunk is tried even after one fails. The result is false if any chunk failed, and
        /// true when nothing was mergeable. Chunks stay in the list afterwards until clear is
        /// called.
        /// </summary>
        public virtual bool merge(Logger logger)
        {
            if (!Mergeble)
            {
                // nothing to do
                return true;
            }
            // The open chunk is closed here so that it is merged too; an open chunk without
            // children is left as it is.
            if (current != null && current.Mergeble)
            {
                chunks.Add(current);
                current = null;
            }

            // avoid string concatenation inside many nested loop
            AStringBuilder buffer = new AStringBuilder(1024);
            bool outcome = true;

            IEnumerator<MeasurePageChunk> cit = chunks.GetEnumerator();
            while (cit.MoveNext())
            {
                MeasurePageChunk chunk = cit.Current;
                if (!chunk.merge(logger, buffer))
                {
                    outcome = false;
                    logger.error($"ERRORS MERGING CHUNK {chunk}", chunk);
                }
            }
            logger.info(outcome, "MERGE PAGES CHUNK");
            return outcome;
        }

        /// <summary>
        /// Clears the open chunk and every stored chunk, and each of these in turn clears its
        /// pages.
        /// </summary>
        public virtual void clear()
        {
            if (current != null)
            {
                current.clear();
            }
            current = null;
            if (chunks.Count > 0)
            {
                IEnumerator<MeasurePageChunk> cit = chunks.GetEnumerator();
                while (cit.MoveNext())
                {
                    MeasurePageChunk chunk = cit.Current;
                    if (chunk != null)
                    {
                        chunk.clear();
                    }
                }
                chunks.Clear();
            }
        }
    }

}
