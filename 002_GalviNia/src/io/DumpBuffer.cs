/*
 * Collects characters that fall outside framed packets into a line for IChannelIOListener
 * subscribers. Data is buffered only while a listener is registered. The buffer goes to
 * notifyListeners and is cleared on a newline or once it exceeds 255 characters.
 */
using System.Collections.Generic;
using TorneLor.utility;

namespace GalviNia.io
{
	internal class DumpBuffer
	{
		private readonly AStringBuilder dump;
		private readonly IList<IChannelIOListener> listeners;
		private readonly int startPacket;
		private readonly int stopPacket;
		private bool packet;

		public DumpBuffer() : this(0x02, 0x03)
		{
			
		}
		
		public DumpBuffer(int startPacket, int stopPacket)
		{
			this.startPacket = startPacket;
			this.stopPacket = stopPacket;
			this.dump = new AStringBuilder();
			this.listeners = new List<IChannelIOListener>(2);
		}
		
		private bool isValidCodePoint(int codePoint)
		{
			int plane = codePoint >> 16;
			return plane < 17;
		}

		private bool canDumpData(int data)
		{
			return isValidCodePoint(data) && !packet && listeners.Count>0;
		}

		public void dumpData(int data)
		{
			// The packet flag is set before the check and cleared after it, so both delimiters are
			// excluded along with everything between them.
			if (data == startPacket)
			{
				packet = true;
			}

			if (canDumpData(data))
			{
				dump.Append(data);
				if (data == '\n' || dump.Length > 255)
				{
					this.notifyListeners(this.dump.ToString());
					dump.Length = 0;
					dump.EnsureCapacity(16);
				}
			}

			if (data == stopPacket)
			{
				packet = false;
			}
		}

		private void notifyListeners(string data)
		{
			lock (listeners)
			{
				List<IChannelIOListener> arrayToList = new List<IChannelIOListener>(listeners);
			}
		}

		public void addChannelIOListener(IChannelIOListener listener)
		{
			lock (listeners)
			{
				listeners.Add(listener);
			}
		}

		public void removeChannelIOListener(IChannelIOListener listener)
		{
			lock (listeners)
			{
				listeners.Remove(listener);
			}
		}

		public void removeChannelIOListeners()
		{
			lock (listeners)
			{
				listeners.Clear();
			}
		}
	}
}
