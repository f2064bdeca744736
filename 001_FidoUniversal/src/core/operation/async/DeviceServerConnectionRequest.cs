using System;
using System.Collections.Generic;
using System.Threading;

using TorneLor.utility;
using TorneLor.zip;
using GalviNia.message;
using GalviNia.message.txt;
using GalviNia.message.txt.device;

using FidoUniversal.core.device;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.service;
using FidoUniversal.utility;

namespace FidoUniversal.core.operation.async {
	/// <summary>
	/// OBJECT THAT MANAGES THE SERVER CONNECTION PROCEDURE INVOLVING THE CURRENT USER ACTION AND DEVICE.<para/>
	/// IT COMPRESSES USER DATA (USER REVIEW) ACCORDING TO THE CURRENT DEVICE CONFIGURATION AND SENDS IT TO THE DEVICE,
	/// WHICH THEN CONNECTS TO THE SERVER, NOTIFYING THE CONNECTION STATUS ALONG THE WAY
	/// </summary>
	public class DeviceServerConnectionRequest : StoppableAsyncOperation {
		private ServerConnectionStatus currentStatus; //DATA OF THE CONNECTION STATUS AT THE CURRENT TIME

		/// <summary>
		/// INSTANTIATES A REQUEST
		/// </summary>
		/// <param name="context">APPLICATION CONTEXT</param>
		/// <param name="device">THE DEVICE</param>
		public DeviceServerConnectionRequest(CoreContext context, DeviceCommunication device) : base(context, device, "onServerConnectionStatus") {
		}

		/// <summary>
		/// RUNS THE REQUEST
		/// </summary>
		protected internal override bool doRun() {
			// The token is read once, so a Stop() issued after the data transfer is only seen by
			// the device call that receives this token, not by later steps.
			CancellationToken token = cancellationSource.Token; //TAKE THE CURRENT TOKEN

			//START NOTIFYING
			currentStatus = new ServerConnectionStatus();
			currentStatus.connectionState = ServerConnectionState.Start;
			notifyCurrentStatus();

			// A null current action makes putAction return false, which leads to the failure
			// branch with dataTransferStatus set to FAILED.
			ReviewAction action = context.currentAction; //TAKE THE CURRENT ACTION
			bool success = putAction(action); //PUT THE ACTION ON THE DEVICE
			if (success) {
				//UPDATE CURRENT INSTALLATION WITH THE DEVICE
				if (action.CurrentInstallation != null && action.DeviceConfiguration != null && action.DeviceConfiguration.DeviceID != null) {
					Installation currentInstallation = action.CurrentInstallation;
					currentInstallation.DeviceID = action.DeviceConfiguration.DeviceID;
					success = DomainDS.storeInstallation(currentInstallation);
					Logger.debug(success, "UPDATE CURRENT INSTALLATION WITH DEVICE");
					// Storing the installation is best effort: its result is only logged and never
					// fails the server connection.
					success = true; //RESET ANYWAY
				}

				// Data transfer is reported as successful only after the installation link is
				// stored, so the UI sees the device ID saved before the transfer step turns green.
				currentStatus.dataTransferStatus = ServerConnectionStatus.SUCCESS;
				notifyCurrentStatus();
			}

			//WAIT FOR THE RESPONSE TO THE PUT OPERATION
			if (success && !token.IsCancellationRequested) {
				// Blocks until the device finishes its server session; onServerConnectionProgress
				// updates and notifies currentStatus while this call runs.
				success = device.putServerConnection(token, new DeviceCommunication.DeviceConnectionProgressDelegate(onServerConnectionProgress));
				if (success) {
					//OPERATION SUCCEEDED
					currentStatus.deviceConnectionStatus = ServerConnectionStatus.SUCCESS;
					currentStatus.deviceDisconnectionStatus = ServerConnectionStatus.SUCCESS;
					notifyCurrentStatus();

					// A fresh monitor is read after the session to pick up the GSM signal quality
					// the device measured while connecting.
					DeviceMonitor monitor = device.putDeviceMonitor();
					success = monitor != null;

					//NEED THIS CONTROL IN CASE THE DEVICE IS THE IRIS/BRIDGE AND THE PHONE DOESN'T CHANGE THE MODE AND THE BRIDGE STAYS IN THE PREDEFINED ONE (USUALLY 30 DAYS)
					//OR THERE ARE NO UPLOADS FROM CATHODIC FOR THE ABOVE REASON AND ONLY SCHEDULE DOWNLOADS HAVE OCCURRED THAT COULD BE SENT FROM BLUETOOTH
					if (success) {
						// A missing signal quality is reported as 0 rather than left null.
						currentStatus.gsmSQ = monitor.gsmSQ ?? 0;
						//UPDATE CURRENT ACTION BECAUSE IF CASE THE SOCKET THREAD CONNECTS TO THE SERVER, AT THE INSERTION OF THE UPLOAD OF ACTION THE DEVICE CONFIGURATION IS NOT INCLUDED
						if (action.DeviceConfiguration != null) {
							action.DeviceConfiguration.GsmSQ = monitor.gsmSQ ?? 0;
						}

						currentStatus.deviceReadyStatus = ServerConnectionStatus.SUCCESS;
						currentStatus.connectionState = ServerConnectionState.Synchronize;
					}
					else {
						currentStatus.deviceReadyStatus = ServerConnectionStatus.FAILED;
						currentStatus.connectionState = ServerConnectionState.Failed;
					}

					notifyCurrentStatus();
				}
				else {
					// Even when the server connection fails, a still-open link is used to read the
					// signal quality, so the UI can show whether poor coverage is the cause.
					if (device.Open) {
						//RE-RETRIEVE MONITOR
						DeviceMonitor monitor = device.putDeviceMonitor();
						if (monitor != null) {
							currentStatus.gsmSQ = monitor.gsmSQ ?? 0;
							//UPDATE CURRENT ACTION BECAUSE IF CASE THE SOCKET THREAD CONNECTS TO THE SERVER, AT THE INSERTION OF THE UPLOAD OF ACTION THE DEVICE CONFIGURATION IS NOT INCLUDED
							if (action.DeviceConfiguration != null) {
								action.DeviceConfiguration.GsmSQ = monitor.gsmSQ ?? 0;
							}
						}
					}

					currentStatus.connectionState = ServerConnectionState.Failed;
					currentStatus.deviceConnectionStatus = ServerConnectionStatus.FAILED;
					currentStatus.deviceDisconnectionStatus = ServerConnectionStatus.FAILED;
					notifyCurrentStatus();
				}
			}
			else {
				//FAIL IF THE DATA TRANSFER FAILED OR THE OPERATION WAS STOPPED
				currentStatus.connectionState = ServerConnectionState.Failed;
				currentStatus.dataTransferStatus = ServerConnectionStatus.FAILED;
				notifyCurrentStatus();
			}

			// The result reflects the server connection and monitor read; installation storage
			// never affects it.
			return success;
		}

		/// <summary>
		/// PUTS THE CURRENT ACTION INTO THE CATHODIC WITH THE END GOAL OF SUBMITTING IT TO THE SERVER
		/// </summary>
		/// <param name="action">ACTION TO BE SUBMITTED TO THE SERVER</param>
		/// <returns><code>true</code> if the action is successfully submitted, <code>false</code> otherwise</returns>
		public virtual bool putAction(ReviewAction action) {
			if (action == null) {
				return false;
			}

			// The payload is framed as "#START-ACTION", then one message per line, then
			// "#END-ACTION", and the whole text is compressed before it is sent.
			string stringToDevice = "";
			AStringBuilder buffer = new AStringBuilder();
			buffer.Append("#START-ACTION"); //ANNOUNCE THE START NEW ACTION
			TxtActivity txtActivity = FidoDomainConverter.getTxtActivity(action);
			// The activity is always sent as closed with its end time set to the moment of
			// sending, whatever state it had locally.
			txtActivity.ActivityDateTimeStop = DateTime.Now; //SET ACTIVITY END TO NOW (TIMESTAMP SET BY THE REMOTE ASSISTANT)
			txtActivity.ActivityStatus = GalviNia.message.data.ActivityStatus.ACTIVITY_CLOSED; //SET ACT STATE TO CLOSED
			//PUT THE ACTIVITY TOO (SOME UPDATES COULD HAVE OCCURRED)
			pushMessage(buffer, txtActivity);
			// The order matters: the activity, then measures, accuracies, device configuration,
			// sampler configurations, and the review last.
			IList<TxtActivityUserReviewMeasure> reviewMeasures = FidoDomainConverter.getTxtActivityUserReviewMeasure(action);
			if (reviewMeasures != null && reviewMeasures.Count > 0) {
				//IMPORTANT: SEND MEASURES BEFORE THE REST SINCE THERE'S A CALLBACK ON THE CATHODIC SIDE ON IT
				foreach (TxtActivityUserReviewMeasure reviewMeasure in reviewMeasures) {
					pushMessage(buffer, reviewMeasure);
				}
			}
			IList<TxtActivityUserReviewAccuracy> reviewAccuracies = FidoDomainConverter.getTxtActivityUserReviewAccuracy(action);
			if (reviewAccuracies != null && reviewAccuracies.Count > 0) {
				foreach (TxtActivityUserReviewAccuracy reviewMeasure in reviewAccuracies) {
					pushMessage(buffer, reviewMeasure);
				}
			}
			TxtActivityDeviceConfiguration deviceConfiguration = FidoDomainConverter.getTxtActivityDeviceConfiguration(action);
			if (deviceConfiguration != null) {
				pushMessage(buffer, deviceConfiguration);
			}
			// The sampler list is iterated without a null check, unlike the lists above, so the
			// converter must return a list, possibly empty.
			foreach (TxtActivitySamplerConfiguration samplerConfiguration in FidoDomainConverter.getTxtActivitySamplerConfiguration(action)) {
				pushMessage(buffer, samplerConfiguration);
			}
			TxtActivityUserReview review = FidoDomainConverter.getTxtActivityUserReview(action, false); //NOT TELL LOCATION, AS IS NOT DEVICE COG
			//PUT TARGET ASSISTANT INFO
			review.AssistantHostname = context.configuration.GetStringValue("Application.AssistantHostname", "localhost");
			// Defaults to "localhost" and port 40005 when the configuration has no entries.
			review.AssistantPort = context.configuration.GetIntegerValue("Application.AssistantPort", 40005);
			pushMessage(buffer, review);
			buffer.Append("\r\n#END-ACTION"); //ANNOUNCE THE END
			stringToDevice = buffer.ToString();
			Logger.info("PUTTING USER DATA {0} TO DEVICE", stringToDevice);

			//COMPRESS TEXT
			stringToDevice = TextZipper.encode(stringToDevice);
			Logger.info("COMPRESSED USER DATA IS {0}", stringToDevice);

			bool success = device.putUserData(stringToDevice);
			if (success) {
				// The state changes only after the device accepts the data, so a failed put leaves
				// the action in its previous state and it can be sent again.
				action.ActionState = ActionState.READY_TO_SEND;
				context.storeCurrentAction();
			}

			return success;
		}

		/// <summary>
		/// PUSH A MESSAGE TO THE END OF THE STRING
		/// </summary>
		/// <param name="buffer">BUFFER TO FILL</param>
		/// <param name="message">MESSAGE TO PUSH IN THE STRING</param>
		private void pushMessage(AStringBuilder buffer, TxtMessage message) {
			TxtHeader header = new TxtHeader();
			header.Message = message;
			// Each message is wrapped in a header so the device can tell which message type each
			// line holds.
			String messageText = header.MessageAsText;

			// The newline goes before the message, so the text after "#START-ACTION" needs no
			// leading separator.
			buffer.AppendLine();
			buffer.Append(messageText);
		}

		/// <summary>
		/// LISTEN TO PROGRESS OF INTERACTIONS WITH THE SERVER OVER CONNECTION THROUGH THE DEVICE
		/// </summary>
		/// <param name="e">DATA OF THE PROGRESS</param>
		private void onServerConnectionProgress(DeviceConnectionEventArgs e) {
			int connectionStatus = e.ConnectionStatus;
			bool success = e.Success;

			switch (connectionStatus) {
				case DeviceConnectionStatus.SERVER_CONNECTION_ON:
					// Other status codes are ignored, but the info text is still applied and a
					// notification is still sent.
					currentStatus.deviceConnectionStatus = success ? ServerConnectionStatus.SUCCESS : ServerConnectionStatus.FAILED;
					break;

				case DeviceConnectionStatus.SERVER_CONNECTION_OFF:
					currentStatus.deviceDisconnectionStatus = success ? ServerConnectionStatus.SUCCESS : ServerConnectionStatus.FAILED;
					break;
			}
			
			//ALWAYS SET THE MESSAGE IF AVAILABLE, 2 TIMES -> BEGIN & FINISH
			if (e.InfoText != null)
				currentStatus.errorText = e.InfoText;

			notifyCurrentStatus();
		}

		private void notifyCurrentStatus() {
			notifyAsync(currentStatus);
		}
	}
}
