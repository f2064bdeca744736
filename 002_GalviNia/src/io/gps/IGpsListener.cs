/*
 * Receives each GPS message as it arrives.
 */
namespace GalviNia.io.gps
{
	public interface IGpsListener
	{
		void onGpsMessage(GpsMessage message);
	}
}
