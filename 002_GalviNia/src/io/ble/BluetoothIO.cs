/*
 * Runs a serial-style console over Bluetooth LE. discoveryDevices scans for candidates, an open
 * method connects one, and bind looks up its receive and transmit characteristics and exposes one
 * BluetoothStream as both InputStream and OutputStream. Notifications of the receive
 * characteristic append bytes to the stream's queue, where blocking reads pick them up. Writes are
 * buffered and sent to the transmit characteristic in chunks whose size follows SlowWriteMode.
 * bind sets the device, both characteristics and the stream together and close clears them
 * together; a lost connection of the bound device marks the stream closed. Asynchronous adapter
 * calls are waited on with fixed timeouts, and an overrun becomes a TimeoutException.
 */
using GalviNia.logger;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace GalviNia.io.ble {

	/// <summary>
	/// Bluetooth LE channel over a device's console characteristics: notifications of the receive
	/// characteristic fill the input, writes go to the transmit characteristic in chunks.
	/// </summary>
	public class BluetoothIO : ChannelIO {

		/// <summary>
		/// Console service and characteristics, chosen as the app's console page chooses them.
		/// </summary>
		public const string CONSOLE_SERVICE_PREFIX = "Unknown";
		/// <summary>
		/// Matched against the start of each characteristic id's string form: the receive one is
		/// subscribed for notifications and the transmit one is written.
		/// </summary>
		public const string CONSOLE_RX_PREFIX = "d973f2e7";
		public const string CONSOLE_TX_PREFIX = "d973f2e8";

		/// <summary>
		/// Chunk of one write: a plain ATT payload in slow mode, a long write otherwise.
		/// </summary>
		public const int MAX_MTU = 20;
		/// <summary>
		/// Used when SlowWriteMode is false. send chooses between this and MAX_MTU on each call, so
		/// a mode change affects the next flush.
		/// </summary>
		public const int MAX_LONG_WRITE = 512;

		/// <summary>
		/// Milliseconds allowed for each connect, service lookup, characteristic lookup,
		/// notification start and disconnect. DISCOVERY_TIMEOUT bounds the scan and its stop;
		/// WRITE_TIMEOUT bounds each chunk write and the notification stop in close.
		/// </summary>
		public const int CONNECT_TIMEOUT = 10000;
		public const int DISCOVERY_TIMEOUT = 10000;
		public const int WRITE_TIMEOUT = 3000;


		private readonly IAdapter adapter;

		/// <summary>
		/// bind sets this together with the characteristics and the stream, and close clears them
		/// together. Readers copy the field to a local before testing it, because another thread
		/// may clear it.
		/// </summary>
		private IDevice device;
		private ICharacteristic rxCharacteristic;
		private ICharacteristic txCharacteristic;
		private BluetoothStream stream;

		/// <summary>
		/// Read timeout in milliseconds, kept across connections: bind copies it into each new
		/// stream and SoTimeout forwards changes to the current one.
		/// </summary>
		private int timeout;


		public BluetoothIO(IAdapter adapter, Logger logger) : base(logger) {
			this.adapter = adapter;
			this.device = null;
			this.stream = null;
			this.timeout = 1000;
			SlowWriteMode = true;
		}


		/// <summary>
		/// True: each write carries at most MAX_MTU bytes and waits for its acknowledgement.
		/// </summary>
		public virtual bool SlowWriteMode { get; set; }


		public virtual IDevice Device {
			get {
				return device;
			}
		}


		public override string Description {
			get {
				IDevice current = device;
				if (current == null) {
					return "*DISCONNECTED*";
				}
				return string.Format("BLE={0} ({1})", current.Name, current.Id);
			}
		}


		public override bool Open {
			get {
				IDevice current = device;
				// A stream marked closed by a lost connection makes this false even while the
				// device object is still held.
				return current != null && stream != null && !stream.Closed && current.State == DeviceState.Connected;
			}
		}


		public override int SoTimeout {
			get {
				return timeout;
			}
			set {
				timeout = value;
				if (stream != null) {
					stream.ReadTimeout = value;
				}
			}
		}


		public override Stream InputStream {
			get {
				return stream;
			}
		}


		public override Stream OutputStream {
			get {
				return stream;
			}
		}


		public override bool hasTimeoutException() {
			return true;
		}


		/// <summary>
		/// Scans for at most DISCOVERY_TIMEOUT milliseconds and returns each device found once,
		/// keeping only devices whose manufacturer data holds a device-class mask.
		/// </summary>
		public virtual IList<IDevice> discoveryDevices() {
			List<IDevice> devices = new List<IDevice>();
			HashSet<Guid> found = new HashSet<Guid>();

			// May run on an adapter thread while the scan is in progress, hence the lock. The id
			// set drops repeated advertisements of the same device, so the first object seen is
			// kept.
			EventHandler<DeviceEventArgs> discovered = delegate(object sender, DeviceEventArgs args) {
				IDevice candidate = args.Device;
				if (candidate == null || !hasClassMask(candidate)) {
					return;
				}
				lock (devices) {
					if (found.Add(candidate.Id)) {
						devices.Add(candidate);
					}
				}
			};

			adapter.DeviceDiscovered += discovered;
			try {
				Task scan = adapter.StartScanningForDevicesAsync();
				// A scan still running after DISCOVERY_TIMEOUT is stopped, and whatever was
				// collected up to then is still returned.
				if (!scan.Wait(DISCOVERY_TIMEOUT)) {
					adapter.StopScanningForDevicesAsync().Wait(DISCOVERY_TIMEOUT);
				}
			} catch (Exception x) {
				// A failed scan is logged, not thrown: the caller gets the devices seen before the
				// failure, possibly none.
				Logger.exception(x);
				Logger.error("ERRORS DURING BLUETOOTH DISCOVERY");
			} finally {
				// Removed in finally so that a later scan does not add to this call's list.
				adapter.DeviceDiscovered -= discovered;
			}

			lock (devices) {
				// Returns a copy taken under the lock, so a late event cannot change the list the
				// caller holds.
				return new List<IDevice>(devices);
			}
		}


		/// <summary>
		/// A mask is read as the first four little-endian bytes of a ManufacturerSpecificData
		/// record.
		/// </summary>
		protected internal virtual bool hasClassMask(IDevice candidate) {
			// A device passes as soon as one manufacturer record has at least four bytes. Null
			// records or data are skipped, and a device without such a record is left out of
			// discovery.
			IList<AdvertisementRecord> records = candidate.AdvertisementRecords;
			if (records == null) {
				return false;
			}
			foreach (AdvertisementRecord record in records) {
				if (record != null && record.Type == AdvertisementRecordType.ManufacturerSpecificData && record.Data != null && record.Data.Length >= 4) {
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Connects a discovered device and binds its console characteristics; a known device (one
		/// opened before) is reconnected through its id.
		/// </summary>
		public virtual bool open(IDevice device, bool known) {
			// Any previous connection is released first, so at most one device is bound at a time.
			close();

			IDevice connected = null;
			try {
				if (known) {
					// A known device is reconnected by id, and the device object returned by the
					// adapter is the one bound; otherwise the given object is connected and bound.
					connected = wait(adapter.ConnectToKnownDeviceAsync(device.Id), CONNECT_TIMEOUT);
				} else {
					wait(adapter.ConnectToDeviceAsync(device), CONNECT_TIMEOUT);
					connected = device;
				}
			} catch (Exception x) {
				Logger.error(string.Format("CONNECT-EXCEPTION DURING BLUETOOTH CONNECTION TO \"{0}\" DUE \"{1}\"", device.Name, x.Message), device.Name, x.Message);
				Logger.exception(x);
				// A half-made connection is dropped before false is returned.
				disconnect(device);
				return false;
			}

			return bind(connected);
		}


		/// <summary>
		/// Connects the device with the given id without a scan; null on failure.
		/// </summary>
		public virtual IDevice open(Guid guid) {
			close();

			IDevice connected = null;
			try {
				connected = wait(adapter.ConnectToKnownDeviceAsync(guid), CONNECT_TIMEOUT);
			} catch (Exception x) {
				Logger.error(string.Format("CONNECT-EXCEPTION DURING BLUETOOTH CONNECTION TO \"{0}\" DUE \"{1}\"", guid, x.Message), guid, x.Message);
				Logger.exception(x);
				return null;
			}

			// Returns the bound device, or null when the console characteristics are missing or
			// binding fails.
			return bind(connected) ? connected : null;
		}


		public override bool close() {
			base.close();

			bool result = true;

			ICharacteristic rx = rxCharacteristic;
			IDevice current = device;
			BluetoothStream current_stream = stream;

			// The fields are cleared before the teardown below, so Open, Description and the
			// connection-lost handler already see a disconnected channel while the adapter calls
			// run.
			rxCharacteristic = null;
			txCharacteristic = null;
			device = null;
			stream = null;

			if (current_stream != null) {
				adapter.DeviceConnectionLost -= onDeviceConnectionLost;
				// Wakes any reader blocked in Read, which then drains the queue and returns 0.
				// Later writes throw IOException.
				current_stream.markClosed();
			}

			if (rx != null) {
				try {
					// Errors here are swallowed so that the device below is still disconnected.
					rx.ValueUpdated -= current_stream.onValueUpdated;
					rx.StopUpdatesAsync().Wait(WRITE_TIMEOUT);
				} catch (Exception) {
					// Ignore messages when closing threads and channels
				}
			}

			if (current != null) {
				// The result is that of the disconnect; with no device bound, close returns true.
				result = disconnect(current);
			}

			refreshStreams();

			return result;
		}


		/// <summary>
		/// Finds the console characteristics of a connected device and starts its notifications;
		/// without both of them the device is disconnected again.
		/// </summary>
		private bool bind(IDevice connected) {
			ICharacteristic rx = null;
			ICharacteristic tx = null;

			try {
				// Each lookup is bounded by CONNECT_TIMEOUT, and a timeout or adapter error goes
				// to the catch below.
				IList<IService> services = wait(connected.GetServicesAsync(), CONNECT_TIMEOUT);
				foreach (IService service in services) {
					// Only services whose name starts with the console prefix are searched. If
					// several characteristics match one prefix, the last one listed wins.
					if (service.Name == null || !service.Name.StartsWith(CONSOLE_SERVICE_PREFIX)) {
						continue;
					}
					IList<ICharacteristic> characteristics = wait(service.GetCharacteristicsAsync(), CONNECT_TIMEOUT);
					foreach (ICharacteristic characteristic in characteristics) {
						string id = characteristic.Id.ToString();
						if (id.StartsWith(CONSOLE_RX_PREFIX)) {
							rx = characteristic;
						}
						if (id.StartsWith(CONSOLE_TX_PREFIX)) {
							tx = characteristic;
						}
					}
				}

				if (rx == null || tx == null) {
					Logger.error(string.Format("DEVICE \"{0}\" HAS NO CONSOLE CHARACTERISTICS", connected.Name), connected.Name);
					disconnect(connected);
					return false;
				}

				// The handler is attached and the fields are set before notifications start, so
				// the first value that arrives already reaches the stream.
				BluetoothStream created = new BluetoothStream(this, tx);
				created.ReadTimeout = timeout;
				rx.ValueUpdated += created.onValueUpdated;

				device = connected;
				rxCharacteristic = rx;
				txCharacteristic = tx;
				stream = created;
				adapter.DeviceConnectionLost += onDeviceConnectionLost;

				wait(rx.StartUpdatesAsync(), CONNECT_TIMEOUT);

			} catch (Exception x) {
				Logger.error(string.Format("EXCEPTION DURING BINDING CONSOLE OF DEVICE \"{0}\" DUE \"{1}\"", connected.Name, x.Message), connected.Name, x.Message);
				Logger.exception(x);
				// close clears whatever fields were already set. The explicit disconnect covers a
				// failure before device was assigned, when close has no device to disconnect.
				close();
				disconnect(connected);
				return false;
			}

			refreshStreams();

			Logger.info(string.Format("BLUETOOTH DEVICE \"{0}\" CONNECTED", connected.Name), connected.Name);

			// Returns the live state rather than true, so a connection that dropped during binding
			// reports false.
			return Open;
		}


		private bool disconnect(IDevice target) {
			try {
				// True only when the disconnect completes within CONNECT_TIMEOUT; a timeout or
				// error gives false.
				return adapter.DisconnectDeviceAsync(target).Wait(CONNECT_TIMEOUT);
			} catch (Exception) {
				// Ignore messages when closing threads and channels
				return false;
			}
		}


		private void onDeviceConnectionLost(object sender, DeviceErrorEventArgs args) {
			IDevice current = device;
			BluetoothStream current_stream = stream;
			// Only a loss of the bound device counts, compared by id. Events for other devices,
			// and events after close when the fields are null, are ignored.
			if (current != null && current_stream != null && args.Device != null && args.Device.Id == current.Id) {
				Logger.error(string.Format("BLUETOOTH CONNECTION TO \"{0}\" LOST DUE \"{1}\"", current.Name, args.ErrorMessage), current.Name, args.ErrorMessage);
				// The device is not disconnected here. Until close is called, readers see the end
				// of the stream and writers get an IOException.
				current_stream.markClosed();
			}
		}


		private static void wait(Task task, int timeout) {
			bool completed;
			try {
				completed = task.Wait(timeout);
			} catch (AggregateException x) when (x.InnerException != null) {
				ExceptionDispatchInfo.Capture(x.InnerException).Throw();
				throw;
			}
			if (!completed) {
				throw new TimeoutException(string.Format("BLUETOOTH OPERATION NOT COMPLETED WITHIN {0} MILLISECONDS", timeout));
			}
		}


		private static T wait<T>(Task<T> task, int timeout) {
			wait((Task)task, timeout);
			return task.Result;
		}


		/// <summary>
		/// Input fed by notifications and output written to the transmit characteristic. A read
		/// that outlasts ReadTimeout throws TimeoutException; once closed and drained it ends.
		/// Single bytes wait for Flush or the next block write.
		/// </summary>
		private sealed class BluetoothStream : Stream {

			private readonly BluetoothIO channel;
			private readonly ICharacteristic tx;
			/// <summary>
			/// Bytes received but not yet read, in arrival order. Readers also wait on this object
			/// as a monitor, and notifications and markClosed pulse it.
			/// </summary>
			private readonly Queue<byte> received = new Queue<byte>();
			/// <summary>
			/// Bytes written but not yet sent. Its lock keeps concurrent writes from interleaving
			/// their chunks.
			/// </summary>
			private readonly List<byte> pending = new List<byte>();
			private volatile bool closed;
			private int readTimeout;

			internal BluetoothStream(BluetoothIO channel, ICharacteristic tx) {
				this.channel = channel;
				this.tx = tx;
				this.readTimeout = Timeout.Infinite;
			}

			internal bool Closed {
				get {
					return closed;
				}
			}

			public override bool CanRead => true;
			public override bool CanSeek => false;
			public override bool CanWrite => true;
			public override bool CanTimeout => true;
			public override long Length => throw new NotSupportedException();
			public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

			public override int ReadTimeout {
				get {
					return readTimeout;
				}
				set {
					// Zero or a negative value means no limit. For example, SoTimeout = 0 makes
					// Read wait until data arrives or the stream closes.
					readTimeout = value > 0 ? value : Timeout.Infinite;
				}
			}

			public override int WriteTimeout { get; set; } = WRITE_TIMEOUT;

			internal void onValueUpdated(object sender, CharacteristicUpdatedEventArgs args) {
				byte[] value = args.Characteristic.Value;
				// Empty notifications add nothing and wake nobody.
				if (value == null || value.Length == 0) {
					return;
				}
				lock (received) {
					foreach (byte data in value) {
						received.Enqueue(data);
					}
					Monitor.PulseAll(received);
				}
			}

			internal void markClosed() {
				lock (received) {
					closed = true;
					Monitor.PulseAll(received);
				}
			}

			public override int ReadByte() {
				byte[] one = new byte[1];
				return Read(one, 0, 1) == 0 ? -1 : one[0];
			}

			public override int Read(byte[] buffer, int offset, int count) {
				if (count == 0) {
					return 0;
				}
				lock (received) {
					int limit = readTimeout;
					long start = Environment.TickCount;
					// Loops because a wake-up can come with no data yet. The deadline counts from
					// entry: with a 1000 ms limit and a wake-up after 400 ms, the next wait is 600
					// ms. A closed stream with an empty queue leaves the loop and returns 0.
					while (received.Count == 0 && !closed) {
						int remaining = Timeout.Infinite;
						if (limit != Timeout.Infinite) {
							remaining = limit - (int)(Environment.TickCount - start);
							if (remaining <= 0) {
								throw new TimeoutException(string.Format("NO DATA RECEIVED WITHIN {0} MILLISECONDS", limit));
							}
						}
						Monitor.Wait(received, remaining);
					}
					int n = 0;
					// Returns as many queued bytes as fit, from 1 up to count, without waiting for
					// more.
					while (n < count && received.Count > 0) {
						buffer[offset + n] = received.Dequeue();
						n++;
					}
					return n;
				}
			}

			public override void WriteByte(byte value) {
				lock (pending) {
					// Not sent until Flush or the next Write, so a caller that uses only WriteByte
					// must flush.
					pending.Add(value);
				}
			}

			public override void Write(byte[] buffer, int offset, int count) {
				lock (pending) {
					for (int i = 0; i < count; i++) {
						pending.Add(buffer[offset + i]);
					}
					send();
				}
			}

			public override void Flush() {
				lock (pending) {
					send();
				}
			}

			private void send() {
				// Example: 45 pending bytes in slow mode go out as writes of 20, 20 and 5; in long
				// mode they go as one write of 45.
				int chunk = channel.SlowWriteMode ? MAX_MTU : MAX_LONG_WRITE;
				while (pending.Count > 0) {
					// Checked before each chunk, so a connection lost midway stops the remaining
					// chunks. pending is cleared so that unsent bytes do not go out on a later
					// call.
					if (closed) {
						pending.Clear();
						throw new IOException("BLUETOOTH CHANNEL CLOSED");
					}
					int length = Math.Min(chunk, pending.Count);
					byte[] data = pending.GetRange(0, length).ToArray();
					pending.RemoveRange(0, length);
					Task<bool> write = tx.WriteAsync(data);
					// A chunk counts as sent only if WriteAsync reports true within WriteTimeout.
					// Otherwise the rest is discarded and the caller gets IOException.
					if (!write.Wait(WriteTimeout) || !write.Result) {
						pending.Clear();
						throw new IOException(string.Format("BLUETOOTH WRITE OF {0} BYTES FAILED", length));
					}
				}
			}

			public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

			public override void SetLength(long value) => throw new NotSupportedException();

			protected override void Dispose(bool disposing) {
				// Disposing wakes blocked readers the same way a lost connection does; it does not
				// disconnect the device.
				markClosed();
				base.Dispose(disposing);
			}
		}
	}
}
