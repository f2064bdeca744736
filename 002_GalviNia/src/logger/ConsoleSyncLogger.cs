/*
 * Logger that formats each entry and writes it to the console through ConsoleWriter. An entry
 * reads "[timestamp] CATEGORY (instance) message". For example, category 8 with InstanceID 3 and
 * text "x" gives "[...] ERROR (3) x".
 */
using TorneLor.utility;
using System;
using GalviNia.service;

namespace GalviNia.logger
{
	public class ConsoleSyncLogger : Logger
	{
		/// <summary>
		/// Both single-argument constructors pass source ID 4.
		/// </summary>
		public ConsoleSyncLogger(string className) : this(4, className)
		{
		}

		public ConsoleSyncLogger(System.Type clazz) : this(4, clazz.FullName)
		{
		}
		public ConsoleSyncLogger(int? sourceID, string filename) : base(sourceID, filename)
		{
		}
	
		/// <summary>
		/// Maps 16, 8, 4, 2 and 1 to GRAVE, ERROR, INFO, DEBUG and DUMMY; a missing ID counts as
		/// 16, and any other value gives null.
		/// </summary>
		private string getCategory(int? categoryID)
		{
		    if (!categoryID.HasValue)
		    {
		        categoryID = 16;
		    }
		    string categoryDescription = null;
		    switch (categoryID)
		    {
		        case 16:
		            categoryDescription = "GRAVE";
		            break;
		        case 8:
		            categoryDescription = "ERROR";
		            break;
		        case 4:
		            categoryDescription = "INFO";
		            break;
		        case 2:
		            categoryDescription = "DEBUG";
		            break;
		        case 1:
		            categoryDescription = "DUMMY";
		            break;
		    }
		    return categoryDescription;

		}

	    /// <summary>
	    /// A null or negative instance ID is shown as "!".
	    /// </summary>
	    private string getInstanceID(int? instanceID)
		{
			string instanceIDText = null;
			if (instanceID == null || instanceID < 0)
			{
				instanceIDText = "!";
			}
			else
			{
				instanceIDText = instanceID.ToString();
			}

			return instanceIDText;
		}

		/// <summary>
		/// The message is formatted with its parameters before the prefix is added, so the prefix
		/// itself never goes through formatting.
		/// </summary>
		protected internal override void pushLoggerEntry(int? categoryID, object message, params object[] parameters)
		{
			string category = getCategory(categoryID);
			string textMessage = StringUtility.format(message.ToString(), parameters);

			AStringBuilder entryMessage = new AStringBuilder();
			entryMessage.Append("[").Append(DateUtility.formatDateTimeMillisecond(DateTime.Now)).Append("] ");
			entryMessage.Append(category).Append(" (");
			entryMessage.Append(getInstanceID(InstanceID)).Append(") ");
			entryMessage.Append(textMessage);
			new GalviNia.utility.ConsoleWriter(entryMessage.ToString()).execute();
		}
	}
}
