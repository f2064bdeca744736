/*
 * Seeds the main database with a fixed list of application configuration rows when this show
 * operation runs. doExecute calls addConfiguration once per key, in source order. Each call builds
 * a new AppConfiguration tied to application 1 and domain 1 with type 1 and stores it through the
 * main database manager. Every value is a string whatever it denotes, so flags, numbers,
 * durations, lists and paths all need parsing by whatever reads them.
 */
using System;
using GalviNia.logger;
using FidoUniversal.core.device;
using FidoUniversal.core.operation.show;
using FidoUniversal.core;
using FidoUniversal.core.tools;
using FidoUniversal.ui;
using FidoUniversal.db;
using FidoUniversal.core.operation.listener;
using FidoUniversal.core.operation;
using FidoUniversal.domain.js;
using GalviNia.message;
using FidoUniversal.jsLayer;

using FidoUniversal.domain;

namespace FidoUniversal.core.operation.test
{
	public class AppConfigurationTest : ShowOperation
	{
		public AppConfigurationTest (CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
		{
		}
		
		/// <summary>
		/// Nothing here catches exceptions, so one thrown by storeItem ends doExecute before the
		/// remaining keys are added, and the caller sees the exception rather than a false result.
		/// </summary>
		protected override Boolean doExecute ()
		{
			// Keys are dotted names whose prefix groups them by area, such as Application,
			// Measure, Modem, Device or Compiler. The groups are not strictly contiguous: the two
			// Accuracy keys sit among the Application keys, and a few keys from other groups
			// follow the Compiler group at the end.
			addConfiguration("Application.Domain", "FIDO");
			addConfiguration("Application.Username", "MIVAVAN");
			addConfiguration("Application.Password", "<password>");
			addConfiguration("Application.Language", "it_IT");
			// Boolean settings are stored as the strings true and false, and readers have to parse
			// them back into bools.
			addConfiguration("Application.ClientGarritix", "false");
			addConfiguration("Application.AssistantHostname", "localhost");
			addConfiguration("Application.AssistantPort", "40005");
			addConfiguration("Application.FirmwareDowngrade", "false");
			addConfiguration("Application.FirmwareDirectory", "C:\\mivavan\\Fido\\Firmwares\\");
			addConfiguration("Application.AllowIOffConfiguration", "false");
			addConfiguration("Application.FontName", "Garamond");
			addConfiguration("Application.FontScreenRatio", "1.8");
			addConfiguration("Application.FrameWidth", "1024");
			addConfiguration("Application.FrameHeight", "600");
			// Lists are kept as one comma-separated string in a single row rather than one row per
			// item. This one holds two entries, and the firmware version list further down holds
			// three.
			addConfiguration("Application.ValidableMeasureUnitPatterns", "ddp*, V");
			addConfiguration("Application.Demo", "false");
			addConfiguration("Application.ConfirmButtonEnabled", "true");
			addConfiguration("Application.Authentication", "false");
			addConfiguration("Application.ContextType", "C");
			addConfiguration("Application.MultiUSB", "true");
			addConfiguration("Application.Touchscreen", "false");
			addConfiguration("Application.SmtpActive", "true");
			addConfiguration("Application.Photo", "true");
			addConfiguration("Application.DotSearch", "false");
			addConfiguration("Application.TpL", "false");
			addConfiguration("Application.HollandGoliahs", "false");
			addConfiguration("Application.ActiveConfigurations", "*");
			addConfiguration("Application.PbtEnabledConfigurations", "");
			addConfiguration("Application.RecognizeEpcDF", "");
			addConfiguration("Application.RecognizeEpcDD", "");
			addConfiguration("Application.RecognizeTpPBT", "");
			addConfiguration("Application.RecognizeTpL", "");
			addConfiguration("Application.FreePointSearch", "false");
			addConfiguration("Application.EnableUnmatchingPoint", "false");
			addConfiguration("Application.Mode", "installation");
			// Tolerances holds four comma-separated percentages and References holds three
			// voltages, so the two lists do not line up item by item.
			addConfiguration("Accuracy.Tolerances", "0.3%, 0.2%, 0.2%, 0.2%");
			addConfiguration("Accuracy.References", "0V, 200mV, 5V");
			addConfiguration("Application.EditPoint", "false");
			addConfiguration("Application.LithiumFirmawreVersions", "559, 563, 566");
			addConfiguration("Application.InstallationAlkalineBatteryThreshold", "4.5");
			addConfiguration("Application.MonitorAlkalineBatteryThreshold", "4.0");
			addConfiguration("Application.InstallationLithiumBatteryThreshold", "3.2");
			addConfiguration("Application.MonitorLithiumBatteryThreshold", "3.0");
			addConfiguration("Application.OperatorLithiumBatteryThreshold", "6.0");
			addConfiguration("Application.AllowNoScheduledMeasureDownload", "false");
			addConfiguration("Application.AllowScheduleOrDownloadIntensive", "false");
			addConfiguration("Application.Only2ChannelsDevice", "true");
			addConfiguration("Application.DontSaveDatabase", "false");
			addConfiguration("Application.SyncDeviceTime", "true");
			addConfiguration("Application.DisableCableViewer", "true");
			addConfiguration("Application.AudioEnabled", "false");
			// Durations carry their unit as a suffix inside the string, as in 5m here and 25m or
			// 13h among the Measure keys, and are stored exactly as written.
			addConfiguration("Application.DeviceMaxOutOfSyncTime", "5m");
			addConfiguration("Application.UseMobilePhoneProviders", "true");
			addConfiguration("Application.ModemConfigurationEditable", "false");
			addConfiguration("Application.ServerConnectionStopEnabled", "true");
			addConfiguration("Application.EnableAc", "true");
			addConfiguration("Application.UseMeasureOffset", "true");
			addConfiguration("Application.LoginType", "A");
			addConfiguration("Application.UninstallationEnabled", "true");
			addConfiguration("Application.EnableSamplers", "true");
			addConfiguration("Application.MultiplierSamplers", "true");
			addConfiguration("Export.Xls", "false");
			addConfiguration("Export.Txt", "false");
			addConfiguration("Export.Cisac", "true");
			addConfiguration("Export.DaxRootDir", "C:\\mivavan\\GalviNia\\FidoMeasures\\");
			addConfiguration("Export.CommonChartResample", "60");
			addConfiguration("Measure.ScheduleCommonDefaultDelay", "25m");
			addConfiguration("Measure.ScheduleCommonDefaultLength", "13h");
			addConfiguration("Measure.ScheduleCommonDefaultMidnight", "false");
			addConfiguration("Measure.ScheduleIntensiveDefaultDelay", "5m");
			addConfiguration("Measure.ScheduleIntensiveDefaultLength", "5m");
			addConfiguration("Measure.ScheduleIntensiveDefaultMidnight", "false");
			addConfiguration("Measure.DownloadCommonDefaultLength", "20h");
			addConfiguration("Measure.DownloadIntensiveDefaultLength", "5m");
			addConfiguration("Measure.ScheduleFrequency", "3");
			addConfiguration("Measure.ScheduleFrequencyUnit", "Month");
			addConfiguration("Measure.ScheduleStartValue", "17");
			// Each threshold is a pair of comma-separated values with units, and in every pair
			// shown the smaller value comes first, as with -3.5V before -0.85V.
			addConfiguration("Measure.ThresholdsDdpDc", "-3.5V, -0.85V");
			addConfiguration("Measure.ThresholdsDdpAc", "0.0V, 1.5V");
			addConfiguration("Measure.ThresholdsCurrentDc", "0A, 15A");
			addConfiguration("Measure.ThresholdsCurrentAc", "0A, 15A");
			addConfiguration("Measure.ThresholdsVolt", "0V, 48V");
			// Several keys receive an empty value. They still produce rows, because
			// addConfiguration stores whatever string it is given without any check.
			addConfiguration("GPS.ComPort", "");
			addConfiguration("GPS.Bitrate", "9600");
			addConfiguration("Modem.ServerProfile", "");
			addConfiguration("Modem.ServerAPN", "");
			addConfiguration("Modem.ServerUsername", "");
			addConfiguration("Modem.ServerPassword", "");
			addConfiguration("Modem.DocumentProfile", "");
			addConfiguration("Modem.DocumentAPN", "");
			addConfiguration("Modem.DocumentUsername", "");
			addConfiguration("Modem.DocumentPassword", "");
			addConfiguration("Modem.ServerHostname", "192168100129");
			addConfiguration("Modem.ServerPort", "40005");
			addConfiguration("Modem.ProxyHostname", "");
			addConfiguration("Modem.ProxyPort", "");
			addConfiguration("Modem.RevisionServerHostname", "203.0.113.10");
			addConfiguration("Modem.RevisionServerPort", "40011");
			addConfiguration("Modem.GatewayHostname", "localhost");
			addConfiguration("Modem.GatewayPort", "40004");
			addConfiguration("Modem.ComPort", "");
			addConfiguration("MiWi.ComPort", "auto");
			addConfiguration("MiWi.DisconnectFinish", "true");
			addConfiguration("Device.Battery", "true");
			// Device timing values are bare integers in strings with no unit suffix, unlike the
			// suffixed Measure durations above.
			addConfiguration("Device.ActivationFrequency", "86400");
			addConfiguration("Device.ActivationShortRetryCount", "2");
			addConfiguration("Device.ActivationShortRetryDelay", "5");
			addConfiguration("Device.ActivationLongRetryCount", "2");
			addConfiguration("Device.ActivationLongRetryDelay", "3600");
			addConfiguration("Device.ActivationTimeout", "3600");
			addConfiguration("Device.Frequency", "50hz");
			addConfiguration("Device.SmscPhone", "");
			addConfiguration("Device.SmsPhone1", "");
			addConfiguration("Device.SmsPhone2", "");
			addConfiguration("Device.SmsPhone3", "");
			addConfiguration("Device.GsmPhone1", "");
			addConfiguration("Device.GsmPhone2", "");
			addConfiguration("Device.GsmPhone3", "");
			addConfiguration("Device.PrivateApnAddress", "M2Mbis.vodafone.it");
			addConfiguration("Device.PrivateApnUsername", "");
			addConfiguration("Device.PrivateApnPassword", "");
			addConfiguration("Device.PrivateServer1", "203.0.113.20:40009");
			addConfiguration("Device.PrivateServer2", "203.0.113.20:40009");
			addConfiguration("Device.PrivateServer3", "");
			addConfiguration("Device.ActivateIOff24", "true");
			addConfiguration("Device.CycleOn", "27");
			addConfiguration("Device.CycleOff", "3");
			addConfiguration("Device.VerboseLogLevels", "DEBUG, INFO");
			// Paths are Windows-style, and each doubled backslash in the C# literal stores a
			// single backslash. Some directory values end with a trailing separator and others do
			// not.
			addConfiguration("Camera.Output", "C:\\mivavan\\Fido\\Photo");
			addConfiguration("Camera.RequirePhoto", "false");
			addConfiguration("Compiler.Sheets", "C:\\mivavan\\Fido\\Sheets");
			addConfiguration("Compiler.MissingFichasTemplate", "C:\\mivavan\\Fido\\Sheets\\REVIEW-TEMPLATE.xlsx");
			addConfiguration("Compiler.OnlyExistingDirectory", "true");
			addConfiguration("Compiler.StartDate", "40544");
			addConfiguration("Compiler.StopDate", "44196");
			addConfiguration("Compiler.PhotoWidth", "1024");
			addConfiguration("Compiler.PhotoHeight", "768");
			addConfiguration("Compiler.CreateSheetIfNotExist", "false");
			addConfiguration("Compiler.PointTemplate", "C:\\mivavan\\resources\\MODELLO-PP.xlsx");
			addConfiguration("Compiler.DreinageTemplate", "C:\\mivavan\\resources\\MODELLO-PPC-DD.xlsx");
			addConfiguration("Compiler.PowerSupplyTemplate", "C:\\mivavan\\resources\\MODELLO-PPC-DF.xlsx");
			addConfiguration("Compiler.SmtpActive", "");
			addConfiguration("Compiler.SmtpHostname", "");
			addConfiguration("Compiler.SmtpUseAuth", "");
			addConfiguration("Compiler.SmtpAuthUsername", "");
			addConfiguration("Compiler.SmtpAuthPassword", "");
			addConfiguration("Compiler.SmtpSender", "");
			addConfiguration("Compiler.SmtpSubject", "");
			addConfiguration("Compiler.SmtpReceivers", "");
			addConfiguration("Compiler.Coder", "com.renneto.fido.review.compiler.coder.GGNItalyCoder");
			// Rows follow source order, so this MiWi key and the final Compiler and Application
			// keys are stored after the rest of the Compiler group.
			addConfiguration("MiWi.LastComPort", "COM5");
			addConfiguration("Compiler.MoveToDirectory", "C:\\mivavan\\COMPILED-SHEETS");
			addConfiguration("Application.LoginUsername", "sample.user");
			addConfiguration("Application.LoginPassword", "<password-hash>");
			// The return value is always true and does not depend on any storeItem call.
			return true;
		}

		/// <summary>
		/// Each call creates a new AppConfiguration, so running doExecute twice submits every key a
		/// second time. Whether that replaces or duplicates the stored rows is decided by
		/// storeItem.
		/// </summary>
		private void addConfiguration(String key, String value){
			AppConfiguration conf = new AppConfiguration ();
			// Application, domain and type are fixed at 1 for every row, so only the key and value
			// differ between rows.
			conf.ApplicationID = 1;
			conf.DomainID = 1;
			conf.ConfigurationKey = key;
			conf.ConfigurationValue = value;
			conf.ConfigurationType = 1;
			// Rows go to the main database manager, not the domain database manager that
			// BaseOperation exposes as DomainDS.
			this.context.mainDatabaseManager.storeItem(conf);
		}

	}
}
