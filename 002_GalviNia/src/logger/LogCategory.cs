namespace GalviNia.logger
{
	/// <summary>
	/// Log entry categories; each is the IVerbosity bit of its level, so a category can be tested
	/// against a verbosity or console mask. The short names are the same values.
	/// </summary>
	public enum LogCategory
	{
		LOG_DUMMY = IVerbosity.VERBOSITY_DUMMY,
		LOG_DEBUG = IVerbosity.VERBOSITY_DEBUG,
		LOG_INFO = IVerbosity.VERBOSITY_INFO,
		LOG_ERROR = IVerbosity.VERBOSITY_ERROR,
		LOG_EXCEPTION = IVerbosity.VERBOSITY_GRAVE,

		DUMMY = LOG_DUMMY,
		DEBUG = LOG_DEBUG,
		INFO = LOG_INFO,
		ERROR = LOG_ERROR
	}
}
