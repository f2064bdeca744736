/*
 * Uploads review photos that are still in state 1 to the server, grouped by review action. For
 * each group it first resends the action as a TxtActivity, then transfers each photo file and
 * stores state 3 for every photo that got through. A nested listener turns file transfer callbacks
 * and per-photo events into progress calls carrying the photo counter, the transfer speed and the
 * remaining seconds. The pass stops at the first failed group or on cancellation, and it always
 * ends with a 100 percent report.
 */
using System;
using System.Collections.Generic;
using TorneLor.io;
using TorneLor.utility;
using FidoUniversal.domain;
using FidoUniversal.utility;
using GalviNia.io.ethernet;
using GalviNia.io.file;
using GalviNia.message.mask;
using GalviNia.service;
using GalviNia.logger;

namespace FidoUniversal.core.operation.synchronization.server
{
	public class SyncPhoto : SyncServer<GalviNia.message.txt.TxtActivity>
	{
		/// <summary>
		/// Shares its counters with the outer class: totalPhotos is set once per pass, and current
		/// is advanced by putActionPhotos and putPhotos, including for photos that are skipped.
		/// </summary>
		private class IPhotoSynchronizationListener : IFileTransferListener
		{
			private SyncPhoto source;

			public int totalPhotos = 0;
			public int current = 0; 

			public IPhotoSynchronizationListener (SyncPhoto source)
			{
				this.source = source;
			}

			public void onSynchronizationComplete (bool success)
			{
				source.listener.onProgress (1, 1, "", 100, default(int?)); 
			}

			public void onPhotoComplete (bool success)
			{
				source.listener.onProgress (current, totalPhotos, "", 0, default(int?));
			}


			public void onFileTransferInit ()
			{
			}

			/// <summary>
			/// Picks the largest unit whose value is above 1. Example: 1536 bytes/s is 1.5 kB and
			/// gives "1.50 kB/s"; 3145728 gives "3.00 MB/s"; 800 gives "800.00 B/s".
			/// </summary>
			private String getTransferSpeed(long bytesPerSeconds) {
				// kB/s
				double kiloBytes = bytesPerSeconds / 1024.0;
				// MB/s
				double megaBytes = kiloBytes / 1024.0;
				if (megaBytes > 1) {
					return String.Format ("{0:0.00} MB/s", megaBytes);
				} else if (kiloBytes > 1) {
					return String.Format ("{0:0.00} kB/s", kiloBytes);
				} else {
					return String.Format ("{0:0.00} B/s", bytesPerSeconds);
				}
			}

			/// <summary>
			/// Example: 25 of 100 complete gives 25 percent. remainingSeconds is narrowed to int
			/// for the listener.
			/// </summary>
			public void onFileTransferProgress (int complete, int total, long remainingSeconds, long bytesPerSeconds)
			{
				// progress in %
				double progress = 0;
				if (total > 0) {
					progress = ((double) complete / total) * 100;
				}

				source.listener.onProgress (current, totalPhotos, getTransferSpeed (bytesPerSeconds), progress, (int)remainingSeconds);
			}

			public void onFileTransferComplete (bool success)
			{
			}
		}



		private bool onProgress;

		private IPhotoSynchronizationListener syncListener;
		private System.Threading.CancellationToken cancellationToken;

		private bool operationSuccess = false;

		public SyncPhoto(CoreContext context, EthernetBridge bridge, String domainName = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken)) : base(context, bridge, domainName) {
			this.cancellationToken = cancellationToken;
			syncListener = new IPhotoSynchronizationListener (this);
		}
			

		protected override bool doSync() {


			Logger LOGGER = context.Logger;
			operationSuccess = true;


			bool success = true;

			try {
				onProgress = true;

				// get all reviews with photos in subject state
				ReviewPhoto photoFilter = new ReviewPhoto ();
				photoFilter.PhotoState = 1;
				var reviewList = currentDS.listReviewPhoto (photoFilter);

				if (reviewList != null && reviewList.Count > 0) {
					syncListener.totalPhotos = reviewList.Count;
					syncListener.current = 0;

					// Grouping by ReviewActionID lets each action's activity be sent once, before
					// its photos.
					foreach (var item in CollectionUtility.getListHashMap (reviewList, item => item.ReviewActionID.Value)) {
						success = putActionPhotos (item.Key, item.Value);
						if (success == false) {
							Logger.error ("PHOTO SYNC ERROR");
							break;
						}
						if (isCancelled ()) {
							break;
						}
					}
				}

				operationSuccess = success;
				LOGGER.debug ("END PHOTO-SYNCRONIZATION OPERATION");

				if (! operationSuccess) {
					LOGGER.error ("PHOTO-SYNCRONIZATION OPERATION END WITH ERRORS!");
				}

			} catch (Exception e) {

				LOGGER.error ("EXCEPTION DURING FIDO-ACTIVITY-SYNCRONIZATION");
				LOGGER.exception (e);
				operationSuccess = false;

			} finally {
				// Runs even after an exception, so the listener always receives the final 100
				// percent report.
				syncListener.onSynchronizationComplete (operationSuccess);
				onProgress = false;			
			}


			return operationSuccess;
		}

		/// <summary>
		/// Returns false only when the action is missing or a send fails. Actions not in state 3
		/// count their photos as done and return true without sending anything. When the action is
		/// in state 2, its photos get state 2, which removes them from the state 1 query on later
		/// passes.
		/// </summary>
		private bool putActionPhotos(int reviewActionID, List<ReviewPhoto> listPhotos) {

			bool success = false;

			// get corrisponding review action
			ReviewAction action = currentDS.getAction (reviewActionID, true);
			if (action == null) {
				Logger.error ("ACTION NOT FOUND");
				syncListener.current += listPhotos.Count;
				syncListener.onPhotoComplete (false);
				success = false;
				return success;
			}
			// check action state, if not sent return success and do not send photos!
			if (action.ActionState != 3) {
				Logger.debug ("ACTION {0} NON SENT YET (STATE {1}), SKIPPING PHOTO SYNC", action.ReviewActionID, action.ActionState);
				syncListener.current += listPhotos.Count;
				syncListener.onPhotoComplete (true);

				if (action.ActionState == 2) {
					foreach (var photoItem in listPhotos)
					{
						photoItem.PhotoState = 2;
						currentDS.updateItem (photoItem);
					}
				}

				success = true;
				return success;
			}

			// send related txtActivity, as required by the server to interpret photos
			GalviNia.message.txt.TxtActivity txtActivity = FidoDomainConverter.getTxtActivity (action);
			// The activity goes out with status 3 and a stop time; the current time is used when
			// the action has none.
			if (! txtActivity.ActivityDateTimeStop.HasValue) {
				txtActivity.ActivityDateTimeStop = System.DateTime.Now;
			}
			txtActivity.ActivityStatus = 3;
			success = putTxtMessage (txtActivity, "ACTIVITY");
			if (success == false) {
				return success;
			}

			// put all photos
			if (action.listReviewPhoto != null && action.listReviewPhoto.Count > 0) {
				success = putPhotos (listPhotos, Logger);
			}
			return success;
		}

		private bool putTxtMessage<M>(M message, String description) where M : GalviNia.message.txt.TxtMessage {
			var header = putTxtRequest<M> (message, description);
			// A send counts as successful only when the response header is present and its
			// ResponseSuccess is true.
			return (header != null && header.ResponseSuccess == true);
		}


		/// <summary>
		/// One bridge is reused, with transfer setup repeated for each photo. The counter advances
		/// before each attempt, so photos that fail still count toward progress. The loop stops at
		/// the first failure or on cancellation, and later photos keep their state for the next
		/// pass.
		/// </summary>
		private bool putPhotos(List<ReviewPhoto> listPhotos, Logger LOGGER) {
			bool success = true;

			// inititialize relevant file transfer informations abount transfer control communication blocks
			FileTransferBridge fileTransferBridge = new FileTransferBridge(serverBridge, LOGGER);
			fileTransferBridge.BlockSize = context.configuration.GetIntegerValue("FileTransfer.BlockSize", 10);
			fileTransferBridge.PacketSize = context.configuration.GetIntegerValue("FileTransfer.PacketSize", 4096);


			foreach (ReviewPhoto p in listPhotos)
			{
				syncListener.current++;

				if (p.PhotoPath != null && p.PhotoPath.Length > 0) {

					AFile file = new AFile (p.PhotoPath);
					if (file.exists ()) {

						// disable file transfer logging
						ServiceContext.LoggerCategoryMask = BitMaskUtility.setBitSet (2, ServiceContext.LoggerCategoryMask, false);

						if (fileTransferBridge.initServerCommunication ()) {
							// send file
							LOGGER.debug ("STARTING TRANSFER PHOTO ID {0}", p.ReviewPhotoID);
							success = fileTransferBridge.putFile (file, IFileTransferMode.MODE_NORMAL, syncListener);
							LOGGER.debug (success, "TRANSFER PHOTO ID {0}", p.ReviewPhotoID);
						} else {
							LOGGER.error ("FAILED SERVER TRANSFER INITIALIZATION");
							success = false;
						}

						// restore file transfer logging
						ServiceContext.LoggerCategoryMask = BitMaskUtility.setBitSet (2, ServiceContext.LoggerCategoryMask, true);
					}
					else {
						LOGGER.error ("PHOTO FILE {0} NOT EXIST!", p.PhotoPath);
					}
				}

				// update state of new ReviewPhoto
				if (success) {
					p.PhotoState = 3;
					success = currentDS.updateItem (p);
					LOGGER.debug (success, "STORE PHOTO");
					syncListener.onPhotoComplete (true);
				}
				if (!success) {
					break;
				}

				if (isCancelled ()) {
					break;
				}
			}

			return success;
		}

		private bool isCancelled ()
		{
			// Checked only between groups and between photos, never during a running file
			// transfer.
			bool cancelled = cancellationToken.IsCancellationRequested;
			if (cancelled) {
				context.Logger.info ("OPERATION CANCELLED");
			}
			return cancelled;
		}

		public virtual bool OnProgress {
			get {
				return onProgress;
			}
		}

	}



}
