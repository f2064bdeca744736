/*
 * Keeps one current device connection, over BLE or Ethernet, and runs a background loop that polls
 * that device on timed intervals. Start runs Run on a long-running task. Each pass of Run first
 * handles a recorded disconnection or a Bluetooth state change by notifying the connection status.
 * It then runs the sync, monitor, schedule and pressure-monitor requests whose bits are set in the
 * request mask and whose interval has passed, and sleeps until the next one is due. With no open
 * device the loop blocks on a semaphore, which connection starts, disconnection events and
 * Bluetooth state changes release. ScanBleDevices fills lastFoundDevices, which
 * StartBleCommunication later reads by guid, while event handlers and callers write fields that
 * the loop thread reads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TorneLor.utility;
using FidoUniversal.core;
using GalviNia.device;
using GalviNia.io;
using GalviNia.io.ble;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.service;
using GalviNia.utility;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.core.operation.async;
using System.Collections;
using System.Collections.Concurrent;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE;

namespace FidoUniversal.core.device
{
    public class DeviceManager
    {
        private CoreContext context = null;
        private Logger logger = null;

        /// <summary>
        /// Bluetooth state that Run last acted on; Run compares it with currentBLEState, which the
        /// StateChanged handler overwrites, to detect a change once per transition.
        /// </summary>
        private BluetoothState oldBLEState = BluetoothState.Unknown;
        private BluetoothState currentBLEState = BluetoothState.Unknown;
        /// <summary>
        /// Written by the disconnection handler and read then cleared by Run, so each reported
        /// disconnection is processed at most once.
        /// </summary>
        private string disconnectedDeviceID = null;
        /// <summary>
        /// False while StartBleCommunication is opening a device, so disconnect events raised
        /// during that attempt are only logged and never reset the new connection.
        /// </summary>
        private bool listenDisconnection = false;

        /// <summary>
        /// The device that Run polls and that the Get... methods read; ResetDevice closes it and
        /// sets it to null, and SyncRequest can replace it.
        /// </summary>
        public DeviceCommunication currentDevice = null;
        private AsyncRequestManager requestManager = null;
        /// <summary>
        /// Last operation started by StartAsyncOperation; starting another overwrites the reference
        /// without stopping the earlier one.
        /// </summary>
        public StoppableAsyncOperation currentAsyncOperation = null;

        public event EventHandler<ElrarexDeviceConnectedEventArgs> ElrarexDeviceConnected;

        private IAdapter adapter = null;

        /// <summary>
        /// Devices from the most recent BLE scan keyed by guid string; ScanBleDevices clears it
        /// first, so only devices from the latest scan can be opened from here.
        /// </summary>
        private HashMap<string, IDevice> lastFoundDevices = null;
        /// <summary>
        /// Guids that have opened successfully at least once; the flag is passed to the BLE open
        /// call, and a failed open of a known guid removes it again.
        /// </summary>
        ISet<string> knownDevices = null;

        public DeviceManager(CoreContext context)
        {
            this.context = context;
            logger = new Logger("DeviceManager");
            requestManager = new AsyncRequestManager(this);
            lastFoundDevices = new HashMap<string, IDevice>();
            knownDevices = new HashSet<string>();

            currentBLEState = BluetoothState.Unknown;

            try 
            {
                ServiceContext.BinNative = false;

                // Each state change is stored and the semaphore is released, so a loop blocked in
                // SyncLock wakes and reports the new state.
                CrossBluetoothLE.Current.StateChanged += (s, e) =>
                {
                    logger.debug("BLE STATE CHANGED {0} => {1}", e.OldState, e.NewState);
                    currentBLEState = e.NewState;
                    requestManager.SyncUnlock();
                };

                // Read after subscribing so the first pass of Run sees a state different from
                // Unknown and notifies it once.
                currentBLEState = CrossBluetoothLE.Current.State;

                adapter = CrossBluetoothLE.Current.Adapter;
                // A lost connection and a normal disconnect both go through onDeviceDisconnected;
                // the lost case also logs the error message.
                adapter.DeviceConnectionLost += Adapter_DeviceConnectionLost;
                adapter.DeviceDisconnected += Adapter_DeviceDisconnected;
            }
            catch(Exception ex)
            {
                // Initialization failures are only logged: the manager is still built, but adapter
                // can stay null and Bluetooth events are then never received.
                logger.exception(ex);
                logger.error("ERROR INITIALIZING DEVICE-MANAGER DUE EXCEPTION");
            }            
        }

        private void Adapter_DeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        { 
            onDeviceDisconnected(e, e.ErrorMessage);            
        }

        private void Adapter_DeviceDisconnected(object sender, DeviceEventArgs e)
        {
            onDeviceDisconnected(e);
        }

        /// <summary>
        /// A null device still records an empty id; Run then counts it only if the current device
        /// reports the same guid for that empty string.
        /// </summary>
        private void onDeviceDisconnected(DeviceEventArgs e, string errorMessage = "")
        {
            string deviceName = "";
            string deviceID = "";

            if (e.Device != null)
            {
                deviceName = e.Device.Name;
                deviceID = e.Device.Id.ToString();
            }

            logger.debug("DEVICE {0} (guid {1}) CONNECTION LOST CAUSE {2}", deviceName, deviceID, errorMessage);

            if (listenDisconnection == true)
            {
                // Run picks this id up on its next pass; the unlock wakes it if it is blocked
                // because no device is open.
                disconnectedDeviceID = deviceID;
                requestManager.SyncUnlock();
            }
            else logger.debug("DISCONNECTION LISTENING CURRENTLY DISABLED");            
        }

        /// <summary>
        /// Always false, so the Run loop never ends once started.
        /// </summary>
        public bool Exit
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A non-empty guid selects BLE; otherwise the device is reached through its URL over
        /// Ethernet.
        /// </summary>
        public Boolean StartDeviceCommunication(SimpleDevice device)
        {
            if (device.deviceGuid != null && device.deviceGuid.Length > 0)
                return StartBleCommunication(device);

            return StartEthernetCommunication(device.deviceUrl);
        }

        /// <summary>
        /// Only acts on a device whose guid matches the current one (a network device's guid is its
        /// name); a device without a guid returns false.
        /// </summary>
        public Boolean StopDeviceCommunication(SimpleDevice device)
        {
            Boolean success = false;

            if (device.deviceGuid != null && device.deviceGuid.Length > 0)
            {
                if(currentDevice != null && currentDevice.isSameGuid(device.deviceGuid))
                {
                    ResetDevice();
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Any current device is closed first, so a failed attempt leaves no current device. Unlike
        /// the BLE path, the request mask is left unchanged here.
        /// </summary>
        public Boolean StartEthernetCommunication(string url)
        {
            ResetDevice();

            GalviNia.io.ethernet.EthernetIO io = new GalviNia.io.ethernet.EthernetIO(new Logger("FidoDeviceCommunication"));

            // The second argument, 3000, is the connect timeout passed to EthernetIO.
            Boolean success = io.connect(url, 3000);

            if(success == true)
            {
                GalviNia.io.ethernet.EthernetBridge bridge = new GalviNia.io.ethernet.EthernetBridge(io);

                RecognizeDeviceCommunication recognizer = new RecognizeDeviceCommunication(context, io, bridge, true);

                success = recognizer.Execute();

                if(success == true)
                {
                    currentDevice = recognizer.CurrentDevice;
                    currentDevice.InitSimpleDevice();
                    // Wakes Run so polling of the new device starts without waiting for another
                    // event.
                    requestManager.SyncUnlock();
                }
                else
                {
                    bridge.close();
                }
            }
            
            return success;
        }

        public Boolean StartBleCommunication(SimpleDevice simpleDevice)
        {
            string guid = simpleDevice.deviceGuid;
            Boolean bridge = simpleDevice.bridgeEnabled;
            Logger logger = new Logger("FidoDeviceCommunication");

            ResetDevice();

            // Disconnect events are ignored until the new connection is set up; both success
            // branches set the flag back to true.
            listenDisconnection = false;
            // Reads the device object from the last scan; when none is available the guid is
            // opened by id further below.
            IDevice ibleDevice = lastFoundDevices[guid];
            Boolean success = true;

            if (success == true)
            {
                BluetoothIO io = null;

                // Bridge-enabled devices use the bridge IO class; both IO types share the
                // BluetoothIO base, so the rest of the method handles them the same way.
                if (bridge == true)
                {
                    io = new BluetoothMiwiBridgeIO(adapter, logger);
                }
                else
                {
                    io = new BluetoothIO(adapter, logger);
                }

                // Slow write mode is on unless the configuration sets Application.SlowBleWriteMode
                // to false.
                bool slowBleWriteMode = this.context.configuration.GetBooleanValue("Application.SlowBleWriteMode", true);
                io.SlowWriteMode = slowBleWriteMode;

                Boolean knownBle = false;

                if (ibleDevice != null)
                {
                    knownBle = knownDevices.Contains(guid);
                    // The known flag tells the IO whether this guid has opened successfully
                    // before.
                    success = io.open(ibleDevice, knownBle);
                }
                else
                {
                    // Opening by id returns the device object, which later supplies the id and
                    // RSSI for InitSimpleDevice; a null result counts as failure.
                    ibleDevice = io.open( new Guid(guid) );
                    success = (ibleDevice != null);
                }

                if (success == true)
                {
                    simpleDevice.connected = true;
                    // Recorded as known right after the open succeeds, before any recognition
                    // step.
                    knownDevices.Add(guid);

                    BluetoothBridge bridgeObj = new BluetoothBridge(io);

                    
                    // A bridge is not identified by a recognizer: it gets a
                    // BridgedDeviceCommunication directly, keeps the scanned SimpleDevice as its
                    // bridging device, and has REQUEST_SYNC turned on so Run starts syncing
                    // through it.
                    if (bridge == true)
                    {
                        currentDevice = new BridgedDeviceCommunication(context);
                        currentDevice.InitCommunication(io, bridgeObj);
                        currentDevice.bridgingDevice = simpleDevice;

                        listenDisconnection = true;
                        requestManager.ToggleRequestMask(IDeviceCommunicationMask.REQUEST_SYNC, true);
                        requestManager.SyncUnlock();                        
                    }
                    else
                    {
                        RecognizeDeviceCommunication recognizer = new RecognizeDeviceCommunication(context, io, bridgeObj, true);

                        success = recognizer.Execute();
                        if (success == true)
                        {
                            currentDevice = recognizer.CurrentDevice;
                            listenDisconnection = true;

                            // create device with available info
                            currentDevice.InitSimpleDevice(ibleDevice.Id.ToString(), ibleDevice.Rssi);

                            this.logger.info("DEVICE \"{0}\" RECOGNIZED", this.currentDevice.SimpleDevice);

                            // REQUEST_SYNC is turned off for a directly recognized device; its
                            // connection is announced at once through ElrarexDeviceConnected
                            // instead of through a later SyncRequest.
                            requestManager.ToggleRequestMask(IDeviceCommunicationMask.REQUEST_SYNC, false);
                            requestManager.SyncUnlock();

                             ElrarexDeviceConnectedEventArgs args = new ElrarexDeviceConnectedEventArgs() { SimpleDevice = this.currentDevice.SimpleDevice };
                             this.ElrarexDeviceConnected?.Invoke(this, args);
                        }
                        else
                        {
                            bridgeObj.close();
                        }
                    }                    
                }
                else
                {
                    // Forgetting a guid that failed to open makes the next attempt open it as new.
                    if (knownBle == true)
                        knownDevices.Remove(guid);
                }
            }

            return success;
        }

        /// <summary>
        /// Returns null if the URL cannot be connected, an empty list if no valid reply arrives
        /// within timeout milliseconds, and otherwise a list with exactly one device.
        /// </summary>
        public IList<SimpleDevice> ScanEthernetDevices(string url, int timeout)
        {
            IList<SimpleDevice> devices = null;

            GalviNia.io.ethernet.EthernetIO io = new GalviNia.io.ethernet.EthernetIO(new Logger("FidoDeviceCommunication"));

            Boolean success = io.connect(url, 3000);

            if (success == true)
            {
                success = false;
                devices = new List<SimpleDevice>();

                GalviNia.io.ethernet.EthernetBridge bridge = new GalviNia.io.ethernet.EthernetBridge(io);
                ServiceContext.BinNative = false;

                // Environment.TickCount is in milliseconds; in the default unchecked context the
                // int subtraction below still gives the right elapsed time when the counter wraps.
                int startTimestamp = Environment.TickCount;

                // Sends BinBirth requests until a valid reply arrives or the timeout passes;
                // exceptions are swallowed so a failed exchange is simply retried.
                while ((success == false) && ((Environment.TickCount - startTimestamp) < timeout) )
                {
                    try
                    {
                        BinBirth request = new BinBirth();
                        request.SyncDeviceTime = false;
                        BinHeader header = bridge.getBinHeader(request, IModifier.MODIFIER_GET, 1);

                        header = bridge.putBinRequest<BinBirth>(header, typeof(BinBirth));
                        if (header != null)
                        {
                            BinBirth response = header.getContent<BinBirth>();
                            // A reply counts only if device id, MAC address and firmware version
                            // are all positive.
                            if ((response != null) && (response.DeviceID > 0) && (response.MacAddress > 0) && (response.FirmwareVersion > 0))
                            {
                                success = true;
                                SimpleDevice device = new SimpleDevice();
                                device.deviceID = (int)response.DeviceID;
                                // The display name is built from the device id, for example
                                // DeviceID 42 gives "G2-42".
                                device.deviceName = string.Format("G2-{0}", device.deviceID);
                                device.deviceUrl = url;
                                devices.Add(device);
                            }
                        }
                    }
                    catch(Exception)
                    {
                    }
                }

                // The bridge is closed on both outcomes; the scan never keeps the connection open.
                bridge.close();
            }

            return devices;
        }

        /// <summary>
        /// Runs the IO's discovery call, maps each result to a SimpleDevice and keeps the raw
        /// device in lastFoundDevices for StartBleCommunication; the timeout argument is not used
        /// by this code.
        /// </summary>
        public IList<SimpleDevice> ScanBleDevices(int timeout)
        {
            logger.debug("START SCANNING FOR BLE DEVICES...");

            GalviNia.io.ble.BluetoothIO io = new GalviNia.io.ble.BluetoothIO(CrossBluetoothLE.Current.Adapter, logger);
            IList<IDevice> devices = io.discoveryDevices();

            logger.debug("DISCOVERED {0} DEVICES.", (devices != null) ? devices.Count : 0);

            List<SimpleDevice> toReturn = new List<SimpleDevice>();
            lastFoundDevices.Clear();

            foreach (IDevice device in devices)
            {
                SimpleDevice sd = new SimpleDevice();
                // Every BLE result gets deviceID 1; BLE devices are told apart by guid.
                sd.deviceID = 1;
                sd.deviceName = device.Name;
                string guid = device.Id.ToString();
                sd.deviceGuid = guid;
                sd.rssi = device.Rssi;
                sd.ParseName();
                logger.debug("DEVICE {0} (GUID {1}) DISCOVERED.", sd.deviceName, sd.deviceGuid);
                
                // The class mask comes from manufacturer data in the advertisement; without
                // records it keeps whatever ParseName set.
                if(device.AdvertisementRecords != null)
                {
                    DecodeAdvertismentData(device.AdvertisementRecords, sd);
                }

                // Both bridge classifications set bridgeEnabled, which makes StartBleCommunication
                // use the bridge IO; they differ only in the bridge and onlyBridge flags.
                if (IDeviceClassMask.isBluetoothMiWiBridge(sd.deviceClass, sd.deviceClassMask) == true)
                {
                    logger.info("FOUND G4O BLUETOOTH-MIWI BRIDGE!");
                    sd.bridge = true;
                    sd.onlyBridge = false;
                    sd.bridgeEnabled = true;
                }
                else if(IDeviceClassMask.isOnlyBluetoothMiWiBridge(sd.deviceClass, sd.deviceClassMask) == true)
                {
                    logger.info("FOUND G4O BLUETOOTH-MIWI BRIDGE ONLY!");
                    sd.bridge = false;
                    sd.onlyBridge = true;
                    sd.bridgeEnabled = true;
                }
                
                sd.typeText = IDeviceClassMask.getClassMaskText(sd.deviceClass, sd.deviceClassMask, true);

                lastFoundDevices[guid] = device;

                toReturn.Add(sd);
            }

            return toReturn;
        }

        /// <summary>
        /// Reads the first four bytes of each manufacturer-specific record as the class mask, using
        /// BitConverter's machine byte order. When several such records exist the last one wins,
        /// and a record shorter than four bytes throws, which is logged and leaves the mask
        /// unchanged.
        /// </summary>
        private void DecodeAdvertismentData(IList<AdvertisementRecord> records, SimpleDevice device)
        {

            foreach(AdvertisementRecord record in records)
            {
                logger.debug("ADVERTISMENT {0}", record);

                if(record.Type == AdvertisementRecordType.ManufacturerSpecificData)
                {
                    try
                    {
                        device.deviceClassMask = BitConverter.ToInt32(record.Data, 0);
                        logger.debug("FOUND MANIFACTURER DATA DECODED TO DEVICE-CLASS-MASK {0}", device.deviceClassMask);
                    }
                    catch (System.Exception ex)
                    {
                        logger.error("ERROR DURING DECODING ADVERTISMENT");
                        logger.exception(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Closes and clears the current device; every start path calls this first, so at most one
        /// device is open at a time.
        /// </summary>
        private void ResetDevice()
        {
            if (currentDevice != null)
                currentDevice.Close();

            currentDevice = null;
        }

        public void ToggleRequestMask(int mask, Boolean active)
        {
            requestManager.ToggleRequestMask(mask, active);
        }

        public void ForceRequestRefresh(int request)
        {
            requestManager.ForceRequestRefresh(request);
        }

        public SimpleDevice GetSimpleDeviceInfo()
        {
            if (currentDevice != null)
            {
                SimpleDevice device = currentDevice.SimpleDevice;

                // The bridging device kept on the communication object is copied onto the returned
                // SimpleDevice so callers see which bridge it goes through.
                if ((device != null) && (this.currentDevice.bridgingDevice != null))
                    device.bridgingDevice = this.currentDevice.bridgingDevice;

                return device;
            }

            return null;
        }

        public FidoDeviceConfiguration GetCurrentDeviceInfo()
        {
            if (currentDevice != null) return currentDevice.GetCurrentDevice();
            return null;
        }

        public DeviceMonitor GetLatestDeviceMonitor()
        {
            if (currentDevice != null) return currentDevice.getLatestMonitor();
            return null;
        }

        /// <summary>
        /// Builds O by reflection with the constructor (CoreContext, DeviceCommunication), so O
        /// must declare one or Activator throws. The current device is captured at this moment, and
        /// may be null.
        /// </summary>
        public O StartAsyncOperation<O>() where O : StoppableAsyncOperation
        {
            O operation = (O) Activator.CreateInstance(typeof(O), context, currentDevice);

            currentAsyncOperation = operation;

            // execute runs on the thread pool and the operation is returned at once; callers watch
            // or stop it through the returned object.
            Task.Run(() =>
            {
                operation.execute();
            });

            return operation;
        }

        public Boolean StopAsyncOperation<O>() where O : StoppableAsyncOperation
        {
            Boolean success = false;

            // Only an exact type match stops the operation; a subclass or base type of O does not.
            if ((currentAsyncOperation != null) && (currentAsyncOperation.GetType() == typeof(O)) )
            {
                currentAsyncOperation.Stop();
                success = true;
            }

            return success;
        }

        /// <summary>
        /// LongRunning asks the scheduler for a dedicated thread, because Run never returns.
        /// </summary>
        public void Start()
        {
            Task.Factory.StartNew(() =>
            {
                Run();
            }, TaskCreationOptions.LongRunning);
        }

        public void Run()
        {
            while(Exit == false)
            {
                try
                {
                    logger.debug("MAIN TASK RUN...");
                    Boolean hasDisconnected = false;
                    Boolean hasBLEStatusChanges = false;

                    // The id is copied and cleared before comparing, so a disconnection reported
                    // during this pass is kept for the next pass instead of being lost.
                    if (disconnectedDeviceID != null)
                    {
                        string disconnectedID = disconnectedDeviceID;
                        disconnectedDeviceID = null;

                        if ((currentDevice != null) && (currentDevice.isSameGuid(disconnectedID) == true))
                        {
                            hasDisconnected = true;
                        }
                    }

                    // A local copy lets the change check and the notification use the same value
                    // even if the event handler writes a new one in between.
                    BluetoothState currentBLEState = this.currentBLEState;

                    if (currentBLEState != oldBLEState)
                    {
                        oldBLEState = currentBLEState;
                        hasBLEStatusChanges = true;
                    }

                    if (hasDisconnected || hasBLEStatusChanges)
                    {
                        // The status is notified before ResetDevice, so NotifyConnectionStatus
                        // still gets the device that disconnected.
                        new NotifyConnectionStatus(context, currentDevice, currentBLEState).execute();

                        if (hasDisconnected)
                        {
                            logger.info("MAIN TASK: DETECTED DEVICE DISCONNECTED");
                            ResetDevice();
                        }
                    }

                    // Used when the loop wakes from SyncLock, giving a 3000 ms pause before the
                    // next pass.
                    long sleepingMillis = AsyncRequestManager.DEFAULT_SLEEPING_MILLIS;
                    if (currentDevice != null && currentDevice.Open == true)
                    {
                        // Each request is stamped before it runs, so one that throws still waits a
                        // full interval before it is retried.
                        if (requestManager.IsTimeToRequest(IDeviceCommunicationMask.REQUEST_SYNC) == true)
                        {
                            requestManager.UpdateLastRequest(IDeviceCommunicationMask.REQUEST_SYNC);

                            SyncRequest request;
                            // The sync exchange holds the device's message mutex so it cannot
                            // interleave with other code that locks the same object.
                            lock(currentDevice.MUTEX_MESSAGE)
                            {
                                request = new SyncRequest(context, currentDevice);
                                request.execute();
                            }

                            // A sync can report a newly connected device; it replaces
                            // currentDevice and subscribers get ElrarexDeviceConnected.
                            if (request.NewDeviceConnected == true)
                            {
                                this.currentDevice = request.CurrentDevice;

                                ElrarexDeviceConnectedEventArgs args = new ElrarexDeviceConnectedEventArgs() { SimpleDevice = this.currentDevice.SimpleDevice };
                                this.ElrarexDeviceConnected?.Invoke(this, args);
                            }                          
                        }

                        if (requestManager.IsTimeToRequest(IDeviceCommunicationMask.REQUEST_MONITOR) == true)
                        {
                            requestManager.UpdateLastRequest(IDeviceCommunicationMask.REQUEST_MONITOR);
                            new MonitorRequest(context, currentDevice).execute();
                        }

                        if (requestManager.IsTimeToRequest(IDeviceCommunicationMask.REQUEST_SCHEDULE) == true)
                        {
                            requestManager.UpdateLastRequest(IDeviceCommunicationMask.REQUEST_SCHEDULE);
                            new ScheduleRequest(context, currentDevice).execute();
                        }

                        if (requestManager.IsTimeToRequest(IDeviceCommunicationMask.REQUEST_PRESSURE_MONITOR) == true)
                        {
                            requestManager.UpdateLastRequest(IDeviceCommunicationMask.REQUEST_PRESSURE_MONITOR);
                            new MonitorPressureRequest(context, currentDevice).execute();
                        }

                        // Sleeps until the earliest enabled request is due, within the limits set
                        // in NextSleepingMillis.
                        sleepingMillis = requestManager.NextSleepingMillis();
                    }
                    else
                    {
                        // A closed or missing device is marked disconnected, then the loop blocks
                        // until a connection or a Bluetooth event releases the semaphore.
                        if (currentDevice != null && currentDevice.SimpleDevice != null)
                        {
                            currentDevice.SimpleDevice.connected = false;
                        }

                        requestManager.SyncLock();
                    }

                    // The sleep is inside the try, so after an exception the loop starts its next
                    // pass at once without pausing.
                    if (sleepingMillis > 0) TorneLor.utility.MonitorUtility.sleeping(sleepingMillis);
                }
                catch(Exception ex)
                {
                    logger.exception(ex);
                    logger.error("ERROR EXECUTING MAIN TASK DUE PREVIOUS EXCEPTION");
                }                
            }

        }

        private void startAsyncOperation<O>() where O : AsyncOperation, new()
        {
            new O().execute();
        }

        /// <summary>
        /// Tracks which periodic requests are enabled, when each last ran and how long to wait, and
        /// holds the semaphore that parks the main loop.
        /// </summary>
        private class AsyncRequestManager
        {
            public const long MIN_SLEEPING_MILLIS = 100;
            public const long MAX_SLEEPING_MILLIS = 15000;
            public const long DEFAULT_SLEEPING_MILLIS = 3000;

            private DeviceManager outerInstance = null;

            /// <summary>
            /// Bit set of IDeviceCommunicationMask request flags; a request runs only while its bit
            /// is set.
            /// </summary>
            private int requestMask = 0;
            private IMap<int, DateTime> mapLastRequest = null;
            private IMap<int, TimeSpan> mapTimespan = null;

            /// <summary>
            /// Starts at zero, so SyncLock blocks until a SyncUnlock. Releases made while nobody
            /// waits are counted, and each later lets one SyncLock return at once.
            /// </summary>
            private SemaphoreSlim semaphore = null;

            public AsyncRequestManager(DeviceManager outerInstance)
            {
                this.outerInstance = outerInstance;
                semaphore = new SemaphoreSlim(0);
                mapLastRequest = new HashMap<int, DateTime>();

                initTimespan();
            }

            private void initTimespan()
            {
                mapTimespan = new HashMap<int, TimeSpan>();

                // Intervals: sync 5 s, monitor 3 s, schedule 1 min, pressure monitor 5 s.
                mapTimespan[IDeviceCommunicationMask.REQUEST_SYNC] = new TimeSpan(0, 0, 5);
                mapTimespan[IDeviceCommunicationMask.REQUEST_MONITOR] = new TimeSpan(0, 0, 3);
                mapTimespan[IDeviceCommunicationMask.REQUEST_SCHEDULE] = new TimeSpan(0, 1, 0);
                mapTimespan[IDeviceCommunicationMask.REQUEST_PRESSURE_MONITOR] = new TimeSpan(0, 0, 5);
            }

            /// <summary>
            /// True only if the bit is set and the interval has passed since the last run. For
            /// example, a sync last run at 10:00:00 is due at 10:00:06, since 6 s is more than 5 s,
            /// but not at 10:00:04.
            /// </summary>
            public Boolean IsTimeToRequest(int request)
            {
                Boolean timeToRequest = BitMaskUtility.areBitsSet(request, this.requestMask);

                if (timeToRequest == true)
                {
                    DateTime lastRequest = mapLastRequest[request];
                    TimeSpan timeSpan = mapTimespan[request];
                    timeToRequest = ((DateTime.Now - lastRequest) > timeSpan);
                }

                return timeToRequest;
            }

            /// <summary>
            /// Finds the earliest due time among enabled requests and returns the wait in
            /// milliseconds, clamped to 100..15000. For example, a monitor due in 40 ms gives 100,
            /// and a schedule due in 50 s gives 15000. With no enabled request, or one already
            /// overdue, it returns the 3000 ms default.
            /// </summary>
            public long NextSleepingMillis()
            {
                DateTime scheduled = DateTime.MaxValue;

                foreach (int i in IDeviceCommunicationMask.REQUESTS)
                {
                  
                    if (TorneLor.utility.BitMaskUtility.areBitsSet(i, this.requestMask))
                    {
                        DateTime lastRequest = mapLastRequest[i];
                        TimeSpan timeSpan = mapTimespan[i];
                        DateTime requested = lastRequest.Add(timeSpan);

                        if (requested < scheduled)
                            scheduled = requested;
                    }
                }

                DateTime now = DateTime.Now;

                if( (scheduled != DateTime.MaxValue) && (scheduled > now) )
                {
                    long toSleep = (long)(scheduled - now).TotalMilliseconds;

                    if (toSleep < MIN_SLEEPING_MILLIS) toSleep = MIN_SLEEPING_MILLIS;
                    else if (toSleep > MAX_SLEEPING_MILLIS) toSleep = MAX_SLEEPING_MILLIS;

                    return toSleep;
                }

                return DEFAULT_SLEEPING_MILLIS;
            }

            public void ToggleRequestMask(int mask, Boolean active)
            {
                // Sets or clears the given bits in the mask, depending on active.
                requestMask = TorneLor.utility.BitMaskUtility.setBitSet(mask, requestMask, active);
            }

            public void UpdateLastRequest(int request)
            {
                mapLastRequest[request] = DateTime.Now;
            }

            public void ForceRequestRefresh(int request)
            {
                // MinValue makes the next IsTimeToRequest for this request true, so it runs on the
                // loop's next pass.
                mapLastRequest[request] = DateTime.MinValue;
            }

            public void SyncLock()
            {
                // Blocks the calling thread, the main loop, until a SyncUnlock is available.
                semaphore.Wait();
            }

            public void SyncUnlock()
            {
                semaphore.Release();
            }

        }

    }
}
