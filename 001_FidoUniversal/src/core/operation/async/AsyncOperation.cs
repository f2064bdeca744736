using FidoUniversal.core.device;
using System;

namespace FidoUniversal.core.operation.async {
	/// <summary>
	/// OBJECT THAT PERFORMS AN ASYNCHRONOUS TASK BY ITSELF ON SOME EVENT AND REPORTS TO THE UI WITH A EVENT OBJECT
	/// </summary>
	public abstract class AsyncOperation : BaseOperation {
		/// <summary>
		/// These names become asyncFunctionName in UI messages and must match the handlers on the
		/// view side.
		/// </summary>
		public const string EVENT_ON_DEVICE_MONITOR = "onDeviceMonitor";
		public const string EVENT_ON_DEVICE_SCHEDULE = "onDeviceSchedule";
		public const string EVENT_ON_DOWNLOAD_PROGRESS = "onScheduleDownloadProgress";
		public const string EVENT_ON_FIRMWARE_UPDATE_PROGRESS = "onFirmwareUpdateProgress";
		public const string EVENT_ON_STATUS_CHANGE = "onDeviceStatusChange";
		public const string EVENT_ON_SERVER_CONNECTION_STATUS = "onServerConnectionStatus";
		public const string EVENT_ON_LANGUAGE_CHANGE = "onLanguageChange";
		public const string EVENT_ON_DEVICE_PRESSURE_MONITOR = "onPressureMonitor";
		public const string EVENT_ON_DEVICE_PRESSURE_CONFIGURATION = "onDeviceConfigurationRequest";

		protected internal string name; //NAME OF THE OPERATION
		protected internal DeviceCommunication device; //DEVICE USED TO COMMUNICATE

		protected internal DeviceCommunication CurrentDevice { get { return device; } set { device = value; } }

		/// <summary>
		/// RUNS THE ASYNCHRONOUS TASK AND RETURNS THE DATA TO BE POSSIBLY SENT TO THE VIEW
		/// </summary>
		/// <returns>DATA RETURNED FROM THE TASK OR <code>null</code> FOR SENDING NO NOTIFICATION</returns>
		public abstract Object doExecute();

		/// <summary>
		/// INSTANTIATES AN ASYNC OPERATION
		/// </summary>
		/// <param name="context">APPLICATION CONTEXT</param>
		/// <param name="device">THE DEVICE</param>
		/// <param name="name">NAME OF THE OPERATION</param>
		public AsyncOperation(CoreContext context, DeviceCommunication device, string name) : base(context) {
			this.device = device;
			this.name = name;
		}

		/// <summary>
		/// EXECUTES THE OPERATION AND NOTIFIES ITS RESULT
		/// </summary>
		/// <returns><code>true</code> IF A RESULT IS NOTIFIED, <code>false</code> OTHERWISE</returns>
		public override bool execute() {
			bool success = false;

			try {
				object result = doExecute(); //EXECUTE
				//NOTIFY RESULT ONLY IF IT'S NOT NULL
				if (result != null) {
					notifyAsync(result);
					success = true;
				}
			}
			catch (Exception ex) {
				// Errors are only logged; the operation returns false and the UI gets no failure
				// notification.
				context.Logger.error("EXCEPTION OCCURRED IN ASYNC OPERATION \"{0}\"!!!", this);
				context.Logger.exception(ex);
			}

			return success;
		}

		/// <summary>
		/// TELLS A MESSAGE TO THE VIEW CONTROLLER
		/// </summary>
		/// <param name="data">DATA TO NOTIFY</param>
		protected internal void notifyAsync(Object data) {
			// Every notification carries the operation name, so the view routes it by name; two
			// operations with the same name are indistinguishable.
			jsLayer.Message message = new jsLayer.Message();
			message.asyncFunctionName = name;
			message.data = data;
			context.viewController.notifyAsync(message);
		}
	}
}
