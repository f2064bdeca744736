/*
 * Walks a list of file paths and reads the first BinHeader record from each real file. If that
 * header holds a BinTrackMeasure of report page type, the file is renamed in place to the device
 * page name built from the header's device ID and the measure's key, dates and status. Files that
 * do not qualify are logged and left unchanged.
 */
using TorneLor.io;
using TorneLor.util;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.id;
using System.Collections.Generic;

namespace GalviNia.measure
{
	public class RecoveryHoleTrackMeasure
	{
		public virtual void recoveryTrackMeasures(IList<string> listPath, Logger logger)
		{
			if (listPath != null && listPath.Count > 0)
			{
				foreach (string path in listPath)
				{
					// Null paths, missing paths and directories are skipped silently.
					if (path != null && !FileSystemUtility.existDirectory(path) && new AFile(path).exists())
					{
						logger.debug("PROCESS FILE \"%s\"", path);

						AFile source = new AFile(path);
						FileIO io = FileSystem.Instance.get(source);
						// Only one record is read, the first, since the header alone decides the
						// new name.
						IList<message.bin.BinHeader> list = io.takeln<message.bin.BinHeader, message.bin.BinMessage>(1, typeof(message.bin.BinHeader));

						if (list != null && list.Count > 0)
						{
							message.bin.BinHeader header = list[0];
							logger.debug("FOUND BIN-HEADER \"%s\"", header);

							message.bin.BinTrackMeasure measure = header.getContent<message.bin.BinTrackMeasure>();
							if (measure != null && measure.hasPageType(IPageType.PAGE_TYPE_REPORT))
							{
								logger.debug("BIN-TRACK-MEASURE REPORT RECOGNIZED!");

								// The header must carry a device ID here; .Value on a null int?
								// throws InvalidOperationException.
								string newName = FileSystem.getDevicePagePattern(header.DeviceID.Value, measure.Key, measure.BeginDateTime, measure.EndDateTime, measure.PageStatus, false);
								// The rename runs while the logger's arguments are evaluated, so
								// it happens whatever the log level, and its result goes to the
								// logger.
								logger.debug(renameFile(source, newName), "RENAME FILE \"%s\" TO \"%s\"", path, newName);
							}
							else
							{
								logger.error("BIN-TRACK-MEASURE NOT RECOGNIZED!!");
							}
						}
						else
						{
							logger.error("BIN-HEADER NOT FOUND");
						}

						io.dispose();
					}
				}
			}
		}

		/// <summary>
		/// The new name is resolved against the source's parent, so the file stays in its
		/// directory; the method returns false when there is no parent or the parent does not
		/// exist.
		/// </summary>
		private bool renameFile(AFile source, string newName)
		{
			bool renamed = false;

			AFile parent = source.getParentFile();
			if (parent != null && parent.exists())
			{
				AFile dest = new AFile(parent, newName);
				renamed = source.renameTo(dest);
			}

			return renamed;
		}
	}
}
