/*
 * Builds every on-disk path the service uses, under a root taken from the service context, and
 * keeps one shared, reference-counted FileIO per path. Static helpers assemble relative strings
 * such as Archive\Device_00042\Log\Data_yyyyMM\name_yyyyMMdd.log. They pass these with Root to
 * getFullname, which joins the parts, normalises separators and replaces illegal characters in the
 * last component. Page file names pack device, types, date ranges, sampler mask and status into
 * dash-separated fields; the same layout builds search patterns and, in getPageFileKey, is parsed
 * back. Callers reach file operations through the Instance wrapper, which forwards to one lazily
 * created FileSystem, while a text Import.index per device or domain acts as an import lock
 * marker.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TorneLor;
using TorneLor.io;
using TorneLor.matcher;
using TorneLor.util;
using TorneLor.utility;
using GalviNia.logger;
using GalviNia.message.id;
using GalviNia.message.bin;
using GalviNia.measure;
using GalviNia.service;
using GalviNia.utility;
namespace GalviNia.io
{
    using AFile = TorneLor.io.AFile;
    using AFileFilter = TorneLor.io.AFileFilter;
    using StringUtility = TorneLor.utility.StringUtility;
    using IFile = PCLStorage.IFile;
    using IFileSystem = PCLStorage.IFileSystem;

    /// <summary>
    /// Holds the static path builders and the singleton that owns the FileIO cache; the constructor
    /// is private, so the only instance is the one created by Instance.
    /// </summary>
    public class FileSystem
    {
        /// <summary>
        /// Facade handed out by Instance. Each read of Instance creates a new wrapper, but every
        /// wrapper forwards to the same singleton, so the FileIO cache and the logger are shared by
        /// all of them.
        /// </summary>
        public class FileSystemInstance
        {
            /// <summary>
            /// The singleton that every call of this wrapper is forwarded to.
            /// </summary>
            internal FileSystem fileSystem;
            internal FileSystemInstance(FileSystem fileSystem)
            {
                this.fileSystem = fileSystem;
            }
            /// <summary>
            /// A null source returns null here instead of reaching FileSystem.get, which reads
            /// source.Path and would throw on null.
            /// </summary>
            public virtual FileIO get(AFile source)
            {
                if (source == null)
                {
                    return null;
                }
                return fileSystem.get(source);
            }
            /// <summary>
            /// The string overloads only wrap their paths into AFile objects and reuse the AFile
            /// overloads, so all behaviour lives in FileSystem.
            /// </summary>
            public virtual bool move(string source, string destination)
            {
                return move(new AFile(source), new AFile(destination));
            }
            public virtual bool move(AFile source, AFile destination)
            {
                return fileSystem.move(source, destination);
            }
            public virtual bool copy(AFile source, AFile destination)
            {
                return fileSystem.copy(source, destination);
            }
            public virtual bool copy(string source, string destination)
            {
                return copy(new AFile(source), new AFile(destination));
            }
            public virtual bool delete(AFile source)
            {
                return fileSystem.delete(source);
            }
            public virtual bool delete(string source)
            {
                return delete(new AFile(source));
            }
            public virtual SortedSet<FileIO> listFiles(AFile directory)
            {
                return listFiles(directory, null);
            }
            /// <summary>
            /// Default listing: files only, with a case-sensitive name match; a null pattern is
            /// handed to StringMatcher unchanged.
            /// </summary>
            public virtual SortedSet<FileIO> listFiles(AFile directory, string pattern)
            {
                return listFiles(directory, pattern, true, false, false);
            }
            public virtual SortedSet<FileIO> listDirectories(AFile directory)
            {
                return listDirectories(directory, null);
            }
            /// <summary>
            /// Same walk as listFiles, but with only directories accepted by the filter.
            /// </summary>
            public virtual SortedSet<FileIO> listDirectories(AFile directory, string pattern)
            {
                return listFiles(directory, pattern, false, true, false);
            }
            /// <summary>
            /// Builds a MatcherFilter, asks the directory for matching children and turns each
            /// child into a cached FileIO through get. Every returned entry has therefore had its
            /// reference count raised once. The result is always a new OrderSet, so it is empty
            /// rather than null when nothing matches.
            /// </summary>
            internal virtual SortedSet<FileIO> listFiles(AFile directory, string pattern, bool includeFiles, bool includeDirectories, bool ignoreCase)
            {
                SortedSet<FileIO> files = new OrderSet<FileIO>();
                AFileFilter filter = new MatcherFilter(includeFiles, includeDirectories, pattern, ignoreCase);

                AFile[] fs = directory.listFiles(filter);
                // A null array and an empty array both skip the loop and leave the set empty.
                if (!(fs == null || fs.Length == 0))
                {
                    for (int i = 0; i < fs.Length; i++)
                    {
                        AFile f = fs[i];
                        // This calls the wrapper's own virtual get, so an override in a subclass
                        // also shapes the listing; entries for which it returns null are dropped.
                        FileIO file = get(f);
                        if (file != null)
                            files.Add(file);

                    }
                }
                return files;
            }
            public virtual FileIO get(string fullname)
            {
                return get(new AFile(fullname));
            }
            public virtual bool lockFile(AFile file, long waiting)
            {
                return fileSystem.lockFile(file, waiting);
            }
            public virtual bool releaseFile(AFile file)
            {
                return fileSystem.releaseFile(file);
            }
        }
        /// <summary>
        /// Sentinels written in place of a missing begin or end time in page names. Each has twelve
        /// digits to match the yyMMddHHmmss width of DATETIME_FORMATTER, and parseDateTime maps
        /// both back to null.
        /// </summary>
        private const string LBOUND_DATE = "000000000000";
        private const string UBOUND_DATE = "999999999999";
        /// <summary>
        /// Zero-padded five-digit device format: 42 becomes 00042, while values above 99999 are
        /// printed in full.
        /// </summary>
        private static readonly string DEVICE_FORMATTER = "00000";
        private static readonly string DATE_FORMATTER = "yyMMdd";
        private static readonly string HOUR_FORMATTER = "HHmmss";
        private static readonly string File_FORMATTER = "yyyyMMdd";
        private static readonly string DIRECTORY_FORMATTER = "yyyyMM";
        private static readonly string DATETIME_FORMATTER = "yyMMddHHmmss";
        /// <summary>
        /// Counter behind genRequestID; it is only incremented under the IFileSystem type lock, and
        /// the first ID handed out is 1.
        /// </summary>
        private static int REQUESTID = 0;
        private static FileSystem singleton;
        /// <summary>
        /// Cache of FileIO objects keyed by AFile.Path. get adds entries and dispose removes them
        /// once their reference count is no longer positive; the static map is guarded by locking
        /// the single FileSystem instance.
        /// </summary>
        private static readonly HashMap<string, FileIO> files = new HashMap<string, FileIO>();

        private static HashMap<string, Stream> FileLocksFos = new HashMap<string, Stream>();
        /// <summary>
        /// Lazily built policy objects, each created once under the FileSystem type lock by the
        /// properties below.
        /// </summary>
        private static FirmwarePolicy firmwarePolicy;
        private static ConfiguratorPolicy configuratorPolicy;
        private readonly Logger logger;

        private FileSystem()
        {
            logger = new Logger(131072, "FileSystem");
        }
        /// <summary>
        /// Wildcard pattern that matches the Device_ folders created by getDevice.
        /// </summary>
        public static string DevicePattern { get { return "Device_*"; } }
        /// <summary>
        /// Every other location is built from this root, so ServiceContext.ContextPath moves the
        /// whole tree; the value is recomputed on each access, not cached.
        /// </summary>
        public static AFile Root { get { return getFullname(ServiceContext.ContextPath); } }
        public static AFile Inbox { get { return getFullname(Root, "Inbox"); } }
        public static AFile Outbox { get { return getFullname(Root, "Outbox"); } }
        public static AFile Log { get { return getFullname(Root, "Log"); } }
        public static AFile Archive { get { return getFullname(Root, "Archive"); } }
        public static AFile Extra { get { return getFullname(Root, "Extra"); } }
        public static AFile Store { get { return getFullname(Root, "Store"); } }
        public static long DiskFreeSpace { get { return 1; } }
        /// <summary>
        /// The trailing backslash keeps the value a folder path; getFullname turns it into the
        /// platform separator.
        /// </summary>
        public static AFile IFileTransferClientFolder { get { AStringBuilder buffer = new AStringBuilder(); buffer.Append("Temporary\\FileTransfer\\Client\\"); return getFullname(Root, buffer.ToString()); } }
        public static AFile ServiceLogRoot { get { AStringBuilder buffer = new AStringBuilder(); buffer.Append("Log\\"); return getFullname(Root, buffer.ToString()); } }
        /// <summary>
        /// Creates Store\Lock every time it is read, so the lock-file helpers below never point
        /// into a missing folder.
        /// </summary>
        private static AFile LockFolder { get { AFile folder = getFullname(Store, "Lock\\"); if (folder != null) { FileSystemUtility.createDirectories(folder.Path); } return folder; } }
        public static AFile TemporaryDir { get { return getFullname(Root, "Temporary"); } }
        /// <summary>
        /// Creates the singleton on first use under the FileSystem type lock, then wraps it; the
        /// wrapper is new on every read, the singleton is not.
        /// </summary>
        public static FileSystemInstance Instance
        {
            get
            {
                lock (typeof(FileSystem))
                {
                    if (singleton == null)
                        singleton = new FileSystem();
                    return new FileSystemInstance(singleton);
                }
            }
        }
        /// <summary>
        /// Loaded once from Extra\FirmwarePolicy.properties through a cached FileIO and executed
        /// immediately; later reads return the same object. The nested Instance read takes the same
        /// type lock again, which Monitor allows on the same thread.
        /// </summary>
        public static FirmwarePolicy FirmwarePolicy {
            get
            {
                lock (typeof(FileSystem))
                {
                    if (firmwarePolicy == null)
                    {
                        AFile f = getFullname(Root, "Extra", "FirmwarePolicy.properties");
                        firmwarePolicy = new FirmwarePolicy(Instance.get(f));
                        firmwarePolicy.execute();
                    }
                    return firmwarePolicy;
                }
            }
        }
        /// <summary>
        /// Same lazy pattern as FirmwarePolicy, reading and executing
        /// Extra\ConfiguratorPolicy.properties once.
        /// </summary>
        public static ConfiguratorPolicy ConfiguratorPolicy {
            get
            {
                lock (typeof(FileSystem))
                {
                    if (configuratorPolicy == null)
                    {
                        AFile f = getFullname(Root, "Extra", "ConfiguratorPolicy.properties");
                        configuratorPolicy = new ConfiguratorPolicy(Instance.get(f));
                        configuratorPolicy.execute();
                    }
                    return configuratorPolicy;
                }
            }
        }
        public virtual Logger Logger { get { return logger; } }
        /// <summary>
        /// Formats through a double so the custom numeric format pads with zeros: 42 gives 00042
        /// and 7 gives 00007. A null ID gives an empty string, so a Device_ folder built from it is
        /// just Device_.
        /// </summary>
        private static string formatDevice(int? deviceID)
        {
            lock (typeof(IFileSystem))
            {
                if (deviceID == null)
                {
                    return "";
                }
                return ((double)deviceID.Value).ToString(DEVICE_FORMATTER);
            }
        }
        /// <summary>
        /// A null or blank domain becomes UNKNOWN so the folder always has a name. Otherwise the
        /// trimmed text is passed through ensureFilename before it is used as a folder component.
        /// </summary>
        private static string formatDomain(string domain)
        {
            lock (typeof(IFileSystem))
            {
                if (domain == null || domain.Trim().Length == 0)
                {
                    domain = "UNKNOWN";
                }
                else
                {
                    domain = domain.Trim();
                }
                domain = StringUtility.ensureFilename(domain);
                return domain;
            }
        }
        /// <summary>
        /// Same rules as formatDomain, applied to the user part of a login name.
        /// </summary>
        private static string formatUsername(string username)
        {
            lock (typeof(IFileSystem))
            {
                if (username == null || username.Trim().Length == 0)
                {
                    username = "UNKNOWN";
                }
                else
                {
                    username = username.Trim();
                }
                username = StringUtility.ensureFilename(username);
                return username;
            }
        }
        /// <summary>
        /// Six-digit yyMMdd date used in Txt and Firmware file names; each format string serves as
        /// its own lock, so formatting is serialised per format.
        /// </summary>
        private static string formatDate(DateTime value)
        {
            string text = null;
            lock (DATE_FORMATTER)
            {
                text = value.ToString(DATE_FORMATTER);
            }
            return text;
        }
        /// <summary>
        /// Six-digit HHmmss time, written after formatDate so that a name carries the date and the
        /// time as separate dash fields.
        /// </summary>
        private static string formatHour(DateTime value)
        {
            string text = null;
            lock (HOUR_FORMATTER)
            {
                text = value.ToString(HOUR_FORMATTER);
            }
            return text;
        }
        /// <summary>
        /// Twelve-digit yyMMddHHmmss stamp used in page and firmware names; its width matches
        /// LBOUND_DATE and UBOUND_DATE.
        /// </summary>
        private static string formatDateTime(DateTime value)
        {
            string text = null;
            lock (DATETIME_FORMATTER)
            {
                text = value.ToString(DATETIME_FORMATTER);
            }
            return text;
        }
        /// <summary>
        /// Returns null for null, empty or either sentinel, so an open page bound yields no date.
        /// Text that does not fit yyMMddHHmmss exactly makes ParseExact throw; that exception is
        /// swallowed and the result is also null.
        /// </summary>
        private static DateTime? parseDateTime(string value)
        {
            if (value == null || value.Length == 0 || value.Equals(UBOUND_DATE) || value.Equals(LBOUND_DATE))
            {
                return null;
            }
            DateTime? text = default(DateTime?);
            lock (DATETIME_FORMATTER)
            {
                try
                {
                    text = DateTime.ParseExact(value, DATETIME_FORMATTER, CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                }
            }
            return text;
        }
        /// <summary>
        /// Eight-digit yyyyMMdd that getLogName uses as the date suffix of log names.
        /// </summary>
        public static string formatIFile(DateTime value)
        {
            string text = null;
            lock (File_FORMATTER)
            {
                text = value.ToString(File_FORMATTER);
            }
            return text;
        }
        /// <summary>
        /// Reads yyyyMMdd text back into a date, using the same format string as formatIFile.
        /// </summary>
        internal static DateTime parseDateFile(string text)
        {
            DateTime? output = default(DateTime?);
            if (text != null && text.Length > 0)
            {
                lock (File_FORMATTER)
                {
                    try
                    {
                        output = DateTime.ParseExact(text, File_FORMATTER, CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            return output.Value;
        }
        /// <summary>
        /// Six-digit yyyyMM used for the monthly Data_ folders, so all logs of one month share one
        /// folder.
        /// </summary>
        public static string formatDirectory(DateTime value)
        {
            string text = null;
            lock (DIRECTORY_FORMATTER)
            {
                text = value.ToString(DIRECTORY_FORMATTER);
            }
            return text;
        }
        /// <summary>
        /// Gives Archive\Device_00042\ for ID 42. The trailing separator lets later getFullname
        /// joins append beneath it.
        /// </summary>
        public static AFile getDevice(int? deviceID)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\");
            buffer.Append("Device_").Append(formatDevice(deviceID)).Append("\\");
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Gives Archive\Domain_&lt;name&gt;\ with the name cleaned by formatDomain, so a null
        /// domain lands in Domain_UNKNOWN.
        /// </summary>
        public static AFile getDomain(string domain)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\");
            buffer.Append("Domain_").Append(formatDomain(domain)).Append("\\");
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// ImportError folder under the device or domain root. The file name is appended only when
        /// one is given, so an empty name returns the folder itself.
        /// </summary>
        public static AFile getImportError(object key, bool device, string IFilename)
        {
            AFile root = getDomainDeviceRoot(key, device);
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("ImportError").Append("\\");
            if (IFilename != null && IFilename.Length > 0)
            {
                buffer.Append(IFilename);
            }
            return getFullname(root, buffer.ToString());
        }
        /// <summary>
        /// For devices the key is parsed as a number and truncated: a key of 42 or 42.7 gives
        /// Device_00042. A key that does not parse, or throws while parsing, leaves root null.
        /// getFullname skips null parts, so getActivityRoot then returns just Activity. Domain keys
        /// use ToString directly, so a null key is caught in the device branch but throws in the
        /// domain branch.
        /// </summary>
        public static AFile getDomainDeviceRoot(object key, bool device)
        {
            AFile root = null;
            if (device)
            {
                try
                {
                    double? deviceID = MathUtility.parseDouble(key.ToString());
                    if (deviceID != null)
                    {
                        root = getDevice((int)deviceID.GetValueOrDefault());
                    }
                } catch (Exception e)
                {
                }
            }
            else
            {
                root = getDomain(key.ToString());
            }
            return root;
        }
        /// <summary>
        /// Activity folder below the device or domain root chosen by getDomainDeviceRoot.
        /// </summary>
        public static AFile getActivityRoot(object key, bool device)
        {
            AFile root = getDomainDeviceRoot(key, device);
            return getFullname(root, "Activity");
        }
        /// <summary>
        /// Log folder below the device or domain root chosen by getDomainDeviceRoot.
        /// </summary>
        public static AFile getLogRoot(object key, bool device)
        {
            AFile root = getDomainDeviceRoot(key, device);
            return getFullname(root, "Log");
        }
        public static AFile getDeviceFlashRoot(int deviceID)
        {
            return getFullname(getDevice(deviceID), "Flash");
        }
        public static AFile getDevicePressureRoot(int deviceID)
        {
            return getFullname(getDevice(deviceID), "Pressure");
        }
        /// <summary>
        /// Same layout as getDeviceLog with the fixed name DeviceHistory:
        /// Archive\Device_00042\Log\Data_yyyyMM\DeviceHistory_yyyyMMdd.log.
        /// </summary>
        public static AFile getDeviceHistory(int deviceID, DateTime date)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\");
            buffer.Append("Device_").Append(formatDevice(deviceID)).Append("\\");
            buffer.Append("Log\\");
            buffer.Append("Data_").Append(formatDirectory(date)).Append("\\");
            buffer.Append(getLogName("DeviceHistory", date));
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// One log per day inside a monthly folder: device 42 and name Events give
        /// Archive\Device_00042\Log\Data_yyyyMM\Events_yyyyMMdd.log.
        /// </summary>
        public static AFile getDeviceLog(int deviceID, DateTime date, string name)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\");
            buffer.Append("Device_").Append(formatDevice(deviceID)).Append("\\");
            buffer.Append("Log\\");
            buffer.Append("Data_").Append(formatDirectory(date)).Append("\\");
            buffer.Append(getLogName(name, date));
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Domain counterpart of getDeviceLog, placed under
        /// Archive\Domain_&lt;name&gt;\Log\Data_yyyyMM\.
        /// </summary>
        public static AFile getDomainLog(string domain, DateTime date, string name)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\");
            buffer.Append("Domain_").Append(formatDomain(domain)).Append("\\");
            buffer.Append("Log\\");
            buffer.Append("Data_").Append(formatDirectory(date)).Append("\\");
            buffer.Append(getLogName(name, date));
            return getFullname(Root, buffer.ToString());
        }
        public static IList<IFile> listDeviceLog(int deviceID, DateTime fromDate, DateTime toDate, bool includeCompressed)
        {
            IList<IFile> files = new List<IFile>();
            return files;
        }

        public static AFile getUserLog(string username, DateTime date, string name)
        {
            if (username == null || username.Trim().Length == 0)
            {
                return null;
            }
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Users\\");
            // The slash split is tried only when the backslash split returns nothing, and a null
            // result falls back to the whole name as one part. With more than one part, part 0 is
            // the domain and part 1 the user; any further parts are ignored.
            string[] splits = StringUtility.splitText(username, '\\', true); if (splits == null || splits.Length == 0) { splits = StringUtility.splitText(username, '/', true); } if (splits == null) { splits = new string[] { username }; } if (splits.Length > 1) { buffer.Append("Domain_").Append(formatDomain(splits[0])).Append("\\"); buffer.Append("User_").Append(formatUsername(splits[1])).Append("\\"); } else { buffer.Append("User_").Append(formatUsername(username)).Append("\\"); } buffer.Append("Data_").Append(formatDirectory(date)).Append("\\"); buffer.Append(getLogName(name, date));
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Version 3 with success 1 gives
        /// Archive\Device_00042\Firmware\Firmware3-&lt;yyMMddHHmmss&gt;-1.dat; the timestamp keeps
        /// repeated uploads of one version apart.
        /// </summary>
        public static AFile getDeviceFirmwareStore(int deviceID, int version, DateTime dt, int success)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\")
                .Append("Device_").Append(formatDevice(deviceID)).Append("\\")
                .Append("Firmware\\");
            buffer.Append("Firmware").Append(version);
            buffer.Append("-").Append(formatDateTime(dt));
            buffer.Append("-").Append(success);
            buffer.Append(".dat");
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// The in-progress name is fixed, so each device has exactly one pending firmware path in
        /// its Firmware folder.
        /// </summary>
        public static AFile getDeviceFirmwareTemp(int deviceID)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\");
            buffer.Append("Device_").Append(formatDevice(deviceID)).Append("\\");
            buffer.Append("Firmware\\");
            buffer.Append("FirmwareOnProgress.dat");
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Server-side transfer files are grouped by a numeric state folder: state 2 and hash abc
        /// give Temporary\FileTransfer\Server\2\abc.dat.
        /// </summary>
        public static AFile getIFileTransferIFileTemp(string hash, int state)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Temporary\\FileTransfer\\Server\\");
            buffer.Append(state).Append("\\");
            buffer.Append(hash).Append(".dat");
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Completed transfers go into a folder for the current month, then into a folder per hash
        /// holding the file under its own name; getFullname cleans only that final name.
        /// </summary>
        public static AFile getIFileTransferIFileComplete(string hash, string IFilename)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Temporary\\FileTransfer\\Server\\Complete\\");
            buffer.Append("Data_").Append(formatDirectory(DateTime.Now)).Append("\\");
            buffer.Append(hash).Append("\\").Append(IFilename);
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Unless forced, this refuses while the index holds a line matching *IMPORT*BLOCKED*.
        /// lockImportIndex writes exactly such a line, so only unlockImportIndex can clear a lock.
        /// Otherwise the index file is deleted, and any exception makes the result false.
        /// </summary>
        private static bool popImportIndex(object key, bool device, bool force)
        {
            bool success = false;
            try
            {
                if (!force && importIndexContains(key, device, "*IMPORT*BLOCKED*"))
                {
                    return false;
                }

                AFile file = getImportIndex(key, device);
                if (file != null)
                {
                    file.delete();
                }
                file = null;
                success = true;
            }
            catch (Exception e)
            {
            }
            return success;
        }
        public static bool popImportIndex(object key, bool device)
        {
            return popImportIndex(key, device, false);
        }
        /// <summary>
        /// Writes a timestamped header line and, when a message is given, the message with its
        /// parameters to the index through a cached FileIO, then disposes that FileIO. An exception
        /// at any step returns false.
        /// </summary>
        public static bool pushImportIndex(object key, bool device, string message, params object[] parameters)
        {
            bool success = false;
            try
            {
                FileIO file = Instance.get(getImportIndex(key, device));
                file.putln(string.Format("IMPORT INDEX AT {0}", DateTime.Now), DateTime.Now);
                if (message != null && message.Length > 0)
                {
                    file.putln(message, parameters);
                }
                file.dispose();
                file = null;
                success = true;
            }
            catch (Exception e)
            {
            }
            return success;
        }
        /// <summary>
        /// Fails when an index exists and holds a line matching *ON*PROGRESS*. Otherwise it writes
        /// an IMPORT BLOCKED BY line naming the owner and the time, and that line later makes a
        /// non-forced popImportIndex refuse to delete the index.
        /// </summary>
        public static bool lockImportIndex(object key, bool device, object owner)
        {
            bool contain = existImportIndex(key, device) && importIndexContains(key, device, "*ON*PROGRESS*");
            return !contain && pushImportIndex(key, device, string.Format("IMPORT BLOCKED BY \"{0}\" IN DATE \"{1}\"", owner, DateTime.Now), owner, DateTime.Now);
        }
        /// <summary>
        /// Forced pop: deletes the index even when it carries an IMPORT BLOCKED line.
        /// </summary>
        public static bool unlockImportIndex(object key, bool device)
        {
            return popImportIndex(key, device, true);
        }
        /// <summary>
        /// Tests only that getImportIndex produced a path, not that the file is present on disk.
        /// </summary>
        public static bool existImportIndex(object key, bool device)
        {
            return getImportIndex(key, device) != null;
        }
        /// <summary>
        /// Reads the index lines through the shared FileIO and stops at the first line that matches
        /// the wildcard pattern. The true argument to match is the same ignore-case flag that
        /// MatcherFilter passes.
        /// </summary>
        public static bool importIndexContains(object key, bool device, string pattern)
        {
            AFile file = getImportIndex(key, device);
            if (file == null)
            {
                return false;
            }
            bool contain = false;
            StringMatcher matcher = new StringMatcher(pattern);
            IList<string> lines = Instance.get(file).takeln(-1);
            if (lines != null && lines.Count > 0)
            {
                foreach (string line in lines)
                {
                    if (matcher.match(line, true))
                    {
                        contain = true;
                        break;
                    }
                }
            }
            return contain;
        }
        /// <summary>
        /// Resolves to Archive\Device_xxxxx\Import.index or
        /// Archive\Domain_&lt;name&gt;\Import.index. A device key that fails to parse falls back to
        /// 0, so it shares Device_00000 with a real device 0.
        /// </summary>
        public static AFile getImportIndex(object key, bool device)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\");
            if (device)
            {
                int deviceID = 0;
                try
                {
                    deviceID = (int)MathUtility.parseDouble(key.ToString()).GetValueOrDefault();
                }
                catch (Exception e)
                {
                }
                buffer.Append("Device_").Append(formatDevice(deviceID)).Append("\\");
            }
            else
            {
                buffer.Append("Domain_").Append(formatDomain(key.ToString())).Append("\\");
            }
            buffer.Append("Import.index");
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Per-device track-measure index: name Flow gives
        /// Archive\Device_00042\TrackMeasure-Flow.index.
        /// </summary>
        public static AFile getTrackMeasureIndex(int deviceID, string name)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\");
            buffer.Append("Device_").Append(formatDevice(deviceID)).Append("\\");
            buffer.Append("TrackMeasure-").Append(name).Append(".index");
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Same index file name for a device or a domain key. If the device key fails to parse, the
        /// device folder is left out and the index lands directly under Archive.
        /// </summary>
        public static AFile getDirectoryIndex(object key, bool device, string name)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\");
            if (device)
            {
                try
                {
                    int deviceID = (int)MathUtility.parseDouble(key.ToString()).Value;
                    buffer.Append("Device_").Append(formatDevice(deviceID)).Append("\\");
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                buffer.Append("Domain_").Append(formatDomain(key.ToString())).Append("\\");
            }
            buffer.Append("TrackMeasure-").Append(name).Append(".index");
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Service logs go to Log\Data_yyyyMM\. A positive instance ID yields name-&lt;id&gt; with
        /// no date or extension, e.g. Worker-3; otherwise the name is the dated name_yyyyMMdd.log
        /// from getLogName.
        /// </summary>
        public static AFile getServiceLog(DateTime date, string name, int? instanceID)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Log\\");
            buffer.Append("Data_").Append(formatDirectory(date)).Append("\\");
            if (instanceID != null && instanceID > 0)
            {
                buffer.Append(name).Append("-").Append(instanceID);
            }
            else
            {
                buffer.Append(getLogName(name, date));
            }
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Lock files live in Store\Lock and are named from the raw ID, not formatDevice: 42 gives
        /// Device_42.lock and a null ID gives Device_.lock.
        /// </summary>
        public static AFile getDeviceLockIFile(int? deviceID)
        {
            return getFullname(LockFolder, "Device_" + deviceID + ".lock");
        }
        /// <summary>
        /// Monitor lock files follow the same raw-ID naming, e.g. Monitor_42.lock.
        /// </summary>
        public static AFile getMonitorLockIFile(int? deviceID)
        {
            return getFullname(LockFolder, "Monitor_" + deviceID + ".lock");
        }
        /// <summary>
        /// Pre-increment under the lock, so IDs are unique within the process and start at 1; each
        /// new cached FileIO receives one.
        /// </summary>
        private static int? genRequestID()
        {
            lock (typeof(IFileSystem))
            {
                return ++REQUESTID;
            }
        }
        public static AFile getTemporaryDir(string subdir)
        {
            return getFullname(Root, "Temporary", subdir);
        }
        /// <summary>
        /// Joins the non-null parts with a backslash unless the text so far already ends in a slash
        /// or backslash, so C:\svc plus Archive\Device_00042\ gives C:\svc\Archive\Device_00042\.
        /// Null parts are skipped, and null, empty or all-null input returns null. Separators are
        /// then unified, and only the last component has \ / * ? &lt; &gt; " | : replaced with
        /// underscores, so a:b.log becomes a_b.log while the folders stay as they are.
        /// </summary>
        public static AFile getFullname(params object[] files)
        {
            AStringBuilder output = null;
            if (!(files == null || files.Length == 0))
            {
                for (int i = 0; i < files.Length; i++)
                {
                    string file = files[i] == null ? null : files[i].ToString();
                    if (output == null && file != null)
                        output = new AStringBuilder(file);
                    else if (file != null)
                    {
                        // output is non-null here because the first non-null part already created
                        // it.
                        var lastchar = output[output.Length - 1];
                        if (lastchar != '\\' && lastchar != '/')
                            output.Append("\\");
                        output.Append(file);
                    }
                }
            }
            if (output == null)
                return null;
            var fullname = new AFile(output.ToString()).Path;
            // When the platform separator is a backslash, forward slashes become backslashes;
            // otherwise backslashes become forward slashes.
            var swap = AFile.separator == "\\";
            char c1 = '/';
            char c2 = '\\';
            if (!swap)
            {
                c1 = '\\';
                c2 = '/';
            }
            var nfile = new AFile(fullname.Replace(c1, c2));
            var name = nfile.Name;
            var path = nfile.Path;
            // pos is the length of everything before the last component; that prefix is kept as it
            // is and only the name is cleaned.
            var pos = nfile.Path.Length - name.Length;
            path = path.Substring(0, pos);
            name = name.Replace('\\', '_');
            name = name.Replace('/', '_');
            name = name.Replace('*', '_');
            name = name.Replace('?', '_');
            name = name.Replace('<', '_');
            name = name.Replace('>', '_');
            name = name.Replace('"', '_');
            name = name.Replace('|', '_');
            name = name.Replace(':', '_');
            return new AFile(path + name);

        }
        /// <summary>
        /// Replaces the same character set as getFullname, for a single name that is not yet joined
        /// to a path.
        /// </summary>
        public static string escapeIFileChar(string name)
        {
            name = name.Replace('\\', '_');
            name = name.Replace('/', '_');
            name = name.Replace('*', '_');
            name = name.Replace('?', '_');
            name = name.Replace('<', '_');
            name = name.Replace('>', '_');
            name = name.Replace('"', '_');
            name = name.Replace('|', '_');
            name = name.Replace(':', '_');
            return name;
        }
        /// <summary>
        /// Produces a bare name such as DeviceHistory_yyyyMMdd.log with no folder; callers append
        /// it under a monthly Data_yyyyMM folder.
        /// </summary>
        public static AFile getLogName(string name, DateTime date)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append(name).Append("_");
            buffer.Append(formatIFile(date));
            buffer.Append(".log");
            return new AFile(buffer.ToString());
        }
        /// <summary>
        /// Returns a string rather than an AFile; getDeviceTxtActivity passes it with a file name
        /// to getFullname. The folder is Archive\Device_00042\Activity\Data_yyyyMM\.
        /// </summary>
        public static string getDeviceActivityDirectory(int deviceID, DateTime date)
        {
            lock (typeof(IFileSystem))
            {
                AStringBuilder buffer = new AStringBuilder();
                buffer.Append("Archive\\");
                buffer.Append("Device_").Append(formatDevice(deviceID)).Append("\\");
                buffer.Append("Activity\\");
                buffer.Append("Data_").Append(formatDirectory(date)).Append("\\");
                return getFullname(Root, buffer.ToString()).ToString();
            }
        }
        /// <summary>
        /// Domain counterpart of getDeviceActivityDirectory, under
        /// Archive\Domain_&lt;name&gt;\Activity\Data_yyyyMM\.
        /// </summary>
        public static string getDomainActivityDirectory(string domain, DateTime date)
        {
            lock (typeof(IFileSystem))
            {
                AStringBuilder buffer = new AStringBuilder();
                buffer.Append("Archive\\");
                buffer.Append("Domain_").Append(formatDomain(domain)).Append("\\");
                buffer.Append("Activity\\");
                buffer.Append("Data_").Append(formatDirectory(date)).Append("\\");
                return getFullname(Root, buffer.ToString()).ToString();
            }
        }
        public static AFile getDomainActivityRoot(string domain)
        {
            return getFullname(getDomain(domain), "Activity");
        }
        /// <summary>
        /// Activity text file in the device's monthly Activity folder, named
        /// Txt00042-yyMMdd-HHmmss-type.txt with date and hour taken from one timestamp;
        /// getTxtPattern matches these names.
        /// </summary>
        public static AFile getDeviceTxtActivity(int deviceID, DateTime date, int type)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Txt");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(formatDate(date)).Append("-");
            buffer.Append(formatHour(date)).Append("-");
            buffer.Append(type);
            buffer.Append(".txt");
            return getFullname(getDeviceActivityDirectory(deviceID, date), buffer.ToString());
        }
        /// <summary>
        /// Domain activity files reuse the device naming with device 0, so every name starts with
        /// Txt00000 and only the folder tells domains apart.
        /// </summary>
        public static AFile getDomainTxtActivity(string domain, DateTime date, int type)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Txt");
            buffer.Append(formatDevice(0)).Append("-");
            buffer.Append(formatDate(date)).Append("-");
            buffer.Append(formatHour(date)).Append("-");
            buffer.Append(type);
            buffer.Append(".txt");
            return getFullname(getDomainActivityDirectory(domain, date), buffer.ToString());
        }
        /// <summary>
        /// Same name as the device activity file, but placed in Root\Inbox.
        /// </summary>
        public static AFile getInboxTxtActivity(int deviceID, DateTime date, int type)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Inbox\\");
            buffer.Append("Txt");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(formatDate(date)).Append("-");
            buffer.Append(formatHour(date)).Append("-");
            buffer.Append(type);
            buffer.Append(".txt");
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Wildcards replace the date and hour fields, so the pattern selects one device and one
        /// type across all times, e.g. Txt00042-*-*-5.txt.
        /// </summary>
        public static string getTxtPattern(int deviceID, int type)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Txt");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append("*-");
            buffer.Append("*-");
            buffer.Append(type);
            buffer.Append(".txt");
            return buffer.ToString();
        }
        /// <summary>
        /// All types of one device: Txt00042-*-*-*.txt.
        /// </summary>
        public static string getTxtPattern(int deviceID)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Txt");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append("*-");
            buffer.Append("*-");
            buffer.Append("*.txt");
            return buffer.ToString();
        }
        private static string getPageFolder(int pageType)
        {
            return IPageTypeID.getPageFolder(pageType);
        }
        /// <summary>
        /// Archive\Device_00042\Flash\ followed by the folder that IPageTypeID gives for the page
        /// type.
        /// </summary>
        public static AFile getPageRoot(int deviceID, int pageType)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Archive\\");
            buffer.Append("Device_").Append(formatDevice(deviceID)).Append("\\");
            buffer.Append("Flash\\");
            buffer.Append(getPageFolder(pageType));
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// Same Flash layout, rooted at a caller-supplied device folder instead of Root.
        /// </summary>
        public static AFile getPageRoot(string devicePath, int pageType)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Flash\\");
            buffer.Append(getPageFolder(pageType));
            return getFullname(devicePath, buffer.ToString());
        }
        /// <summary>
        /// Appends the monthly folder of the key's begin time. With no begin time the folder is
        /// Data_ followed by as many zeros as a yyyyMM stamp has digits, i.e. Data_000000, which
        /// keeps undated pages out of every dated month.
        /// </summary>
        public static AFile getPageDirectory(int deviceID, BinMeasureKey key)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Data_");
            if (key.BeginDateTime == null)
            {
                // Only the length of the formatted current time is used here, not its value.
                int lbound = formatDirectory(DateTime.Now).Length;
                for (int lb = 0; lb < lbound; lb++)
                {
                    buffer.Append('0');
                }

            }
            else
            {
                buffer.Append(formatDirectory(key.BeginDateTime.Value));
            }
            buffer.Append("\\");
            return getFullname(getPageRoot(deviceID, key.PageType.Value), buffer.ToString());
        }
        /// <summary>
        /// Same folder rule as the device-ID overload, rooted at a caller-supplied device path.
        /// </summary>
        public static AFile getPageDirectory(string devicePath, BinMeasureKey key)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Data_");
            if (key.BeginDateTime == null)
            {
                int lbound = formatDirectory(DateTime.Now).Length;
                for (int lb = 0; lb < lbound; lb++)
                {
                    buffer.Append('0');
                }

            }
            else
            {
                buffer.Append(formatDirectory(key.BeginDateTime.Value));
            }
            buffer.Append("\\");
            return getFullname(getPageRoot(devicePath, key.PageType.Value), buffer.ToString());
        }
        /// <summary>
        /// Lists every page of one device, page type and measure type; the six remaining dash
        /// fields are wildcards, e.g. Page00042-1-3-*-*-*-*-*-*.page.
        /// </summary>
        public static string getPagePattern(int deviceID, int pageType, int measureType)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Page");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(pageType).Append("-");
            buffer.Append(measureType).Append("-");
            buffer.Append("*-");
            buffer.Append("*-");
            buffer.Append("*-");
            buffer.Append("*-");
            buffer.Append("*-");
            buffer.Append("*.page");
            return buffer.ToString();
        }
        /// <summary>
        /// Fixes the key's range and requires status 2, leaving the sampler mask and both page
        /// times open. An open key bound is written as its sentinel, so it matches only names that
        /// stored the same sentinel.
        /// </summary>
        public static string getCompleteMissingPagePattern(int deviceID, BinMeasureKey key)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Page");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(key.PageType).Append("-");
            buffer.Append(key.MeasureType).Append("-");
            if (key.BeginDateTime == null)
            {
                buffer.Append(LBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.BeginDateTime.Value));
            }
            buffer.Append("-");
            if (key.EndDateTime == null)
            {
                buffer.Append(UBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.EndDateTime.Value));
            }
            buffer.Append("-");
            buffer.Append("*-");
            buffer.Append("*-");
            buffer.Append("*-");
            buffer.Append("2.page");
            return buffer.ToString();
        }
        /// <summary>
        /// Fixes the device, both types, the key range and the sampler mask as written by
        /// SamplerUtility.toBinary, leaving the two page times and the status open. A null deviceID
        /// writes Page- with an empty device field.
        /// </summary>
        public static string getPagePattern(int? deviceID, BinMeasureKey key)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Page");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(key.PageType).Append("-");
            buffer.Append(key.MeasureType).Append("-");
            if (key.BeginDateTime == null)
            {
                buffer.Append(LBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.BeginDateTime.Value));
            }
            buffer.Append("-");
            if (key.EndDateTime == null)
            {
                buffer.Append(UBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.EndDateTime.Value));
            }
            buffer.Append("-");
            string mask = SamplerUtility.toBinary(key.SamplerMask);
            buffer.Append(mask).Append("-");
            buffer.Append("*-");
            buffer.Append("*-");
            buffer.Append("*.page");
            return buffer.ToString();
        }
        /// <summary>
        /// Adds the page's own begin and end times to the fixed fields of getPagePattern, leaving
        /// only the status open; null times become the low and high sentinels.
        /// </summary>
        public static string getPageStatusPattern(int deviceID, BinMeasureKey key, DateTime? beginDateTime, DateTime? endDateTime)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Page");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(key.PageType).Append("-");
            buffer.Append(key.MeasureType).Append("-");
            if (key.BeginDateTime == null)
            {
                buffer.Append(LBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.BeginDateTime.Value));
            }
            buffer.Append("-");
            if (key.EndDateTime == null)
            {
                buffer.Append(UBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.EndDateTime.Value));
            }
            buffer.Append("-");
            string mask = SamplerUtility.toBinary(key.SamplerMask);
            buffer.Append(mask).Append("-");
            if (beginDateTime == null)
            {
                buffer.Append(LBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(beginDateTime.Value));
            }
            buffer.Append("-");
            if (endDateTime == null)
            {
                buffer.Append(UBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(endDateTime.Value));
            }
            buffer.Append("-");
            buffer.Append("*.page");
            return buffer.ToString();
        }
        /// <summary>
        /// Produces the same string as getPagePattern(int?, BinMeasureKey) for a non-null device
        /// ID.
        /// </summary>
        public static string getPageSamplerPattern(int deviceID, BinMeasureKey key)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Page");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(key.PageType).Append("-");
            buffer.Append(key.MeasureType).Append("-");
            if (key.BeginDateTime == null)
            {
                buffer.Append(LBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.BeginDateTime.Value));
            }
            buffer.Append("-");
            if (key.EndDateTime == null)
            {
                buffer.Append(UBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.EndDateTime.Value));
            }
            buffer.Append("-");
            string mask = SamplerUtility.toBinary(key.SamplerMask);
            buffer.Append(mask).Append("-");
            buffer.Append("*-");
            buffer.Append("*-");
            buffer.Append("*.page");
            return buffer.ToString();
        }
        /// <summary>
        /// Full path of one page file: the key's monthly page directory joined with the exact name
        /// from getDevicePagePattern with pattern false, so missing times become sentinels.
        /// </summary>
        public static AFile getDevicePage(int deviceID, BinMeasureKey key, DateTime? beginDateTime, DateTime? endDateTime, int? pageStatus)
        {
            return getFullname(getPageDirectory(deviceID, key), getDevicePagePattern(deviceID, key, beginDateTime, endDateTime, pageStatus, false));
        }
        /// <summary>
        /// Strips any folder part, splits the name on dashes and parses field 6.
        /// Page00042-1-3-KB-KE-MASK-B-E-S.page splits into Page00042, 1, 3, KB, KE, MASK, B, E,
        /// S.page. Index 6 is therefore B, the page's own begin time, not the key's.
        /// </summary>
        public static DateTime getPageBeginDate(string name)
        {
            DateTime? beginDate = default(DateTime?);
            try
            {
                // A forward slash is looked for first; a backslash is used only when no forward
                // slash is present.
                int ir1 = name.LastIndexOf('/');
                if (ir1 == -1)
                    ir1 = name.LastIndexOf('\\');
                if (ir1 != -1)
                    name = name.Substring(ir1 + 1);
                name = StringUtility.splitText(name, '-')[6];
                beginDate = DateTime.ParseExact(name, DATETIME_FORMATTER,CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                beginDate = null;
            }
            return beginDate.Value;
        }
        /// <summary>
        /// Reverses getDevicePagePattern: the nine-wildcard template captures each dash field of
        /// the name in order. Fields 0 to 2 are integers, 3, 4, 6 and 7 are yyMMddHHmmss times, and
        /// field 5 is read in base 2, so 0101 gives mask 5. Any field that fails to parse or
        /// convert leaves key null, so callers must handle a null result.
        /// </summary>
        public static PageFileKey getPageFileKey(AFile source)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Page");
            buffer.Append("*").Append("-");
            buffer.Append("*").Append("-");
            buffer.Append("*").Append("-");
            buffer.Append("*").Append("-");
            buffer.Append("*").Append("-");
            buffer.Append("*").Append("-");
            buffer.Append("*").Append("-");
            buffer.Append("*").Append("-");
            buffer.Append("*").Append(".page");
            PageFileKey key = null;
            IList<string> patterns = new StringMatcher(buffer.ToString()).matches(source.Name, true, true);
            if (patterns != null && patterns.Count > 0)
            {
                try
                {
                    int deviceID = int.Parse(patterns[0]);
                    int pageType = int.Parse(patterns[1]);
                    int measureType = int.Parse(patterns[2]);
                    DateTime beginDate = (DateTime)parseDateTime(patterns[3]);
                    DateTime endDate = (DateTime)parseDateTime(patterns[4]);
                    int mask = Convert.ToInt32(patterns[5].TrimEnd(), 2);
                    DateTime uploadDate = (DateTime)parseDateTime(patterns[6]);
                    DateTime writeDate = (DateTime)parseDateTime(patterns[7]);
                    int pageStatus = int.Parse(patterns[8]);
                    string filename = null;
                    key = new PageFileKey(beginDate, endDate, mask, uploadDate, writeDate, pageStatus, filename)
                    {
                        DeviceID = deviceID,
                        PageType = pageType,
                        MeasureType = measureType,
                        Source = source
                    };
                }
                catch (Exception e)
                {
                }
            }
            return key;
        }
        public static string getDevicePagePattern(int deviceID, BinMeasureKey key, DateTime? beginDateTime, DateTime? endDateTime, int? pageStatus, bool pattern)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Page");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(key.PageType).Append("-");
            buffer.Append(key.MeasureType).Append("-");
            if (key.BeginDateTime == null)
            {
                buffer.Append(pattern ? "*" : LBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.BeginDateTime.Value));
            }
            buffer.Append("-");
            if (key.EndDateTime == null)
            {
                buffer.Append(pattern ? "*" : UBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.EndDateTime.Value));
            }
            buffer.Append("-");
            string mask = SamplerUtility.toBinary(key.SamplerMask);
            buffer.Append(mask).Append("-");
            if (beginDateTime == null)
            {
                buffer.Append(pattern ? "*" : LBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(beginDateTime.Value));
            }
            buffer.Append("-");
            if (endDateTime == null)
            {
                buffer.Append(pattern ? "*" : UBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(endDateTime.Value));
            }
            buffer.Append("-");
            // The status is written as its number unless it is null and pattern is true, in which
            // case it becomes *.
            buffer.Append(pageStatus == null && pattern == true ? "*" : pageStatus.Value.ToString());
            buffer.Append(".page");
            return buffer.ToString();
        }
        /// <summary>
        /// Fixes the key fields, the mask, the page end time and the status, leaving only the page
        /// begin time open, so it finds pages that end at a given time whatever their start.
        /// </summary>
        public static string getPageDatePattern(int deviceID, BinMeasureKey key, DateTime? endDateTime, int pageStatus)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Page");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(key.PageType).Append("-");
            buffer.Append(key.MeasureType).Append("-");
            if (key.BeginDateTime == null)
            {
                buffer.Append(LBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.BeginDateTime.Value));
            }
            buffer.Append("-");
            if (key.EndDateTime == null)
            {
                buffer.Append(UBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(key.EndDateTime.Value));
            }
            buffer.Append("-");
            string mask = SamplerUtility.toBinary(key.SamplerMask);
            buffer.Append(mask).Append("-");
            buffer.Append("*-");
            if (endDateTime == null)
            {
                buffer.Append(UBOUND_DATE);
            }
            else
            {
                buffer.Append(formatDateTime(endDateTime.Value));
            }
            buffer.Append("-");
            buffer.Append(pageStatus);
            buffer.Append(".page");
            return buffer.ToString();
        }
        /// <summary>
        /// Pressure events are stored as Device_00042\Pressure\EventPage00042-yyMMddHHmmss.page,
        /// one file per event time.
        /// </summary>
        public static AFile getDevicePressureEventPage(int deviceID, DateTime pageDateTime)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("EventPage");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(formatDateTime(pageDateTime));
            buffer.Append(".page");
            return getFullname(getDevicePressureRoot(deviceID), buffer.ToString());
        }
        /// <summary>
        /// Bare firmware name Firmware00042-yyMMdd-HHmmss-success.dat with no folder; date and time
        /// are separate fields here, unlike the single stamp in getDeviceFirmwareStore.
        /// </summary>
        public static AFile getFirmwareName(int deviceID, DateTime date, int success)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Firmware");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append(formatDate(date)).Append("-");
            buffer.Append(formatHour(date)).Append("-");
            buffer.Append(success);
            buffer.Append(".dat");
            return new AFile(buffer.ToString());
        }
        /// <summary>
        /// Bare temporary name Firmware00042-temp.dat, one per device, with no folder.
        /// </summary>
        public static AFile getFirmwareTempFile(int deviceID)
        {
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Firmware");
            buffer.Append(formatDevice(deviceID)).Append("-");
            buffer.Append("temp.dat");
            return new AFile(buffer.ToString());
        }
        /// <summary>
        /// A null or empty domain falls back to a fixed folder name. The domain is used as given,
        /// without formatDomain, and the file is monthly: Trace\&lt;domain&gt;\Trace_yyyyMM.txt.
        /// </summary>
        public static AFile getTraceLog(string domain, DateTime date)
        {
            if (domain == null || domain.Length == 0)
            {
                domain = "webprocat";
            }
            AStringBuilder buffer = new AStringBuilder();
            buffer.Append("Trace\\");
            buffer.Append(domain).Append("\\");
            buffer.Append("Trace_").Append(formatDirectory(date)).Append(".txt");
            return getFullname(Root, buffer.ToString());
        }
        /// <summary>
        /// A destination that is a directory receives the file under its original name. A
        /// destination with no slash at all is treated as a new name in the source's own folder. In
        /// any other case an existing destination aborts the move. Existence is tested before
        /// destination is rewritten, so the abort applies only to full-path destinations.
        /// </summary>
        public virtual bool move(AFile source, AFile destination)
        {
            long time = DateTimeHelperClass.CurrentUnixTimeMillis();
            if (source == null)
            {
                logger.error(string.Format("SOURCE FILE \"{0}\" DOES NOT EXIST FOR RENAMING!", source));
                return false;
            }
            bool exist = destination.exists();
            if (destination.isDirectory())
            {
                destination = getFullname(destination, source.Name);
            }
            else if (!destination.Path.Contains("\\") && !destination.Path.Contains("/"))
            {
                destination = getFullname(source.getParent(), destination.Name);
            }
            else if (exist)
            {
                logger.error("DESTINATION FILE \"{0}\" ALREADY EXIST FOR RENAMING!", destination);
                return false;
            }
            // Parent folders are created on every move, so a target in a new monthly folder works
            // the first time.
            destination.getParentFile().mkdirs();
            bool success = source.renameTo(destination);
            if (!success)
            {
                logger.error(string.Format("UNABLE TO MOVE INPUT \"{0}\" TO OUTPUT \"{1}\" FILE", source, destination));
            }
            else
            {
                // Elapsed time is counted from method entry, so it includes the mkdirs call; only
                // moves that take over 1000 ms are logged.
                time = DateTimeHelperClass.CurrentUnixTimeMillis() - time;
                if (time > 1000)
                {
                    logger.info(string.Format("FILE \"{0}\" CORRECTLY MOVED INTO \"{1}\" IN {2} MILLISECONDS...BUSY TIMES! :(", source, destination, time), source, destination, time);
                }
            }
            return success;
        }
        /// <summary>
        /// Streams the source into the destination in 1024-byte blocks. success is set only after
        /// both streams are flushed and disposed inside the try. Any exception is logged and leaves
        /// success false. The finally block disposes again inside its own try, so an error there
        /// cannot replace the result.
        /// </summary>
        public virtual bool copy(AFile source, AFile destination)
        {
            bool success = false;
            Stream input = null;
            Stream output = null;
            try
            {
                long time = DateTimeHelperClass.CurrentUnixTimeMillis();
                input = source.OpenFile(false);
                output = destination.OpenFile(true);
                // The runtime lets an sbyte[] be viewed as byte[] through object, and the casts in
                // the loop rely on that.
                sbyte[] buffer = new sbyte[1024];
                int length;
                while ((length = input.Read((byte[])(object)buffer, 0, buffer.Length)) > 0)
                    output.Write((byte[])(object)buffer, 0, length);
                input.Dispose();
                output.Flush();
                output.Dispose();
                success = true;
                time = DateTimeHelperClass.CurrentUnixTimeMillis() - time;
                if (time > 1000)
                {
                    logger.info(string.Format("FILE \"{0}\" CORRECTLY COPIED INTO \"{1}\" IN {2} MILLISECONDS...BUSY TIMES! :(", source, destination, time), source, destination, time);
                }
            }
            catch (Exception e)
            {
                LoggingException.exception(e);
            }
            finally
            {
                try
                {
                    input.Dispose();
                    output.Flush();
                    output.Dispose();
                }
                catch (Exception e)
                {
                }
            }
            return success;
        }
        /// <summary>
        /// A null source counts as already deleted; otherwise the result of AFile.delete decides,
        /// and a failure is logged.
        /// </summary>
        public virtual bool delete(AFile source)
        {
            bool success = source == null;
            success = success || source.delete();
            if (!success)
            {
                logger.error(string.Format("UNABLE TO DELETE \"{0}\" FILE", source), source);
            }
            return success;
        }
        /// <summary>
        /// Returns the cached FileIO for this path, or creates one with a fresh request ID, and
        /// raises its reference count on every call, so each caller holds one reference. There is
        /// only ever the one FileSystem instance, so locking it guards the static map.
        /// </summary>
        internal virtual FileIO get(AFile source)
        {
            lock (this)
            {
                var path = source.Path;
                var newFile = files[path];
                if (newFile == null)
                {
                    // Entries are keyed by source.Path, so two AFile objects with the same path
                    // share one FileIO.
                    newFile = new FileIO(genRequestID(), singleton, source);
                    files.Add(path, newFile);
                }
                newFile.incReference();
                return newFile;
            }
        }
        /// <summary>
        /// Removes the entry only when the FileIO reports no remaining references; the count itself
        /// is not changed here.
        /// </summary>
        internal virtual void dispose(FileIO source)
        {
            lock (this)
            {
                string path = source.Fullname;
                if (source.Reference <= 0)
                {
                    files.Remove(path);
                }
            }
        }
        /// <summary>
        /// Empties the cache without calling anything on the cached FileIO objects.
        /// </summary>
        internal virtual void disposeAll()
        {
            lock (this)
            {
                files.Clear();
            }
        }

        private bool lockFile(AFile file, long waiting)
        {
            return false;
        }

        private bool releaseFile(AFile file)
        {
            return false;
        }

        private void releaseAll()
        {
        }

        /// <summary>
        /// Dump files live in Root\Dump\&lt;name&gt; and are returned as shared, reference-counted
        /// FileIO objects.
        /// </summary>
        public static FileIO getDump(string name)
        {
            lock (typeof(FileSystem)){
                AFile source = getFullname(Root, "Dump", name);
                return Instance.get(source);
            }
        }

        /// <summary>
        /// Accepts an entry only when its kind matches the flags and its name matches the pattern.
        /// With includeFiles true and includeDirectories false only files pass, and with the flags
        /// reversed only directories pass.
        /// </summary>
        private class MatcherFilter : AFileFilter
        {
            internal readonly bool ignoreCase;
            internal readonly bool includeDirectories;
            internal readonly bool includeFiles;
            internal readonly StringMatcher matcher;
            internal MatcherFilter(bool includeFiles, bool includeDirectories, string pattern, bool ignoreCase)
            {
                this.includeDirectories = includeDirectories;
                this.includeFiles = includeFiles;
                matcher = new StringMatcher(pattern);
                this.ignoreCase = ignoreCase;
            }
            public virtual bool accept(AFile file)
            {
                // Matching uses AFile.Name alone, so the pattern applies to the last component,
                // not to the full path.
                return file.isDirectory() == includeDirectories && !file.isDirectory() == includeFiles && matcher.match(file.Name, ignoreCase);
            }
        }
    }
}
