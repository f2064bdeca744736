/*
 * Contract for a loggable link to a device that combines lifecycle (connect, close, dispose),
 * binary header messaging and raw text I/O. Binary requests are built through the header factory
 * methods and sent or received through the generic put and take calls, each typed by a BinMessage
 * subclass and its Type.
 */
namespace GalviNia.io
{
	using GalviNia.account;
	using GalviNia.logger;
	using GalviNia.message.bin;
	using GalviNia.message.common;

	public interface IDeviceBridge : ILoggable
	{
		string Description { get; }

		bool Open { get; }

		BridgeStatistics Statistics { get; }

		int Timeout { get; set; }

		void dispose();

		/// <summary>
		/// Compares a request ID with a response ID to decide whether they belong together.
		/// </summary>
		bool hasSameRequest(int? requestID, int? responseID);

		void populateAccount(DeviceAccount account);

		bool connect(DeviceConnection connection);

		BinHeader newBinResponse(int? messageType, BinHeader request);

		/// <summary>
		/// Timeouts and waits are given as integer milliseconds or counts, as the callers define.
		/// </summary>
		bool fastTake(int maxTime);

		BinHeader putBinRequest<M>(BinHeader request, System.Type messageClass) where M : BinMessage;

		BinHeader takeBinRequest<M>(System.Type messageClass) where M : BinMessage;

		bool putBinExitMessage();

		bool replyBinRequest(int? messageType, BinHeader request);

		BinHeader takeBinMessage<M>(System.Type messageClass) where M : BinMessage;

		bool putBinMessage(BinHeader header);

		bool close();

		BinHeader getBinHeader(BinMessage message, int? modifier, int? messageType);

		BinHeader getSetBinHeader(BinMessage message, int? messageType);

		BinHeader getGetBinHeader(BinMessage message, int? messageType);

		void startStatistics();

		bool put(bool codePoint, string format, params object[] args);

		BinHeader newBinRequest(int? messageType, BinMessage message);

		string takeln(int timeout);
	}
}
