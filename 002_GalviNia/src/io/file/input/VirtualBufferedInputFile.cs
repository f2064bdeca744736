using TorneLor.util;

namespace GalviNia.io.file.input
{
	/// <summary>
	/// Wraps bytes supplied by the caller with no backing file. The name is stored here because
	/// file is null.
	/// </summary>
	public class VirtualBufferedInputFile : BufferedInputFile
	{
		protected internal string name;

		public VirtualBufferedInputFile(string filename, int packetSize, byte[] bytes) : base(null, packetSize)
		{
			this.bytes = bytes;
			name = filename;
		}

		public override void process()
		{
			base.process();
		    hash = DigestorMD5.digestMD5(file);
			System.GC.Collect();
		}
	}
}
