/*
 * Exercises a measure download against a device. It passes 4000 to ScanBleDevices, connects to the
 * first device found and requests that device's measure schedules. For the first completed
 * schedule, it downloads track measures over that schedule's time window and runs a MeasureExport
 * with fixed options. doExecute returns only whether the connection succeeded, so a failed
 * download or export leaves the result true.
 */
using System;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.id;

using FidoUniversal.core.device;
using FidoUniversal.core.operation.show;
using FidoUniversal.core.operation.export;
using FidoUniversal.core;
using FidoUniversal.ui;
using FidoUniversal.db;
using FidoUniversal.core.tools;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.domain.export;
using FidoUniversal.core.operation.listener;
using FidoUniversal.core.operation;
using FidoUniversal.jsLayer;
using DeviceBridge = GalviNia.io.IDeviceBridge;

namespace FidoUniversal.core.operation.test
{
	public class ScheduleDownloadTest : ShowOperation
	{
		private Logger logger;
		private MeasureExportOptions exportOptions;

		public ScheduleDownloadTest (CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
		{
			logger = new Logger ("GalviNiaTest");
		}

		protected override Boolean doExecute ()
		{
			var connectionSuccess = connectDevice ();
			if (connectionSuccess)
			{
				DeviceCommunication device = context.deviceManager.currentDevice;
				DeviceBridge bridge = device.bridge;
				
				exportOptions = new MeasureExportOptions ();
				exportOptions.ExportTxt = true;
				exportOptions.ExportCisac = true;
				exportOptions.ExportDAx = true;
				exportOptions.MeasureControlID = 0;
				exportOptions.UseShortMeasures = false;
				// The five-sampler flag follows the connected device's version, while every other
				// export option is fixed.
				exportOptions.FiveSamplers = IDeviceVersion.hasFiveChannels(device.GetCurrentDevice());
				
				var schedules = device.requestListMeasureSchedules(true);
				if (schedules != null && schedules.Count > 0)
				{
					foreach(var props in schedules)
					{
						// Only the first completed schedule is processed, and the loop stops there
						// even if its download fails.
						if (props.Completed)
						{
							downloadScheduleEvent(props, device);
							break;
						}
					}
				}

			}

			return connectionSuccess;
		}

		bool downloadScheduleEvent(ScheduleEvent scheduleEvent, DeviceCommunication device)
		{
			// Download the events
			DownloadTrackOptions options = new DownloadTrackOptions();
			options.PageType = scheduleEvent.PageType.Value;
			options.BeginDateTime = scheduleEvent.FromDateTime;
			options.EndDateTime = scheduleEvent.ToDateTime;
			
			// Progress reports go to onDownloadProgress, which ignores them, and no third handler
			// is passed.
			var ok = device.downloadTrackMeasure (options, onDownloadProgress, null);
			if (ok)
			{
				var measureRetriever = new MeasureExport (context, scheduleEvent, null, exportOptions);
				ok = measureRetriever.execute();
				if (ok)
				{
					var result = measureRetriever.ListResult;
				}
			}

			return ok;
		}

		void onDownloadProgress(DownloadTrackDeviceListener.DownloadTrackStatus status, DownloadTrackDeviceListener.DownloadTrackArgs args)
		{

		}

		private Boolean connectDevice() {
			Boolean isConnected = false;
			// A null or empty scan result leaves isConnected false, so doExecute skips every
			// device step.
			var bluetoothList = context.deviceManager.ScanBleDevices (4000);
			if (bluetoothList != null && bluetoothList.Count > 0)
			{
				isConnected = context.deviceManager.StartBleCommunication (bluetoothList [0]);
			}

			return isConnected;
		}

	}
}
