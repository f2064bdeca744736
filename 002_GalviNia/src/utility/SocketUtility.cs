/*
 * Reports a socket as reset when it is null, when either of its streams is null, or when reading
 * them throws. All checks run under one lock on the type.
 */
using System;
using Sockets.Plugin;

namespace GalviNia.utility
{
	public class SocketUtility
	{
		public static bool isConnectionReset(TcpSocketClient socket)
		{
			lock (typeof(SocketUtility))
			{
				bool isReset = true;
				try
				{
					isReset = socket?.ReadStream == null || socket?.WriteStream == null;
				}
				catch (Exception)
				{
				}
				return isReset;
			}
		}
	}
}
