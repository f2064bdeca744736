/*
 * Message operations that each take a typed payload in doExecute, act on the shared CoreContext
 * (the current ReviewAction, device manager, databases and configuration), and report back through
 * pushData, progress callbacks and their bool result. Several of them hand state to one another
 * through context.currentAction. ConfigureOpDevice fills ReviewInstallation and
 * DeviceConfiguration, and ConfigureOpMeasureSchedule later copies those into schedule events. The
 * Store* operations save user selections for a later sync, and StartDeviceFirmwareUpdate stores
 * the chosen firmware before it starts the asynchronous update. CheckMeasureValidity compares
 * measured and compared sampler averages against absolute and percentage tolerances.
 */
#region USING_DIRECTIVES

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using PCLStorage;

using TorneLor;
using TorneLor.io;
using TorneLor.utility;
using TorneLor.util;
using TorneLor.matcher;

using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.jsLayer;
using FidoUniversal.jalroza.domain;
using FidoUniversal.jalroza.domain.id;
using FidoUniversal.utility;
using static FidoUniversal.core.device.DeviceCommunication;
using FidoUniversal.core.operation.@async;
using FidoUniversal.core.operation.simple;
using FidoUniversal.core.operation.listener;
using FidoUniversal.core.operation.synchronization.cloud;

using GalviNia.message.id;
using GalviNia.utility;
#endregion // USING_DIRECTIVES

namespace FidoUniversal.core.operation.message {
	#region ASYNC_OPERATION

	/// <summary>
	/// Calls ToggleRequestMask(2, false) on the device manager and returns true whatever that call
	/// does; the payload is ignored.
	/// </summary>
	public class StopMonitor : MessageOperation<object> {

		public StopMonitor(CoreContext context, Message message)
			: base(context,message) {}

		protected override bool doExecute(object data) {
			context.deviceManager.ToggleRequestMask(2, false);
			return true;
		}
	}
	#endregion //ASYNC_OPERATION

	#region INSTALLATION_CONFIGURATION_PART
	/// <summary>
	/// Reads the device's measure schedules and pushes a tuple (empty, isOnProgress, on-progress
	/// list, not-on-progress list) that describes the open schedules belonging to cables other than
	/// the given one.
	/// </summary>
	public class CheckSchedulesOnProgress : MessageOperation<int> {

		public CheckSchedulesOnProgress(CoreContext context, Message message)
			: base(context,message) {}

		protected override bool doExecute(int cableID) {
			setSimpleProgress(0);
			bool isOnProgress = false;
			List<ScheduleEvent> evOnProgress = new List<ScheduleEvent>();
			List<ScheduleEvent> evNotOnProgress = new List<ScheduleEvent>();
			
			IList<ScheduleEvent> schedules = CurrentDevice.requestListMeasureSchedules(
				false);
			setSimpleProgress(50);
			// Starts true for a null or zero-length list, and is then recomputed from the count of
			// open schedules.
			bool empty = schedules == null || schedules.Count == 0;
			if(!empty) {
				int validSchedules = 0;
				foreach(ScheduleEvent schedule in schedules) {
					// Confirmed, completed or aborted schedules are not counted at all, so a list
					// made only of them still reports empty = true.
					if(schedule.Confirmed || schedule.Completed || schedule.Aborted) {
						continue;
					}
					++validSchedules;
					// Schedules on the requested cable count as open, so empty becomes false, but
					// they go into neither list. With cable 3 and a single open schedule on cable
					// 3, the result is (false, false, [], []).
					if(schedule.Cable.HasValue && schedule.Cable.Value==cableID) {
						continue;
					}

					if(schedule.OnProgress) {
						evOnProgress.Add(schedule);
					}
					else {
						evNotOnProgress.Add(schedule);
					}
				} //~for
				empty = validSchedules == 0;
				// True whenever any open schedule on another cable exists, whether or not its
				// OnProgress flag is set; the flag only decides which list the schedule lands in.
				isOnProgress = evOnProgress.Count>0 || evNotOnProgress.Count>0;
			}
			
			setSimpleProgress(100);
			object data = new Tuple<bool, bool, List<SimpleSchedule>, List<SimpleSchedule>>(
				empty, isOnProgress, FidoJSDomainConverter.toListSimpleScheduleEvent(evOnProgress),
				FidoJSDomainConverter.toListSimpleScheduleEvent(evNotOnProgress));
			pushData(data);
			return true;
		}
	}

	/// <summary>
	/// Applies the installation form. It fills the current action's ReviewInstallation and
	/// DeviceConfiguration from the payload, runs ManageOnOffConfiguration, then sends the
	/// configuration to the device and reports progress.
	/// </summary>
	public class ConfigureOpDevice : MessageOperation<InstallationConfigurationItem> {
		public ConfigureOpDevice(CoreContext context, Message message):base(context, message) {}

		protected override bool doExecute(InstallationConfigurationItem data) {
			ReviewAction currentAction = context.currentAction;
			// Must run first, because putDeviceConfiguration sends the DeviceConfiguration and
			// ReviewInstallation as populated here.
			populateConfiguration(currentAction, data);
			listener.onProgress(1, 1, "Sending Configuration", 0);
			new ManageOnOffConfiguration(context, false).execute();
			listener.onProgress(1, 1, "Requesting OnOff", 10);

			// Device callbacks are mapped to progress 35, 70 and 100 by OnDeviceProgess, and the
			// returned flag becomes the operation result.
			bool configured = context.deviceManager.currentDevice
				.putDeviceConfiguration(currentAction.DeviceConfiguration, currentAction.ReviewInstallation,
				OnDeviceProgess);

			listener.onProgress(0, 0, "Device Ready", 100);
			return configured;
		}

		/// <summary>
		/// Requires currentAction.DeviceConfiguration and its DeviceMask to be non-null; a missing
		/// ReviewInstallation is created and attached to the action.
		/// </summary>
		private void populateConfiguration(ReviewAction currentAction, InstallationConfigurationItem data) {
			ReviewInstallation reviewInstallation = currentAction.ReviewInstallation;
			if(reviewInstallation == null) {
				reviewInstallation = new ReviewInstallation();
				currentAction.ReviewInstallation = reviewInstallation;
			}
			// A point found in the database fills the installation from it. Otherwise the point is
			// treated as manually entered: only its name is kept, with a null PointID.
			Installation installation = context.domainDatabaseManager.getInstallationByPoint(data.firstPointID);
			if(installation != null) {
				currentAction.CurrentInstallation = installation;
				reviewInstallation.PopulateInstallation(installation);
			}
			else {
				Logger.debug("MANUAL POINT SELECTED \"{0}\" ", data.firstPointName);
				reviewInstallation.PointID = null;
				reviewInstallation.PointName = data.firstPointName;
			}
			// A missing cable ID counts as cable 0 for the capability checks below; Cable itself
			// still receives the raw nullable value.
			int cableID = data.cableID.HasValue ? data.cableID.Value : 0;
			if(ICable.hasG2OSecondPoint(cableID)) {
				reviewInstallation.SecondPointName = data.secondPointName;
				// Only a positive second point ID is kept. Zero, negative or missing IDs are
				// stored as null, leaving just the name.
				if(data.secondPointID.HasValue && data.secondPointID.Value>0) {
					reviewInstallation.SecondPointID = data.secondPointID;
				}
				else {
					reviewInstallation.SecondPointID = null;
				}
			}
			// Shunt values are copied only for cables that report a shunt, and the second pair
			// only when the cable also reports more shunts. For other cables, any earlier values
			// on a reused ReviewInstallation stay as they were.
			if(ICable.hasBronzeShunt(cableID)) {
				reviewInstallation.ShuntMilliVoltage = data.shuntMilliVoltage;
				reviewInstallation.ShuntMilliAmpere = data.shuntMilliAmpere;
				if(ICable.hasMoreShunt(cableID)) {
					reviewInstallation.Shunt2MilliVoltage = data.shunt2MilliVoltage;
					reviewInstallation.Shunt2MilliAmpere = data.shunt2MilliAmpere;
				}
			}
			reviewInstallation.MeasureOffset = data.measureOffset;

			FidoDeviceConfiguration newInstConf = currentAction.DeviceConfiguration;
			newInstConf.Cable = data.cableID;
			// Cycle times are copied only for IOffPbt cables; otherwise CycleOn and CycleOff keep
			// their earlier values, which ConfigureOpMeasureSchedule later copies into TimeOn and
			// TimeOff.
			if(newInstConf.Cable.HasValue && ICable.hasIOffPbt(newInstConf.Cable.Value)) {
				newInstConf.CycleOn = data.onTime;
				newInstConf.CycleOff = data.offTime;
			}
			// Bit 8 follows data.enableAC. Bit 4 is then set by checkPbtEnabled from the cable
			// just stored, so that call has to come after the Cable assignment.
			newInstConf.DeviceMask = BitMaskUtility.setBitSet(8,
				newInstConf.DeviceMask.Value, data.enableAC);

			checkPbtEnabled(newInstConf);
		}

		/// <summary>
		/// Sets bit 4 of the device mask when the cable always uses PBT or its text matches the
		/// configured "Application.PbtEnabledConfigurations" list. A null cable counts as cable 0.
		/// </summary>
		private void checkPbtEnabled(FidoDeviceConfiguration device) {
			ArrayStringMatcher arrayStringMatcher = context.configuration.GetArrayStringMatcher(
				"Application.PbtEnabledConfigurations", null);
			// Without a configured matcher, only isAlwaysPbtEnabled decides; the bit is cleared as
			// well as set, so a previous value does not survive.
			bool pbtEnabled = ICable.isAlwaysPbtEnabled(device.Cable ?? 0)
				|| (arrayStringMatcher!=null && arrayStringMatcher.match(
					ICable.getText(device.Cable), true));
			device.DeviceMask = BitMaskUtility.setBitSet(4,
				device.DeviceMask.Value, pbtEnabled);
		}

		/// <summary>
		/// Other event types are ignored, and the success flag is not read, so progress advances
		/// even for a failed step.
		/// </summary>
		private void OnDeviceProgess(EventType eventType, bool success) {
			switch(eventType) {
				case EventType.ON_DEVICE_CONFIGURATION:
					listener.onProgress(1, 1, "Device Configuration", 35);
					break;
				case EventType.ON_SAMPLER_CONFIGURATION:
					listener.onProgress(1, 1, "Sampler Configuration", 70);
					break;
				case EventType.ON_MEASURE_READY:
					listener.onProgress(1, 1, "Device Ready", 100);
					break;
			}
		}
	}

	/// <summary>
	/// Turns the selected schedules into device schedule events, sends them one by one, then
	/// refreshes the device's schedule list with ScheduleRequest.
	/// </summary>
	public class ConfigureOpMeasureSchedule : MessageOperation<List<SimpleSchedule>> {
		public ConfigureOpMeasureSchedule(CoreContext context, Message message)
			: base(context,message) {}

		protected override bool doExecute(List<SimpleSchedule> data) {
			bool success = true;
			ReviewAction currentAction = context.currentAction;
			int step = 1;
			int steps = 2;
			List<ScheduleEvent> listEvents = convertEvents(data, currentAction);
			
			if(listEvents!=null) {
				step = 1;
				// Progress counts to count + 2. With 3 events it reports 1/5 before sending, 2/5
				// to 4/5 after each event, and 5/5 after the refresh.
				steps = listEvents.Count + 2;
				setSimpleProgress(step, steps);
				foreach(ScheduleEvent ev in listEvents) {
					// Because of &&, once a put fails the remaining events are not sent, though
					// progress still advances; the refresh runs regardless.
					success = success && CurrentDevice.putScheduleMeasure(ev);
					setSimpleProgress(++step, steps);
				}
			}

			new ScheduleRequest(context, 
				context.deviceManager.currentDevice).execute();
			setSimpleProgress(++step, steps);
			
			return success;
		}

		private List<ScheduleEvent> convertEvents(List<SimpleSchedule> data,
				ReviewAction currentAction) {
			// Keeps only selected entries that the converter turns into a non-null event. An empty
			// or unselected input yields an empty list rather than null.
			List<ScheduleEvent> listEvents = new List<ScheduleEvent>(4);
			foreach(SimpleSchedule simple in data) {
				if(!simple.scheduleSelected) {
					continue;
				}
				ScheduleEvent fidoEvent = FidoJSDomainConverter
					.toFidoScheduleEvent(simple);
				if(fidoEvent!=null) {
					populateEvent(fidoEvent, currentAction);
					listEvents.Add(fidoEvent);
				}
			}
			return listEvents;
		}

		/// <summary>
		/// Copies the user, installation and configuration data prepared by ConfigureOpDevice into
		/// the event; both ReviewInstallation and DeviceConfiguration must be non-null.
		/// </summary>
		private void populateEvent(ScheduleEvent fidoEvent, ReviewAction currentAction) {
			ReviewInstallation installation = currentAction.ReviewInstallation;
			FidoDeviceConfiguration configuration = currentAction.DeviceConfiguration;
				
			fidoEvent.Username = currentAction.Fullname;
			fidoEvent.PointID = installation.PointID;
			fidoEvent.PointName = installation.PointName;
			fidoEvent.SecondPointID = installation.SecondPointID;
			fidoEvent.SecondPointName = installation.SecondPointName;
			fidoEvent.ShuntMilliAmpere = installation.ShuntMilliAmpere;
			fidoEvent.ShuntMilliVoltage = installation.ShuntMilliVoltage;
			fidoEvent.MeasureOffset = installation.MeasureOffset;

			fidoEvent.DeviceID = configuration.DeviceID;
			fidoEvent.DeviceClass = configuration.DeviceClass;
			fidoEvent.Cable = configuration.Cable;
			fidoEvent.TimeOn = configuration.CycleOn;
			fidoEvent.TimeOff = configuration.CycleOff;
			fidoEvent.Ac = IBinaryStatusID.getStatus(configuration.EnableAc);

			// Defaults to common page and long measure. Intensive G2O cables (a null cable counts
			// as 0) switch to intensive page and IOff measure.
			fidoEvent.PageType = IPageType.PAGE_TYPE_COMMON;
			fidoEvent.MeasureType = IMeasureType.MEASURE_TYPE_LONG;
			if(ICable.isIntensiveG2O(fidoEvent.Cable ?? 0)) {
				fidoEvent.PageType = IPageType.PAGE_TYPE_INTENSIVE;
				fidoEvent.MeasureType = IMeasureType.MEASURE_TYPE_IOFF;
			}

			// SamplerMask is -1 when no monitor has been received yet or the monitor carries no
			// sampler mask.
			int mask = -1;
			DeviceMonitor monitor = CurrentDevice.getLatestMonitor();
			if(monitor != null) {
				mask = monitor.samplerMask.HasValue
					? monitor.samplerMask.Value : -1;
			}
			fidoEvent.SamplerMask = mask;
		}
	}

	/// <summary>
	/// Ignores its payload, calls ForceRequestRefresh(4) and returns true.
	/// </summary>
	public class RefreshListSchedule : MessageOperation<InstallationConfigurationItem> {

		public RefreshListSchedule(CoreContext context, Message message)
			: base(context,message) {}

		protected override bool doExecute(InstallationConfigurationItem data) {
			context.deviceManager.ForceRequestRefresh(4);
			return true;
		}
	}

	#endregion //INSTALLATION_CONFIGURATION_PART

	#region FIRMWARE_UPDATE
	/// <summary>
	/// Syncs standard firmware (domain -1), then, only if that succeeded, firmware for the current
	/// domain. It then searches for an update for the device and pushes (localVersion, hostVersion,
	/// firmwareID, foundUpdate).
	/// </summary>
	public class ManualFirmwareSynchronization : ManualSyncronization<object> {
		/// <summary>
		/// Progress listener shared by both sync steps; rebuilt on every execution.
		/// </summary>
		private GroupListener groupListener;
		public ManualFirmwareSynchronization(CoreContext context, Message message):base(context, message) {}

		protected override bool doExecute(object data) {
			bool success = true;
			FidoDeviceConfiguration deviceConfiguration =
				context.currentAction.DeviceConfiguration;
			// Falls back to the device manager's current device info and stores it on the shared
			// action for later operations.
			if(deviceConfiguration==null) {
				deviceConfiguration = context.deviceManager.GetCurrentDeviceInfo();
				context.currentAction.DeviceConfiguration = deviceConfiguration;
			}
			groupListener = new GroupListener(context, 2, "onFirmwareSyncProgress");
			// Without a current domain, -1 is used, the same ID as the standard sync.
			int domainID = context.getCurrentDomainID() ?? -1;
			if(success) { //STANDARD FIRMWARE
				Logger.debug("START SYNC-FIRMWARE");
				groupListener.GlobalStepInfo = "ServerSync.SyncFirmware";
				SyncFirmware syncFirmware = new SyncFirmware(context, -1);
				syncFirmware.listener = groupListener;
				success = syncFirmware.execute();
				// message.success and message.error end up holding the result of the last sync
				// step that ran.
				message.success = success;
				message.error = syncFirmware.operationError;
				Logger.info(success, "SYNC FIRMWARE");
			}
			if(success) { //CUSTOM FIRMWARE
				Logger.debug("START SYNC-FIRMWARE");
				groupListener.GlobalStepInfo = "ServerSync.SyncFirmware";
				SyncFirmware syncFirmware = new SyncFirmware(context, domainID);
				syncFirmware.listener = groupListener;
				success = syncFirmware.execute();
				message.success = success;
				message.error = syncFirmware.operationError;
				Logger.info(success, "SYNC FIRMWARE");
			}
			Firmware updatedFirmware = null;
			// The update search runs even when a sync step failed; the operation's return value
			// still reflects only the sync result.
			SearchFirmwareUpdate task = new SearchFirmwareUpdate(context, deviceConfiguration);
			if(task.execute()) {
				updatedFirmware = task.UpdatedFirmware;
			}
			//foundUpdate, localVersion, hostVersion, idFirmware
			int? hostVersion = null;
			int? firmwareID = -1;
			int foundUpdate = 0;
			// A missing local version counts as 0.
			int? localVersion = deviceConfiguration.FirmwareVersion ?? 0;
			if(updatedFirmware != null) {
				hostVersion = updatedFirmware.FirmwareVersion;
				
				bool allowDowngrade = context.configuration.GetBooleanValue(
					"Application.FirmwareDowngrade", false);
				// Local 5 and host 7 give foundUpdate 1. Local 7 and host 5 give 1 only when
				// Application.FirmwareDowngrade is true. Equal versions give 0. firmwareID stays
				// -1 whenever no update is found.
				if(localVersion<hostVersion) {
					foundUpdate = 1;
				}
				else if(allowDowngrade) {
					if(localVersion!=hostVersion) {
						foundUpdate = 1;
					}
				}
				if(foundUpdate==1) {
					firmwareID = updatedFirmware.FirmwareID;
				}
			}
			var result = new Tuple<int, int?, int?, int>(
				localVersion.Value, hostVersion, firmwareID, foundUpdate);
			pushData(result);
			return success;
		}
	}

	/// <summary>
	/// Loads the firmware by ID, stores it on the current action and starts the
	/// DeviceFirmwareUpdate operation. An unknown ID starts nothing, and true is returned in both
	/// cases.
	/// </summary>
	public class StartDeviceFirmwareUpdate : MessageOperation<int> {
		public StartDeviceFirmwareUpdate(CoreContext context, Message message):base(context, message) {}

		protected override bool doExecute(int data) {
			int firmwareId = data;
			Firmware fw = context.mainDatabaseManager.getFirmware(firmwareId);
			if(fw != null) {
				context.currentAction.FirmwareToUpdate = fw;
				context.deviceManager.StartAsyncOperation<DeviceFirmwareUpdate>();
			}
			return true;
		}
	}

	/// <summary>
	/// Returns the device manager's result of stopping the DeviceFirmwareUpdate operation.
	/// </summary>
	public class StopDeviceFirmwareUpdate : MessageOperation<int> {
		public StopDeviceFirmwareUpdate(CoreContext context, Message message) : base(context, message) { }

		protected override bool doExecute(int data) {
			return context.deviceManager.StopAsyncOperation<DeviceFirmwareUpdate>();
		}
	}
	#endregion //FIRMWARE_UPDATE


	#region MEASURE_SYNC_PART
	/// <summary>
	/// Zips the text files of the selected downloaded measures into one export file and hands it to
	/// the platform share.
	/// </summary>
	public class ShareListMeasures : MessageOperation<List<SimpleMeasure>> {
		public ShareListMeasures(CoreContext context, Message message):base(context, message) {}

		protected override bool doExecute(List<SimpleMeasure> data) {
			ReviewAction currentAction = context.currentAction;
			// Without storage permission it sets operationError 11 and fails before anything is
			// read.
			if(!XamDeviceManager.Instance.CheckStoragePermission()) {
				this.operationError = 11;
				Logger.error("MISSING STORAGE PERMISSION");
				return false;
			}
			if(currentAction.ListDownloadedMeasures!=null && data!=null) {
				List<AFile> fileToShare = new List<AFile>();
				// Payload entries are keyed by measureID; downloaded measures with a null
				// MeasureID are looked up under 0.
				HashMap<int, SimpleMeasure> simpleMeasures = CollectionUtility.getHashMap<int, SimpleMeasure>(
					data, simpleMeasure=>simpleMeasure.measureID);
				foreach(FidoMeasure fidoMeasure in currentAction.ListDownloadedMeasures) {
					// A downloaded measure is shared only when the lookup yields a non-null entry
					// with measureSelected set.
					if(simpleMeasures[fidoMeasure.MeasureID ?? 0]!=null
							&& simpleMeasures[fidoMeasure.MeasureID ?? 0].measureSelected) {
						string fileName = fidoMeasure.getTxtFilename();
						Logger.debug("MEASURE ID {0} SELECTED TO SHARE: {1}/{2}",
							fidoMeasure.MeasureID, fidoMeasure.DownloadDirpath, fileName);
						AFile file = new AFile(fidoMeasure.DownloadDirpath, fileName);
						fileToShare.Add(file);
					}
				}
				shareMeasureFiles(fileToShare);
			}
			return true;
		}

		private void shareMeasureFiles(List<AFile> listFiles) {
			// With nothing selected, no zip is written and no share is started; doExecute still
			// returns true.
			if(listFiles==null || listFiles.Count==0) {
				return;
			}
			string absolutePath = zipFiles(listFiles);
			XamDeviceManager.Instance.ShareFile(absolutePath);
		}

		private string zipFiles(List<AFile> listFiles) {
			List<IFile> listIFile = new List<IFile>();
			foreach(AFile a in listFiles) {
				listIFile.Add(a.GetFile());
			}
			string absolutePath = XamDeviceManager.Instance.GetExportAbsolutePath("MeasureExport.zip");
			Logger.debug("EXPORTING FILE USING PATH \"{0}\"", absolutePath);
			AFile afile = new AFile(absolutePath);
			// An earlier export is deleted first, so the zip is written into a fresh file under
			// the same fixed name.
			if(afile.exists()) { //delete it
				afile.delete();
			}
			using(Stream exportStream = afile.OpenFile(true)) {
				// The zip result is only logged; the path is returned and shared either way.
				bool zipOut = ZipUtil.ZipFiles(listIFile, exportStream);
				Logger.debug(zipOut, "ZIP FILES");
			}
			return absolutePath;
		}
	}

	/// <summary>
	/// Stores the downloaded measures whose payload entries are selected as ListMeasuresToSync. If
	/// either list is null, the previous value stays.
	/// </summary>
	public class StoreOpListMeasure : MessageOperation<List<SimpleMeasure>> {
		public StoreOpListMeasure(CoreContext context, Message message):base(context, message) {}

		protected override bool doExecute(List<SimpleMeasure> data) {
			ReviewAction currentAction = context.currentAction;
			if(currentAction.ListDownloadedMeasures!=null && data!=null) {
				List<FidoMeasure> selectedFidoMeasures = new List<FidoMeasure>();
				HashMap<int, SimpleMeasure> simpleMeasures = CollectionUtility.getHashMap<int, SimpleMeasure>(
					data, simpleMeasure=>simpleMeasure.measureID);
				foreach(FidoMeasure fidoMeasure in currentAction.ListDownloadedMeasures) {
					if(simpleMeasures[fidoMeasure.MeasureID ?? 0]!=null
							&& simpleMeasures[fidoMeasure.MeasureID ?? 0].measureSelected) {
						selectedFidoMeasures.Add(fidoMeasure);
					}
				}
				currentAction.ListMeasuresToSync = selectedFidoMeasures;
			}
			return true;
		}
	}
	#endregion //MEASURE_SYNC_PART
	
	#region SCHEDULER_SYNC_PART
	public class StoreOpListSchedule : MessageOperation<List<SimpleSchedule>> {
		public StoreOpListSchedule(CoreContext context, Message message):base(context, message) {}

		protected override bool doExecute(List<SimpleSchedule> data) {
			// Calls ToggleRequestMask(4, false) before reading the selection; RefreshListSchedule
			// passes the same value 4 to ForceRequestRefresh.
			context.deviceManager.ToggleRequestMask(4, false);
			ReviewAction currentAction = context.currentAction;
			List<ScheduleEvent> events = new List<ScheduleEvent>();
			// The map itself is the lock object while it is read. Selected IDs whose lookup gives
			// null are skipped.
			lock(currentAction.MapScheduleEvents) {
				foreach(SimpleSchedule simp in data) {
					if(!simp.scheduleSelected) {
						continue;
					}
					ScheduleEvent ev = currentAction.MapScheduleEvents[simp.scheduleID];
					if(ev!=null) {
						events.Add(ev);
					}
				}
			}
			Logger.info("FOUND {0} SCHEDULE TO DOWNLOAD", events.Count);
			// Replaces the download list with the events found, which may be empty.
			currentAction.ListScheduleToDownload = events;
			return true;
		}
	}
	#endregion //SCHEDULER_SYNC_PART

	#region DATABASE_ARCHIVE_PART
	public class ExportDatabase : MessageOperation<ExportDatabaseFilter> {
		public ExportDatabase(CoreContext context, Message message):base(context, message) {}

		protected override bool doExecute(ExportDatabaseFilter data) {
            bool success = true;
			context.flushLog();

			string channelName = null;
			if(data.mainDatabase) {
				if(data.exportPassword==null || data.exportPassword!="EXPORT_PASSWORD_PLACEHOLDER") {
					MonitorUtility.sleeping(1000);
					return false; //security violation
				}
			}
			else {
				// Other exports pass the current domain's name (its database file's name) as the
				// channel; the main database passes null.
				channelName = context.getCurrentDomain()?.DomainName;
			}
			
			XamDeviceManager.Instance.ShareDatabase(channelName);
			return success;
		}
	}
	#endregion //DATABASE_ARCHIVE_PART

	#region MEASURE_VALIDITY_PART

	/// <summary>
	/// Compares each sampler's measured average with its compared average and pushes one code per
	/// sampler in list order: 1 for valid, 0 for not valid.
	/// </summary>
	public class CheckMeasureValidity : MessageOperation<MeasureContainer> {


		/// <summary>
		/// Percentage window for measure units 9, 13 and 15; all other units use
		/// TOLERANCE_PERCENTAGE_OTHERS (2%).
		/// </summary>
		public const int TOLERANCE_PERCENTAGE_DDP_AC = 15;

		public const int TOLERANCE_PERCENTAGE_OTHERS = 2;

		public const float THRESHOLD_LOW_VALUES = 0.009f;

		public const float TOLERANCE_LOW_VALUES = 0.02f;

		/// <summary>
		/// Differences up to this value pass without the percentage check.
		/// </summary>
		public const float TOLERANCE_ABSOLUTE = 0.05f;

		public CheckMeasureValidity(CoreContext context, Message message):base(context, message) {}

		protected override bool doExecute(MeasureContainer data) {
			if(data.listSamplers == null) {
				return false;
			}
				ReviewAction currentAction = context.currentAction;

			// Without a ReviewInstallation, cable 0 and zero shunt values are used.
			// Non-high-precision current values are then multiplied by 0 with the division
			// skipped, so both sides become 0 and pass. With an installation, missing shunt values
			// default to 30000 mA and 60 mV.
			int cableId = 0;
			int mainShuntMilliAmpere = 0;
			int mainAmpereMilliVoltage = 0;
			int secondShuntMilliAmpere = 0;
			int secondMilliVoltage = 0;
			if(currentAction.ReviewInstallation!=null) {
				cableId = currentAction.ReviewInstallation.Cable ?? 0;
				mainShuntMilliAmpere = currentAction.ReviewInstallation.ShuntMilliAmpere ?? 30000;
				mainAmpereMilliVoltage = currentAction.ReviewInstallation.ShuntMilliVoltage ?? 60;
				secondShuntMilliAmpere = currentAction.ReviewInstallation.Shunt2MilliAmpere ?? 30000;
				secondMilliVoltage = currentAction.ReviewInstallation.Shunt2MilliVoltage ?? 60;
			}
			List<int> valuesEnum = new List<int>(data.listSamplers.Count);
			foreach(SamplerMonitor sampler in data.listSamplers) {
				int shuntMilliAmpere = mainShuntMilliAmpere;
				int shuntMilliVoltage = mainAmpereMilliVoltage;
				// sampler.measureUnit must be non-null here. Units that the cable ties to its
				// second shunt use the second pair.
				if(IMeasureUnit.isSecondShuntUnit(cableId, sampler.measureUnit.Value)) {
					shuntMilliAmpere = secondShuntMilliAmpere;
					shuntMilliVoltage = secondMilliVoltage;
				}
				int validity = getMeasureValidity(sampler, shuntMilliAmpere, shuntMilliVoltage);
				valuesEnum.Add(validity);
			}
			pushData(valuesEnum.ToArray());
			return true;
		}

		private static int getMeasureValidity(SamplerMonitor sampler, int shuntMilliAmpere, int shuntMilliVoltage) {
			// A missing unit defaults to 90 and missing averages to 0.
			int type = sampler.measureUnit ?? 90;
			double measurement = sampler.measureAvg ?? 0;
			double calculated = sampler.compareAvg ?? 0;
			// Non-high-precision current values are scaled by shunt mV over mA. Raw 30 with 60 mV
			// and 30000 mA gives 30 × 60 / 30000 = 0.06; a zero mA value only skips the division.
			if(IMeasureUnit.isCurrentUnit(type)) {
				if(!IMeasureUnit.isHighPrecision(type)) {
					measurement *= shuntMilliVoltage;
					calculated *= shuntMilliVoltage;
					if(shuntMilliAmpere!=0) {
						measurement /= shuntMilliAmpere;
						calculated /= shuntMilliAmpere;
					}
				}
			}
			// Milliampere units are divided by 1000 after any shunt scaling.
			if(IMeasureUnit.isMilliAmpereUnit(type)) {
				measurement /= 1000;
				calculated /= 1000;
			}
			//check absolute tolerance
			bool valid = Math.Abs(measurement - calculated)<=TOLERANCE_ABSOLUTE;

			//check relative tolerance
			if(!valid) {
				// Measured 1.00 against compared 1.10 differs by 0.10, more than 0.05. At 2% the
				// window is 1.078 to 1.122, giving 0; for unit 9 at 15% it is 0.935 to 1.265,
				// giving 1.
				double PERCENTAGE_TOLERANCE = TOLERANCE_PERCENTAGE_OTHERS;
				switch(type) {
					case 9:
					case 13:
					case TOLERANCE_PERCENTAGE_DDP_AC:
						PERCENTAGE_TOLERANCE = TOLERANCE_PERCENTAGE_DDP_AC;
						break;
					default:
						break;
				}
				double min = calculated
					- (Math.Abs(calculated) / 100.0 * PERCENTAGE_TOLERANCE);
				double max = calculated
					+ (Math.Abs(calculated) / 100.0 * PERCENTAGE_TOLERANCE);
				if(calculated>=-THRESHOLD_LOW_VALUES && calculated<=THRESHOLD_LOW_VALUES) {
					if(min>-TOLERANCE_LOW_VALUES) {
						min = -TOLERANCE_LOW_VALUES;
					}
					if(max<TOLERANCE_LOW_VALUES) {
						max = TOLERANCE_LOW_VALUES;
					}
				}
				valid = measurement>=min && measurement<=max;
			}

			if(!valid) {
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Checks one sampler against a given installation, with the same 30000 mA and 60 mV
		/// defaults and second-shunt choice as doExecute. Returns 2 when no installation is given,
		/// a code distinct from 1 and 0.
		/// </summary>
		public static int GetMeasureValidity(SamplerMonitor sampler, ReviewInstallation installation) {
			if(installation!=null) {
				int cableId = installation.Cable ?? 0;
				int shuntMilliAmpere = installation.ShuntMilliAmpere ?? 30000;
				int shuntMilliVoltage = installation.ShuntMilliVoltage ?? 60;
				if(IMeasureUnit.isSecondShuntUnit(cableId, sampler.measureUnit.Value)) {
					shuntMilliAmpere = installation.Shunt2MilliAmpere ?? 30000;
					shuntMilliVoltage = installation.Shunt2MilliVoltage ?? 60;
				}
				return getMeasureValidity(sampler, shuntMilliAmpere, shuntMilliVoltage);
			}
			return 2;
		}
	}
	#endregion //MEASURE_VALIDITY_PART

	/// <summary>
	/// Returns the device manager's result of stopping communication with the given device.
	/// </summary>
	public class DisconnectDevice : MessageOperation<SimpleDevice> {

		public DisconnectDevice(CoreContext context, Message message)
			: base(context,message) {}

		protected override bool doExecute(SimpleDevice device) {
			return context.deviceManager.StopDeviceCommunication(device);
		}
	}
}
