/*
 * Keeps locally stored firmware in line with the server's firmware list for a domain, matching
 * entries by FirmwareID only. Server entries missing locally are downloaded and stored. Local
 * entries missing on the server lose both their file and their row. Deletions run first. The first
 * failed deletion or addition stops the loop, and any failed deletion skips all additions. A new
 * firmware file is downloaded into a folder named after the current time, unzipped if it is a
 * .zip, and renamed to FW-<id>-upgrade.hex under FileSystem.Extra. Its row is inserted only after
 * that.
 */
using System;
using TorneLor.io;
using TorneLor.utility;
using TorneLor.zip;
using FidoUniversal.core.operation;
using FidoUniversal.core.operation.synchronization;
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.utility;
using GalviNia.io;
using GalviNia.utility;
using System.Collections.Generic;

namespace FidoUniversal.core.operation.synchronization.cloud
{
	public class SyncFirmware : SyncCloud<Firmware>
	{
		/// <summary>
		/// -1 means no domain. The value is passed unchanged to the local filter and the server
		/// query, and it leaves the revision name unsuffixed.
		/// </summary>
		private int domainID;

		public SyncFirmware(CoreContext context, int domainID = -1) : base(context, true)
		{
			this.domainID = domainID;
		}

		protected internal override string getRevisionResourceName() {
			string name = base.getRevisionResourceName();
			// For example, domainID 7 gives the base name followed by ".7".
			if(domainID != -1) {
				name = name + "." + domainID;
			}
			return name;
		}

		protected override bool doSync()
		{
			bool ret = true;
			listener.onProgress(1, 2, "Sync Firmware", 0);

			// READ FW KEYS OBJECTS FROM THE DATABASE
			Firmware localFW = new Firmware();
			localFW.DomainID = domainID;
			List<Firmware> localFWs = context.mainDatabaseManager.listFirmwares(localFW);
			listener.onProgress(1, 2, "Sync Firmware", 30);

			List<Firmware> listFWs = context.odataManager.ListFirmwaresByDomain(domainID);
			listener.onProgress(1, 2, "Sync Firmware", 60);

			// Local firmware keyed by FirmwareID. Matching server IDs are removed in the loop
			// below, so the entries left are the local ones the server no longer lists.
			HashMap<int, Firmware> firmwareMap = CollectionUtility.getHashMap(localFWs, delegate(Firmware item) {
				return ((int)item.FirmwareID);
			});

			List<Firmware> toAddList = new List<Firmware>();
			foreach(Firmware serverFW in listFWs) {
				// Only presence is compared: a firmware with the same ID but changed content is
				// left as it is.
				if(!firmwareMap.ContainsKey(serverFW.FirmwareID.Value)) {
					toAddList.Add(serverFW);
				} else {
					firmwareMap.Remove(serverFW.FirmwareID.Value);
				}
			}

			List<Firmware> toDeleteList = new List<Firmware>(firmwareMap.Values);


			// 3. DELETE OLD FIRMWARE
			listener.onProgress(1, 2, "Sync Firmware", 70);
			if(ret) {
				foreach(Firmware f in toDeleteList) {
					ret = deleteOldFirmware(f);
					Logger.info(ret, "DELETE OLD FIRMWARE");
					if(!ret)
						break;
				}
			}

			// 4. ADD NEW FIRMWARE
			listener.onProgress(1, 2, "Sync Firmware", 100);
			if(ret) {
				int total = toAddList.Count;
				int idx = 0;
				foreach(Firmware f in toAddList) {
					ret = addNewFirmware(f);
					Logger.info(ret, "ADD NEW FIRMWARE");
					// With 4 additions this reports 25, 50, 75 and 100 on step 2. With none the
					// loop body never runs, so total 0 is never divided by.
					listener.onProgress(2, 2, "Sync Firmware", (++idx) * 100.0 / total);
					if(!ret)
						break;
				}
			}

			listener.onProgress(2, 2, "Sync Firmware", 100);
			return ret;
		}

		private bool deleteOldFirmware(Firmware localFW) {
			AFile firmware = new AFile(FileSystem.Extra, localFW.FirmwareFile);
			// The row is deleted only if the file deletion succeeds. A failed file deletion keeps
			// the row and stops the sync.
			bool ret = firmware.delete();
			Logger.debug(ret, "DELETE FIRMWARE FILE {0}", firmware.Path);
			if(ret) {
				ret = context.mainDatabaseManager.deleteItem(localFW);
				Logger.debug(ret, "DELETE FIRMWARE ITEM");
			}
			return ret;
		}

		private bool addNewFirmware(Firmware newFW)
		{
			// CREATE FOLDER BASED ON DATETIME
			AFile firmwarePath = new AFile(FileSystem.Extra, DateUtility.formatReverseDateTime(DateTime.Now));
			firmwarePath.mkdirs();

			// DOWNLOAD FIRMWARE (zip, hex???)
			string[] parts = newFW.FirmwareFile.Split('/');
			// The file name is the last '/'-separated segment of FirmwareFile, e.g.
			// ".../fw/pack.zip" gives "pack.zip".
			string firmwareName = parts[parts.Length - 1];
			AFile tempFile = new AFile(firmwarePath, firmwareName);
			bool ret = HttpClientUtility.DownloadFile(newFW.FirmwareFile, tempFile);
			Logger.debug(ret, "DOWNLOAD URL \"{0}\" INTO FILE \"{1}\"", newFW.FirmwareFile, tempFile);

			// CHECK IF IT IS ZIP OR HEX FILE
			if(ret && firmwareName.ToLower().EndsWith(".zip")) {
				// tempFile becomes the extracted upgrade file, or null if none was found, which
				// fails this addition.
				tempFile = unzipFile(firmwarePath, tempFile);
				Logger.debug("UNZIPPED FILE {0}", tempFile);
				ret = tempFile != null;
			}

			// RENAME FILE
			if(ret) {
				string rename = getFirmwareFilename(newFW);
				AFile finalFirmware = new AFile(FileSystem.Extra, rename);
				// On success the firmware lives under a fixed, ID-based name. FirmwareFile is then
				// switched from the download address to that name, which deleteOldFirmware later
				// uses.
				ret = tempFile.renameTo(finalFirmware);
				Logger.debug(ret, "RENAME TEMP FILE \"{0}\" INTO \"{1}\"", tempFile, finalFirmware);
				if(ret) {
					newFW.FirmwareFile = rename;
					// The temporary folder is removed only after a successful rename, so failures
					// leave it behind.
					firmwarePath.delete();
				}
			}

			if(ret) {
				ret = context.mainDatabaseManager.insertItem(newFW);
				Logger.debug(ret, "STORE FIRMWARE ITEM");
			}

			return ret;
		}

		private string getFirmwareFilename(Firmware firmware) {
			return string.Format("FW-{0}-upgrade.hex", firmware.FirmwareID);

		}

		/// <summary>
		/// Extracts into the folder holding the zip. It keeps the first file whose name ends with
		/// "upgrade.hex", case-insensitively, and deletes every other file there, the zip included.
		/// It returns null when nothing matches or the folder is empty.
		/// </summary>
		private AFile unzipFile(AFile tempDir, AFile zipFile)
		{
			ZipUnzipper zipUnzipper = new ZipUnzipper();
			zipUnzipper.Extract(zipFile.AbsolutePath, tempDir.AbsolutePath);

			AFile[] files = tempDir.listFiles();
			if(files != null && files.Length > 0) {
				Logger.debug("FOUND {0} FILES IN TEMP FOLDER", files.Length);
				AFile firmwareFile = null;
				foreach(AFile f in files) {
					if(firmwareFile == null && f.Name.ToLower().EndsWith("upgrade.hex")) {
						firmwareFile = f;
					} else {
						f.delete();
					}
				}
				return firmwareFile;
			}
			return null;
		}

		/// <summary>
		/// Accepts names ending with "upgrade.hex", case-insensitively, the same test unzipFile
		/// applies.
		/// </summary>
		private class FirmwareFilenameFilter : AFilenameFilter
		{
			public bool accept(AFile dir, string name)
			{
				return name.ToLower().EndsWith("upgrade.hex");
			}

		}
	}
}
