/*
 * Log source codes; the first two are single bits, 1 and 2.
 */
namespace GalviNia.logger
{
	public static class ILoggerSource
	{
		public const int SOURCE_EXCEPTION = 1 << 0;

		public const int SOURCE_FILE_SYSTEM = 1 << 1;

		/// <summary>
		/// 3 and 4 are plain values; 3 equals the bitwise OR of the first two codes, so in a mask
		/// it cannot be told apart from them.
		/// </summary>
		public const int SOURCE_THREAD_MANAGER = 3;

		public const int SOURCE_APPLICATION = 4;
	}
}
