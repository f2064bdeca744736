namespace TorneLor.id
{
	/// <summary>
	/// Marks an object whose activity is watched (threads, connections, queues).
	/// </summary>
	public interface IMonitorable
	{
	}
}
