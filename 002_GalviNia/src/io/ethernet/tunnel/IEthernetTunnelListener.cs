/*
 * Tunnel callbacks for a client connecting on a channel and for data, each tagged by an integer
 * who.
 */
namespace GalviNia.io.ethernet.tunnel
{
	public interface IEthernetTunnelListener
	{
		void onClientConnected(EthernetIO channel, int who);

		void onTunnelData(int[] data, int who);
	}
}
