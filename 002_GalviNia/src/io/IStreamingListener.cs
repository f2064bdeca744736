/*
 * Streaming callback over messages of type M; the boolean returned per message lets the listener
 * steer the stream.
 */
namespace GalviNia.io
{
	public interface IStreamingListener<M>
	{
		bool onMessageStreaming(M message);

		void onError();
	}
}
