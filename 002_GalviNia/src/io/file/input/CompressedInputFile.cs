/*
 * Input file variant used for zip transfer mode. process measures the file and, for sizes from 1
 * byte to 64 KB, zips it into a memory stream. close releases the file through the base class.
 */
using System.Collections.Generic;
using System.IO;
using TorneLor.io;
using TorneLor.util;
using PCLStorage;

namespace GalviNia.io.file.input
{
	public class CompressedInputFile : InputFile
	{
		public CompressedInputFile(AFile file, int packetSize) : base(file, packetSize)
		{
		}

		public override void process()
		{
			base.process();
			ZipUtil zipUtil = new ZipUtil();

			if (size > 0 && size <= 64 * 1024)
			{
				MemoryStream memoryStream = new MemoryStream();

                ZipUtil.ZipFiles(new List<IFile>{this.file.GetFile()}, memoryStream);
            }
			else
			{
				FileSystem.IFileTransferClientFolder.exists();
			}
		}

		public override void close()
		{
			base.close();
			if (file != null)
			{
			    file.delete();
			}
		}
	}
}
