using System;
using System.Collections.Generic;
using System.IO;
using GalviNia.encode;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.sms;
using GalviNia.message.tcp;
using GalviNia.service;
using GalviNia.utility;
using TorneLor.utility;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.logger
{
    public class Logger
    {

        /**
         * Used in the method coniugateVerb
         */
        private static readonly SortedMap<string, IList<string>> IRREGULAR_VERBS = new SortedMap<string, IList<string>>();
        static Logger()
        {
            // Applied before any entry can be pushed, because pushEntry filters every entry
            // against ServiceContext.LoggerCategoryMask.
            ServiceContext.applyDefault();
            // Filled once, when the type is first used. Later reads in coniugateVerb take the same
            // lock.
            lock (IRREGULAR_VERBS)
            {
                // Each list holds the success form at index 0 and the in-progress form at index 1,
                // as coniugateVerb reads them.
                IRREGULAR_VERBS["SEND"] = new List<string> { "SENT", "SENDING" };
                IRREGULAR_VERBS["PLAY"] = new List<string> { "PLAYED", "PLAYING" };
                IRREGULAR_VERBS["READ"] = new List<string> { "READ", "READING" };
                IRREGULAR_VERBS["FIND"] = new List<string> { "FOUND", "FOUND" };
                IRREGULAR_VERBS["FOUND"] = new List<string> { "FOUND", "FOUNDING" };
                IRREGULAR_VERBS["BEGIN"] = new List<string> { "BEGAN", "BEGINNING" };
                IRREGULAR_VERBS["COPY"] = new List<string> { "COPIED", "COPYING" };
                IRREGULAR_VERBS["CUT"] = new List<string> { "CUT", "CUTTING" };
                IRREGULAR_VERBS["PUT"] = new List<string> { "PUTTED", "PUTTING" };
                IRREGULAR_VERBS["SET"] = new List<string> { "SET", "SETTING" };
                IRREGULAR_VERBS["STOP"] = new List<string> { "STOPPED", "STOPPING" };
                IRREGULAR_VERBS["GET"] = new List<string> { "GOT", "GETTING" };
                IRREGULAR_VERBS["DO"] = new List<string> { "DONE", "DOING" };
            }
        }

        /**
         * Build a logger reference
         *
         * @param className Class name or user-friende name/tag
         */
        public Logger(string className) : this(4, className)
        {
        }


        /**
         * Build a logger reference
         *
         * @param clazz The logger class
         */
        public Logger(Type clazz) : this(4, clazz.FullName)
        {
        }

        /**
         * Build a logger reference
         *
         * @param sourceID  The log source ID (class or method)
         * @param filename  Class name or user-friende name/tag
         */
        public Logger(int? sourceID, string filename)
        {
            // The shared LoggerManager queue receives the entries of every logger instance, so
            // flush affects all of them.
            queue = LoggerManager.Instance;
            StartDate = DateTime.Now;
            this.sourceID = sourceID;
            this.filename = filename;
            instanceID = null;
            deviceID = null;
            // New loggers write to the queue without flushing and mark their entries for console
            // output. Both flags can be changed through their properties.
            autoFlush = false;
            console = true;
            messageUtility = MessageUtilityFactory.DefaultMessageUtility;
        }

        /**
         * The m_filename for this logger instance
         */
        private readonly string filename;



        /**
         * The sort identifier for this logger instance
         */
        private readonly int? sourceID;

        /** Choose the instance ID of this logger. It used by the system when there are two or more
         * instances of the same logger. */
        private int? instanceID;

        /** Choose the device ID of this logger. It used by the system when there are two or more
         * logger instances of the same device. */
        private int? deviceID;


        /** If true all logger entry will flush on disk at any push invocation. */
        private bool autoFlush;

        /* Set true pushing always the log entries onto console (system output) also. */
        private bool console;

        /** Message utility. */
        private readonly IMessageUtility messageUtility;

        /** Logger queue handler. */
        private readonly ILoggerQueue queue;

        /** Domain. */
        private string domain;

        /**
         * Get the m_filename
         *
         * @return the m_filename
         */
        public virtual string Filename
        {
            get
            {
                return filename;
            }
        }

        /**
         * Get the sort ID
         *
         * @return the sort ID
         */
        public virtual int? SourceID
        {
            get
            {
                return sourceID;
            }
        }

        /**
         * Get the device ID
         *
         * @return the device ID
         */
        public virtual int? DeviceID
        {
            get
            {
                return deviceID;
            }
            set
            {
                // Logs only when a non-null ID differs from the current one. Setting null, or the
                // same value again, is silent.
                bool changed = value != null && CompareUtility.compare(0, value, deviceID) != 0;
                deviceID = value;
                if (changed)
                {
                    debug("CHOOSE DEVICE-ID %s", deviceID);
                }
            }
        }

        /**
         * Get the instance ID
         *
         * @return the instance ID
         */
        public virtual int? InstanceID
        {
            get
            {
                return instanceID;
            }
            set
            {
                this.instanceID = value;
            }
        }


        /**
         * Get the date is start time
         *
         * @return the date start time
         */
        public virtual DateTime StartDate { get; }

        /**
         * Get the domain
         *
         * @return the domain
         */
        public virtual string Domain
        {
            get
            {
                return this.domain;
            }
            set
            {
                this.domain = value;
            }
        }


        /** User. */
        private string username;

        /**
         * Get the user
         *
         * @return the user
         */
        public virtual string Username
        {
            get
            {
                return username;
            }
            set
            {
                this.username = value;
            }
        }

        /**
         * Get the automatic push onto disk flag
         *
         * @return the automatic push onto disk flag
         */
        public virtual bool AutoFlush
        {
            get
            {
                return autoFlush;
            }
            set
            {
                this.autoFlush = value;
            }
        }

        /** The pther loggers where to push messages. */
        private Logger[] loggers;

        /**
         * Get the loggers where to push messages
         *
         * @return the other loggers
         */
        public virtual Logger[] Loggers
        {
            get
            {
                return loggers;
            }
            set
            {
                this.loggers = value;
            }
        }


        /**
         * Get the console
         *
         * @return the console flag
         */
        public virtual bool Console
        {
            get
            {
                return console;
            }
            set
            {
                this.console = value;
            }
        }


        /**
         * It coniugates a verb
         *
         * @param success true to coniugate a successfullt action, false otherwise
         * @param verb    the verb to coniugate
         * @return the coniugated verb
         */
        private static string coniugateVerb(bool success, string verb)
        {
            // Lookup keys are upper case, so "find" and "FIND" both match the table.
            verb = verb.ToUpper();
            IList<string> irregList = null;
            lock (IRREGULAR_VERBS)
            {
                irregList = IRREGULAR_VERBS[verb];
            }
            string newverb = null;
            try
            {
                // Index 0 is the success form and index 1 the in-progress form. Any failure in the
                // lookup or the indexing leaves newverb null, so the regular rules below apply.
                newverb = irregList[success ? 0 : 1];
            }
            catch (Exception)
            {
                newverb = null;
            }
            if (newverb == null || newverb.Length == 0)
            {
                if (success)
                {
                    // Simple rule for regular ED verb coniugation
                    if (verb.EndsWith("E", StringComparison.OrdinalIgnoreCase))
                    {
                        // A final E takes only D, for example "CREATE" becomes "CREATED", while
                        // "LOAD" becomes "LOADED".
                        newverb = verb + "D";
                    }
                    else
                    {
                        newverb = verb + "ED";
                    }
                }
                else
                {
                    // Simple rule for regular ING verb coniugation
                    if (verb.EndsWith("N", StringComparison.OrdinalIgnoreCase))
                    {
                        // A final N is doubled, for example "RUN" becomes "RUNNING".
                        newverb = verb + "NING";
                    }
                    else if (verb.EndsWith("E", StringComparison.OrdinalIgnoreCase))
                    {
                        // A final E is dropped before ING, for example "MAKE" becomes "MAKING".
                        newverb = verb.Substring(0, verb.Length - 1) + "ING";
                    }
                    else
                    {
                        newverb = verb + "ING";
                    }
                }
            }
            return newverb;
        }

        /// <summary>
        /// Generate a instnace id.
        /// </summary>
        /// <returns></returns>
        private static int? genInstanceID()
        {
            // Locks on the type, so concurrent newLoggerInstance calls never get the same ID.
            // Pre-increment makes the first ID 1.
            lock (typeof(Logger))
            {
                return ++INSTANCEID;
            }
        }

        /**
         * Get the name of this logger, concatenating m_filename and instance ID.
         *
         * @return the name
         */
        public override string ToString()
        {
            string name = null;
            // A null or non-positive instance ID gives the bare filename. Otherwise the ID is
            // appended with no separator, for example "Foo" with ID 3 gives "Foo3".
            if (instanceID == null || instanceID <= 0)
            {
                name = filename;
            }
            else
            {
                name = (filename + instanceID);
            }
            return name;
        }

        /**
         * Build a new dummy logger instance, that is a new logger instance with the same m_filename and sort ID.
         *
         * @return the logger new instance
         */
        public virtual Logger newLoggerInstance()
        {
            // The copy keeps only sourceID and filename. Device ID, user, domain, flags and
            // forwarding loggers start again from the constructor defaults.
            return new Logger(sourceID, filename) { instanceID = genInstanceID() };
        }

        /* Last instance ID. */
        private static int INSTANCEID;




        /**
         * Check an object is not null. If the object is null launch an LoggerThrownException exception.
         *
         * @param value the object for check
         */
        public virtual void assertNotNull(object value)
        {
            if (value == null)
            {
                // throwException always throws, so execution never continues past a failed
                // assertion.
                throwException("VALUE MUST BE NOT NULL");
            }
        }

        /**
         * Check an object is null. If the object is not null launch an LoggerThrownException exception.
         *
         * @param value the object for check
         */
        public virtual void assertNull(object value)
        {
            if (value != null)
            {
                throwException(string.Format("VALUE \"{0}\" OF CLASS {1} MUST BE NOT NULL", value, value.GetType()), value, value.GetType());
            }
        }

        /**
         * Check if a boolean condition is true. If the condition is false launch an LoggerThrownException exception.
         *
         * @param value the condition for check
         */
        public virtual void assertTrue(bool value)
        {
            if (!value)
            {
                throwException("VALUE MUST BE TRUE");
            }
        }

        /**
         * Check if a boolean condition is false. If the condition is true launch an LoggerThrownException exception.
         *
         * @param value the condition for check
         */
        public virtual void assertFalse(bool value)
        {
            if (value)
            {
                throwException("VALUE MUST BE FALSE");
            }
        }

        /**
         * Check if an object is equal to another object. If the values are different launch an LoggerThrownException exception.
         *
         * @param value1 the first value
         * @param value2 the second value
         */
        public virtual void assertEquals(object value1, object value2)
        {
            // Covers two nulls and the same reference. Otherwise, if only one side is null, the
            // assertion fails.
            if (value1 == value2)
            {
                return;
            }
            if (value1 != null && value2 != null)
            {
                if (!value1.Equals(value2))
                {
                    throwException(string.Format("VALUE #1 \"{0}\" MUST BE EQUAL AT VALUE #2 \"{1}\"", value1, value2), value1, value2);
                }
            }
            else
            {
                throwException(string.Format("VALUE #1 \"{0}\" MUST BE EQUAL AT VALUE #2 \"{1}\"", value1, value2), value1, value2);
            }
        }

        /**
         * Assert a message.
         *
         * @param exact     the exact text
         * @param compare   the message for compare
         * @param excludes  the text indexes and theyr text values for exclude comparison. The
         *                  the index can be negative. I.e. assertMessageEquals(exact, compare, 0,
         *                  null, -1, null) exclude first and last text from compare.
         */
        public virtual void assertMessageEquals(string exact, string compare, params object[] excludes)
        {
            // Both texts go through EncoderUtility.removeTx before splitting, so whatever it
            // strips never takes part in the comparison.
            exact = EncoderUtility.removeTx(exact);
            compare = EncoderUtility.removeTx(compare);

            string[] exactSplitted = StringUtility.splitText(exact, ';');
            string[] compareSplitted = StringUtility.splitText(compare, ';');
            // Two null splits count as equal. A single null split fails.
            if (compareSplitted == null && exactSplitted == null)
            {
                return;
            }
            if (compareSplitted == null || exactSplitted == null)
            {
                throwException(string.Format("ERRORS COMPARATING EXACT TEXT \"{0}\" WITH COMPARE TEXT \"{1}\", ", exact, compare) + "ONE ARRAY WAS NULL SPLITTING BY \";\" CHARACTER!", exact, compare);
            }
            if (compareSplitted.Length == 0 && exactSplitted.Length == 0)
            {
                return;
            }
            // The field counts must match before any position is compared. A negative exclude
            // index is resolved against this shared length.
            if (compareSplitted.Length != exactSplitted.Length)
            {
                throwException(string.Format("ERRORS COMPARATING EXACT TEXT \"{0}\" WITH COMPARE TEXT \"{1}\",", exact, compare) + string.Format(" SPLIT SIZE BY \";\" CHARACTER OF COMPARE TEXT WAS {0} WHILE OF EXACT ", compareSplitted.Length) + string.Format("TEXT WAS {0}", exactSplitted.Length), exact, compare, compareSplitted.Length, exactSplitted.Length);
            }
            HashMap<int?, string> excludesMap = new HashMap<int?, string>();
            // Excludes come in pairs of index and label. With an odd count every exclude is
            // ignored and all positions are compared.
            if (excludes != null && excludes.Length % 2 == 0)
            {
                try
                {
                    for (int i = 0; i < excludes.Length; i += 2)
                    {
                        // A negative index counts from the end. With 10 fields, -1 gives 9 and -2
                        // gives 8.
                        int index = int.Parse(excludes[i].ToString());
                        if (index < 0)
                        {
                            index = compareSplitted.Length + index;
                        }
                        // Only the index matters for skipping. The label is stored upper-cased but
                        // is never compared with the field text.
                        string text = excludes[i + 1].ToString().ToUpper();
                        excludesMap[index] = text;
                    }
                }
                catch (Exception ex)
                {
                    // A pair that fails to parse is logged. Pairs after it are not read, so those
                    // positions are compared normally.
                    exception(ex);
                }
            }
            bool failed = false;
            for (int i = 0; i < exactSplitted.Length; i++)
            {
                string exactText = exactSplitted[i];
                string compareText = compareSplitted[i];
                // A position is skipped when the exact field is empty, equals the compared field,
                // is listed in excludesMap, or passes isSameDate. Every mismatch is logged before
                // the single throw below.
                if (exactText != null && exactText.Length > 0 && !exactText.Equals(compareText) && excludesMap[i] == null && !isSameDate(compareText, exactText))
                {
                    error(string.Format("SUBTEXT OF COMPARE TEXT \"{0}\" != \"{1}\" OF", compareText, exactText) + string.Format(" EXACT TEXT ON POSITION {0}", i), compareText, exactText, i);
                    failed = true;
                }
            }
            if (failed)
            {
                throwException(string.Format("ERRORS COMPARATING EXACT TEXT \"{0}\" WITH COMPARE TEXT \"{1}\" DUE PREVIOUS ERRORS!", exact, compare), exact, compare);
            }
        }

        /// <summary>
        /// Check if two text are same date.
        /// </summary>
        /// <param name="compareText"></param>
        /// <param name="exactText"></param>
        /// <returns></returns>
        private bool isSameDate(string compareText, string exactText)
        {
            compareText = reduceDate(compareText);
            exactText = reduceDate(exactText);
            // True only when reduceDate turns both texts to null.
            return compareText == null && exactText == null;
        }

        /**
         * Reduce datatime.
         *
         * @param text
         * @return
         */
        private string reduceDate(string text)
        {
            if (text == null)
            {
                return null;
            }
            // Each step only continues if the previous result is non-empty. Each Replace works on
            // the previous result.
            string reduced = text.Replace("-", "");
            if (reduced != null && reduced.Length > 0)
            {
                reduced = reduced.Replace("0", "");
                if (reduced != null && reduced.Length > 0)
                {
                    reduced = reduced.Replace("9", "");
                }
            }
            // An empty result becomes null, which is what isSameDate tests for.
            if (reduced != null && reduced.Length == 0)
            {
                reduced = null;
            }
            return reduced;
        }

        /**
         * Put an exception report into the logger.
         *
         * @param ex the object exception
         */
        public virtual void exception(Exception ex)
        {
            // A LoggerThrownException was already logged by rethrowException before it was thrown,
            // so it is not reported a second time.
            if (ex is LoggerThrownException)
            {
                return;
            }
            // Source 1 marks the stack-trace entries. A logger whose own source is 1 skips the
            // one-line summary and pushes only the trace.
            if (sourceID != 1)
            {
                string exMessage = getExceptionMessage(ex);
                pushLoggerEntry(16, exMessage);
            }
            string exStackTrace = getExceptionStackTrace(ex);
            LoggerEntry entry = new LoggerEntry();
            // Category 16 is the exception category. The trace entry is pushed directly to the
            // queue and is not forwarded to the Loggers array.
            entry.CategoryID = 16;
            entry.Message = exStackTrace;
            entry.Filename = "Exception";
            entry.SourceID = 1;
            pushEntry(entry);
        }

        /**
         * Put a critic exception report into the logger.
         *
         * @param ex the object exception
         */
        public virtual void criticError(Exception ex)
        {
            if (ex is LoggerThrownException)
            {
                return;
            }
            // Same pattern as exception, but the trace entries are tagged with source 65536.
            if (sourceID != 65536)
            {
                string exMessage = getExceptionMessage(ex);
                pushLoggerEntry(16, exMessage);
            }
            string exStackTrace = getExceptionStackTrace(ex);
            LoggerEntry entry = new LoggerEntry { CategoryID = 16, Message = exStackTrace, Filename = "Exception", SourceID = 65536 };
            pushEntry(entry);
        }

        /**
         * Launch an LoggerThrownException exception.
         *
         * @param ex the object exception
         * @throws LoggerThrownException Always
         */
        public virtual void rethrowException(Exception ex)
        {
            // Logged first, so the wrapped exception is skipped by exception() later on and is not
            // reported twice.
            exception(ex);
            throw new LoggerThrownException(ex.Message, ex);
        }

        /**
         * Put an exception message into the logger and throw an LoggerThrownException.
         *
         * @param message    The message to write
         * @param parameters The message parameters.
         * @throws LoggerThrownException Always
         */
        public virtual void throwException(object message, params object[] parameters)
        {
            string text = null;
            // With no parameters the message is used as it is, so braces in a plain message never
            // reach string.Format.
            if (parameters != null && parameters.Length != 0)
            {
                // Composite formatting is used here. The assert methods pass text that is already
                // formatted together with its raw values, so any braces left in the values become
                // placeholders for this second Format call.
                text = string.Format(message.ToString(), parameters);
            }
            else
            {
                text = message.ToString();
            }
            Exception ex = new InvalidOperationException(text);
            rethrowException(ex);
        }

        /**
         * Throw an illegal argument exception.
         *
         * @param format     The message to write
         * @param parameters The message parameters
         * @throws ArgumentException Always
         */
        public virtual void throwArgumentException(object format, params object[] parameters)
        {
            // Uses StringUtility.format, as the log methods do, rather than string.Format. The
            // caller's code never continues past this call.
            throw new ArgumentException(StringUtility.format(format.ToString(), parameters));
        }

        /**
         * Get an message of exception.
         *
         * @param ex The exception
         * @return the message
         */
        private string getExceptionMessage(Exception ex)
        {
            string message = ex.Message;
            // Exceptions with a null or empty message still get a readable placeholder.
            if (message == null || message.Length == 0)
            {
                message = "(unknow problem)";
            }
            AStringBuilder buf = new AStringBuilder();
            buf.Append("EXCEPTION OF [");
            buf.Append(filename);
            buf.Append("] ");
            // Username, device ID and domain are added only when they are set, non-empty and, for
            // the device ID, positive.
            if (username != null && username.Length > 0)
            {
                buf.Append("USERNAME [");
                buf.Append(username);
                buf.Append("] ");
            }
            if (deviceID != null && deviceID > 0)
            {
                buf.Append("DEVICEID [");
                buf.Append((object)deviceID);
                buf.Append("] ");
            }
            if (this.domain != null && this.domain.Length > 0)
            {
                buf.Append("DOMAIN [");
                buf.Append(this.domain);
                buf.Append("] ");
            }
            buf.Append("CAUSED BY [");
            buf.Append(ex.GetType().Name);
            buf.Append("] FOR [");
            buf.Append(message);
            buf.Append("] :(");
            return buf.ToString();
        }

        /**
         * Get the stacktrace message.
         *
         * @param ex The exception
         * @return the stacktrace message
         */
        private string getExceptionStackTrace(Exception ex)
        {
            StringWriter printWriter = new StringWriter();
            string message = getExceptionMessage(ex);
            AStringBuilder sb = new AStringBuilder();
            // The summary line comes first, then the runtime stack trace. The StringWriter is
            // never written to, so it appends nothing.
            sb.Append(message).AppendLine();
            sb.Append(ex.StackTrace);
            sb.Append(printWriter.ToString());
            sb.AppendLine();
            return sb.ToString();
        }

        /**
         * Put an dynamic message into the logger.
         *
         * @param success    If success is true the message is logged in debug mode with a
         *                   "SUCCESSFULLY (coniugated-verb)..." text, else it is logged in error mode
         *                   with an "ERRORS (coniugated-verb)..." text
         * @param phrase     Action phrase (not coniusgated) i.e.: GOT_READING_CONFIGURATION false, CREATED_FILE true, FOUND_KEY true
         * @param    parameters  Message parameters
         */
        public virtual void debug(bool success, object phrase, params object[] parameters)
        {
            // A failed action is logged as an error even when it is called through debug.
            string message = getPhrase(success, phrase);
            if (success)
            {
                debug(message, parameters);
            }
            else
            {
                error(message, parameters);
            }
        }

        /**
         * Put a dynamic message into the logger.
         *
         * @param success    If success is true the message is logged in info mode with a
         *                   "SUCCESSFULLY (coniugated-verb)..." text, else it is logged in error mode
         *                   with an "ERRORS (coniugated-verb)..." text
         * @param phrase     Action phrase (not coniusgated) i.e.: GOT_READING_CONFIGURATION false, CREATED_FILE true, FOUND_KEY true
         * @param    parameters  Message parameters
         * @usage FrameworkLogger.info(true, "GOT MESSAGE")
         */
        public virtual void info(bool success, object phrase, params object[] parameters)
        {
            string message = getPhrase(success, phrase);
            if (success)
            {
                info(message, parameters);
            }
            else
            {
                error(message, parameters);
            }
        }

        /**
         * Get the phrase.
         *
         * @param success IS SUCCESS?
         * @param phrase the phrase
         * @return the result text
         */
        private string getPhrase(bool success, object phrase)
        {
            string where = phrase == null ? "" : phrase.ToString();
            // Splits at the first space only. The verb is conjugated and the rest, with its
            // leading space, is kept as it is. For example, success with "FIND KEY" gives
            // "SUCCESSFULLY FOUND KEY".
            int[] result = { where.IndexOf(" ", StringComparison.OrdinalIgnoreCase) };

            string verb = where;
            // A leading space gives index 0, so the whole phrase is treated as the verb.
            if (result[0] > 0)
            {
                verb = where.Substring(0, result[0]);
                where = where.Substring(result[0]);
            }

            verb = coniugateVerb(success, verb);

            // Build the message..
            AStringBuilder buf = new AStringBuilder();
            if (success)
            {
                buf.Append("SUCCESSFULLY ");
            }
            else
            {
                buf.Append("ERRORS ");
            }
            buf.Append(verb).Append(where);

            return buf.ToString();
        }

        /**
         * Ignore a message.
         *
         * @param message    the message
         * @param parameters the message parameters
         */
        public virtual void dummy(string message, params object[] parameters)
        {
        }


        /**
         * Put a message into the logger for debug mode.
         *
         * @param message    the message for log in debug mode
         * @param parameters the message parameters
         * @usage FrameworkLogger.debug("MESSAGE")
         */
        public virtual void debug(string message, params object[] parameters)
        {
            // Category values are bit flags: 2 debug, 4 info, 8 error, 16 exception. They are
            // tested against the context mask in pushEntry.
            pushLoggerEntry(2, message, parameters);
        }

        /**
         * Put into the logger for debug mode a message to remove into production-build.
         *
         * @param message    the message for log in debug mode
         * @param parameters the message parameters
         * @usage FrameworkLogger.debug_remove("MESSAGE")
         */
        public virtual void debugRemove(string message, params object[] parameters)
        {
            // Behaves exactly like debug. The name only marks calls meant to be removed from
            // production builds.
            debug(message, parameters);
        }

        /**
         * Put a message into the logger for info mode.
         *
         * @param message    the message for log in info mode
         * @param parameters the message parameters
         */
        public virtual void info(string message, params object[] parameters)
        {
            pushLoggerEntry(4, message, parameters);
        }

        /**
         * Put a message into the logger for error mode.
         *
         * @param message    the message for log in error mode
         * @param parameters the message parameters
         */
        public virtual void error(string message, params object[] parameters)
        {
            pushLoggerEntry(8, message, parameters);
        }

        /**
         * Put a message dump into the logger error mode.
         *
         * @param message    Message text
         */
        public virtual void dump(string message)
        {
            pushDumpEntry(8, message);
        }

        /**
         * Put the messages on the disk.
         *
         */
        public virtual void flush()
        {
            queue.flush();
        }

        /**
         * Push an entry onto logger queue. Accept null values.
         *
         * @param entry the logger entry
         */
        private void pushEntry(LoggerEntry entry)
        {
            // A null entry is ignored without error.
            if (entry == null)
            {
                return;
            }
            int? entryCategoryID = entry.CategoryID;
            if (entryCategoryID == null)
            {
                // An entry with no category is treated as an error.
                entry.CategoryID = 8;
            }
            // Entries whose category bit is not in ServiceContext.LoggerCategoryMask are dropped
            // silently. This also happens when there is no queue.
            if ((entry.CategoryID & ServiceContext.LoggerCategoryMask)
                != 0)
            {
                if (queue == null)
                {
                    return;
                }
                queue.writeln(entry);
            }
        }

        /**
         * Assert a logger message.
         *
         * @param categoryID  the message category
         * @param message     the message
         * @param parameters  the message parameters
         */
        protected internal virtual void pushLoggerEntry(int? categoryID, object message, params object[] parameters)
        {
            LoggerEntry entry = new LoggerEntry { CategoryID = categoryID };
            // Formatted here for this logger's own entry. Forwarded loggers receive the raw
            // message and parameters and build their entry with their own filename, IDs, user and
            // domain.
            string complexMessage = StringUtility.format(message.ToString(), parameters);
            entry.Message = complexMessage;
            entry.Parameters = null;
            entry.Filename = filename;
            entry.DeviceID = deviceID;
            entry.Username = username;
            entry.Domain = this.domain;
            entry.SourceID = sourceID;
            entry.InstanceID = instanceID;
            entry.Console = console;
            pushEntry(entry);
            if (loggers != null && loggers.Length != 0)
            {
                foreach (Logger logger in loggers)
                {
                    // Console output is switched off on each target while it receives the
                    // forwarded entry, then restored. Targets also forward to their own Loggers,
                    // so a cycle in these arrays would recurse without end.
                    bool loggerConsole = logger.Console;
                    logger.Console = false;
                    logger.pushLoggerEntry(categoryID, message, parameters);
                    logger.Console = loggerConsole;
                }
            }
            // Flushing writes out the shared queue, which holds the entries of every logger, not
            // only this one's.
            if (autoFlush)
            {
                flush();
            }
        }

        /**
         * Assert a logger message dump.
         *
         * @param categoryID
         * @param message
         */
        private void pushDumpEntry(int? categoryID, object message)
        {
            // Same path as pushLoggerEntry, but with a DumpEntry and no formatting, so the text is
            // kept verbatim.
            LoggerEntry entry = new DumpEntry();
            entry.CategoryID = categoryID;
            string messageText = message.ToString();
            entry.Message = messageText;
            entry.Parameters = null;
            entry.Filename = filename;
            entry.DeviceID = deviceID;
            entry.Username = username;
            entry.Domain = this.domain;
            entry.SourceID = sourceID;
            entry.InstanceID = instanceID;
            entry.Console = console;
            pushEntry(entry);
            if (loggers != null && loggers.Length != 0)
            {
                foreach (Logger logger in loggers)
                {
                    bool loggerConsole = logger.Console;
                    logger.Console = false;
                    logger.pushDumpEntry(categoryID, message);
                    logger.Console = loggerConsole;
                }

            }
            if (autoFlush)
            {
                flush();
            }
        }

        /**
         * Assert encoding and decoding.
         *
         * @param header     the header
         */
        public virtual void assertDecodingEncoding<T, H>(Header<H, T> header, IMessageUtility messageUtility) where T : Header<H, T> where H : Message<T, H>
        {
            MessageEncoder encoder = null;
            EncodingFactory encodingFactory = new EncodingFactory();

            // The cast needs header to be the concrete T. Otherwise it throws before any encoding
            // starts.
            EncodeContext<T, H> encodeContext = new EncodeContext<T, H>((T)header, this);
            encoder = encodingFactory.getMessageEncoder(header.GetType(), messageUtility);
            assertNotNull(encoder);
            debug(string.Format("FACTORY RESULT {0}", encoder), encoder);

            _ = header.MessageAsText;
            encoder.execute(encodingFactory, encodeContext);
            string output = encodeContext.Output;

            debug(string.Format("MESSAGE ENCODED {0}", output), output);
            // Encoding must both finish and produce text. The text is then decoded and encoded
            // again below.
            assertTrue(encodeContext.Complete);
            assertNotNull(output);

            DecodeContext<T, H> decodeContext = new DecodeContext<T, H>(output, this);
            encoder = encodingFactory.getMessageEncoder(header.GetType(), messageUtility);
            assertNotNull(encoder);
            debug(string.Format("FACTORY RESULT {0}", encoder), encoder);
            encoder.execute(encodingFactory, decodeContext);
            // The decode output is cast to the same header type that was encoded.
            Header<H, T> decodedHeader = (Header<H, T>)decodeContext.Output;
            assertTrue(decodeContext.Complete);
            assertNotNull(decodedHeader);
            debug(string.Format("HEADER DECODED {0}", encoder), encoder);

            encoder = encodingFactory.getMessageEncoder(decodedHeader.GetType(), messageUtility);
            assertNotNull(encoder);
            debug(string.Format("FACTORY RESULT {0}", encoder), encoder);
            encodeContext = new EncodeContext<T, H>((T)decodedHeader, this);
            encoder.execute(encodingFactory, encodeContext);

            string output2 = encodeContext.Output;
            debug(string.Format("MESSAGE ENCODED {0}", encoder), output2);
            assertTrue(encodeContext.Complete);
            assertNotNull(output2);

            // The round trip must reproduce the first encoding exactly, character for character.
            assertEquals(output, output2);

            // After the round trip, SMS and binary headers are also checked through the native
            // conversion in messageUtility. Only the first matching type is checked.
            if (header is SmsHeader)
            {
                debug("ASSERTING SMS-NATIVE INTERFACE..");
                assertSmsNative(header as SmsHeader, messageUtility);
                return;
            }
            if (header is BinHeader)
            {
                debug("ASSERTING BIN-NATIVE INTERFACE..");
                assertBinNative(header as BinHeader, messageUtility);
                return;
            }
            if (header is TcpHeader)
            {
                TcpHeader tcpHeader = header as TcpHeader;
                // Operation 302 carries a transport message. Format 1 holds a binary header and
                // format 2 an SMS header. Other formats get no native check.
                if (tcpHeader.hasOperationID(302))
                {
                    TcpTransportMessage tcpContent = tcpHeader.getContent<TcpTransportMessage>();
                    if (tcpContent != null)
                    {
                        if (tcpContent.hasFormat(1))
                        {
                            debug("ASSERTING BIN-NATIVE INTERFACE..");
                            assertBinNative(tcpContent.getContent<BinHeader>(), messageUtility);
                        }
                        else if (tcpContent.hasFormat(2))
                        {
                            debug("ASSERTING SMS-NATIVE INTERFACE..");
                            assertSmsNative(tcpContent.getContent<SmsHeader>(), messageUtility);
                        }
                    }
                }
            }
        }

        /**
         * Assert encoding.
         *
         * @param header     the header
         * @param usage      assertEncoding(header)
         */
        public virtual string assertEncoding<T, H>(Header<H, T> header, IMessageUtility messageUtility = null) where T : Header<H, T> where H : Message<T, H>
        {
            EncodingFactory encodingFactory = new EncodingFactory();
            EncodeContext<T, H> encodeContext = new EncodeContext<T, H>((T)header, this);
            // A null messageUtility is passed through to the context and factory as it is. Only
            // assertDecodingEncoding falls back to no default.
            encodeContext.MessageUtility = messageUtility;
            MessageEncoder encoder = encodingFactory.getMessageEncoder(header.GetType(), messageUtility);
            assertNotNull(encoder);
            debug(string.Format("FACTORY RESULT {0}", encoder), encoder);

            _ = header.MessageAsText;
            encoder.execute(encodingFactory, encodeContext);
            string output = encodeContext.Output;

            debug(string.Format("MESSAGE ENCODED {0}", output), output);
            assertTrue(encodeContext.Complete);
            assertNotNull(output);

            return output;
        }

        /**
         * Assert encoding bin.
         *
         * @param header     the header
         * @param usage      assertEncoding(header)
         */
        public virtual byte[] assertEncodingBin<T, H>(Header<H, T> header, IMessageUtility messageUtility = null) where T : Header<H, T> where H : Message<T, H>
        {
            EncodingFactory encodingFactory = new EncodingFactory();
            BinEncodeContext<T, H> encodeContext = new BinEncodeContext<T, H>((T)header, this);
            encodeContext.MessageUtility = messageUtility;
            MessageEncoder encoder = encodingFactory.getMessageEncoder(header.GetType(), messageUtility);
            assertNotNull(encoder);
            debug(string.Format("FACTORY RESULT {0}", encoder), encoder);

            _ = header.MessageAsText;
            encoder.execute(encodingFactory, encodeContext);
            byte[] output = encodeContext.Output;

            debug(string.Format("MESSAGE ENCODED {0}", output), output);

            assertTrue(encodeContext.Complete);
            assertNotNull(output);

            return output;
        }

        /**
         * Assert decoding.
         *
         * @param message     the message text
         * @param headerClass the header class
         * @return the complete output header
         */
        public virtual T assertDecoding<T, H>(string message, Type headerClass, IMessageUtility messageUtility) where T : Header<H, T> where H : Message<T, H>
        {
            EncodingFactory encodingFactory = new EncodingFactory();
            DecodeContext<T, H> decodeContext = new DecodeContext<T, H>(message, this)
            {
                MessageUtility = messageUtility
            };
            // Unlike the encode helpers, no null check is made on the encoder returned by the
            // factory.
            encodingFactory.getMessageEncoder(headerClass, messageUtility).execute(encodingFactory, decodeContext);
            T decodedHeader = decodeContext.Output;
            // Only completion is asserted. A null decoded header is returned to the caller as it
            // is.
            assertTrue(decodeContext.Complete);
            return decodedHeader;
        }

        /**
         * Assert decoding bin.
         *
         * @param message     the message text
         * @param headerClass the header class
         * @return the complete output header
         */
        public virtual T assertDecodingBin<T, H>(byte[] message, Type headerClass, IMessageUtility messageUtility) where T : Header<H, T> where H : Message<T, H>
        {
            EncodingFactory encodingFactory = new EncodingFactory();
            BinDecodeContext<T, H> decodeContext = new BinDecodeContext<T, H>(message, this)
            {
                MessageUtility = messageUtility
            };
            encodingFactory.getMessageEncoder(headerClass, messageUtility).execute(encodingFactory, decodeContext);
            T decodedHeader = decodeContext.Output;
            assertTrue(decodeContext.Complete);
            return decodedHeader;
        }

        /**
          * Assert length of sms native conversion.
          *
          * @param header     the header
          */
        public virtual void assertSmsNative(SmsHeader header, IMessageUtility messageUtility)
        {
            MessageEncoder encoder = null;
            EncodingFactory encodingFactory = new EncodingFactory();
            EncodeContext<SmsHeader, SmsMessage> encodeContext = new EncodeContext<SmsHeader, SmsMessage>(header, this);
            encoder = encodingFactory.getMessageEncoder(header.GetType(), messageUtility);
            assertNotNull(encoder);
            encoder = encodingFactory.getMessageEncoder(header.GetType(), messageUtility);
            assertNotNull(encoder);
            encoder.execute(encodingFactory, encodeContext);
            string output = encodeContext.Output;
            assertTrue(encodeContext.Complete);
            assertNotNull(output);

            info(string.Format("INVOKING JNI-text2sms(\"{0}\")..", output), output);
            string sResult = messageUtility.jtext2sms(output);
            info(string.Format("JNI-text2sms() RESULT \"{0}\"", sResult), sResult);
            // When the native result has more than one ';' field, only the second field is kept,
            // for example "a;b;c" gives "b".
            if (sResult != null && sResult.Length > 0)
            {
                string[] splittedResult = StringUtility.splitText(sResult, ';');
                if (splittedResult != null && splittedResult.Length > 1)
                {
                    sResult = splittedResult[1];
                }
            }
            info(string.Format("JNI-text2sms() RESULT \"{0}\"", sResult), sResult);
            // An empty or null native result counts as a failed SMS encoding.
            if (sResult == null || sResult.Length == 0)
            {
                throwException(string.Format("ERRORS DURING ENCODING SMS TEXT \"{0}\" DUE UNABLE TO ENCODING!", output), output);
            }
        }

        /**
         * Assert length of bin native conversion.
         *
         * @param header     the header
         */
        public virtual void assertBinNative(BinHeader header, IMessageUtility messageUtility)
        {
            MessageEncoder encoder = null;
            EncodingFactory encodingFactory = new EncodingFactory();
            EncodeContext<BinHeader, BinMessage> encodeContext = new EncodeContext<BinHeader, BinMessage>(header, this);
            encoder = encodingFactory.getMessageEncoder(header.GetType(), messageUtility);
            assertNotNull(encoder);
            encoder = encodingFactory.getMessageEncoder(header.GetType(), messageUtility);
            assertNotNull(encoder);
            encoder.execute(encodingFactory, encodeContext);
            string output = encodeContext.Output;
            assertTrue(encodeContext.Complete);
            assertNotNull(output);
            // Framed with the ASCII STX and ETX control characters before the native
            // text-to-binary call. The framed text is also what the decoded result is compared
            // against.
            output = "\u0002" + output + "\u0003";

            info(string.Format("INVOKING JNI-text2bin(\"{0}\")..", output), output);
            string binResult = messageUtility.jtext2bin(output);
            info(string.Format("JNI-text2bin() RESULT \"{0}\"", binResult), binResult);


            info(string.Format("INVOKING JNI-bin2text(\"{0}\")..", binResult), binResult);
            string txtResult = messageUtility.jbin2text(binResult);
            info(string.Format("JNI-bin2text() RESULT \"{0}\"", txtResult), txtResult);

            // Compared field by field, with the data size and CRC fields excluded.
            assertBinMessage(output, txtResult);
        }


        /// <summary>
        /// Assert two tcp messages are equal.
        /// </summary>
        /// <param name="text1"></param>
        /// <param name="text2"></param>
        public virtual void assertTcpMessage(string text1, string text2)
        {
            // The last two fields, data size and CRC, are left out of the comparison.
            assertMessageEquals(text1, text2, -2, "dataSize", -1, "crc");
        }

        /// <summary>
        /// Assert two sms messages are equal.
        /// </summary>
        /// <param name="text1"></param>
        /// <param name="text2"></param>
        public virtual void assertSmsMessage(string text1, string text2)
        {
            // Fields 3 to 6 (phone, SMSC, message date, validity) and the last field (CRC) are
            // left out of the comparison, since they can differ between two encodings of the same
            // message.
            assertMessageEquals(text1, text2, 3, "phone", 4, "smsc", 5, "messageDate", 6, "validity", -1, "crc");
        }

        /// <summary>
        /// Assert two bin messages are equal.
        /// </summary>
        /// <param name="text1"></param>
        /// <param name="text2"></param>
        public virtual void assertBinMessage(string text1, string text2)
        {
            // The same exclusions as for TCP: the last two fields, data size and CRC.
            assertMessageEquals(text1, text2, -2, "dataSize", -1, "crc");
        }








    }

}
