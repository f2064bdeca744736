/*
 * Connects devices to a gateway, either by accepting incoming bridges in run or by opening one in
 * deviceConnection, and registers each recognized device in a keyed map. A shared pending counter,
 * guarded by the instance lock, counts the bridges being recognized or registered against the
 * context's MaxDevices. The incoming mutex is kept locked while that count is at the limit. Each
 * bridge is handed to a RecognizeDevice task on its own long-running thread. The task exchanges a
 * birth message, checks it, may sync the device's local-time offset, and then calls putDevice; on
 * failure it releases the slot and closes the bridge. removeDevice releases the slot later, and
 * devicesChange tells the gateway whether the mutex is free.
 */
namespace GalviNia.io
{
	using TorneLor.id;
	using TorneLor.utility;
	using GalviNia.device;
	using GalviNia.gateway;
	using GalviNia.logger;
	using GalviNia.message.bin;
	using GalviNia.message.common;
	using GalviNia.utility;
	using System;
	using System.Collections.Generic;

	public abstract class DeviceConnector : IMonitorable
	{
		public const int CONNECTOR_SLEEP = 2000;
		/// <summary>
		/// Milliseconds run sleeps once before its first accept.
		/// </summary>
		public const int INIT_DELAY = 1000;
		/// <summary>
		/// Milliseconds run sleeps after an iteration once more than two consecutive errors have
		/// been counted.
		/// </summary>
		public const int CONSECUTIVE_ERRORS_DELAY = 60000;

		/// <summary>
		/// Counter shared by every connector instance and advanced only in genKey, so device keys
		/// are unique across connectors and start at 1.
		/// </summary>
		private static int KEY;

		/// <summary>
		/// One-shot recognition of a single bridge; waiters block in waitComplete until run sets
		/// complete and signals this object through MonitorUtility.
		/// </summary>
		private class RecognizeDevice : ICommand, IMonitorable
		{

			/// <summary>
			/// True on the accept path in run, where the gateway is told about the new device;
			/// false in deviceConnection, where the caller receives the device instead.
			/// </summary>
			internal readonly bool autoRegister;
			internal readonly IDeviceBridge bridge;
			internal readonly DeviceConnector connector;
			internal readonly Logger logger;
			private readonly DeviceConnector outerInstance;

			internal bool complete;
			internal Device device;

			internal RecognizeDevice(DeviceConnector outerInstance, DeviceConnector connector, IDeviceBridge bridge, bool autoRegister)
			{
				this.outerInstance = outerInstance;
				this.logger = connector.Logger.newLoggerInstance();
				this.bridge = bridge;
				this.connector = connector;
				this.autoRegister = autoRegister;
			}

			public virtual bool Complete
			{
				get
				{
					return complete;
				}
			}

			public virtual Device Device
			{
				get
				{
					return this.device;
				}
			}

			public virtual void execute()
			{
				// Returns at once, so Device and Complete are only meaningful after waitComplete.
				System.Threading.Tasks.Task.Factory.StartNew(run, System.Threading.Tasks.TaskCreationOptions.LongRunning);
			}

			public bool Working
			{
				get
				{
					return true;
				}
			}

			public bool forcefullyKill()
			{
				return true;
			}
			/// <summary>
			/// Closes the bridge only if it is open, and logs failures instead of throwing.
			/// </summary>
			public virtual void abort()
			{
				try
				{
					if (bridge.Open)
					{
						bridge.close();
					}
				} 
				catch (Exception e)
				{
					logger.exception(e);
				}
			}

			public void run()
			{
				bridge.dispose();
				complete = false;
				bool released = false;

				BinBirth whois = null;
				try
				{

					logger.debug(string.Format("RECOGNIZING DEVICEBRIDGE \"{0}\"..", bridge), bridge);


					bool idError = false;
					bool macError = false;
					bool fwError = false;
					bool formatError = false;

					// Binary frames go out as the app sends them (as RecognizeDeviceCommunication
					// does): the native text-to-binary conversion is not part of the library.
					GalviNia.service.ServiceContext.BinNative = false;
					BinBirth request = new BinBirth();
					request.SenderTime = new Nullable<DateTime>(DateTime.Now);
					BinHeader getMsg = bridge.getGetBinHeader(request, 1);
					// Sends birth message and recieves birth message in return
					// if there are no errors.
					BinHeader putMsg = bridge.putBinRequest<BinBirth>(getMsg, typeof(BinBirth));

					if (putMsg != null)
					{
						// Assumed bad until all three fields prove positive; e.g. DeviceID 12,
						// MacAddress 0, FirmwareVersion 810 sets only macError, so formatError
						// stays true and nothing is registered.
						formatError = true;
						whois = putMsg.getContent<BinBirth>();

						// If DeviceId is null, 0 or negative then
						if (whois == null || whois.DeviceID == null || whois.DeviceID <= 0)
						{
							idError = true;
						}
						// If MacAddress is null, 0 or negative.
						if (whois == null || whois.MacAddress == null || whois.MacAddress <= 0)
						{
							macError = true;
						}
						// If FirmwareVersion is null, 0 or negative.
						if (whois == null || whois.FirmwareVersion == null || whois.FirmwareVersion <= 0)
						{
							fwError = true;
						}

						if (!idError && !fwError && !macError)
						{
							formatError = false;
						}
					}

					// Don't continue if there is an error, or if BinBirth
					// is null.				
					if (putMsg == null)
					{
						logger.error(string.Format("RECOGNIZING DEVICEBRIDGE \"{0}\" MISMATCH DUE BIRTH RESPONSE NOT RECEIVED!", bridge), bridge);

					}
					else if (formatError)
					{
						logger.error(string.Format("RECOGNIZING DEVICEBRIDGE \"{0}\" MISMATCH DUE BIRTH RESPONSE FORMAT ERRORS!", bridge), bridge);
						if (idError)
						{
							logger.error("UNKNOW DEVICEID VALUE!");
						}
						if (macError)
						{
							logger.error("UNKNOW MACADDRESS VALUE!");
						}
						if (fwError)
						{
							logger.error("UNKNOW FIRMWARE VALUE!");
						}
					}else
					{

						// Sync device local time offset
						syncLocalTimeOffset(whois);

						// Register device to connector mapped devices
						device = connector.putDevice(bridge, whois);
						if (device != null)
						{
							logger.debug(string.Format("DEVICE \"{0}\" CORRECTLY REGISTRED!", device), device);
						}
						else
						{
							logger.error(string.Format("UNABLE TO REGISTER DEVICEBRIDGE \"{0}\" DUE INSERT ERRORS!", bridge), bridge);
						}
					}

					// disconnect if not registered!
					if (device == null)
					{
						// Marks the slot as released so the catch block does not decrement pending
						// a second time if the exit message or close throws.
						connector.decPending();
						released = true;
						if (!bridge.putBinExitMessage())
						{
							logger.error("ERRORS REJECTING CONNECTION USING BIN-EXIT!");
						}
						bridge.close();
					}
				} 
				catch (Exception e)
				{
					logger.exception(e);
					// A registered device keeps its slot, since removeDevice releases it when the
					// key leaves the map.
					if (!released && device == null)
					{
						connector.decPending();
					}
					bridge.close();
				}
				finally
				{
					// Runs even after an exception, so a waiter in deviceConnection is never left
					// waiting for a notify that never comes.
					complete = true;
					MonitorUtility.notifyOneWaiting(this);
				}

				// Placed after the finally block, so waiters are released before the gateway
				// callback runs, and an exception from it is not caught here.
				if (device != null && autoRegister)
				{
					connector.Gateway.onConnectDevice(device);
				}

			}

			/// <summary>
			/// Sends the host's current offset in seconds only for matching devices, e.g.
			/// DeviceClass null with firmware 850, or DeviceClass 5. DeviceClass 3 with firmware
			/// 850 is skipped. Any failure is logged and does not stop registration.
			/// </summary>
			internal virtual void syncLocalTimeOffset(BinBirth whois)
			{
				// if the device is a Elrarex2-ibk: device class 5, or no device
				// class and firmware version from 800 to 899
				if ((whois.DeviceClass == null && (whois.FirmwareVersion >= 800 && whois.FirmwareVersion <= 899)) || (whois.DeviceClass != null && whois.DeviceClass == 5))
				{
					try
					{

						logger.info(string.Format("RECOGNIZED ELRAREX2-IBK G2-{0} FROM DEVICE CLASS {1} ", whois.DeviceID, whois.DeviceClass) + string.Format("OR FW VERSION {0}", whois.FirmwareVersion), whois.DeviceID, whois.DeviceClass, whois.FirmwareVersion);
						int offset = DateUtility.getLocalTimeOffsetSeconds(DateTime.Now);

						// Skips the extra request when the device already reports the same offset.
						if (whois.LocalTimeOffset != null && whois.LocalTimeOffset == offset)
						{
							logger.debug(string.Format("DEVICE LOCAL-TIME-OFFSET ALREADY SYNCRONIZED {0}", offset), offset);
						}
						else
						{

							BinBirth localTimeOffset = new BinBirth();
							// Only the offset is carried by this second birth request, with no
							// sender time.
							localTimeOffset.SenderTime = null;
							localTimeOffset.LocalTimeOffset = offset;

							BinHeader getMsg = bridge.getGetBinHeader(localTimeOffset, 1);
							BinHeader putMsg = bridge.putBinRequest<BinBirth>(getMsg, typeof(BinBirth));

							if (putMsg != null && putMsg.ResponseSuccess)
							{
								logger.info(string.Format("SUCCESSFULLY SYNCRONIZED LOCAL-TIME-OFFSET {0}", offset), offset);
							}
							else
							{
								logger.debug(string.Format("ERROR SYNCRONIZING LOCAL-TIME-OFFSET {0}", offset), offset);
							}
						}
					} 
					catch (Exception e)
					{
						logger.exception(e);
						logger.error("EXCEPTION SYNCRONIZING LOCAL-TIME-OFFSET");
					}
				}

			}
			/// <summary>
			/// Loops because waitNotify can return before complete is set. With maxWaiting 5000, a
			/// wake at 3000 ms waits again, and at 5000 ms it returns with complete possibly still
			/// false.
			/// </summary>
			public virtual void waitComplete(int maxWaiting)
			{
				long startWait = DateTimeHelperClass.CurrentUnixTimeMillis();
				while (!complete)
				{
					MonitorUtility.waitNotify(this, maxWaiting);
					long diff = DateTimeHelperClass.CurrentUnixTimeMillis() - startWait;
					if (diff >= maxWaiting)
					{
						break;
					}
				}
			}
			/// <summary>
			/// Waits without a time limit (-1), for callers that passed no maxTime.
			/// </summary>
			internal virtual void waitComplete()
			{
				while (!complete)
				{
					MonitorUtility.waitNotify(this, -1);
				}
			}
		}
		public abstract string BridgeDescription { get; }

		/// <summary>
		/// Registered devices by key from genKey; putDevice and removeDevice lock on this map.
		/// </summary>
		private readonly HashMap<int?, Device> mapDevices = new HashMap<int?, Device>();
		private readonly IGatewayService<DeviceConnector, GatewayContext> gateway;
		/// <summary>
		/// Locked while pending is at MaxDevices; deviceConnection waits on it and accept receives
		/// it.
		/// </summary>
		private readonly LockMutex incomingMutex;
		/// <summary>
		/// Changed under lock(this) by incPending and decPending; the catch block in run resets it
		/// directly.
		/// </summary>
		private int pending;

		protected DeviceConnector(IGatewayService<DeviceConnector,
			GatewayContext> gateway)
		{
			this.incomingMutex = new LockMutex();
			this.pending = 0;
			this.gateway = gateway;
		}

		public virtual string Description
		{
			get
			{
				// Produces text like "Name(3/10) USING (bridge)" with " *LOCKED*" appended while
				// the mutex is locked.
				AStringBuilder b = new AStringBuilder();
				b.Append(this.GetType().Name);
				b.Append("(").Append( pending ).Append( "/" );
                b.Append( MaxDevices ).Append( ")" );
				b.Append(" USING (").Append(BridgeDescription).Append(")");
				if (this.incomingMutex.Lock)
				{
					b.Append(" *LOCKED*");
				}
				return b.ToString();
			}
		}

		public virtual Logger Logger
		{
			get
			{
				return gateway.Logger;
			}
		}

		/// <summary>
		/// A value of zero or less means no limit in incPending and decPending.
		/// </summary>
		protected internal virtual int MaxDevices
		{
			get
			{
				return Context.MaxDevices;
			}
		}

		public virtual IGatewayService<DeviceConnector, GatewayContext> Gateway
		{
			get
			{
				return gateway;
			}
		}

		public virtual GatewayContext Context
		{
			get
			{
				return this.gateway.Context;
			}
		}

		public bool Working
		{
			get
			{
				return true;
			}
		}

		public bool forcefullyKill()
		{
			return true;
		}

		private static int? genKey()
		{
			// The type object is the lock so that all instances share the counter safely.
			lock (typeof(DeviceConnector))
			{
				return KEY = KEY + 1;
			}
		}

		/// <summary>
		/// Reserves a slot and reports false only when pending already equals a positive max. With
		/// max 3, pending goes from 2 to 3 and the mutex is locked; a further call returns false.
		/// With max 0 it always increments and unlocks.
		/// </summary>
		private bool incPending()
		{
			lock (this)
			{
				Logger logger = this.Logger;
				int max = MaxDevices;
				if (max > 0 && pending == max)
				{
					return false;
				}
				pending++;
				if (max > 0 && pending >= max)
				{
					logger.error(string.Format("LOCKING INCREMENT INCOMING DEVICE DUE MAX DEVICES {0} EXCEED!", max), max);
					this.incomingMutex.@lock();
				}
				else
				{
					logger.debug(string.Format("INCREMENT INCOMING DEVICE, CURRENT PENDING {0} DEVICES OF {1} MAX DEVICES", pending, max), pending, max);
					this.incomingMutex.unlock();
				}
				return true;
			}
		}

		/// <summary>
		/// Returns false at zero so the counter never goes below it; with max 3, pending goes from
		/// 3 to 2 and the mutex is unlocked.
		/// </summary>
		private bool decPending()
		{
			lock (this)
			{
				if (pending == 0)
				{
					return false;
				}
				pending--;
				Logger logger = this.Logger;
				int max = MaxDevices;
				if (max > 0 && pending >= max)
				{
					logger.error(string.Format("LOCKING DECREMENT INCOMING DEVICE DUE MAX DEVICES {0} EXCEED!", max), max);
					this.incomingMutex.@lock();
				}
				else
				{
					logger.debug(string.Format("DECREMENT INCOMING DEVICE, CURRENT PENDING {0} DEVICES OF {1} MAX DEVICES", pending, max), pending, max);
					this.incomingMutex.unlock();
				}
				return true;
			}
		}

		/// <summary>
		/// Decrements pending only if the key was present, so removing the same key twice releases
		/// one slot.
		/// </summary>
		public virtual void removeDevice(int? key)
		{
			bool free = false;
			Logger logger = Logger;

			List<Device> tooMany = null;
			lock (mapDevices)
			{
				logger.info(string.Format("REMOVING DEVICE KEY {0} FROM MAP..", key), key);
				if (mapDevices.Remove(key))
				{
					decPending();
					free = true;
				}
				// The snapshot is taken inside the lock and logged after it, keeping logging out
				// of the map lock.
				if (mapDevices.Count > 20)
				{
					tooMany = new List<Device>(mapDevices.Count);
					tooMany.AddRange(mapDevices.Values);
				}
			}
			if (tooMany != null)
			{
				logTooManyDevices(tooMany);
			}
			if (free)
			{
				devicesChange();
			}
		}

		/// <summary>
		/// Tells the gateway whether new connections can be admitted, read from the mutex state.
		/// </summary>
		private void devicesChange()
		{
			Logger logger = Logger;
			bool free = incomingMutex.Unlock;
			string description = free ? "FREE" : "BUSY";
			logger.debug(string.Format("DEVICE CHANGE INCOMING MUTEX {0}!", description), description);
			gateway.onDevicesChange(free);
		}

		/// <summary>
		/// Does not touch pending: the slot taken by incPending before recognition stays counted
		/// for the registered device.
		/// </summary>
		public virtual Device putDevice(IDeviceBridge bridge, BinBirth birth)
		{
			Logger logger = Logger;
			Device device = null;
			lock (mapDevices)
			{
				int? key = genKey();
				device = new Device(key, bridge, birth, this);
				mapDevices[key] = device;
				logger.info(string.Format("DEVICE \"{0}\" INSERTED IN MAP WITH DEVICE KEY {1}..", device, key), device, key);
			}
			devicesChange();
			return device;
		}
		/// <summary>
		/// Joins the non-null devices' DeviceIDs with commas for one debug line.
		/// </summary>
		private void logTooManyDevices(IList<Device> list)
		{
			AStringBuilder b = new AStringBuilder();
			bool first = true;
			foreach (Device d in list)
			{
				if (d != null)
				{
					if (!first)
					{
						b.Append(",");
					}
					b.Append(d.DeviceID);
					first = false;
				}
			}
			Logger.debug(string.Format("TOO MANY DEVICES PENDING = ({0})", b), b.ToString());
		}

		/// <summary>
		/// Waits up to maxWaiting for the mutex, reserves a slot, then connects and recognizes.
		/// Returns null if the limit is reached, the bridge is not open, recognition does not
		/// finish in time, or an exception occurs.
		/// </summary>
		public virtual Device deviceConnection(DeviceConnection connection, int maxWaiting, int maxTime)
		{
			Logger logger = Logger;
			// Wait until IncomingDevice Monitor gets unlocked
			// Device is available for connection after the lock.
			incomingMutex.waitUnlock(maxWaiting);

			if (!incPending())
			{
				logger.error(string.Format("UNABLE TO CONNECT AT \"{0}\" DUE LIMIT EXCEEDED {1} MAX DEVICES", connection, MaxDevices), connection, MaxDevices);
				return null;
			}
			IDeviceBridge bridge = connect(connection);

			Device device = null;
			if (bridge != null && bridge.Open)
			{

				RecognizeDevice task = new RecognizeDevice(this, this, bridge, false);
				task.execute();

				try
				{

					// maxTime only chooses between a bounded and an unbounded wait; the bound
					// itself is maxWaiting.
					if (maxTime > 0)
					{
						task.waitComplete(maxWaiting);
					}
					else
					{
						task.waitComplete();
					}

					// On timeout the task keeps running in the background, and its result is not
					// returned here.
					if (!task.Complete)
					{
						logger.debug(string.Format("ABORTING CONNECTION AT \"{0}\" DUE EXCEEDED MAX WAITING ", bridge) + string.Format("OF {0} MILLISECONDS", maxWaiting), bridge, maxWaiting);
					}
					else
					{
						device = task.Device;
						if (device != null)
						{
							logger.info(string.Format("CONNECTION AT DEVICE \"{0}\" SUCCESSFULLY COMPLETED. DEVICE FREE FOR USAGE! :)", device), device);
						}
					}

				} 
				catch (Exception e)
				{
					logger.exception(e);
					device = null;
				}

			}
			else
			{
				// The connection failed, so the slot reserved above is released.
				decPending();
			}

			return device;
		}




		protected internal abstract IDeviceBridge accept(LockMutex incomingMutex);

		protected internal abstract bool close();

		protected internal abstract IDeviceBridge connect(DeviceConnection connection);

		public void run()
		{
			Logger logger = Logger;
			bool autoSleep = false;
			bool firstSleep = true;
			int errors = 0;
			while (!autoSleep)
			{

				try
				{

					if (firstSleep)
					{
						MonitorUtility.sleeping(INIT_DELAY);
					}
					firstSleep = false;

					// The implementation receives the incoming mutex along with the call.
					IDeviceBridge bridge = accept(incomingMutex);
					if (bridge == null || !bridge.Open)
					{
						errors++;
						logger.error("RECOGNIZED UNKNOW OR CLOSED COMMUNICATION BRIDGE.");

					}
					else
					{

						logger.debug(string.Format("INCOMING DEVICEBRIDGE \"{0}\"..", bridge), bridge);
						incPending();
						new RecognizeDevice(this, this, bridge, true).execute();

						// A successful handoff resets the consecutive-error count that triggers
						// the long sleep.
						errors = 0;
					}

				}
				catch (Exception x)
				{
					errors++;
					logger.exception(x);
					logger.error(string.Format("UNLOCKING INCOMING DEVICE DUE EXCEPTION \"{0}\" ", x.GetType()) + string.Format("WITH MESSAGE \"{0}\", CURRENT PENDING {1} DEVICES OF {2} MAX DEVICES", x.Message, pending, MaxDevices), x.GetType().Name, x.Message, pending, MaxDevices);
					// After an exception, the mutex is unlocked and the pending count is reset to
					// zero, then close() is called before the next accept.
					incomingMutex.unlock();
					pending = 0;
					close();

				}
				finally
				{
					// For example, three failed accepts in a row bring errors to 3, so each
					// further failing iteration sleeps 60 s until a successful accept resets the
					// count.
					if (errors > 2)
					{
						MonitorUtility.sleeping(CONSECUTIVE_ERRORS_DELAY);
					}
				}

			}

		}

	}

}
