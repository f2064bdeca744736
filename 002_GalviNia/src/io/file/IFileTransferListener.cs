/*
 * Lifecycle callbacks for a file transfer: init, progress with rate and remaining time, and
 * completion.
 */
namespace GalviNia.io.file
{
	public interface IFileTransferListener
	{
		void onFileTransferInit();

		void onFileTransferProgress(int complete, int total, long remainingSeconds, long bytesPerSeconds);

		void onFileTransferComplete(bool success);
	}
}
