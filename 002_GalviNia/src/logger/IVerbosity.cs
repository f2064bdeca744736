namespace GalviNia.logger
{
	/// <summary>
	/// Verbosity levels. Each is its own bit so that levels can be ORed into a filter mask.
	/// </summary>
	public static class IVerbosity
	{
		/// <summary>
		/// The dymmy level. this level doesn't include any message information
		/// with the exception of the verbosity identifier
		/// </summary>
		public const int VERBOSITY_DUMMY = 1 << 0;

		/// <summary>
		/// The debug level used during debug and beta-testing phase
		/// </summary>
		public const int VERBOSITY_DEBUG = 1 << 1;

		/// <summary>
		/// The info level used during normal application process
		/// </summary>
		public const int VERBOSITY_INFO = 1 << 2;

		/// <summary>
		/// The internal error level used only by mobile phone platform whois
		/// Android <br>
		/// Normally this level is used by internal diagnostic
		/// </summary>
		public const int VERBOSITY_ERROR = 1 << 3;

		/// <summary>
		/// The grave level use in case of external environment fault cases (e.q. io
		/// exception etc.).
		/// </summary>
		public const int VERBOSITY_GRAVE = 1 << 4;
	}
}
