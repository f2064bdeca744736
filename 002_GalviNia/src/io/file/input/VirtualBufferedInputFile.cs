using TorneLor.util;

namespace GalviNia.io.file.input
{
	public class VirtualBufferedInputFile : BufferedInputFile
	{
		protected internal string name;

		public VirtualBufferedInputFile(string filename, int packetSize, byte[] bytes) : base(null, packetSize)
		{
			this.bytes = bytes;
			name = filename;
		}

		public override string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Measures and hashes the given bytes, as there is no file behind them.
		/// </summary>
		public override void process()
		{
			size = bytes.Length;
			totalPackets = (int) size / packetSize;
			if (size % packetSize > 0)
			{
				totalPackets++;
			}
		    hash = DigestorMD5.digestMD5(bytes);
			System.GC.Collect();
		}
	}
}
