/*
 * Takes a photo through the platform device manager, saves it in a folder named after the current
 * action and records its path as a photo of that action.
 */
using FidoUniversal.domain;
using System;

namespace FidoUniversal.core.operation.message
{
	public class TakePhoto : MessageOperation<Object>
	{
		public TakePhoto(CoreContext context, FidoUniversal.jsLayer.Message message)
			: base(context, message)
		{
		}

		protected override bool doExecute(object device)
		{
			bool success = false;

			ReviewAction action = context.currentAction;

			String directory = null;
			String photoName = null;
			if (action != null)
			{
				// For example, action 42 gives the folder "Activity-42" and a file named IMG_
				// followed by the local date and time in yyyyMMdd_HHmmss form and ".jpg".
				directory = "Activity-" + action.ReviewActionID;
				photoName = String.Format("IMG_{0:yyyyMMdd_HHmmss}.jpg", DateTime.Now);
			}

			String photoPath = null;

			XamDeviceManager deviceManager = XamDeviceManager.Instance;

			if (deviceManager != null && deviceManager.CanTakePhoto())
			{
				Logger.debug("START TAKING PHOTO...");
				photoPath = deviceManager.TakePhoto(directory, photoName);
			}
			else
			{
				// Error 0 means no device manager exists, and 8 means one exists but cannot take
				// photos. Either way nothing is stored and false is returned.
				int errorCode = 0;

				//No device found
				if (deviceManager != null && !deviceManager.CanTakePhoto())
				{
					errorCode = 8;
				}

				Logger.error("PHOTO NOT AVAILABLE! ERROR CODE {0}", errorCode);


				pushErrorCode(errorCode);
			}

			Logger.debug("START STORING PHOTO...");

			// A null path from TakePhoto returns false without pushing an error code.
			if (photoPath != null)
			{
				//Store the photo on archive
				ReviewPhoto photo = new ReviewPhoto();
				photo.ReviewActionID = action.ReviewActionID;
				photo.PhotoPath = photoPath;
				// Newly stored photos get state 1.
				photo.PhotoState = 1;
				success = DomainDS.storeItem(photo);

				if (!success)
				{
					// Code 3 reports that the photo was taken but could not be stored in the
					// database.
					pushErrorCode(3);
					Logger.error("ERROR STORING PHOTO INTO DATABASE");
				}
			}

			return success;
		}
	}
}
