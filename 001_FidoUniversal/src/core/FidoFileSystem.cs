/*
 * Maps measure identifiers (point, measure, channel and an optional revision) to file paths under
 * a per-domain data folder, and manages those files. getFilePath prefers the compressed ".zip"
 * name and falls back to the plain name. Revisions are numbered copies kept beside the current
 * file. getMeasureRevision counts them by probing .r1, .r2 and so on. pushMeasure copies the
 * current file to the next revision, popMeasure moves the highest revision back over the current
 * file, and clearMeasure restores the lowest one. Deletion either renames to a timestamped ".bak"
 * backup or removes the file outright.
 */
using System;
using System.Linq;
using TorneLor.io;
using TorneLor.util;
using FidoUniversal.jalroza;
using FileSystem = GalviNia.io.FileSystem;

namespace FidoUniversal.core
{
    public class FidoFileSystem: IJalroZaFileSystem
    {

        public const string EXPORT_BASE_DIR = "Export";
        public const string DAX_BASE_DIR = "Tratta.dir";

        private string domainName;
        private string daxFolderPath;

        public FidoFileSystem(string domainName)
        {
            this.domainName = domainName;
            // The data folder path is resolved once here from domainName. Every path built later
            // starts from this cached value.
            daxFolderPath = GetDaxRootDirectory().Path;
        }

        public AFile GetExportRootDirectory() {
            return new AFile(EXPORT_BASE_DIR, domainName);
        }

        public AFile GetDaxRootDirectory()
        {
            return new AFile(DAX_BASE_DIR, domainName);
        }

        public AFile GetExportDirectory(String dirName)
        {
            AFile root = GetExportRootDirectory();
            // mkdirs runs on every call, so the folder exists before GetExportFile builds a file
            // handle inside it. The file itself is not created.
            AFile dir = new AFile(root, dirName);
            dir.mkdirs();
            return dir;
        }

        public AFile GetExportFile(String dirname, String filename)
        {
            AFile dir = GetExportDirectory(dirname);
            return new AFile(dir, filename);
        }

        public virtual string getFilePath(int? pointID, int? measureID, int channelID, int? revision)
        {
            // Tries the compressed name first, then the plain name. If neither exists on disk, the
            // compressed path is returned. New files are therefore addressed with ".zip" by
            // default.
            string path = getRawFilePath(pointID, measureID, channelID, revision, true);
            string result = path;
            AFile f = new AFile(result);
            if (!f.exists())
            {
                result = getRawFilePath(pointID, measureID, channelID, revision, false);
                f = new AFile(result);
                if (!f.exists())
                {
                    result = path;
                }
            }
            return result;
        }

        /**
         * Percorsi per:  /pointID/measureID/measureID.DAchID(.rN)(.zip)
         */
        private String getRawFilePath(int? pointID, int? measureID, int channelID, int? revision, bool compressed)
        {

            // With folder "D", point 5, measure 12, channel 1 and compressed set, fmt1 yields
            // "D\5\12.DA1.zip". With revision 3, fmt2 yields "D\5\12.DA1.r3.zip".
            string fmt1 = compressed ? "{0}\\{1:D}\\{2:D}.DA{3:D}.zip"
                : "{0}\\{1:D}\\{2:D}.DA{3:D}";
            string fmt2 = compressed ? "{0}\\{1:D}\\{2:D}.DA{3:D}.r{4:D}.zip"
                : "{0}\\{1:D}\\{2:D}.DA{3:D}.r{4:D}";

            string result = null;
            if (!revision.HasValue)
            {
                result = String.Format(fmt1, this.daxFolderPath, pointID,
                        measureID, channelID);
            }
            else
            {
                result = String.Format(fmt2, this.daxFolderPath, pointID,
                        measureID, channelID, revision);
            }

            // When the path already uses forward slashes, replace the
            // backslashes too
            if (result.Contains("/"))
            {
                result = result.Replace("\\", "/");
            }

            return result;
        }

        public bool fileExist(int? rootID, int? measureID)
        {

            // A measure counts as present only when both channel 1 and channel 2 files exist.
            return (this.fileExist(rootID, measureID, 1))
                && (this.fileExist(rootID, measureID, 2));

        }

        public bool fileExist(int? rootID, int? measureID, int channelID)
        {

            bool exist = false;
            try
            {
                // Goes through the virtual getFilePath, so any override also changes what counts
                // as existing. A directory at the path, or any exception, counts as absent.
                string result = getFilePath(rootID, measureID, channelID);
                AFile file = new AFile(result);
                exist = file.exists() && (!file.isDirectory());
            }
            catch (Exception e)
            {
                exist = false;
            }

            return exist;
        }

        public string getFilePath(int? rootID, int? measureID, int channelID)
        {
            return this.getFilePath(rootID, measureID, channelID, null);
        }

        public string getFolderPath()
        {
            return daxFolderPath;
        }

        /**
         * Rinomina il file indicato in una copia di backup
         */
        public virtual bool deleteFile(String source)
        {
            bool result = false;

            AFile src = new AFile(source);
            if (src.exists())
            {
                result = false;
                try
                {
                    // The backup name is the absolute path plus "-deleted-", a local timestamp and
                    // ".bak". Nothing is removed; the file is only renamed.
                    source = src.AbsolutePath + "-deleted-"
                            + DateFormatter.toLocaleDateTimeLog(DateTime.Now)
                            + ".bak";
                    AFile dst = new AFile(source);

                    // Just in case exists a duplicated name
                    int i = 1;
                    while (dst.exists())
                    {
                        // If the timestamped name is taken, suffixes "d.1", "d.2" and so on are
                        // appended to the base name until a free one is found.
                        dst = new AFile(source + "d." + (i++));
                    }

                    result = src.renameTo(dst);
                }
                catch (Exception e)
                {
                    result = false;
                }
            }

            src = null;
            // Returns false when the source does not exist, when the rename fails, or when
            // anything throws.
            return result;
        }

        public virtual bool forcefullyDeleteFile(String source)
        {
            bool result = false;

            AFile src = new AFile(source);
            if (src.exists())
            {
                result = false;
                try
                {
                    // Unlike deleteFile, this keeps no backup, and any exception is reported as
                    // false.
                    result = src.delete();
                }
                catch (Exception e)
                {
                    result = false;
                }
            }

            src = null;
            return result;
        }

        public bool deleteMeasureFile(int? rootID, int? measureID, int channelID)
        {

            return this.deleteFile(getFilePath(rootID, measureID, channelID));
        }

        public bool forcefullyDeleteMeasureFile(int? rootID, int? measureID, int channelID)
        {

            return this.forcefullyDeleteFile(getFilePath(rootID, measureID, channelID));
        }

        public virtual string getRootDir(int? rootID)
        {
            // The result ends with a separator. For folder "D" and root 5 it is "D\5\", or "D/5/"
            // when the folder already uses forward slashes.
            string result = String.Format("{0}\\{1:D}\\", daxFolderPath, rootID);
            // Se il percorso usa gia' le barre, sostituisce anche le \\
            if (result.Contains("/"))
            {
                result = result.Replace("\\", "/");
            }

            return result;

        }

        public void makeRootDir(int? rootID)
        {

            try
            {
                AFile dir = new AFile(getRootDir(rootID));
                dir.mkdirs();
            }
            catch (Exception e)
            {
                // Any failure is rethrown wrapped in a plain Exception with an empty message,
                // keeping the cause as the inner exception.
                throw new Exception("", e);
            }

        }

        /**
         * Copia il file attuale in una delle posizioni d'archivio. La versione
         * da archiviare è l'ultima. Ritorna true in caso di successo
         */
        public bool pushMeasure(int? pointID, int? measureID, int channelID)
        {
            int revision = this.getMeasureRevision(pointID, measureID, channelID);

            // A value of -1 means the current file is missing, so there is nothing to archive.
            // Zero revisions is still valid, and the first push writes .r1.
            bool result = (revision != -1);

            if (result)
            {
                revision++;

                string actualFile =
                        this.getFilePath(pointID, measureID, channelID);

                // The revision copy reuses the current file's compression, so a ".zip" current
                // file gets a ".r{n}.zip" copy.
                bool compressed = actualFile.ToLower().EndsWith(".zip", StringComparison.Ordinal);

                string newFile = this.getRawFilePath(pointID, measureID,
                        channelID, revision, compressed);

                try
                {
                    AFile actFile = new AFile(actualFile);
                    AFile newFileHandle = new AFile(newFile);
                    result = FileSystem.Instance.copy(actFile, newFileHandle);
                }
                catch (Exception e)
                {
                    result = false;
                }

            }

            return result;

        }

        public bool popMeasure(int? pointID, int? measureID, int channelID)
        {

            int revision = this.getMeasureRevision(pointID, measureID, channelID);

            // This needs at least one revision to restore from; a bare current file is left
            // untouched.
            bool result = (revision > 0);

            if (result)
            {

                String actualFile =
                      this.getFilePath(pointID, measureID, channelID);

                bool compressed = actualFile.ToLower().EndsWith(".zip", StringComparison.Ordinal);

                String newFile = this.getRawFilePath(pointID, measureID,
                      channelID, revision, compressed);

                try
                {
                    // The current file is removed first so the rename below can take its name. If
                    // the rename then fails, neither the current file nor the revision is in its
                    // old place.
                    this.forcefullyDeleteMeasureFile(pointID, measureID, channelID);
                    AFile newFileHandle = new AFile(newFile);
                    AFile actFileHandle = new AFile(actualFile);
                    result = newFileHandle.renameTo(actFileHandle);
                }
                catch (Exception e)
                {
                    result = false;
                }
            }

            return result;
        }

        public bool clearMeasure(int? pointID, int? measureID, int channelID)
        {

            int revision = this.getMeasureRevision(pointID, measureID, channelID);

            bool result = (revision > 0);

            if (result)
            {

                String actualFile = this.getFilePath(pointID, measureID, channelID);

                String masterFile = null;
                String measureFile = null;

                try
                {
                    // Walks from the highest revision down. Each time an existing one is found,
                    // the previously found (higher) one is renamed to a backup. When the loop
                    // ends, measureFile holds the lowest existing revision.
                    for (int i = revision; i >= 1; i--)
                    {

                        masterFile = this.getFilePath(pointID, measureID,
                               channelID, i);
                        AFile masterFileHandle = new AFile(masterFile);
                        if (masterFileHandle.exists())
                        {
                            if (measureFile != null)
                            {
                                this.deleteFile(measureFile);
                            }
                            measureFile = masterFile;
                        }
                    }

                    this.forcefullyDeleteMeasureFile(pointID, measureID, channelID);
                    AFile measureFileHandle = new AFile(measureFile);
                    AFile actFileHandle = new AFile(actualFile);
                    // The lowest revision replaces the current file. Higher revisions survive only
                    // as ".bak" backups.
                    result = measureFileHandle.renameTo(actFileHandle);
                }
                catch (Exception e)
                {
                    result = false;
                }
            }

            return result;
        }

        /**
         * Obtain the last sample revision number, or -1 when there is no file for
         * the measure
         */
        public int getMeasureRevision(int? pointID, int? measureID, int channelID)
        {

            // A missing current file gives -1, even if revision files exist.
            if (!this.fileExist(pointID, measureID, channelID))
            {
                return -1;
            }

            bool result = true;
            int idx = 0;

            do
            {
                idx++;
                try
                {
                    AFile file = new AFile(
                            this.getFilePath(pointID, measureID, channelID, idx));
                    result = file.exists();
                }
                catch (Exception e)
                {
                    result = false;
                }
            } while (result);

            // Counting stops at the first gap. With .r1 and .r2 present and .r3 missing, idx
            // reaches 3 and 2 is returned. If .r1 is missing, 0 is returned even when .r2 exists.
            return --idx;
        }

    }

}
