/*
 * Receives text from a channel, one string per call.
 */
namespace GalviNia.io
{
	public interface IChannelIOListener
	{
		void onText(string text);
	}
}
