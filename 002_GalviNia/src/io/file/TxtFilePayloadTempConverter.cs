/*
 * Parses a line of a temporary text file into the progressive number of the file payload it
 * carries, as an IFileConverter. Converting back to text is not supported.
 */
using System;
using TorneLor.io;
using GalviNia.io.@file;
using GalviNia.message;
using GalviNia.message.txt;

namespace GalviNia.io.file
{
	public class TxtFilePayloadTempConverter : IFileConverter<int, int?>
	{
		private readonly HeaderConverter<TxtMessage, TxtHeader> converter;

		public TxtFilePayloadTempConverter()
		{
			converter = new HeaderConverter<TxtMessage, TxtHeader>(typeof(TxtHeader));
		}
	
		public int? convert(string text, int row)
		{
			int? progressive = null;
			// Row 0, and any line without an operation-413 header or without a payload, yields
			// null.
			if (row > 0)
			{
				TxtHeader header = converter.convert(text, row);
				if (header != null && header.hasOperationID(413))
				{
					TxtFilePayload payload = header.getContent<TxtFilePayload>();
					if (payload != null)
					{
						progressive = payload.Progressive;
					}
					payload = null;
					header = null;
				}
			}
			return progressive;
		}

		public virtual string text(int? element)
		{
			throw new NotSupportedException("Not supported yet.");
		}
	}
}
