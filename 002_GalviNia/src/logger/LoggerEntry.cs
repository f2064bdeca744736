using GalviNia.io;
using GalviNia.service;
using GalviNia.utility;
using TorneLor.io;
using TorneLor.utility;
using System;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.logger {

	/// <summary>
	/// A single log record: message, format parameters, category, source and device identity, and
	/// the time it was created; execute applies the verbosity and console filters and prints it.
	/// </summary>
	public class LoggerEntry {


		//
		// The category ID.
		//
		private int? categoryID;
		//
		// The output console also.
		//
		private bool console;
		//
		// When the entry was written.
		//
		private DateTime date;
		//
		// The device ID.
		//
		private int? deviceID;
		//
		// The domain of the logger.
		//
		private string domain;
		//
		// The filename.
		//
		private string filename;
		//
		// The instanceID of GalviNia.
		//
		private int? instanceID;
		//
		// The main message.
		//
		private string message;
		//
		// The message parameters.
		//
		private object[] parameters;
		//
		// The source ID.
		//
		private int? sourceID;
		//
		// The GalviNia username.
		//
		private string username;

		//
		// Creates a LoggerEntry instance without any logging entry data.
		//
		public LoggerEntry() {
			// The entry is stamped when constructed, not when a queue thread later takes it, so
			// the printed time is the moment of the call.
			this.date = DateTime.Now;
			// A device ID of -1 means no device, so getFullname uses the service log rather than a
			// device log.
			this.deviceID = -1;
			// Entries go to the console unless a caller turns this off.
			this.console = true;
		}

		//
		// Gets the message parameters.
		//
		//@return the message parameters
		public virtual object[] Parameters {
			get {
				return this.parameters;
			}
			set {
				this.parameters = value;
			}
		}

		//
		// Gets the filename.
		//
		//@return the filename
		public virtual string Filename {
			get {
				return this.filename;
			}
			set {
				this.filename = value;
			}
		}

		//
		// Gets the source ID.
		//
		//@return the source ID
		public virtual int? SourceID {
			get {
				return this.sourceID;
			}
			set {
				this.sourceID = value;
			}
		}

		//
		// Gets the category ID.
		//
		//@return the category ID
		public virtual int? CategoryID {
			get {
				return this.categoryID;
			}
			set {
				this.categoryID = value;
			}
		}

		//
		// Gets the main message.
		//
		//@return the main message
		public virtual string Message {
			get {
				return this.message;
			}
			set {
				this.message = value;
			}
		}

		//
		// Gets when the entry was written.
		//
		//@return when the entry was written
		public virtual DateTime Date {
			get {
				return this.date;
			}
			set {
				this.date = value;
			}
		}

		//
		// Gets the device ID.
		//
		//@return the device ID
		public virtual int? DeviceID {
			get {
				return this.deviceID;
			}
			set {
				this.deviceID = value;
			}
		}

		//
		// Gets the instance ID.
		//
		//@return the instance ID
		public virtual int? InstanceID {
			get {
				return this.instanceID;
			}
			set {
				this.instanceID = value;
			}
		}

		//
		// Gets the message formated.
		//
		//@return the message as formated
		private string LogMessage {
			// Formatting failure is reported and the raw unformatted message is returned, so a bad
			// format string never drops the entry.
			get {
				string msg = this.message;
				// With no parameters the message is used as is, so literal braces in a plain
				// message never reach the formatter.
				if (this.parameters != null && this.parameters.Length > 0) {
					try {
						msg = StringUtility.format(this.message, this.parameters);
					} catch (Exception) {
						LoggingException.exception(string.Format("EXCEPTION DURING STRING.FORMAT OF \"{0}\", POSSIBLE ARGUMENTS MISSING!", this.message), this.message);
					}
				}
				return msg;
			}
		}

		//
		// Gets the GalviNia username.
		//
		//@return the GalviNia username
		public virtual string Username {
			get {
				return this.username;
			}
			set {
				this.username = value;
			}
		}

		//
		// Gets whether or not to output console the message.
		//
		//@return the output console the message
		public virtual bool Console {
			get {
				return this.console;
			}
			set {
				this.console = value;
			}
		}

		//
		// Gets the domain name.
		//
		//@return the domain name
		public virtual string Domain {
			get {
				return this.domain;
			}
			set {
				this.domain = value;
			}
		}

		//
		// Gets the category.
		//
		//@param categoryID the category ID
		//@return the category
		private string getCategory(int? categoryID) {
			// A missing category is printed as GRAVE, the exception level.
			if (categoryID == null) {
				categoryID = (int)LogCategory.LOG_EXCEPTION;
			}
			string category = null;
			LogCategory cat = (LogCategory)categoryID;
			// An enum value is never null, so this test always passes; an unknown numeric category
			// falls through the switch and leaves the label null.
			if (cat != null) {
				switch (cat) {
				case LogCategory.LOG_DUMMY:
					category = "DUMMY";
					break;
				case LogCategory.LOG_DEBUG:
					category = "DEBUG";
					break;
				case LogCategory.LOG_INFO:
					category = "INFO";
					break;
				case LogCategory.LOG_ERROR:
					category = "ERROR";
					break;
				case LogCategory.LOG_EXCEPTION:
					category = "GRAVE";
					break;
				}
			}
			return category;
		}

		//
		// Gets the full filename, in order to get where the log is written based on the filename.
		//
		//@param deviceID the device ID
		//@return the full filename, in order to get where the log is written based on the filename
		protected internal virtual AFile getFullname(int? deviceID) {
			// Without a context path there is nowhere to place a log file, so no file is resolved.
			if (ServiceContext.ContextPath == null) {
				return null;
			}
			AFile fullname = null;
			// Only a non-negative device ID selects a device log; null and the -1 default both
			// select the service log.
			if ((deviceID != null) && (deviceID >= 0)) {
				fullname = FileSystem.getDeviceLog((int)deviceID, this.date, this.filename);
			} else {
				fullname = FileSystem.getServiceLog(this.date, this.filename, null);
			}
			return fullname;
		}

		//
		// Gets the instance ID.
		//
		//@param instanceID the instance ID, may be null
		//@return the instance ID as text, or "!" if it is null or negative
		private string getInstanceID(int? instanceID) {
			string instID = null;
			// A null or negative instance prints as "!", so the bracketed field is never empty.
			if ((instanceID == null) || (instanceID < 0)) {
				instID = "!";
			} else {
				instID = instanceID.ToString();
			}
			return instID;
		}

		//
		// Executes the entry as to be logged, sending it to the console if the
		// console filters allow it.
		//
		//@param newline the newline flag
		//@return <b>true</b> if the log has been sent to the console or <b>false</b> otherwise
		public virtual bool execute(bool newline) {
			// The filename must be pushed before any check, because it loads the per-file
			// verbosity and matchers that the later checks read from the shared properties
			// instance.
			LoggerProperties properties = LoggerProperties.Instance;
			properties.pushFilename(this.filename);
			// Entries below the global logger verbosity stop here and are neither printed nor
			// forwarded.
			if (!properties.isLoggerVerbosityWritable(this.categoryID)) {
				return false;
			}

			string category = getCategory(this.categoryID);

			bool sentLogToConsole = false;

			AStringBuilder builder = new AStringBuilder();
			// first, add the date, and the category to the string builder

			builder.Append("[").Append(DateUtility.formatDateTimeMillisecond(this.date)).Append("] ");
			// Example of the result: "[<date-time>] INFO (3) message text".
			builder.Append(category).Append(" (");
			// now add the instance ID
			builder.Append(getInstanceID(this.instanceID)).Append(") ");
			// now append the message
			builder.Append(LogMessage);

			string message = builder.ToString();

			// now we check whether the message can be written in the file
			AFile fullname = null;

			// The result is ignored, so the per-file rules do not stop console output or
			// forwarding here.
			properties.isFileWritable(this.categoryID, message);

			// All must hold to print: console enabled, a source and category set, the category bit
			// present in the console mask, and the text and class filters passing.
			if (this.console && this.SourceID != null && this.categoryID != null && ((ServiceContext.ConsoleCategoryMask & this.categoryID) != 0) && properties.isConsoleTextWritable(this.categoryID, message) && properties.isConsoleClassWritable(category, this.filename)) {
				// The fullname is always null here, so the bracket shows the entry's own filename.
				string consoleFilename = fullname != null ? fullname.Name : this.filename;
				builder = new AStringBuilder();
				builder.Append("[").Append(consoleFilename).Append("] ");
				builder.Append(message);
				message = builder.ToString();

				new ConsoleWriter(message).execute();
				sentLogToConsole = true;
			}

			// The manager forwards an entry to listeners only when this returns true, so an entry
			// not printed is not forwarded either.
			return sentLogToConsole;
		}
	}

}
