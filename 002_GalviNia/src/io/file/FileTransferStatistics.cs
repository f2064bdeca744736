/*
 * Tracks the progress of a packet-based file transfer and reports it to an optional logger and
 * listener. init resets the counters and the timestamp and must be called before tick. tick takes
 * the running count of sent packets and, at most once per DELAY milliseconds, computes throughput
 * and remaining time. complete reports the final outcome.
 */
using TorneLor.utility;
using GalviNia.logger;

namespace GalviNia.io.file
{
	public class FileTransferStatistics
	{
		private const int DELAY = 2000;

		private readonly IFileTransferListener listener;
		private readonly Logger logger;
		private readonly int packetSize;
		private readonly int totalPackets;

		private long bytesPerSecond;
		private int packetCompleted;
		private int packetMissing;
		private long previousTick;
		private long tickBytes;
		private long tickSentPacket;

		private long tickTime;

		private long timeMissing;

		public FileTransferStatistics(int packetSize, int totalPackets, IFileTransferListener listener, Logger logger)
		{
			this.packetSize = packetSize;
			this.totalPackets = totalPackets;
			this.listener = listener;
			this.logger = logger;
		}

		public virtual void init()
		{
			previousTick = DateTimeHelperClass.CurrentUnixTimeMillis();
			tickTime = 0;
			tickBytes = 0;
			packetCompleted = 0;
			packetMissing = 0;
			timeMissing = 0;
			bytesPerSecond = 0;
			if (this.logger != null)
			{
				logger.debug("INIT TRANSFER FILE");
			}
			if (listener != null)
			{
				listener.onFileTransferInit();
			}
		}

		public virtual void tick(int sentPackets)
		{
			long timeNow = DateTimeHelperClass.CurrentUnixTimeMillis();
			// Calls closer than DELAY to the last report are ignored, so tickTime is at least 2000
			// and the divisions below never divide by zero.
			if (timeNow - previousTick < DELAY)
			{
				return;
			}
			tickTime = timeNow - previousTick;
			previousTick = timeNow;
			tickSentPacket = sentPackets - packetCompleted;
			if (tickSentPacket < 0)
			{
				tickSentPacket = 0;
			}
			tickBytes = tickSentPacket * packetSize;
			packetCompleted = sentPackets;
			packetMissing = totalPackets - packetCompleted;
			if (tickSentPacket > 0)
			{
				// Example: 300 packets missing and 50 sent in a 2000 ms window give 300*2000/50 =
				// 12000 ms remaining. When no packets were sent in the window, the previous
				// estimate is kept.
				timeMissing = packetMissing * tickTime / tickSentPacket;
			}
			bytesPerSecond = tickBytes * 1000 / tickTime;
			if (this.logger != null)
			{
				logger.debug("PROGRESS TRANSFER FILE: TRANSFERRED {0} PACKETS (PROGRESS {1}, TOTAL {2}) AT {3} KB/s, REMAINING {4} S ", tickSentPacket, packetCompleted, totalPackets, bytesPerSecond / 1024, timeMissing / 1000);
			}
			if (listener != null)
			{
				listener.onFileTransferProgress(packetCompleted, totalPackets, timeMissing / 1000, bytesPerSecond);
			}
		}

		public virtual void complete(bool success)
		{
			if (this.logger != null)
			{
				logger.debug("COMPLETE TRANSFER FILE: SUCCESS {0}", success);
			}
			if (listener != null)
			{
				listener.onFileTransferComplete(success);
			}
		}
	}
}
