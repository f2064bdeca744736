using TorneLor.matcher;
using TorneLor.propertie;
using GalviNia.io;
using GalviNia.utility;
using System;
using System.Collections.Generic;

namespace GalviNia.logger {


//
// The logger properties class elaborates logging properties.
//
	public class LoggerProperties {
		//
		// The singleton instance.
		//
		private static readonly LoggerProperties SINGLETON;
		/// <summary>
		/// The policy is set before the instance is built, so its constructor reads the global
		/// verbosities and matchers from it.
		/// </summary>
		static LoggerProperties() {
			setProperties(new GalviNia.io.GalviNiaPolicy());
			SINGLETON = new LoggerProperties();
		}


		public static LoggerProperties Instance {
			get {
				return SINGLETON;
			}
		}

		/// <summary>
		/// Shared by all instances and by the per-file fillers, which read it directly rather than
		/// the copy they are given.
		/// </summary>
		internal static TorneLor.propertie.FileProperties properties = null;


		//
		// The map of filename properties already cached.
		//
		private static HashMap<string, FilenameProperties> mapCachedFilename;

		//
		// The ArrayStringMatcher for console exclude class.
		//
		internal ArrayStringMatcher consoleExcludeClassesMatcher;

		//
		// The ArrayStringMatcher for console exclude text.
		//
		internal ArrayStringMatcher consoleExcludeTextsMatcher;

		//
		// The verbosity level to write on console, calculated from the filename properties if the filename is present.
		//
		internal int? consoleFileVerbosity;

		//
		// The ArrayStringMatcher for console include class.
		//
		internal ArrayStringMatcher consoleIncludeClassesMatcher;

		//
		// The ArrayStringMatcher for console include text.
		//
		internal ArrayStringMatcher consoleIncludeTextsMatcher;

		//
		// The verbosity level to write on console.
		//
		internal int? consoleVerbosity;

		//
		// The ArrayStringMatcher for console verbosity.
		//
		internal ArrayStringMatcher consoleVerbosityMatcher;

		//
		// The ArrayStringMatcher for file exclude text.
		//
		internal ArrayStringMatcher fileExcludeTextsMatcher;

		//
		// The ArrayStringMatcher for file include text.
		//
		internal ArrayStringMatcher fileIncludeTextsMatcher;

		//
		// The verbosity level to write on file, calculated from the filename properties if the filename is present.
		//
		internal int? fileVerbosity;

		//
		// The ArrayStringMatcher for file verbosity.
		//
		internal ArrayStringMatcher fileVerbosityMatcher;

		//
		// The verbosity level to write on file.
		//
		internal int? loggerVerbosity;

		//
		// The ArrayStringMatcher for logger verbosity.
		//
		internal ArrayStringMatcher loggerVerbosityMatcher;

		//
		// Gets the properties files.
		//
		//@return the properties files
		public static FileProperties getProperties() {
			return properties;
		}

		//
		// Sets the file properties instance.
		//
		//@param aProperties the file properties instance
		public static void setProperties(FileProperties aProperties) {
			properties = aProperties;
		}

		//
		// Sets the file properties from a resource.
		//
		//@param resource the resource
		public static void setProperties(string resource) {
			// The properties file is read at once; the singleton's global settings are not
			// reloaded by this.
			properties = new FileProperties(resource, false);
			properties.execute();
		}

		//
		// Creates a LoggerProperties instance.
		//
		public LoggerProperties() {
			if (properties != null) {
				// Verbosity is matched by keyword, so "Logger.Verbosity=INFO" yields LOG_INFO and
				// unknown text yields null, meaning no limit.
				this.loggerVerbosity = parseVerbosity(properties.getStringKey("Logger.Verbosity", null));
				this.consoleVerbosity = parseVerbosity(properties.getStringKey("Logger.ConsoleVerbosity", null));

				// now the matchers
				this.loggerVerbosityMatcher = properties.getArrayStringMatcher("Logger.Verbosity");
				this.consoleVerbosityMatcher = properties.getArrayStringMatcher("Logger.ConsoleVerbosity");

				this.consoleIncludeTextsMatcher = properties.getArrayStringMatcher("Logger.ConsoleIncludeTexts");
				this.consoleIncludeClassesMatcher = properties.getArrayStringMatcher("Logger.ConsoleIncludeClasses");

				this.consoleExcludeTextsMatcher = properties.getArrayStringMatcher("Logger.ConsoleExcludeTexts");
				this.consoleExcludeClassesMatcher = properties.getArrayStringMatcher("Logger.ConsoleExcludeClasses");
			}
		}

		//
		// Push a new filename, necessary to read in the logger properties file another veritifation of whether or not
		// the log should be saved.
		//
		//@param filename the filename
		public virtual void pushFilename(string filename) {
			// A null filename keeps the previous file's settings on this shared instance.
			if (filename != null) {
				// first, generate the cached filename properties map, if it is not already generated
				if (mapCachedFilename == null) {
					HashMap<string, FilenameProperties> map = new HashMap<string, FilenameProperties>();

					// we now check the "Logger.*" keys for any filename-specific property
					ICollection<string> keysCollection = properties.getKeys("Logger.*");
					if (keysCollection != null && keysCollection.Count > 0) {
						FilenamePropertiesFiller fillLoggerVerbosity = new FilenamePropertiesFillerAnonymousInnerClassHelper(this, properties, map);
						FilenamePropertiesFiller fillConsoleVerbosity = new FilenamePropertiesFillerAnonymousInnerClassHelper2(this, properties, map);
						FilenamePropertiesFiller fillIncludeTexts = new FilenamePropertiesFillerAnonymousInnerClassHelper3(this, properties, map);
						FilenamePropertiesFiller fillExcludeTexts = new FilenamePropertiesFillerAnonymousInnerClassHelper4(this, properties, map);

						//
						// for each key in "Logger.*", call the FilenameFiller instances, and
						// check which "Logger.<filename>.<...>" FilenameFiller'll refer to
						//
						IEnumerator<string> e = keysCollection.GetEnumerator();
						while (e.MoveNext()) {
							string key = e.Current;
							// The || stops at the first filler that matches, so each key fills at
							// most one setting.
							bool readOne = fillLoggerVerbosity.execute(key) || fillConsoleVerbosity.execute(key) || fillIncludeTexts.execute(key) || fillExcludeTexts.execute(key);
						}
					}
					mapCachedFilename = map;
				}

				// Unknown filenames clear all per-file settings, so one file's rules never carry
				// over to the next.
				FilenameProperties cachedProperty = mapCachedFilename[filename];
				if (cachedProperty != null) {
					this.fileVerbosity = cachedProperty.loggerVerbosity;
					this.consoleFileVerbosity = cachedProperty.consoleVerbosity;
					this.fileIncludeTextsMatcher = cachedProperty.includeTextsMatcher;
					this.fileExcludeTextsMatcher = cachedProperty.excludeTextsMatcher;
				} else {
					this.fileVerbosity = null;
					this.consoleFileVerbosity = null;
					this.fileIncludeTextsMatcher = null;
					this.fileExcludeTextsMatcher = null;
				}
			}
		}

		//
		// Parses the verbosity text to an verbosity ID.
		//
		//@param verbosityText the verbosity text
		//@return the verbosity ID
		private int? parseVerbosity(string verbosityText) {
			int? verbosity = null;
			if (verbosityText != null && verbosityText.Length > 0) {
				// The order of tests matters for text holding several words; "DEBUG" wins over all
				// others.
				verbosityText = verbosityText.ToUpper();
				if (verbosityText.Contains("DEBUG")) {
					verbosity = (int)LogCategory.LOG_DEBUG;
				} else if (verbosityText.Contains("INFO")) {
					verbosity = (int)LogCategory.LOG_INFO;
				} else if (verbosityText.Contains("ERROR")) {
					verbosity = (int)LogCategory.LOG_ERROR;
				} else if (verbosityText.Contains("GRAVE")) {
					verbosity = (int)LogCategory.LOG_EXCEPTION;
				} else if (verbosityText.Contains("DUMMY")) {
					verbosity = (int)LogCategory.LOG_DUMMY;
				}
			}
			return verbosity;
		}

		//
		// Tests whether or not the verbosity can be written to the logger.
		//
		//@param verbosity the verbosity
		//@return whether or not the verbosity can be written
		public virtual bool isLoggerVerbosityWritable(int? verbosity) {
			return isVerbosityWritable(verbosity, this.loggerVerbosity);
		}

		//
		// Tests whether or not the verbosity can be written to the console.
		//
		//@param verbosity the verbosity
		//@return whether or not the verbosity can be written
		public virtual bool isConsoleVerbosityWritable(int? verbosity) {
			return isVerbosityWritable(verbosity, this.consoleVerbosity);
		}

		//
		// Tests whether or not the verbosity and the text can be written to the appender.
		//
		//@param verbosity the verbosity
		//@param text the text to be logged
		//@return whether or not the verbosity and the text can be written to the appender
		public virtual bool isFileWritable(int? verbosity, string text) {
			// Every per-file value left null means every text passes.
			return isAppenderWritable(verbosity, text, this.fileVerbosity, this.fileIncludeTextsMatcher, this.fileExcludeTextsMatcher);
		}

		//
		// Tests whether or not the verbosity and the text can be written to the appender.
		//
		//@param verbosity the verbosity
		//@param text the text to be logged
		//@return whether or not the verbosity and the text can be written to the appender
		public virtual bool isConsoleTextWritable(int? verbosity, string text) {
			// Both the global console verbosity and the per-file console verbosity must allow the
			// entry.
			if (!isConsoleVerbosityWritable(verbosity)) {
				return false;
			}
			return isAppenderWritable(verbosity, text, this.consoleFileVerbosity, this.consoleIncludeTextsMatcher, this.consoleExcludeTextsMatcher);
		}

		//
		// Tests whether or not the verbosity and the class text can be written to the appender.
		//
		//@param verbosity the verbosity
		//@param text the text to be logged
		//@return whether or not the verbosity and the text can be written to the appender
		public virtual bool isConsoleClassWritable(string verbosity, string text) {
			// The verbosity argument is ignored; only the filename is matched against the class
			// include and exclude lists.
			return isAppenderWritable(text, this.consoleIncludeClassesMatcher, this.consoleExcludeClassesMatcher);
		}

		//
		// Tests whether or not the verbosity can be written to the appender.
		//
		//@param verbosity the verbosity
		//@param verbosityLogger the verbosity of the logger
		//@return whether or not the verbosity can be written to the appender
		private bool isVerbosityWritable(int? verbosityToCheck, int? verbosityLogger) {
			// Lower category values are less severe; a null on either side passes. Example: limit
			// INFO rejects DEBUG only if LOG_DEBUG is numerically below LOG_INFO.
			if (verbosityToCheck != null && verbosityLogger != null && ((int)verbosityToCheck < (int)verbosityLogger)) {
				return false;
			}
			return true;
		}

		//
		// Tests whether or not the verbosity and the text can be written to the appender.
		//
		//@param verbosity the verbosity
		//@param text the text
		//@param verbosityLogger the verbosity of the logger
		//@param includeMatcher the logger include properties for the text to be matched (may be null)
		//@param excludeMatcher the logger include properties for the text to be matched (may be null)
		//@return whether or not the verbosity and the text can be written to the appender
		private bool isAppenderWritable(int? verbosity, string text, int? verbosityLogger, ArrayStringMatcher includeMatcher, ArrayStringMatcher excludeMatcher) {
			bool writable = isVerbosityWritable(verbosity, verbosityLogger);
			// A null text passes once verbosity allows it.
			if (writable && text != null) {
				writable = isAppenderWritable(text, includeMatcher, excludeMatcher);
			}
			return writable;
		}

		//
		// Tests whether or not the text can be written to the appender.
		//
		//@param text the text
		//@param includeMatcher the logger include properties for the text to be included
		//@param excludeMatcher the logger exclude properties for the text to be excluded
		//@return whether or not the text can be written to the appender
		private bool isAppenderWritable(string text, ArrayStringMatcher includeMatcher, ArrayStringMatcher excludeMatcher) {
			bool writable = true;
			bool checkedMatcher = false;
			// An include list takes precedence: when one exists the exclude list is not consulted
			// at all.
			if (includeMatcher != null) {
				writable = includeMatcher.match(text, true);
				checkedMatcher = true;
			}
			if (!checkedMatcher && excludeMatcher != null) {
				writable = !excludeMatcher.match(text, true);
			}
			return writable;
		}

		//
		// The filename properties class.
		//
		private class FilenameProperties {
			internal int? consoleVerbosity;
			internal ArrayStringMatcher excludeTextsMatcher;
			internal ArrayStringMatcher includeTextsMatcher;
			internal int? loggerVerbosity;
		}

		//
		// The filename properties filler class.
		//
		private abstract class FilenamePropertiesFiller {
			internal readonly HashMap<string, FilenameProperties> map;
			internal readonly StringMatcher matcher;
			internal FileProperties fileProperties;

			public abstract void fill(string key, FilenameProperties filenameProperties);

			public FilenamePropertiesFiller(string matcher, FileProperties fileProperties, HashMap<string, FilenameProperties> map) {
				this.matcher = new StringMatcher(matcher);
				this.fileProperties = fileProperties;
				this.map = map;
			}

			/// <summary>
			/// Returns true when the key fits this filler's pattern; the first captured segment is
			/// the filename, and its entry is created on first use.
			/// </summary>
			public virtual bool execute(string key) {
				bool filled = false;
				IList<string> indexesTwo = matcher.matches(key, true, true);
				if (indexesTwo != null && indexesTwo.Count > 0) {
					filled = true;
					string filename = indexesTwo[0];
					FilenameProperties filenameProperties = map[filename];
					if (filenameProperties == null) {
						filenameProperties = new FilenameProperties();
						map[filename] = filenameProperties;
					}
					fill(key, filenameProperties);
				}
				return filled;
			}

		}

		private class FilenamePropertiesFillerAnonymousInnerClassHelper : FilenamePropertiesFiller {
			private readonly LoggerProperties outerInstance;

			public FilenamePropertiesFillerAnonymousInnerClassHelper(LoggerProperties outerInstance, TorneLor.propertie.FileProperties properties, HashMap<string, FilenameProperties> map) : base("Logger.*.Verbosity", properties, map) {
				this.outerInstance = outerInstance;
			}

			public override void fill(string key, FilenameProperties filenameProperties) {
				int? verbosity = outerInstance.parseVerbosity(LoggerProperties.properties.getStringKey(key, null));
				filenameProperties.loggerVerbosity = verbosity;
			}
		}

		private class FilenamePropertiesFillerAnonymousInnerClassHelper2 : FilenamePropertiesFiller {
			private readonly LoggerProperties outerInstance;

			public FilenamePropertiesFillerAnonymousInnerClassHelper2(LoggerProperties outerInstance, TorneLor.propertie.FileProperties properties, HashMap<string, FilenameProperties> map) : base("Logger.*.ConsoleVerbosity", properties, map) {
				this.outerInstance = outerInstance;
			}

			public override void fill(string key, FilenameProperties filenameProperties) {
				int? verbosity = outerInstance.parseVerbosity(LoggerProperties.properties.getStringKey(key, null));
				filenameProperties.consoleVerbosity = verbosity;
			}
		}

		private class FilenamePropertiesFillerAnonymousInnerClassHelper3 : FilenamePropertiesFiller {
			private readonly LoggerProperties outerInstance;

			public FilenamePropertiesFillerAnonymousInnerClassHelper3(LoggerProperties outerInstance, TorneLor.propertie.FileProperties properties, HashMap<string, FilenameProperties> map) : base("Logger.*.IncludeTexts", properties, map) {
				this.outerInstance = outerInstance;
			}

			public override void fill(string key, FilenameProperties filenameProperties) {
				ArrayStringMatcher matcher = LoggerProperties.properties.getArrayStringMatcher(key);
				filenameProperties.includeTextsMatcher = matcher;
			}
		}

		private class FilenamePropertiesFillerAnonymousInnerClassHelper4 : FilenamePropertiesFiller {
			private readonly LoggerProperties outerInstance;

			public FilenamePropertiesFillerAnonymousInnerClassHelper4(LoggerProperties outerInstance, TorneLor.propertie.FileProperties properties, HashMap<string, FilenameProperties> map) : base("Logger.*.ExcludeTexts", properties, map) {
				this.outerInstance = outerInstance;
			}

			public override void fill(string key, FilenameProperties filenameProperties) {
				ArrayStringMatcher matcher = LoggerProperties.properties.getArrayStringMatcher(key);
				filenameProperties.excludeTextsMatcher = matcher;
			}
		}
	}

}
