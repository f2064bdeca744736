using TorneLor.io;
using TorneLor.utility;
using GalviNia.message.mask;

namespace GalviNia.io.file.input
{
	public sealed class InputFileFactory
	{
		public const long MAX_FILE_SIZE_IN_MEMORY = 64 * 1024; // 64KB

		/// <summary>
		/// Normal mode is tested first, so a mode with both bits set is treated as normal. With
		/// neither bit set, or a null mode, null is returned without opening the file.
		/// </summary>
		public static InputFile createInputFile(AFile file, int packetSize, int? transferMode)
		{
			InputFile inputFile = null;
			if (transferMode.HasValue)
			{
				if (BitMaskUtility.areBitsSet(IFileTransferMode.MODE_NORMAL, transferMode.Value))
				{
					long size;
					using (var stream = file.OpenFile(false))
					{
						size = stream.Length;
					}
					// Normal-mode files from 1 byte up to MAX_FILE_SIZE_IN_MEMORY are buffered in
					// memory. Larger and empty files are streamed.
					if (size > 0 && size <= MAX_FILE_SIZE_IN_MEMORY)
					{
						inputFile = new BufferedInputFile(file, packetSize);
					}
					else
					{
						inputFile = new RandomAccessInputFile(file, packetSize);
					}
				}
				else if (BitMaskUtility.areBitsSet(IFileTransferMode.MODE_ZIP, transferMode.Value))
				{
					inputFile = new CompressedInputFile(file, packetSize);
				}
			}
			if (inputFile != null)
			{
				inputFile.process();
			}
			return inputFile;
		}
	}
}
