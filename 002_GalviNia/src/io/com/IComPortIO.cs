namespace GalviNia.io.com
{
	using System.IO;
	using GalviNia.logger;

	/// <summary>
	/// Serial port channel, with bitrate control and direct access to its streams.
	/// </summary>
	public interface IComPortIO : IDeviceCommunication
	{
		string Description { get; }

		int ComBitrate { get; }

		string Portname { get; }

		Logger Logger { get; }

		/// <summary>
		/// the last message readed
		/// </summary>
		/// <value></value>
		/// <returns></returns>
		string LastTakeMessage { get; }

		Stream OutputStream { get; }

		Stream InputStream { get; }

		bool open();

		bool hasComBitrate();

		/// <summary>
		/// Sets the port's bitrate and reports whether it was applied.
		/// </summary>
		bool setComBitrate(int bitrate);

		/// <summary>
		/// return the next byte received by serial. timeout in (ms). 0 means
		/// that takeByte waits until a byte received or timeout is occured
		/// </summary>
		/// <param name="timeout"></param>
		/// <returns></returns>
		int takeByte(int timeout);

		/// <summary>
		/// Reports whether a timeout exception was hit.
		/// </summary>
		bool hasTimeoutException();
	}
}
