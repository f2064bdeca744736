// Stand-in for the Plugin.BLE package (the phone's Bluetooth LE radio; not served), with only the
// members this project calls. The radio is always on. A scan discovers the devices listed in the
// environment variable FIDO_BLE_DEVICES as "name=host:port" entries separated by ',' or ';', and
// ends once all of them are reported. Each device has a stable Id made from its name and one
// advertisement record of type ManufacturerSpecificData holding its device-class mask as 4
// little-endian bytes (0: a plain device, not a MiWi bridge). Connecting opens a TCP connection to
// host:port; the device then offers one service, "Unknown Service", with the console
// characteristics d973f2e7-... (notifies) and d973f2e8-... (written). Bytes written to a
// characteristic are sent to that address; bytes received from it are raised, in pieces of at
// most 20 bytes, as ValueUpdated on every characteristic whose updates are started.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
	public static class CrossBluetoothLE
	{
		private static readonly Lazy<IBluetoothLE> current = new Lazy<IBluetoothLE>(() => new StandInBluetoothLE());

		public static IBluetoothLE Current => current.Value;
	}

	internal sealed class StandInBluetoothLE : IBluetoothLE
	{
		public BluetoothState State => BluetoothState.On;

		/// <summary>
		/// StateChanged is never raised in this stub, while the real plugin raises it whenever the
		/// radio's state changes.
		/// </summary>
		public event EventHandler<BluetoothStateChangedArgs> StateChanged;

		public IAdapter Adapter { get; } = new StandInAdapter();
	}

	internal sealed class StandInAdapter : IAdapter
	{
		public const string DEVICES_VARIABLE = "FIDO_BLE_DEVICES";

		private readonly object sync = new object();
		private readonly Dictionary<Guid, StandInDevice> devices = new Dictionary<Guid, StandInDevice>();
		private CancellationTokenSource scanning;

		public event EventHandler<DeviceEventArgs> DeviceDiscovered;
		public event EventHandler<DeviceEventArgs> DeviceDisconnected;
		public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
		public event EventHandler ScanTimeoutElapsed;

		public Task StartScanningForDevicesAsync()
		{
			CancellationTokenSource cancel = new CancellationTokenSource();
			lock (sync)
			{
				scanning?.Cancel();
				scanning = cancel;
			}
			return Task.Run(() =>
			{
				foreach (StandInDevice device in listedDevices())
				{
					if (cancel.IsCancellationRequested)
					{
						return;
					}
					DeviceDiscovered?.Invoke(this, new DeviceEventArgs(device));
				}
				lock (sync)
				{
					if (scanning == cancel)
					{
						scanning = null;
					}
				}
				// Raised as soon as every listed device has been reported, with no waiting. The
				// real adapter raises it only when its ScanTimeout runs out.
				ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
			});
		}

		public Task StopScanningForDevicesAsync()
		{
			lock (sync)
			{
				scanning?.Cancel();
				scanning = null;
			}
			return Task.CompletedTask;
		}

		public Task ConnectToDeviceAsync(IDevice device)
		{
			StandInDevice known = device as StandInDevice;
			if (known == null)
			{
				throw new DeviceConnectionException(device == null ? Guid.Empty : device.Id, device?.Name, "NOT A DEVICE OF THIS ADAPTER");
			}
			return Task.Run(() => known.connect());
		}

		public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid)
		{
			StandInDevice found = null;
			foreach (StandInDevice device in listedDevices())
			{
				if (device.Id == deviceGuid)
				{
					found = device;
				}
			}
			if (found == null)
			{
				throw new DeviceConnectionException(deviceGuid, null, "DEVICE NOT FOUND");
			}
			await ConnectToDeviceAsync(found).ConfigureAwait(false);
			return found;
		}

		public Task DisconnectDeviceAsync(IDevice device)
		{
			StandInDevice known = device as StandInDevice;
			if (known != null && known.disconnect())
			{
				DeviceDisconnected?.Invoke(this, new DeviceEventArgs(known));
			}
			return Task.CompletedTask;
		}

		internal void onConnectionLost(StandInDevice device, string message)
		{
			DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs(device, message));
		}

		/// <summary>
		/// The devices the setting lists now; one object per name for the life of the process.
		/// </summary>
		private List<StandInDevice> listedDevices()
		{
			List<StandInDevice> result = new List<StandInDevice>();
			string setting = Environment.GetEnvironmentVariable(DEVICES_VARIABLE);
			if (string.IsNullOrWhiteSpace(setting))
			{
				return result;
			}
			foreach (string entry in setting.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int equal = entry.IndexOf('=');
				int colon = entry.LastIndexOf(':');
				if (equal <= 0 || colon <= equal + 1)
				{
					continue;
				}
				string name = entry.Substring(0, equal).Trim();
				string host = entry.Substring(equal + 1, colon - equal - 1).Trim();
				int port;
				if (!int.TryParse(entry.Substring(colon + 1).Trim(), out port) || port <= 0 || name.Length == 0)
				{
					continue;
				}
				Guid id = nameGuid(name);
				lock (sync)
				{
					StandInDevice device;
					if (!devices.TryGetValue(id, out device))
					{
						device = new StandInDevice(this, id, name);
						devices[id] = device;
					}
					device.setAddress(host, port);
					result.Add(device);
				}
			}
			return result;
		}

		private static Guid nameGuid(string name)
		{
			using (MD5 md5 = MD5.Create())
			{
				return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
			}
		}
	}

	internal sealed class StandInDevice : IDevice
	{
		public const int CONNECT_TIMEOUT = 5000;
		public const int NOTIFICATION_LENGTH = 20;
		public const int CLASS_MASK = 0;

		private readonly StandInAdapter adapter;
		private readonly object sync = new object();
		private readonly StandInService service;
		private readonly Queue<byte[]> undelivered = new Queue<byte[]>();
		private string host;
		private int port;
		private TcpClient client;
		private NetworkStream stream;

		internal StandInDevice(StandInAdapter adapter, Guid id, string name)
		{
			this.adapter = adapter;
			Id = id;
			Name = name;
			AdvertisementRecords = new List<AdvertisementRecord>
			{
				new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData, BitConverter.GetBytes(CLASS_MASK))
			};
			service = new StandInService(this);
		}

		public Guid Id { get; }

		public string Name { get; }

		/// <summary>
		/// The signal strength is fixed at -50 in this stub, while a real device reports the
		/// strength it last measured.
		/// </summary>
		public int Rssi => -50;

		public DeviceState State { get; private set; } = DeviceState.Disconnected;

		public IList<AdvertisementRecord> AdvertisementRecords { get; }

		public Task<IList<IService>> GetServicesAsync()
		{
			IList<IService> services = new List<IService>();
			if (State == DeviceState.Connected)
			{
				services.Add(service);
			}
			return Task.FromResult(services);
		}

		public override string ToString()
		{
			return Name + " (" + Id + ")";
		}

		internal void setAddress(string host, int port)
		{
			lock (sync)
			{
				this.host = host;
				this.port = port;
			}
		}

		internal void connect()
		{
			TcpClient tcp;
			lock (sync)
			{
				if (State == DeviceState.Connected)
				{
					return;
				}
				State = DeviceState.Connecting;
				tcp = new TcpClient();
			}
			try
			{
				if (!tcp.ConnectAsync(host, port).Wait(CONNECT_TIMEOUT))
				{
					throw new TimeoutException(string.Format("NO ANSWER FROM {0}:{1} WITHIN {2} MILLISECONDS", host, port, CONNECT_TIMEOUT));
				}
				tcp.NoDelay = true;
			}
			catch (Exception x)
			{
				tcp.Dispose();
				lock (sync)
				{
					State = DeviceState.Disconnected;
				}
				throw new DeviceConnectionException(Id, Name, (x is AggregateException && x.InnerException != null ? x.InnerException : x).Message);
			}
			lock (sync)
			{
				client = tcp;
				stream = tcp.GetStream();
				undelivered.Clear();
				State = DeviceState.Connected;
			}
			Task.Factory.StartNew(() => receive(tcp), TaskCreationOptions.LongRunning);
		}

		/// <summary>
		/// Closes the connection; false when it was not open.
		/// </summary>
		internal bool disconnect()
		{
			TcpClient tcp;
			lock (sync)
			{
				tcp = client;
				client = null;
				stream = null;
				State = DeviceState.Disconnected;
			}
			if (tcp == null)
			{
				return false;
			}
			tcp.Dispose();
			return true;
		}

		internal bool write(byte[] data)
		{
			lock (sync)
			{
				if (stream == null)
				{
					return false;
				}
				try
				{
					stream.Write(data, 0, data.Length);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Bytes that arrived while no characteristic had updates started were queued by receive,
		/// and they are handed over here once one starts. Over a real link, no notifications reach
		/// the phone before updates are started, so none are held back for later.
		/// </summary>
		internal void updatesStarted()
		{
			List<byte[]> pending = new List<byte[]>();
			lock (sync)
			{
				while (undelivered.Count > 0)
				{
					pending.Add(undelivered.Dequeue());
				}
			}
			foreach (byte[] value in pending)
			{
				service.notify(value);
			}
		}

		private void receive(TcpClient tcp)
		{
			byte[] buffer = new byte[1024];
			string reason = "CONNECTION CLOSED BY DEVICE";
			try
			{
				NetworkStream input = tcp.GetStream();
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					for (int offset = 0; offset < read; offset += NOTIFICATION_LENGTH)
					{
						byte[] value = new byte[Math.Min(NOTIFICATION_LENGTH, read - offset)];
						Array.Copy(buffer, offset, value, 0, value.Length);
						if (!service.notify(value))
						{
							lock (sync)
							{
								undelivered.Enqueue(value);
							}
						}
					}
				}
			}
			catch (Exception x)
			{
				reason = x.Message;
			}
			bool lost;
			lock (sync)
			{
				lost = client == tcp;
			}
			if (lost && disconnect())
			{
				adapter.onConnectionLost(this, reason);
			}
		}
	}

	internal sealed class StandInService : IService
	{
		public static readonly Guid SERVICE_ID = new Guid("d973f2e0-0000-1000-8000-00805f9b34fb");
		public static readonly Guid CONSOLE_RX_ID = new Guid("d973f2e7-0000-1000-8000-00805f9b34fb");
		public static readonly Guid CONSOLE_TX_ID = new Guid("d973f2e8-0000-1000-8000-00805f9b34fb");

		private readonly StandInCharacteristic[] characteristics;

		internal StandInService(StandInDevice device)
		{
			characteristics = new[] { new StandInCharacteristic(device, CONSOLE_RX_ID), new StandInCharacteristic(device, CONSOLE_TX_ID) };
		}

		public Guid Id => SERVICE_ID;

		public string Name => "Unknown Service";

		public Task<IList<ICharacteristic>> GetCharacteristicsAsync()
		{
			IList<ICharacteristic> result = new List<ICharacteristic>(characteristics);
			return Task.FromResult(result);
		}

		/// <summary>
		/// Hands the value to every characteristic whose updates are started; false when none is.
		/// </summary>
		internal bool notify(byte[] value)
		{
			bool delivered = false;
			foreach (StandInCharacteristic characteristic in characteristics)
			{
				delivered |= characteristic.notify(value);
			}
			return delivered;
		}
	}

	internal sealed class StandInCharacteristic : ICharacteristic
	{
		private readonly StandInDevice device;
		private volatile bool updating;

		internal StandInCharacteristic(StandInDevice device, Guid id)
		{
			this.device = device;
			Id = id;
		}

		public Guid Id { get; }

		public byte[] Value { get; private set; } = new byte[0];

		public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

		public Task StartUpdatesAsync()
		{
			updating = true;
			device.updatesStarted();
			return Task.CompletedTask;
		}

		public Task StopUpdatesAsync()
		{
			updating = false;
			return Task.CompletedTask;
		}

		public Task<bool> WriteAsync(byte[] data)
		{
			byte[] copy = (byte[])data.Clone();
			return Task.Run(() =>
			{
				bool written = device.write(copy);
				if (written)
				{
					Value = copy;
				}
				return written;
			});
		}

		internal bool notify(byte[] value)
		{
			if (!updating)
			{
				return false;
			}
			Value = value;
			ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
			return true;
		}
	}
}

namespace Plugin.BLE.Abstractions
{
	public enum BluetoothState
	{
		Unknown,
		Unavailable,
		Unauthorized,
		TurningOn,
		On,
		TurningOff,
		Off
	}

	public enum DeviceState
	{
		Disconnected,
		Connecting,
		Connected,
		Limited
	}

	public enum AdvertisementRecordType
	{
		ManufacturerSpecificData = 0xFF
	}

	public class AdvertisementRecord
	{
		public AdvertisementRecord(AdvertisementRecordType type, byte[] data)
		{
			Type = type;
			Data = data;
		}

		public AdvertisementRecordType Type { get; }

		public byte[] Data { get; }

		public override string ToString()
		{
			return string.Format("Adv rec [Type {0}; Data {1}]", Type, BitConverter.ToString(Data));
		}
	}
}

namespace Plugin.BLE.Abstractions.Contracts
{
	public interface IBluetoothLE
	{
		BluetoothState State { get; }
		event EventHandler<BluetoothStateChangedArgs> StateChanged;
		IAdapter Adapter { get; }
	}

	public interface IAdapter
	{
		event EventHandler<DeviceEventArgs> DeviceDiscovered;
		event EventHandler<DeviceEventArgs> DeviceDisconnected;
		event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
		event EventHandler ScanTimeoutElapsed;
		Task StartScanningForDevicesAsync();
		Task StopScanningForDevicesAsync();
		Task ConnectToDeviceAsync(IDevice device);
		Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid);
		Task DisconnectDeviceAsync(IDevice device);
	}

	public interface IDevice
	{
		Guid Id { get; }
		string Name { get; }
		int Rssi { get; }
		DeviceState State { get; }
		IList<AdvertisementRecord> AdvertisementRecords { get; }
		Task<IList<IService>> GetServicesAsync();
	}

	public interface IService
	{
		Guid Id { get; }
		string Name { get; }
		Task<IList<ICharacteristic>> GetCharacteristicsAsync();
	}

	public interface ICharacteristic
	{
		Guid Id { get; }
		byte[] Value { get; }
		event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
		Task StartUpdatesAsync();
		Task StopUpdatesAsync();
		Task<bool> WriteAsync(byte[] data);
	}
}

namespace Plugin.BLE.Abstractions.EventArgs
{
	public class BluetoothStateChangedArgs : System.EventArgs
	{
		public BluetoothStateChangedArgs(BluetoothState oldState, BluetoothState newState)
		{
			OldState = oldState;
			NewState = newState;
		}

		public BluetoothState OldState { get; }

		public BluetoothState NewState { get; }
	}

	public class DeviceEventArgs : System.EventArgs
	{
		public DeviceEventArgs(IDevice device)
		{
			Device = device;
		}

		public IDevice Device { get; }
	}

	public class DeviceErrorEventArgs : DeviceEventArgs
	{
		public DeviceErrorEventArgs(IDevice device, string errorMessage) : base(device)
		{
			ErrorMessage = errorMessage;
		}

		public string ErrorMessage { get; }
	}

	public class CharacteristicUpdatedEventArgs : System.EventArgs
	{
		public CharacteristicUpdatedEventArgs(ICharacteristic characteristic)
		{
			Characteristic = characteristic;
		}

		public ICharacteristic Characteristic { get; }
	}
}

namespace Plugin.BLE.Abstractions.Exceptions
{
	public class DeviceConnectionException : Exception
	{
		public DeviceConnectionException(Guid deviceId, string deviceName, string message) : base(message)
		{
			DeviceId = deviceId;
			DeviceName = deviceName;
		}

		public Guid DeviceId { get; }

		public string DeviceName { get; }
	}
}
