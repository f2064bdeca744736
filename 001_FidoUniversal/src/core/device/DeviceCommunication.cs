/*
 * Wraps one device session over a channel and bridge, sending binary get, set and execute requests
 * and turning the replies into domain objects such as the device configuration, the monitor
 * snapshot and the on-off settings. Every request goes through putBinRequest, which holds
 * MUTEX_MESSAGE, temporarily overrides the bridge timeout and returns null for any failed reply.
 * The cached birth record, set by putBinBirthRequest, gates most non-polling requests and feeds
 * version and class checks throughout. latestMonitor and simpleDevice are derived from that cache
 * and are wiped by Clear, which runs after a successful firmware burn. Virtual no-op members are
 * hooks that subclasses override to add transport-specific behaviour.
 */
using System;
using System.Collections.Generic;
using GalviNia.action;
using GalviNia.action.gateway;
using TorneLor.io;
using GalviNia.service;
using GalviNia.device;
using GalviNia.gateway;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.tcp;
using GalviNia.utility;
using GalviNia.account;
using TorneLor.utility;
using FidoUniversal.domain.export;
using GalviNia.io;
using FidoUniversal.domain;
using FidoUniversal.domain.pressure;
using FidoUniversal.utility;
using Message = FidoUniversal.jsLayer.Message;
using GalviNia.message.mask;
using FidoUniversal.domain.js;
using FidoUniversal.webbabel.builder;
using FidoUniversal.webbabel.domain;
using FidoUniversal.jalroza.domain.id;
using FidoUniversal.domain.id;
using System.Threading;

namespace FidoUniversal.core.device
{
	public class DeviceCommunication
	{
		/// <summary>
		/// Shared core context; putDeviceMonitor reads the measure-unit coder from its
		/// configuration.
		/// </summary>
		internal CoreContext context;

		/// <summary>
		/// Channel set by InitCommunication; Open reports false while it is null.
		/// </summary>
		protected internal ChannelIO io;
		/// <summary>
		/// Bridge that carries every binary exchange; its Timeout and Logger are changed and then
		/// restored around requests.
		/// </summary>
		protected internal IDeviceBridge bridge;
		protected internal Logger logger;

		protected internal SimpleDevice simpleDevice;
		/// <summary>
		/// Last device-birth reply; null until putBinBirthRequest succeeds and again after Clear,
		/// and non-polling requests are not sent while it is null.
		/// </summary>
		protected internal BinBirth birth;
		/// <summary>
		/// Most recent successful monitor snapshot; a failed monitor request leaves the previous
		/// one in place.
		/// </summary>
		protected internal DeviceMonitor latestMonitor;
		/// <summary>
		/// When set, the session is bridged through another device: isSameGuid also matches its
		/// GUID, disconnection keeps the channel open and firmware pacing changes.
		/// </summary>
		protected internal SimpleDevice bridgingDevice;
		/// <summary>
		/// Mirrors the result of the last birth request.
		/// </summary>
		protected internal bool deviceReady;

		/// <summary>
		/// Bit mask tested by SyncDevice to decide whether a monitor refresh runs.
		/// </summary>
		protected internal int communicationMask = 0;
		/// <summary>
		/// Count of requests that got no reply while a birth was cached; it only grows here.
		/// </summary>
		private int packetLoss;

		/// <summary>
		/// Default per-request timeout passed to putBinRequest, which applies it to bridge.Timeout
		/// for the length of one exchange.
		/// </summary>
		protected int DEVICE_TIMEOUT = 4123;

		/// <summary>
		/// Serializes whole request/response exchanges; the lock is re-entrant, so nested requests
		/// from the same thread (for example SyncDevice inside putBinRequest) do not deadlock.
		/// Open, Clear and Close lock on the instance instead.
		/// </summary>
		protected internal readonly object MUTEX_MESSAGE = new object();

		/// <summary>
		/// Returns an empty string rather than null when no simple device has been built yet.
		/// </summary>
		public string GUID
		{
			get
			{
				if (simpleDevice != null)
					return simpleDevice.deviceGuid;

				return "";
			}
		}

		public SimpleDevice SimpleDevice
		{
			get
			{
				return simpleDevice;
			}
		}

		public bool BridgingCommunication
		{
			get
			{
				return bridgingDevice != null;
			}
		}

		protected internal PressureDevice PressureDevice { get; set; }

		/// <summary>
		/// Only stores the context and creates the logger; InitCommunication must run before any
		/// request can succeed.
		/// </summary>
		public DeviceCommunication(CoreContext context)
		{
			this.context = context;

			logger = new Logger("DeviceCommunication");
		}

		/// <summary>
		/// Binds the transport and pushes an account built from the current birth to the bridge; if
		/// birth is still null the bridge receives a null account.
		/// </summary>
		public void InitCommunication(ChannelIO channelIO, IDeviceBridge bridge)
		{
			io = channelIO;
			this.bridge = bridge;

			PopulateDeviceAccount(birth);
		}

		/// <summary>
		/// Rebuilds simpleDevice from GetCurrentDevice, so it reflects the cached birth at call
		/// time. A null guid falls back to the device name; battery and restart counter default to
		/// 0 when the monitor reports null.
		/// </summary>
		public void InitSimpleDevice(string guid = null, int rssi = 0)
		{
			simpleDevice = FidoJSDomainConverter.toSimpleDevice(GetCurrentDevice());
			simpleDevice.deviceGuid = guid;
			simpleDevice.rssi = rssi;

			if (guid == null)
				simpleDevice.deviceGuid = simpleDevice.deviceName;

			if (latestMonitor != null)
			{
				simpleDevice.battery = latestMonitor.battery ?? 0;
				simpleDevice.restartCounter = latestMonitor.systemRestartCounter ?? 0;

				simpleDevice.externalVoltage = latestMonitor.externalVoltage;
				simpleDevice.chargingCurrent = latestMonitor.chargingCurrent;
			}
		}

		/// <summary>
		/// Pauses the calling thread for 3000 via MonitorUtility and does no other work.
		/// </summary>
		public void Run()
		{
			long ms = 3000;
			MonitorUtility.sleeping(ms);
		}

		/// <summary>
		/// Returns null when no birth is cached. The class is first copied from birth and then
		/// replaced by the real class resolved from class and device ID; battery and signal quality
		/// are added only when a monitor snapshot exists.
		/// </summary>
		public FidoDeviceConfiguration GetCurrentDevice()
		{
			FidoDeviceConfiguration deviceConfiguration = null;

			if (birth != null)
			{
				deviceConfiguration = new FidoDeviceConfiguration();
				deviceConfiguration.DeviceID = birth.DeviceID;
				deviceConfiguration.DeviceClass = birth.DeviceClass;
				deviceConfiguration.DeviceClassMask = birth.DeviceClassMask;
				deviceConfiguration.DeviceCustomization = birth.DeviceCustomization;
				deviceConfiguration.FirmwareVersion = birth.FirmwareVersion;
				deviceConfiguration.BoardRevision = birth.BoardRevision;

				deviceConfiguration.DeviceClass = IDeviceClass.getRealDeviceClass(deviceConfiguration.DeviceClass, deviceConfiguration.DeviceID);

				if (latestMonitor != null)
				{
					deviceConfiguration.Battery = latestMonitor.battery;
					deviceConfiguration.GsmSQ = latestMonitor.gsmSQ;
				}
			}

			return deviceConfiguration;
		}

		public DeviceMonitor getLatestMonitor()
		{
			return latestMonitor;
		}

		/// <summary>
		/// The bridging device is checked before the simple device. Because string equality is
		/// used, a null guid matches a device whose GUID is also null.
		/// </summary>
		public bool isSameGuid(string guid)
		{
			if (bridgingDevice != null && bridgingDevice.deviceGuid == guid)
				return true;

			if (simpleDevice != null && simpleDevice.deviceGuid == guid)
				return true;

			return false;
		}

		/// <summary>
		/// True only when both bridge and channel are set and the bridge itself reports open.
		/// </summary>
		public bool Open
		{
			get
			{
				lock (this)
				{
					if (bridge == null || io == null)
						return false;

					return bridge.Open;
				}
			}
		}

		/// <summary>
		/// Drops the cached birth, simple device and monitor; the bridging device and communication
		/// mask are kept.
		/// </summary>
		public void Clear()
		{
			lock (this)
			{
				birth = null;
				simpleDevice = null;
				latestMonitor = null;
			}
		}

		/// <summary>
		/// With no bridge there is nothing to close, so this reports success.
		/// </summary>
		public bool Close()
		{
			lock (this)
			{
				if (bridge == null)
					return true;

				return bridge.close();
			}
		}

		/// <summary>
		/// Builds a DeviceAccount from the birth record, or passes null when there is none, and
		/// hands it to the bridge; without a bridge it only logs an error.
		/// </summary>
		protected internal void PopulateDeviceAccount(BinBirth whois)
		{
			DeviceAccount deviceAccount = null;
			if (whois != null)
			{
				deviceAccount = new DeviceAccount();
				deviceAccount.populate(whois);
			}

			logger.debug("POPULATING ACCOUNT \"{0}\"", deviceAccount);

			if (bridge != null)
				bridge.populateAccount(deviceAccount);
			else
				logger.error("UNABLE TO POPULATE DEVICE-ACCOUNT CAUSE BRIDGE IS NULL. BIRTH {0}", whois);
		}

		/// <summary>
		/// Refreshes the monitor only when the mask bits for 2 are set; the base version always
		/// returns true, so putBinRequest never rejects a message on its account.
		/// </summary>
		public virtual bool SyncDevice()
		{
			if (BitMaskUtility.areBitsSet(2, communicationMask))
			{
				putDeviceMonitor();
			}

			return true;
		}

		public delegate void DeviceConnectionProgressDelegate(DeviceConnectionEventArgs e);

		/// <summary>
		/// Uses DEVICE_TIMEOUT as the timeout.
		/// </summary>
		public virtual bool putBinBirthRequest(bool forceSyncDeviceTime, bool notifyNewConnection)
		{
			return putBinBirthRequest(forceSyncDeviceTime, notifyNewConnection, DEVICE_TIMEOUT);
		}

		/// <summary>
		/// Sends a polling GET so it works before any birth exists. The cached birth is overwritten
		/// with whatever comes back, including null on failure, and success requires a DeviceID
		/// above 0. A reply with DeviceID 0, for example, leaves deviceReady false even though
		/// birth is no longer null.
		/// </summary>
		public bool putBinBirthRequest(bool forceSyncDeviceTime, bool notifyNewConnection, int timeout)
		{
			bool forceSyncTime = forceSyncDeviceTime ? true : true;

			bool result = false;

			BinBirth request = new BinBirth();
			request.SyncDeviceTime = forceSyncTime;
			request.blow();
               // Polling is true here; otherwise putBinRequest would refuse to send because no
               // birth is cached yet.
               BinHeader resp = putBinRequest(IModifier.MODIFIER_GET, request, timeout, "DEVICE-BIRTH", true);
			request = getBinMessage<BinBirth>(resp);

			birth = request;
			result = birth != null && birth.DeviceID != null && birth.DeviceID > 0;
			deviceReady = result;

			if (result && notifyNewConnection)
				logger.info("OH MY GOD! NEW DEVICE {0} CONNECTED.", request);

			return result;
		}

		/// <summary>
		/// Requests the smart monitor and converts each measure entry into a SamplerMonitor. The
		/// raw value is divided by 1000, so 2500 becomes 2.5. On a null reply it returns null and
		/// keeps the previous latestMonitor.
		/// </summary>
		public virtual DeviceMonitor putDeviceMonitor()
		{
               BinDeviceSmartMonitor binSmartMonitor = new BinDeviceSmartMonitor();
               binSmartMonitor.blow();
               BinHeader resp = putBinRequest(IModifier.MODIFIER_GET, binSmartMonitor, DEVICE_TIMEOUT, "DEVICE-SMART-MONITOR", true);
               binSmartMonitor = getBinMessage<BinDeviceSmartMonitor>(resp);

               if (binSmartMonitor != null)
			{
				DeviceMonitor deviceMonitor = new DeviceMonitor();

				var sampleMonitors = new List<SamplerMonitor>();
				if (binSmartMonitor.Monitor != null)
				{
					if (binSmartMonitor.Monitor.ListMeasureValues != null)
					{
						foreach (var measureValues in binSmartMonitor.Monitor.ListMeasureValues)
						{
							SamplerMonitor sampleMonitor = new SamplerMonitor();

							// The key is a sampler bit mask and is translated back to the sampler
							// number.
							sampleMonitor.samplerID = SamplerUtility.getSamplerByMask(measureValues.Key.Value);

							sampleMonitor.measureUnit = measureValues.Value.Unit;
							sampleMonitor.measureUnitText = IMeasureUnit.getText(measureValues.Value.Unit.Value, context.configuration.GetMeasureUnitCoder());
							sampleMonitor.measureAvg = (measureValues.Value.Value == null) ? null : (measureValues.Value.Value / 1000D as double?);

							// The default type pair is 0/1. The milliampere check runs first, so a
							// unit that also passes the current check still ends up as 2/3; a
							// plain current unit gives 1/2.
							sampleMonitor.measureUnitType = 0;
							sampleMonitor.measureUnitDisplayType = 1;

							if (IMeasureUnit.isMilliAmpereUnit(sampleMonitor.measureUnit ?? 0))
							{
								sampleMonitor.measureUnitType = 2;
								sampleMonitor.measureUnitDisplayType = 3;
							}
							else if (IMeasureUnit.isCurrentUnit(sampleMonitor.measureUnit ?? 0))
							{
								sampleMonitor.measureUnitType = 1;
								sampleMonitor.measureUnitDisplayType = 2;
							}

							// Subclass hook that can add to each sampler before it is stored.
							populateSamplerMonitor(sampleMonitor);

							sampleMonitors.Add(sampleMonitor);
						}
					}

					deviceMonitor.battery = binSmartMonitor.Monitor.Battery;
					deviceMonitor.gsmSQ = binSmartMonitor.Monitor.GsmSQ;
					deviceMonitor.systemRestartCounter = binSmartMonitor.Monitor.SystemRestartCounter;
					deviceMonitor.samplerMask = binSmartMonitor.Monitor.SamplerMask;
				}

				// Reads birth.DeviceClass whenever a machine monitor is present, so a birth must
				// be cached at that point. Voltage and charging current are copied only for
				// G4E/G4C classes whose version supports external charging.
				if (binSmartMonitor.MachineMonitor != null && IDeviceClass.isG4E_G4C_Device(birth.DeviceClass))
				{
					if (IDeviceVersion.isExternalChargingDevice(birth))
					{
						deviceMonitor.externalVoltage = binSmartMonitor.MachineMonitor.ExternalVoltage;
						deviceMonitor.chargingCurrent = binSmartMonitor.MachineMonitor.ChargingCurrent;
					}
				}

				deviceMonitor.listSamplers = sampleMonitors;

				// The cache is updated before the hook runs, so an override of onDeviceMonitor
				// sees the new snapshot through latestMonitor.
				latestMonitor = deviceMonitor;

                    onDeviceMonitor(binSmartMonitor, deviceMonitor);

                    return deviceMonitor;
			}

			return null;
		}

		public delegate void DeviceProgressDelegate(EventType eventType, bool success);

		public enum EventType
		{
			ON_DEVICE_CONFIGURATION,
			ON_SAMPLER_CONFIGURATION,
			ON_MEASURE_READY
		}

		/// <summary>
		/// Runs three steps in order: modem configuration, sampler configuration, then a monitor
		/// refresh. Each step runs only if the previous one succeeded. onProgress is raised once
		/// per EventType in enum order with the current success value, so a failure in step one
		/// reports false for all three. installation must be non-null because its shunt values are
		/// read.
		/// </summary>
		public virtual bool putDeviceConfiguration(FidoDeviceConfiguration parameters, ReviewInstallation installation, DeviceProgressDelegate onProgress)
		{
			CableBuilder cableBuilder = new CableBuilder();

			// The off-sampler bit is only considered when IOFF24 activation is on; CustomIoff
			// alone sets nothing.
			if (parameters.ActivateIOff24)
			{
				cableBuilder.setMaskBit(CableBuilder.OPTION_ACTIVATE_IOFF_24H, true);
				logger.debug("ACTIVATE IOFF24 ENABLED");

				if (parameters.CustomIoff)
				{
					cableBuilder.setMaskBit(CableBuilder.OPTION_ACTIVATE_OFF_SAMPLER, true);
					logger.debug("ACTIVATE OFF SAMPLER ENABLED");
				}
			}

			if (parameters.InvertedCouponOnCurrent)
			{
				cableBuilder.setMaskBit(CableBuilder.OPTION_INVERTED_COUPON_ON_CURRENT, true);
				logger.debug("ACTIVATE COUPON CURRENT INVERSION");
			}

			if (birth != null && IDeviceVersion.isSolarDevice(birth))
			{
				cableBuilder.setMaskBit(CableBuilder.OPTION_ALWAYS_CONNECTED_OPERATIVE_MODE, true);
			}

			if (birth != null && IDeviceVersion.isIbkDevice(birth) && IDeviceClass.isG4E_G4C_Device(birth.DeviceClass))
			{
				cableBuilder.setMaskBit(CableBuilder.OPTION_G4C_IBK, true);
			}

			DeviceItem newDevice = null;

			// The birth must match the requested DeviceID. Otherwise every progress event is
			// reported as failed and nothing is sent.
			if (birth != null && birth.DeviceID == parameters.DeviceID)
			{
				newDevice = DeviceItem.newDeviceIdentity(birth);
			}
			else
			{
				logger.error("BIRTH MISMATCH ON CONFIGURATION!!");
				onProgress(EventType.ON_DEVICE_CONFIGURATION, false);
				onProgress(EventType.ON_SAMPLER_CONFIGURATION, false);
				onProgress(EventType.ON_MEASURE_READY, false);
				return false;
			}

			// A null cable is treated as 0.
			int cable = parameters.Cable ?? 0;
			bool enablePbt = parameters.EnablePbt;

			bool enableAc = parameters.EnableAc;

			logger.debug("RUNNING CABLE-BUILDER WITH PARAMS: CABLE {0}, " + "ENABLE-PBT {1}, ENABLE-AC {2}", ICable.getText(cable), enablePbt, enableAc);

			// The cable builder replaces the identity-only item with a full device item carrying
			// the configuration and sampler set used by the next two steps.
			newDevice = cableBuilder.getDevice(newDevice, cable, enablePbt, installation.ShuntMilliAmpere, installation.ShuntMilliVoltage, installation.Shunt2MilliAmpere, installation.Shunt2MilliVoltage, installation.Shunt3MilliAmpere, installation.Shunt3MilliVoltage, enableAc, installation.PointID);

			bool success = putModemConfiguration(newDevice, parameters, parameters.ModemConfiguration);
			onProgress(EventType.ON_DEVICE_CONFIGURATION, success);

			logger.info(success, "PUT MODEM-CONFIGURATION");

			if (success)
			{
				success = putSamplerConfiguration(newDevice, parameters);
				logger.info(success, "PUT SAMPLER-CONFIGURATION");
			}

			onProgress(EventType.ON_SAMPLER_CONFIGURATION, success);

			if (success)
			{
				success = putDeviceMonitor() != null;
				logger.info(success, "PUT DEVICE-SMART-MONITOR");
			}

			onProgress(EventType.ON_MEASURE_READY, success);

			return success;
		}

		/// <summary>
		/// Builds a full DeviceConfiguration from the requested settings and the device item's
		/// operative mode and sends it as a non-polling SET. Returns true only on a successful
		/// reply. device is dereferenced for the GPS check, so it must not be null.
		/// </summary>
		private bool putModemConfiguration(DeviceItem device, FidoDeviceConfiguration deviceConfiguration, FidoDeviceModemConfiguration modemConfiguration)
		{
			BinDeviceConfiguration request = null;
			BinHeader response = null;
			bool result = false;

			DeviceConfiguration configuration = new DeviceConfiguration();
			// A StatusMask of -1 sets every bit of the mask.
			configuration.StatusMask = -1;
			configuration.FrequencyMode = deviceConfiguration.FrequencyMode;
			if (device != null && device.Configuration != null)
				configuration.OperativeMode = device.Configuration.OperativeMode;

			// ACTIVATION
			configuration.ActivationFrequency = modemConfiguration.ActivationFrequency;
			configuration.ActivationShortRetryCount = modemConfiguration.ActivationShortRetryCount;
			configuration.ActivationShortRetryDelay = modemConfiguration.ActivationShortRetryDelay;
			configuration.ActivationLongRetryCount = modemConfiguration.ActivationLongRetryCount;
			configuration.ActivationLongRetryDelay = modemConfiguration.ActivationLongRetryDelay;
			configuration.ActivationTimeout = modemConfiguration.ActivationTimeout;

			// GSM PHONES
			configuration.GsmPhone1 = modemConfiguration.GsmPhone1;
			configuration.GsmPhone2 = modemConfiguration.GsmPhone2;
			configuration.GsmPhone3 = modemConfiguration.GsmPhone3;

			// PROTOCOL-MODEM
			configuration.StatusMask = -1;
			configuration.FrequencyMode = deviceConfiguration.FrequencyMode;
			configuration.SmscPhone = modemConfiguration.SmscPhone;
			configuration.SmsPhone1 = modemConfiguration.SmsPhone1;
			configuration.SmsPhone2 = modemConfiguration.SmsPhone2;
			configuration.SmsPhone3 = modemConfiguration.SmsPhone3;

			// OPERATIVE
			configuration.CycleOn = deviceConfiguration.CycleOn;
			configuration.CycleOff = deviceConfiguration.CycleOff;
			logger.debug("CONFIGURING CYCLE-ON {0} CYCLE-OFF {1}", configuration.CycleOn, configuration.CycleOff);

			configuration.ActivationMode = modemConfiguration.ActivationMode;

			// The dynamic module defaults to 150 and becomes 151 when the DeviceID is a multiple
			// of 150. For example, ID 300 gives 300 % 150 = 0, so 151 is used, while ID 301 keeps
			// 150. A cached birth with a null DeviceID counts as 0 and also gets 151.
			configuration.ActivationDynamicModule = 150;
			configuration.ActivationDynamicDelay = 120;
			logger.debug("CONFIGURING ACTIVATION-MODE {0}", modemConfiguration.ActivationMode);

			if (birth != null && (birth.DeviceID ?? 0) % 150 == 0)
			{
				logger.info("CHANGING ACTIVATION-DYNAMIC-MODULE TO 151");
				configuration.ActivationDynamicModule = 151;
			}


			// GPS settings are written only for cable 14 on an IBK Elrarex class, or for a G4C
			// class whose mask marks it cableless GPS. The external power switch bit is set only
			// in the cable-14 case; the enabled bit and both 1PPS sync bits are set in either
			// case.
			bool enableIbkGpsCorrection = device.Cable != null && device.Cable == 14 && birth != null && IDeviceClass.isIbkElrarex(birth.DeviceClass);
			bool isG4CCablelessGps = birth != null && IDeviceClassMask.isG4CGps(birth.DeviceClass, birth.DeviceClassMask);
			if (enableIbkGpsCorrection || isG4CCablelessGps)
			{
				int gpsSetting = 0;
				gpsSetting = BitMaskUtility.setBitSet(IGpsModeMask.GPS_MODE_ENABLED, gpsSetting, true);
				gpsSetting = BitMaskUtility.setBitSet(IGpsModeMask.GPS_MODE_EXTERNAL_POWER_SWITCH_ENABLED, gpsSetting, enableIbkGpsCorrection);
				gpsSetting = BitMaskUtility.setBitSet(IGpsModeMask.GPS_MODE_CYCLIC_SWITCH_1PPS_SYNC, gpsSetting, true);
				gpsSetting = BitMaskUtility.setBitSet(IGpsModeMask.GPS_MODE_SAMPLING_1PPS_SYNC, gpsSetting, true);
				configuration.GpsModeMask = gpsSetting;
				logger.debug("ACTIVATING GPS-MODE-MASK %s", gpsSetting);
			}

			// PROTOCOL-IP
			configuration.PrivateApnAddress = modemConfiguration.PrivateApnAddress;
			configuration.PrivateApnUsername = modemConfiguration.PrivateApnUsername;
			configuration.PrivateApnPassword = modemConfiguration.PrivateApnPassword;
			configuration.PrivateServer1 = modemConfiguration.PrivateServer1;
			configuration.PrivateServer2 = modemConfiguration.PrivateServer2;
			configuration.PrivateServer3 = modemConfiguration.PrivateServer3;

			configuration.PublicApnAddress = modemConfiguration.PublicApnAddress;
			configuration.PublicApnUsername = modemConfiguration.PublicApnUsername;
			configuration.PublicApnPassword = modemConfiguration.PublicApnPassword;
			configuration.PublicServer1 = modemConfiguration.PublicServer1;
			configuration.PublicServer2 = modemConfiguration.PublicServer2;
			configuration.PublicServer3 = modemConfiguration.PublicServer3;

			request = new BinDeviceConfiguration();
			request.Configuration = configuration;
               response = putBinRequest(IModifier.MODIFIER_SET, request, DEVICE_TIMEOUT, "MODEM-CONFIGURATION", false);

               result = response != null && response.ResponseSuccess;
               if (!result)
               {
                    logger.error("UNABLE TO SEND DEVICE-CONFIGURATION... TOO LONG??");
                    logger.error("UNABLE TO SEND DEVICE-CONFIGURATION... TOO LONG??");
                    logger.error("UNABLE TO SEND DEVICE-CONFIGURATION... TOO LONG??");
               }

               return result;
		}

		/// <summary>
		/// Sends an empty sampler configuration first, sized for five channels when the version has
		/// them. Only if that succeeds does it send the device item's own sampler configuration
		/// after adjusting it from the requested parameters. The result reflects the last request
		/// sent.
		/// </summary>
		private bool putSamplerConfiguration(DeviceItem device, FidoDeviceConfiguration parameters)
		{
			BinSamplerConfiguration request = null;
			BinHeader response = null;
			bool result = false;

			// SAMPLERS
			request = new BinSamplerConfiguration();
			request.blow(IDeviceVersion.hasFiveChannels(birth));

               response = putBinRequest(IModifier.MODIFIER_SET, request, DEVICE_TIMEOUT, "SAMPLER-EMPTY-CONFIGURATION", false);
               result = response != null && response.ResponseSuccess;
               if (result)
               {
                    request = device.BinSamplerConfiguration;
                    // With no sampler entries the device item's configuration is still sent
                    // unchanged.
                    if (request.ListSamplerConfigurations != null && !request.ListSamplerConfigurations.Empty)
                    {
					var mapSamplerConfiguration = parameters.getMapSamplerConfiguration();

					foreach (var samplerMask in request.ListSamplerConfigurations.Keys)
					{
						int sampler = SamplerUtility.getSamplerByMask((int)samplerMask);
						SamplerConfiguration samplerConfiguration = request.ListSamplerConfigurations[samplerMask];

						// The map is keyed by sampler number, not by mask, hence the conversion
						// above.
						FidoSamplerConfiguration newSampler = mapSamplerConfiguration[sampler];

						// A global disable zeroes every flag set for every sampler; otherwise
						// flags are zeroed only for samplers explicitly marked not enabled.
						if (!parameters.EnableSamplers)
						{
							samplerConfiguration.Flags = 0;
							samplerConfiguration.ResampleFlags = 0;
							samplerConfiguration.IntensiveFlags = 0;
						}
						else if (newSampler != null)
						{
							// SAMPLER IS DISABLED!
							if (!IBinaryStatusID.isTrue(newSampler.Enabled))
							{
								samplerConfiguration.Flags = 0;
								samplerConfiguration.ResampleFlags = 0;
								samplerConfiguration.IntensiveFlags = 0;
							}
							else
							{
								// lets do some scaling on channels
								double? oldScalingFactor = newSampler.ScalingFactor;

								// Scaling applies only to a positive factor other than 1.0.
								// FullScale and Limit are read with .Value, so both must be set on
								// the sampler configuration when scaling applies.
								if (oldScalingFactor != null && oldScalingFactor > 0 && oldScalingFactor != 1.0)
								{
									int oldFullscale = samplerConfiguration.FullScale.Value;
									int limit = samplerConfiguration.Limit.Value;

									int scaledFullscale = SamplerUtility.getScaledFullscale(oldFullscale, (double)oldScalingFactor);

                                             // The full scale is replaced first, and each of the
                                             // four ranges is re-expressed against it so that it
                                             // keeps the same human value.
                                             samplerConfiguration.FullScale = scaledFullscale;
                                             samplerConfiguration.AuthorityDownRange = getScaledRange(oldFullscale, limit, scaledFullscale, samplerConfiguration.AuthorityDownRange);
                                             samplerConfiguration.AuthorityUpRange = getScaledRange(oldFullscale, limit, scaledFullscale, samplerConfiguration.AuthorityUpRange);
                                             samplerConfiguration.DeviceDownRange = getScaledRange(oldFullscale, limit, scaledFullscale, samplerConfiguration.DeviceDownRange);
                                             samplerConfiguration.DeviceUpRange = getScaledRange(oldFullscale, limit, scaledFullscale, samplerConfiguration.DeviceUpRange);
								}
							}
						}
					}
				}

				response = putBinRequest(IModifier.MODIFIER_SET, request, DEVICE_TIMEOUT, "SAMPLER-CONFIGURATION", false);
				result = response != null && response.ResponseSuccess;
			}

			return result;
		}

		/// <summary>
		/// Converts a raw range to its human value using the old full scale, then back to a raw
		/// value with the scaled full scale, keeping the limit and 0 as the other bounds. A null
		/// range stays null.
		/// </summary>
		private int? getScaledRange(int oldFullscale, int limit, int scaledFullscale, int? range)
		{
			if (range == null)
				return null;

			double humanValue = SamplerUtility.getHumanValue(limit, 0, oldFullscale, range.Value, false);
               return SamplerUtility.getAdcValue(limit, 0, scaledFullscale, humanValue);
		}

		/// <summary>
		/// Holds MUTEX_MESSAGE for the whole exchange so no other request interleaves. It first
		/// asks the device to drop any server connection (result ignored), then requests a new one.
		/// Only if that reply is non-null is a cruncher built, configured by the subclass hook and
		/// listened on. Its result is what this method returns.
		/// </summary>
		public virtual bool putServerConnection(CancellationToken cancellationToken, DeviceConnectionProgressDelegate progressDelegate)
		{
			bool result = false;

			lock (MUTEX_MESSAGE)
			{
				BinDeviceConnect request = new BinDeviceConnect();
				// The same message object is reused for both requests; only Execute changes from 1
				// to 0.
				request.Destination = 2;
				request.Execute = 1;

				// DISCONNECT SERVER CONNECTION
				putBinRequest(IModifier.MODIFIER_EXECUTE, request, DEVICE_TIMEOUT, "SERVER-DISCONNECTION", false);

				request.Destination = 2;
				request.Execute = 0;

				var response = putBinRequest(IModifier.MODIFIER_EXECUTE, request, DEVICE_TIMEOUT, "SERVER-CONNECTION", false);
				if (response != null)
				{
					ServerConnectionCruncher cruncher = new ServerConnectionCruncher(logger, bridge, cancellationToken);

					populateServerConnectionParameters(cruncher);

					// Progress from the cruncher is forwarded unchanged to the caller's delegate.
					cruncher.DeviceConnectionProgress += (sender, e) =>
					{
						progressDelegate(e);
					};

					result = cruncher.listen();
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the text at index 0 and then reads it back with a polling GET. The result is true
		/// only when the read-back text equals what was written, ignoring case under the current
		/// culture. A missing or null read-back gives false.
		/// </summary>
		public bool putUserData(string data)
		{
			bool result = false;

			BinUserData request = new BinUserData();
			request.Index = 0;
			request.Data = data;
			BinHeader response = putBinRequest(IModifier.MODIFIER_SET, request, DEVICE_TIMEOUT, "USER-DATA", false);

			if (response != null)
			{
				logger.debug("ACTION CORRECTLY PUSHED TO DEVICE ! TEXT DATA: {0}", data);

				request = new BinUserData();
				request.blow();
                    response = putBinRequest(IModifier.MODIFIER_GET, request, DEVICE_TIMEOUT, "USER-DATA", true);
				request = getBinMessage<BinUserData>(response);

				if (request != null)
				{
					result = false;

					string dataFromDevice = request.Data;

					logger.debug("ACTION CORRECTLY RETRIEVED FROM DEVICE ! TEXT DATA: {0}", dataFromDevice);

					if (dataFromDevice != null)
					{
						if (dataFromDevice.Equals(data, StringComparison.CurrentCultureIgnoreCase))
						{
							logger.debug("ACTION RETIEVED EQUALS PUSHED.");
							result = true;
						}
						else
						{
							logger.debug("ACTION RETIEVED NOT EQUALS PUSHED !");
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Sends a GET carrying a zeroed configuration, with an instant-off section when the
		/// version supports it. On a failed reply the request object itself is converted: a capable
		/// device then yields an inactive configuration with zero values, and any other device
		/// yields null. A successful reply with no content also yields null.
		/// </summary>
		public FidoOnOffConfiguration putOnOffConfigurationRequest()
		{
			if (birth == null)
			{
				logger.error("DEVICE DISCONNECTED ON PUT ON-OFF CONFIGURATION REQUEST");
				return null;
			}

               DeviceConfiguration configuration = new DeviceConfiguration();
               configuration.CycleOn = 0;
               configuration.CycleOff = 0;

               if (IDeviceVersion.isOnOffConfigurationCapable(birth))
               {
                    DeviceConfigurationInstantOff instantOff = new DeviceConfigurationInstantOff();
                    configuration.DeviceConfigurationInstantOff = instantOff;
                    instantOff.Flags = null;
                    instantOff.SwitchOffSampleDelay = 0;
                    instantOff.SampleLength = 0;
               }

               BinDeviceConfiguration request = new BinDeviceConfiguration();
               request.Configuration = configuration;
               BinHeader response = putBinRequest(IModifier.MODIFIER_GET, request, DEVICE_TIMEOUT, "ON-OFF-CONFIGURATION-REQUEST", false);
               if (response != null && response.ResponseSuccess)
               {
                    BinDeviceConfiguration responseConfiguration = response.getContent<BinDeviceConfiguration>();
                    if (responseConfiguration != null)
                         configuration = responseConfiguration.Configuration;
                    else
                         configuration = null;
               }
               return convertOnOffConfigurationResponse(configuration);
		}

		/// <summary>
		/// Returns null unless the configuration has an instant-off section. Active is true only
		/// when Flags is greater than 0, so null, 0 or negative flags all mean inactive.
		/// </summary>
		public FidoOnOffConfiguration convertOnOffConfigurationResponse(DeviceConfiguration configuration)
		{
               FidoOnOffConfiguration onOffConfiguration = null;
               if (configuration != null && configuration.DeviceConfigurationInstantOff != null)
               {
                    DeviceConfigurationInstantOff instantOff = configuration.DeviceConfigurationInstantOff;

                    onOffConfiguration = new FidoOnOffConfiguration();
                    onOffConfiguration.Active = (instantOff.Flags == null || instantOff.Flags <= 0) ? false : true;

                    onOffConfiguration.CycleOn = configuration.CycleOn;
                    onOffConfiguration.CycleOff = configuration.CycleOff;
                    onOffConfiguration.SwitchOffSampleDelay = instantOff.SwitchOffSampleDelay;
                    onOffConfiguration.SampleLength = instantOff.SampleLength;
               }
               return onOffConfiguration;
		}

		/// <summary>
		/// Always sends the cycle values. On on-off-capable versions it also sends an instant-off
		/// section whose custom and include-switch-off bits follow Active. When Active is set,
		/// CycleOn is forced to 0. Returns true only on a successful SET reply.
		/// </summary>
		public virtual bool putOnOffConfiguration(FidoOnOffConfiguration configuration, FidoDeviceConfiguration device)
		{
               DeviceConfiguration binConfiguration = new DeviceConfiguration();
               binConfiguration.CycleOn = configuration.CycleOn;
               binConfiguration.CycleOff = configuration.CycleOff;

               if (IDeviceVersion.isOnOffConfigurationCapable(birth))
               {
                    DeviceConfigurationInstantOff instantOff = new DeviceConfigurationInstantOff();

                    int isActiveVal = 0;
                    isActiveVal = BitMaskUtility.setBitSet(IConfigurationInstantOffMask.CUSTOM_INSTANT_OFF, isActiveVal, configuration.Active);
                    isActiveVal = BitMaskUtility.setBitSet(IConfigurationInstantOffMask.INCLUDE_SWITCH_OFF_CYCLE, isActiveVal, configuration.Active);
                    // Discharger bits are added only for a G4C IBK device with a custom cyclic
                    // switch type: types 1 and 2 select direct, type 3 selects inverse, and any
                    // other value adds neither bit.
                    if (IDeviceClassMask.isG4CIbk(device.DeviceClass, device.DeviceClassMask) && IIbkCyclicSwitchTypeID.isCustomType(device.IbkCyclicSwitchType))
                    {
                         if (device.IbkCyclicSwitchType == 1 || device.IbkCyclicSwitchType == 2)
                         {
                              // TYPE 1 OR 2
                              isActiveVal = BitMaskUtility.setBitSet(IConfigurationInstantOffMask.PCR_DISCHARGER_DIRECT, isActiveVal, true);
                         }
                         else if (device.IbkCyclicSwitchType == 3)
                         {
                              isActiveVal = BitMaskUtility.setBitSet(IConfigurationInstantOffMask.PCR_DISCHARGER_INVERSE, isActiveVal, true);
                         }
                    }
                    instantOff.Flags = isActiveVal;
                    instantOff.SwitchOffSampleDelay = configuration.SwitchOffSampleDelay;
                    instantOff.SampleLength = configuration.SampleLength;
                    binConfiguration.DeviceConfigurationInstantOff = instantOff;
                    if (configuration.Active)
                         binConfiguration.CycleOn = 0;
               }

               BinDeviceConfiguration request = new BinDeviceConfiguration();
               request.Configuration = binConfiguration;
               BinHeader response = putBinRequest(IModifier.MODIFIER_SET, request, DEVICE_TIMEOUT, "ON-OFF-CONFIGURATION", false);
               return response != null && response.ResponseSuccess;
		}

		/// <summary>
		/// Requires an open channel. It builds a standalone Device and gateway for ID 0 around the
		/// current bridge and birth and lets the gateway store downloaded measures into the
		/// caller's set. The result stays true unless the gateway returns null or throws.
		/// </summary>
		public bool downloadTrackMeasure(DownloadTrackOptions options, DownloadTrackDeviceListener.DownloadTrackProgressDelegate onProgress, SortedSet<BinHeader> downloadedMeasures)
		{
			bool result = Open;
			if (!result)
				return false;

			try
			{
				DownloadTrackDeviceListener listener = new DownloadTrackDeviceListener();
				listener.CurrentDelegate = onProgress;

				lock (MUTEX_MESSAGE)
				{
					BinHeader request = new BinHeader();
					request.DeviceID = 0;

					TcpTransportMessage transportMessage = new TcpTransportMessage();
					transportMessage.Message = request;

					// Device ID 0 is used both here and in the request header.
					Device device = new Device(0, bridge, birth, null);

					GatewayTrackMeasure gateway = new GatewayTrackMeasure(new GatewayInstance<DeviceConnector, GatewayContext>(0, null, null, device), null, listener);
					gateway.setMemoryStore(true, downloadedMeasures);
					request.Message = options.GetRequestMessage();

					TcpMessage response = gateway.getPublicResponse(null, transportMessage, device, logger);
					if (response == null)
					{
						logger.error("ERRORS DOWNLOADING {0}", options);
						result = false;
					}
				}
			}
			catch (Exception ex)
			{
				logger.error("EXCEPTION DOWNLOADING MEASURES DUE {0} MESSAGE", ex.Message);
				logger.exception(ex);

				result = false;
			}
			finally
			{
				// Runs on success and on failure so that the bridge always logs through this
				// instance's logger afterwards.
				bridge.Logger = logger;
			}

			return result;
		}

		/// <summary>
		/// Loads the firmware hex file from the extra file area and parses it as ARM or Microchip
		/// hex depending on the cached birth. The file handle is disposed once the address list has
		/// been taken. Returns null when the file does not exist or no addresses were read.
		/// </summary>
		BinFirmware getBinFirmware(Firmware firmware)
		{
			int? version = firmware.FirmwareVersion;
			var file = new AFile(FileSystem.Extra, firmware.FirmwareFile);

			if (file == null || !file.exists())
				return null;

			var fileIO = FileSystem.Instance.get(file);

			HexReader reader = new HexReader(fileIO, false, false);
			if (IDeviceVersion.isArmDevice(birth))
				reader.setArmHex();
			else
				reader.setMicrochipHex();

			reader.execute();

			List<BinFirmwareAddress> listAddress = reader.ListAddresses;

			fileIO.dispose();

			if (listAddress == null || listAddress.Count == 0)
				return null;

			return new BinFirmware { ListAddresses = listAddress, FirmwareVersion = version, AddressesSize = listAddress.Count };
		}

		/// <summary>
		/// Requires an open channel and holds MUTEX_MESSAGE for the whole burn. It sets gateway
		/// pacing, loads and parses the firmware, and sends it with a cancellation token that stops
		/// the gateway. After a successful burn Clear drops the cached birth, so non-polling
		/// requests are not sent again until a new birth request succeeds.
		/// </summary>
		public virtual bool updateFirmware(Firmware firmwareItem, FirmwareUpdateDeviceListener.FirmwareUpdateProgressDelegate onProgress, CancellationToken cancellationToken)
		{
			bool result = Open;
			if (!result)
				return false;

			try
			{
				FirmwareUpdateDeviceListener listener = new FirmwareUpdateDeviceListener();
				listener.CurrentDelegate = onProgress;

				lock (MUTEX_MESSAGE)
				{
					BinHeader request = new BinHeader();
					request.DeviceID = 0;

					TcpTransportMessage transportMessage = new TcpTransportMessage();
					transportMessage.Message = request;

					Device device = new Device(0, bridge, birth, null);

					GatewayInstance<DeviceConnector, GatewayContext> instance = new GatewayInstance<DeviceConnector, GatewayContext>(0, null, null, device);
					GatewayFirmware GATEWAY = new GatewayFirmware(instance, null, listener, false);

					// FIRMWARE SIZE IS LESS SECURE!!!
					GATEWAY.BlockSize = 10;

					GATEWAY.ReadingTime = 100;
					GATEWAY.ResponseOnBurnNotReceived = true;

					if (bridge != null)
					{
						// With a bridge present the gateway's maximum reading timeout is set to
						// 10.
						GATEWAY.MaxReadingTimeout = 10;
					}

					if (BridgingCommunication)
					{
						// Bridged sessions take their packet spacing from the subclass hook and
						// fall back to 500 when it reports 0. They also keep the connection open
						// after the burn.
						int throughputTime = getFirmwarePacketThroughputTime();
						if (throughputTime == 0)
							throughputTime = 500;

						GATEWAY.PacketThroughputTime = throughputTime;
						GATEWAY.LeaveConnectionOpen = true;
						logger.debug("BRIDGING COMMUNICATION: THROUGHPUT {0}ms AND LEAVING " + "CONNECTION OPEN", throughputTime);
					}

					BinFirmware firmware = getBinFirmware(firmwareItem);
					if (firmware != null)
					{
						// The registration is disposed when the block ends, so cancelling after
						// the burn no longer calls stop.
						using (cancellationToken.Register(() =>
							{
								GATEWAY.stop();
							}))
						{
							request.Message = firmware;

							TcpMessage response = GATEWAY.getPublicResponse(null, transportMessage, device, logger);
							if (response == null)
							{
								logger.error("ERRORS UPDATING FIRMWARE");
								result = false;
							}
							else
							{
								Clear();
							}
						}
					}
					else
					{
						logger.error("ERRORS RETRIEVING FIRMWARE");
						result = false;

						// The listener is told the update finished unsuccessfully because the
						// gateway, which would normally report completion, never ran.
						listener.onDeviceFirmwareUpdateComplete(result, false);
					}
				}
			}
			catch (Exception ex)
			{
				logger.error("EXCEPTION DOWNLOADING MEASURES DUE {0} MESSAGE", ex.Message);
				logger.exception(ex);

				result = false;
			}
			finally
			{
				bridge.Logger = logger;
			}

			return result;
		}

		/// <summary>
		/// Asks the device to disconnect (destination 1). After a successful reply the local
		/// channel is closed only when the session is not bridged, so a bridged connection stays
		/// usable.
		/// </summary>
		public virtual bool putDeviceDisconnection()
		{
               BinDeviceConnect request = new BinDeviceConnect();
               request.Destination = 1;
               request.Execute = 1;
               BinHeader response = putBinRequest(IModifier.MODIFIER_EXECUTE, request, DEVICE_TIMEOUT, "DEVICE-DISCONNECTION", false);
               bool result = response != null && response.ResponseSuccess;
               if (result && !BridgingCommunication)
               {
                    result = Close();
               }
               return result;
		}

		/// <summary>
		/// Base default reports failure; subclasses override it.
		/// </summary>
		public virtual bool putDeviceMonitorRequest()
		{
			return false;
		}

		/// <summary>
		/// Base default returns null rather than an empty list.
		/// </summary>
		public virtual List<ScheduleEvent> requestListMeasureSchedules(bool includeConfirmed)
		{
			return null;
		}

		public virtual bool putScheduleMeasure(ScheduleEvent fidoEvent)
		{
			return false;
		}

		public virtual bool confirmSchedule(int pageType, int eventIndex)
		{
			return false;
		}

		/// <summary>
		/// Base default reports success without doing anything.
		/// </summary>
		public virtual bool startDeviceMonitor()
		{
			return true;
		}

		// IN SOME CORNER CASE WE NEED TO DELETE MEMORY BEFORE FIRMWARE BURN
		public virtual bool isEraseMemoryNeededOnFirmware()
		{
			return false;
		}

		public virtual void populateSamplerMonitor(SamplerMonitor sampler)
		{

		}

		/// <summary>
		/// Returning 0 makes updateFirmware fall back to 500 for bridged sessions.
		/// </summary>
		public virtual int getFirmwarePacketThroughputTime()
		{
			return 0;
		}

		public virtual void populateServerConnectionParameters(ServerConnectionCruncher cruncher)
		{

		}

		/// <summary>
		/// True for any cached birth whose class is not G4P; false when no birth is cached.
		/// </summary>
		public virtual bool isExternalBattery()
		{
			return birth != null && !IDeviceClass.isG4PDevice(birth.DeviceClass);
		}

		public virtual void onActionStart()
		{

		}

		public virtual void onActionEnd()
		{

		}

		/// <summary>
		/// Called by putDeviceMonitor after latestMonitor has been updated, with both the raw
		/// message and the converted snapshot.
		/// </summary>
		protected internal virtual void onDeviceMonitor(BinDeviceSmartMonitor message, DeviceMonitor deviceMonitor)
		{
		}

		public virtual void onDeviceConfiguration(BinDeviceConfiguration binDeviceConfiguration, BinSamplerConfiguration binSamplerConfiguration, BinDeviceSmartMonitor binDeviceSmartMonitor, IList<BinCalibration> listCalibrations, bool export)
		{
		}

		/// <summary>
		/// Issues a non-polling GET without a filled request and returns the device's sampler map
		/// keyed by sampler mask, or null when the request fails.
		/// </summary>
		protected internal IMap<int?, SamplerConfiguration> GetMapSamplerConfiguration()
		{
			IMap<int?, SamplerConfiguration> map = null;

			lock (MUTEX_MESSAGE)
			{
				BinSamplerConfiguration request = new BinSamplerConfiguration();
				BinHeader response = putBinRequest(IModifier.MODIFIER_GET, request, DEVICE_TIMEOUT, "GET-SAMPLER-CONFIGURATION", false);
				
				if (response != null && response.ResponseSuccess)
				{
					request = getBinMessage<BinSamplerConfiguration>(response);
					map = request.ListSamplerConfigurations;
				}
			}

			return map;
		}

		/// <summary>
		/// The single path for every binary exchange, serialized on MUTEX_MESSAGE. A closed channel
		/// makes it close the bridge and return null. A non-polling call with no cached birth first
		/// runs SyncDevice, but the message is still sent only when polling or once a birth exists.
		/// A positive timeout replaces bridge.Timeout for this exchange and is then restored. Any
		/// reply that is missing or not successful comes back as null.
		/// </summary>
		protected internal BinHeader putBinRequest<M>(int? modifier, M message, int timeout, string description, bool polling) where M : BinMessage
		{
			BinHeader response = null;
			Type clazz = typeof(M);

			lock (MUTEX_MESSAGE)
			{
				logger.debug("START REQUESTING {0}...", description);

				if (!Open)
				{
					// Polling callers get no error log, so routine polling on a dead channel stays
					// quiet.
					if (!polling)
						logger.error("UNABLE TO OPEN COMMUNICATION DUE PREVIOUS ERRORS!");

					Close();

					logger.debug("FREE MUTEX DUE CHANNEL IS CLOSED FOR {0}.", description);

					return null;
				}

				bool rejectMessageCauseOfPreviousDisconnection = false;

				if (!polling && birth == null && !SyncDevice())
				{
					logger.error("INTERNAL-REJECTING MESSAGE DUE NO PREVIOUS DEVICE-BIRTH FOUND.");
					rejectMessageCauseOfPreviousDisconnection = true;
				}

				if (!rejectMessageCauseOfPreviousDisconnection)
				{
					if (polling || birth != null)
					{
						int previousTimeout = bridge.Timeout;
						if (timeout > 0)
						{
							bridge.Timeout = timeout;
						}

						BinHeader request = bridge.newBinRequest(1, message);
						request.Modifier = modifier;

						response = bridge.putBinRequest<M>(request, clazz);
						// Only a missing reply counts as packet loss; a reply that reports failure
						// is treated as a device refusal and is not counted.
						if (response == null)
						{
							logger.error("RECEIVED MISMATCHED {0} RESPONSE BY DEVICE", description);
							response = null;

							incPacketLoss();
						}
						else if (!response.ResponseSuccess)
						{
							logger.error("RECEIVED MISMATCHED {0} RESPONSE BY DEVICE DUE FAILURE RESPONSE \"{1}\"", description, response);
							response = null;
						}
						else
						{
							logger.info("{0} CORRECTLY PROCESSED BY DEVICE.", description);
						}

						if (timeout > 0)
						{
							bridge.Timeout = previousTimeout;
						}
					}
				}
			}

			return response;
		}

		/// <summary>
		/// Null-tolerant extraction of the typed payload.
		/// </summary>
		public M getBinMessage<M>(BinHeader header) where M : BinMessage
		{
			if (header == null)
				return null;

			return header.getContent<M>();
		}

		/// <summary>
		/// Counting happens only while a birth is cached. The log fires for the first four losses
		/// and then on every tenth: counts 1 to 4, then 10, 20 and so on.
		/// </summary>
		void incPacketLoss()
		{
			if (birth == null)
				return;

			packetLoss++;

			if (packetLoss < 5 || packetLoss % 10 == 0)
				logger.debug("PACKET-LOSS: CURRENTLY LOST PACKETS %s", packetLoss);
		}

		private void clearPacketLoss()
		{
			logger.debug("PACKET-LOSS: CLEAR LOST PACKETS");
			packetLoss = 0;
		}

		/// <summary>
		/// Wraps the data in a Message tagged with the function name and passes it to the view
		/// controller.
		/// </summary>
		private void notifyAsync(string functionName, object data)
		{
			Message message = new Message();
			message.asyncFunctionName = functionName;
			message.data = data;

			context.viewController.notifyAsync(message);
		}

		/// <summary>
		/// The pressure and configuration-request members below are base defaults that return null
		/// or false; subclasses override them.
		/// </summary>
		public virtual BinDeviceConfiguration putPressureDeviceConfiguration()
		{
               return null;
		}

		public virtual BinSamplerConfiguration putPressureSamplersConfiguration()
		{
               return null;
		}

		public virtual BinDeviceSmartMonitor putPressureSmartMonitor()
		{
			return null;
		}

		public virtual IList<BinCalibration> putPressureListBinCalibrations(BinSamplerConfiguration sampleConfig)
		{
			return null;
		}

		public virtual bool requestConfiguration(CancellationToken cancellationToken)
		{
			return false;
		}
	}
}
