using TorneLor.io;
using GalviNia.message;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.measure;
using GalviNia.message.bin;

namespace com.renneto.elrarex.measure
{
	/// <summary>
	/// Index of the measure keys of a device that an importer has already handled, stored one key
	/// per row in the named file under the device's track-measure index path.
	/// </summary>
	public class TrackMeasureIndex : FileStorageIndex<BinMeasureKey>
	{
		private class BinMeasureKeyConverter : IFileConverter<BinHeader, BinMeasureKey>
		{
			internal readonly HeaderConverter<BinMessage, BinHeader> CONVERTER = new HeaderConverter<BinMessage, BinHeader>(typeof(BinHeader));

			/// <summary>
			/// A row that cannot be parsed or holds no track key gives null.
			/// </summary>
			public virtual BinMeasureKey convert(string text, int row)
			{
				BinMeasureKey toReturn = null;
				try
				{
					toReturn = CONVERTER.convert(text, row).getContent<BinTrackMeasure>().Key;
				}
				catch (System.Exception)
				{
				}
				return toReturn;
			}

			/// <summary>
			/// Wraps the key in a track measure inside a header, the same shape that convert
			/// unwraps.
			/// </summary>
			public virtual string text(BinMeasureKey key)
			{
				BinTrackMeasure track = new BinTrackMeasure();
				track.Key = key;
				BinHeader header = new BinHeader();
				header.Message = track;
				return CONVERTER.text(header);
			}
		}

		public TrackMeasureIndex(int deviceID, Logger logger, string name) : base(deviceID, logger, name, new BinMeasureKeyConverter())
		{
		}

		public override AFile getFileIndex(int? deviceID, string name)
		{
			return FileSystem.getTrackMeasureIndex(deviceID.Value, name);
		}
	}
}
