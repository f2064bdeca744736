/*
 * Uploads a caller-supplied list of measures to the server as files over the bridge, one transfer
 * per measure. Each measure that is sent gets state 1 in the data store. Progress goes to the
 * listener as the percentage of measures handled. The overall result is false if any transfer
 * failed, but the loop keeps going after a failure.
 */
using System;
using GalviNia.io.ethernet;
using System.Collections.Generic;
using FidoUniversal.domain;
using TorneLor.io;
using GalviNia.io.file;
using GalviNia.message.mask;
using GalviNia.logger;

namespace FidoUniversal.core.operation.synchronization.server
{
	public class SyncMeasure : SyncServer<GalviNia.message.txt.TxtActivity>
	{
		private bool onProgress;
		private bool operationSuccess;
		private IList<FidoMeasure> listMeasures;

		public SyncMeasure(CoreContext context, EthernetBridge bridge, String domainName = null) : base(context, bridge, domainName) {
		}

		/// <summary>
		/// Must be set before execute. After clear() it is null, so doSync sends nothing and
		/// reports success.
		/// </summary>
		public IList<FidoMeasure> MeasureToSynchronize {
			set { listMeasures = value; }
		}

		protected override bool doSync() {


			Logger LOGGER = context.Logger;
			operationSuccess = true;
			bool _success = true;
			LOGGER.debug("START FIDO-MEASURE-SYNCRONIZATION OPERATION");

			onProgress = true;
			int total = 0;
			int current = 0;
			// total is still 0 at this point, so this first report is 0 percent.
			setProgress(current, total, true);

			if (listMeasures != null && listMeasures.Count > 0) {
				total = listMeasures.Count;
				// inititialize relevant file transfer informations abount transfer control communication blocks
				FileTransferBridge fileTransferBridge = new FileTransferBridge(serverBridge, LOGGER);
				fileTransferBridge.BlockSize = context.configuration.GetIntegerValue("FileTransfer.BlockSize", 10);
				fileTransferBridge.PacketSize = context.configuration.GetIntegerValue("FileTransfer.PacketSize", 4096);

				foreach (FidoMeasure m in listMeasures)
				{
					if (m != null) {
						operationSuccess = putMeasure (m, fileTransferBridge, LOGGER);
						if (operationSuccess) {
							// update measure state to sent
							m.State = 1;
							currentDS.updateItem(m);
						}
						_success = _success && operationSuccess;
						// Example: with 4 measures, the third one handled reports 3 / 4 * 100 = 75
						// percent.
						setProgress (++current, total, _success);
					}
				}
			} else {
				setProgress (current, total, true);
			}
			return _success;
		}

		/// <summary>
		/// Returns true only when the DAx path is set, the file exists, transfer setup succeeds and
		/// putFile succeeds, and logs each failing case. Transfer setup runs again for every
		/// measure on the shared FileTransferBridge.
		/// </summary>
		private bool putMeasure(FidoMeasure measure, FileTransferBridge fileTransferBridge, Logger LOGGER) {
			bool success = false;

			if (measure.DaxFilepath != null) {

				AFile file = new AFile (measure.DaxFilepath);
				if (file != null && file.exists ()) {

					if (fileTransferBridge.initServerCommunication ()) {
						// send file
						LOGGER.debug ("STARTING TRANSFER MEASURE ID {0}", measure.MeasureID);
						success = fileTransferBridge.putFile (file, IFileTransferMode.MODE_NORMAL, null);
						LOGGER.debug (success, "TRANSFER MEASURE {0}", measure);
					} else {
						LOGGER.error ("FAILED SERVER TRANSFER INITIALIZATION");
					}
				} else {
					LOGGER.error ("DAx FILE NOT EXIST!");
				}
			} else {
				LOGGER.error ("DAx FILE PATH IS NULL!");
			}
			return success;
		}

		private void setProgress(int progress, int total, bool success) {
			double percent = 0;
			if (total > 0) {
				percent = ((double) progress / total) * 100;
			}
			// Only the computed percentage reaches the listener; the two counts passed are fixed
			// at 1 and 1.
			listener.onProgress (1, 1, "", percent, null);
		}


		public virtual bool OnProgress {
			get { return onProgress; }
		}

		public virtual bool OperationSuccess {
			get { return operationSuccess; }
			set { operationSuccess = value; }
		}

		public virtual void clear() {
			listMeasures = null;
		}
	}


}
