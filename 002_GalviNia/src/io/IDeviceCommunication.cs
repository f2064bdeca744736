/*
 * Text-channel contract with open state, socket timeout and statistics, formatted writes,
 * delimited reads and text listeners. Delimiters come as nullable chars or strings, and reads take
 * a timeout.
 */
namespace GalviNia.io
{
	using GalviNia.message.common;

	public interface IDeviceCommunication
	{
		bool Open { get; }

		int SoTimeout { get; set; }

		BridgeStatistics Statistics { get; set; }

		bool putTarget(bool codePoint, char? startTarget, char? endTarget, string message, params object[] parameters);

		bool putTarget(bool codePoint, string startTarget, string endTarget, string message, params object[] parameters);

		bool put(bool codePoint, string format, params object[] args);

		bool putln(bool codePoint, string format, params object[] args);

		bool close();

		bool fastTake(int maxTime);

		string takeln(int timeout);

		string takeTarget(char? startTarget, char? endTarget, int timeout);

		string takeTarget(string startTarget, string endTarget, int timeout);

		void addChannelIOListener(IChannelIOListener listener);

		void removeChannelIOListener(IChannelIOListener listener);

		void removeChannelIOListeners();
	}

	/// <summary>
	/// Result codes are distinct single bits, 1, 2 and 4, so they can be combined and tested with
	/// bitwise operators.
	/// </summary>
	public static class IDeviceCommunication_Fields
	{
		/**
		 * A result code
		 */
		public const int RESULT_SUCCESS = 1;

		/**
		 * A result code
		 */
		public const int RESULT_FAILURE = 1 << 1;

		/**
		 * A result code
		 */
		public const int RESULT_TIMEOUT = 1 << 2;
	}
}
