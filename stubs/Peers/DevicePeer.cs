// Stand-in for a field device (a cathodic-protection, operator or pressure unit) in GalviNia's binary
// protocol, which these machines lack: `device <port> <class> <device id> <mac> <firmware> [data file]`.
// It answers on 127.0.0.1:<port> (0: a free port), over TCP, and over BLE through the Plugin.BLE
// stand-in, whose FIDO_BLE_DEVICES entries point at it. Each link is a GalviNia MessageBridge: a BIRTH
// answers the identity given; a GET of the smart monitor answers the monitor lines of the data file;
// each SET is stored (its given fields over what is held) and each GET answers what is held, an empty
// message of the asked type until set; the server-connection EXECUTE connects to the first server of
// the modem configuration held, hands it the action the app put in the user data, and writes the
// text log lines of what happened; the disconnection
// EXECUTE closes the link. Not a simulator of the device's physics. Operations maps an operation id
// to its own answer, for the jobs that need more: the measure calendar, the track-measure pages of the
// data file's measures, the firmware blocks and burn, the pressure calibrations.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GalviNia.account;
using GalviNia.encode;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.txt;
using GalviNia.message.txt.device;
using GalviNia.service;
using GalviNia.utility;
using TorneLor.utility;
using BitMask = GalviNia.message.mask.BitMask;

namespace Peers
{
	public sealed class DevicePeer : IDisposable
	{
		internal static readonly Logger Logger = new Logger("DevicePeer");

		private readonly object sync = new object();
		private readonly Dictionary<Type, BinMessage> held = new Dictionary<Type, BinMessage>();
		private readonly List<string[]> data = new List<string[]>();
		private readonly List<DeviceLink> links = new List<DeviceLink>();
		private readonly List<BinMeasureCalendarEvent> calendar = new List<BinMeasureCalendarEvent>();
		private readonly SortedDictionary<int, BinFirmware> firmwarePages = new SortedDictionary<int, BinFirmware>();
		private int firmwareBlock;
		private readonly Dictionary<int, BinCalibration> calibrations = new Dictionary<int, BinCalibration>();
		private TcpListener listener;

		/// <summary>Answers by operation id (BinMessage.TRACK_MEASURE...), tried before the plain
		/// answers; a handler gives false when it sent no reply.</summary>
		public readonly Dictionary<int, Func<DeviceLink, BinHeader, bool>> Operations = new Dictionary<int, Func<DeviceLink, BinHeader, bool>>();

		public DevicePeer(int deviceClass, int deviceID, int macAddress, int firmwareVersion, string dataFile)
		{
			DeviceClass = deviceClass;
			DeviceID = deviceID;
			MacAddress = macAddress;
			FirmwareVersion = firmwareVersion;
			if (dataFile != null)
			{
				foreach (string line in File.ReadAllLines(dataFile))
				{
					string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length > 0 && !words[0].StartsWith("#"))
						data.Add(words);
				}
			}
			Operations[BinMessage.TRACK_MEASURE] = trackMeasure;
			Operations[111] = measureCalendar;
			Operations[105] = firmware;
			Operations[106] = calibration;
			holdPressureSamplers();
		}

		public static int Run(string[] options)
		{
			if (options.Length < 5)
			{
				Console.Error.WriteLine("usage: Peers device <port> <class> <device id> <mac> <firmware> [data file]");
				return 2;
			}
			int[] numbers = options.Take(5).Select(int.Parse).ToArray();
			DevicePeer peer = new DevicePeer(numbers[1], numbers[2], numbers[3], numbers[4], options.Length > 5 ? options[5] : null);
			peer.Start(numbers[0]);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		public int DeviceClass { get; set; }

		public int DeviceID { get; set; }

		public int MacAddress { get; set; }

		/// <summary>The version the next BIRTH reports.</summary>
		public int FirmwareVersion { get; set; }

		public int Port { get; private set; }

		/// <summary>Listens on 127.0.0.1 and serves each link on its own thread; gives the port.</summary>
		public int Start(int port)
		{
			// Binary messages go Base128-coded between STX and ETX, as the app sends them (the
			// policy defaults that the logger applies when first used say native).
			Logger.info("DEVICE {0} STARTING", DeviceID);
			ServiceContext.BinNative = false;
			listener = Program.Listen(port, client =>
			{
				DeviceLink link = new DeviceLink(this, client);
				lock (links)
					links.Add(link);
				serve(link);
			});
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Program.Log("device", string.Format("G2-{0} class {1} mac {2} firmware {3} listening on 127.0.0.1:{4}", DeviceID, DeviceClass, MacAddress, FirmwareVersion, Port));
			return Port;
		}

		public void Dispose()
		{
			listener?.Stop();
			lock (links)
			{
				foreach (DeviceLink link in links)
					link.Close();
			}
		}

		/// <summary>What the device holds of the message type, null until set.</summary>
		public M Held<M>() where M : BinMessage
		{
			lock (sync)
			{
				return held.TryGetValue(typeof(M), out BinMessage message) ? (M)message : null;
			}
		}

		/// <summary>The data file's lines whose first word is the key, without it.</summary>
		public IEnumerable<string[]> Data(string key)
		{
			return data.Where(words => words[0] == key).Select(words => words.Skip(1).ToArray());
		}


		private void serve(DeviceLink link)
		{
			Program.Log("device", link + " connected");
			while (link.Bridge.Open)
			{
				BinHeader request = link.Bridge.takeBinRequest<BinMessage>(null);
				if (request == null || request.Message == null)
					continue;
				Program.Log("device", string.Format("{0} takes {1} {2}", link, request.Message.GetType().Name, modifierName(request.Modifier)));
				bool answered = Operations.TryGetValue(request.OperationID ?? 0, out var operation) ? operation(link, request) : answer(link, request);
				if (!answered)
					Program.Log("device", link + " sent no answer");
			}
			lock (links)
				links.Remove(link);
			Program.Log("device", link + " closed");
		}

		private bool answer(DeviceLink link, BinHeader request)
		{
			BinMessage message = request.Message;
			if (message is BinBirth birth)
				return this.birth(link, request, birth);
			if (message is BinDeviceSmartMonitor && request.ModifierGet)
				return link.Reply(request, monitor());
			if (message is BinDeviceConnect connect && request.hasModifier(IModifier.MODIFIER_EXECUTE))
				return this.connect(link, request, connect);
			if (request.ModifierSet)
			{
				lock (sync)
				{
					held[message.GetType()] = (BinMessage)merge(held.TryGetValue(message.GetType(), out BinMessage before) ? before : null, message);
				}
				return link.Reply(request, message);
			}
			if (request.ModifierGet)
				return link.Reply(request, Held(message.GetType()) ?? (BinMessage)Activator.CreateInstance(message.GetType()));
			return link.Reply(request, message);
		}

		private BinMessage Held(Type type)
		{
			lock (sync)
			{
				return held.TryGetValue(type, out BinMessage message) ? message : null;
			}
		}

		/// <summary>Each field the SET gives replaces the held one; configuration records merge field by
		/// field, so a SET of the cycle values keeps the modem values held.</summary>
		private static object merge(object before, object given)
		{
			if (before == null || given == null || before.GetType() != given.GetType())
				return given ?? before;
			foreach (FieldInfo field in given.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				object value = field.GetValue(given);
				if (value == null)
					continue;
				bool record = field.FieldType.Namespace == typeof(DeviceConfiguration).Namespace;
				field.SetValue(before, record ? merge(field.GetValue(before), value) : value);
			}
			return before;
		}

		private bool birth(DeviceLink link, BinHeader request, BinBirth birth)
		{
			birth.DeviceID = DeviceID;
			birth.MacAddress = MacAddress;
			birth.FirmwareVersion = FirmwareVersion;
			birth.DeviceClass = DeviceClass;
			birth.BoardRevision = number("boardRevision") ?? birth.BoardRevision;
			birth.SenderTime = DateTime.Now;
			bool sent = link.Reply(request, birth);
			// From its birth on, both ends encode with the message utility of the device's account.
			DeviceAccount account = new DeviceAccount();
			account.populate(birth);
			link.Bridge.populateAccount(account);
			return sent;
		}

		/// <summary>The monitor lines of the data file: battery, dbm, rs, gprsSQ, gsmSQ,
		/// systemRestartCounter, and "sampler number unit value" (value in units, sent in thousandths).</summary>
		private BinDeviceSmartMonitor monitor()
		{
			SmartMonitor monitor = new SmartMonitor();
			monitor.Battery = number("battery");
			monitor.Dbm = number("dbm");
			monitor.Rs = number("rs");
			monitor.GprsSQ = number("gprsSQ");
			monitor.GsmSQ = number("gsmSQ");
			monitor.SystemRestartCounter = number("systemRestartCounter");
			SortedMap<int?, SamplerMeasureValue> values = new SortedMap<int?, SamplerMeasureValue>();
			foreach (string[] sampler in Data("sampler"))
			{
				int mask = BitMask.getIntBit(int.Parse(sampler[0]));
				values[mask] = new SamplerMeasureValue(int.Parse(sampler[1]), (int)Math.Round(double.Parse(sampler[2], System.Globalization.CultureInfo.InvariantCulture) * 1000));
			}
			if (values.Count > 0)
				monitor.ListMeasureValues = values;
			return pressureValues(new BinDeviceSmartMonitor { Monitor = monitor });
		}

		private int? number(string key)
		{
			string[] value = Data(key).FirstOrDefault();
			return value == null ? (int?)null : int.Parse(value[0]);
		}

		/// <summary>Destination 1 is the link itself, 2 the server; Execute 0 opens, 1 closes.</summary>
		private bool connect(DeviceLink link, BinHeader request, BinDeviceConnect connect)
		{
			bool sent = link.Reply(request, connect);
			if (connect.Destination == 1 && connect.Execute == 1)
				link.Close();
			else if (connect.Destination == 2 && connect.Execute == 0)
				contactServer(link);
			return sent;
		}

		/// <summary>Connects to the first server of the modem configuration held (host:port), hands it
		/// the action held in the user data, and writes on the link the text log lines of what happened.</summary>
		private void contactServer(DeviceLink link)
		{
			DeviceConfiguration configuration = Held<BinDeviceConfiguration>()?.Configuration;
			string server = configuration == null ? null : new[] { configuration.PrivateServer1, configuration.PublicServer1, configuration.PrivateServer2, configuration.PublicServer2, configuration.PrivateServer3, configuration.PublicServer3 }.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
			EthernetBridge modem = new EthernetBridge(DevicePeer.Logger);
			bool open = server != null && modem.Communication.connect(server.Trim(), EthernetBridge.CONNECT_TIMEOUT) && modem.Open;
			Program.Log("device", link + (open ? " reached the server " : " could not reach the server ") + (server ?? "(none held)"));
			if (open)
			{
				link.Text("MODEM-COMM SUCCESS OPEN GPRS TO " + server);
				List<string> taken = putAction(link, modem);
				link.Text("DEVICE-CONFIG " + (taken.Contains(nameof(TxtActivityDeviceConfiguration)) ? "SUCCESS CONFIGURATION SENT" : "FAILURE CONFIGURATION NOT SENT"));
				link.Text("SAMPLER-CONFIG " + (taken.Contains(nameof(TxtActivitySamplerConfiguration)) ? "SUCCESS CONFIGURATION SENT" : "FAILURE CONFIGURATION NOT SENT"));
				modem.close();
				link.Text("CONNECTION TERMINATED");
			}
			else
			{
				link.Text("MODEM-COMM FAILURE OPEN GPRS" + (server != null ? " TO " + server : ""));
			}
			link.Text("CLOSE GPRS: DEVICE READY");
		}

		/// <summary>Sends the server, one request each, the text messages of the action that the app put
		/// in the user data (gzip and Base64 of "#START-ACTION", one message a line, "#END-ACTION");
		/// gives the names of the messages the server took.</summary>
		private List<string> putAction(DeviceLink link, EthernetBridge modem)
		{
			List<string> taken = new List<string>();
			string data = Held<BinUserData>()?.Data;
			if (string.IsNullOrEmpty(data))
				return taken;
			string text;
			using (StreamReader reader = new StreamReader(new GZipStream(new MemoryStream(Convert.FromBase64String(data)), CompressionMode.Decompress)))
				text = reader.ReadToEnd();
			foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
			{
				DecodeContext<TxtHeader, TxtMessage> decoded = new DecodeContext<TxtHeader, TxtMessage>(line, Logger);
				EncodingFactory factory = new EncodingFactory();
				factory.getMessageEncoder(typeof(TxtHeader), null).execute(factory, decoded);
				TxtMessage message = decoded.Output?.Message;
				if (message == null)
					continue;
				TxtHeader response = modem.putTxtRequest<TxtMessage>(modem.newTxtRequest(message), null);
				bool success = response != null && response.ResponseSuccess;
				Program.Log("device", link + " puts " + message.GetType().Name + " to the server: " + (success ? "taken" : "refused"));
				if (success)
					taken.Add(message.GetType().Name);
			}
			return taken;
		}

		private static string modifierName(int? modifier)
		{
			foreach (FieldInfo field in typeof(IModifier).GetFields())
			{
				if (Equals(field.GetValue(null), modifier))
					return field.Name;
			}
			return "MODIFIER " + modifier;
		}

		/// <summary>The measure calendar: a SCHEDULE adds the event at the next index, a SET of an
		/// index adds its state bits (confirmation), a DELETE empties it, a GET answers the events
		/// confirmed or not as the request's state asks. An event's state follows the clock: scheduled,
		/// then on progress, then completed once its end has passed.</summary>
		private bool measureCalendar(DeviceLink link, BinHeader request)
		{
			BinMeasureCalendar message = (BinMeasureCalendar)request.Message;
			BinMeasureCalendarEvent given = message.Event;
			BinMeasureCalendar answer = new BinMeasureCalendar();
			lock (sync)
			{
				if (request.hasModifier(IModifier.MODIFIER_SCHEDULE) && given?.Key != null)
				{
					given.Index = calendar.Count == 0 ? 1 : calendar.Max(e => e.Index ?? 0) + 1;
					given.State = BinMeasureCalendarEvent.STATE_SCHEDULED;
					calendar.Add(given);
					answer.Event = given;
				}
				else if (request.ModifierSet && given?.Index != null)
				{
					BinMeasureCalendarEvent held = calendar.FirstOrDefault(e => e.Index == given.Index);
					if (held == null)
						return link.Fail(request);
					held.State |= given.State ?? 0;
					answer.Event = held;
				}
				else if (request.hasModifier(IModifier.MODIFIER_DELETE))
				{
					calendar.Clear();
				}
				else
				{
					bool confirmed = given != null && (given.State ?? 0) != 0 && given.Confirmed;
					foreach (BinMeasureCalendarEvent e in calendar)
						e.State = clockState(e);
					answer.ListEvents = calendar.Where(e => e.Confirmed == confirmed).ToList();
					answer.NextEventIndex = BinMeasureCalendar.END_CALENDAR;
				}
			}
			return link.Reply(request, answer);
		}

		private static int clockState(BinMeasureCalendarEvent e)
		{
			int state = (e.State ?? 0) & ~(BinMeasureCalendarEvent.STATE_ON_PROGESS | BinMeasureCalendarEvent.STATE_COMPLETED);
			DateTime now = DateTime.Now;
			if (now >= e.Key.EndDateTime)
				return state | BinMeasureCalendarEvent.STATE_COMPLETED;
			return now >= e.Key.BeginDateTime ? state | BinMeasureCalendarEvent.STATE_ON_PROGESS : state;
		}

		/// <summary>The events of the measure calendar held.</summary>
		public IList<BinMeasureCalendarEvent> Calendar()
		{
			lock (sync)
			{
				return calendar.ToList();
			}
		}

		/// <summary>A GET of a track measure: confirms, streams one present page of the asked key over
		/// the asked dates, carrying the data file's "measure" lines of the key's samplers (one sample a
		/// second, one every 50 ms on intensive pages, from the page's begin), and closes the stream.
		/// The app's acknowledgement of the close (a success) needs no answer.</summary>
		private bool trackMeasure(DeviceLink link, BinHeader request)
		{
			if (!request.ModifierGet || request.ResponseSuccess)
				return true;
			BinTrackMeasure asked = (BinTrackMeasure)request.Message;
			BinMeasureKey key = asked.Key;
			bool sent = link.Reply(request, new BinTrackMeasure { Key = key, BeginDateTime = asked.BeginDateTime, EndDateTime = asked.EndDateTime });
			Dictionary<int, double[]> samples = Data("measure").Where(m => (key.SamplerMask & BitMask.getIntBit(int.Parse(m[0]))) != 0)
				.ToDictionary(m => BitMask.getIntBit(int.Parse(m[0])), m => m.Skip(1).Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray());
			int mask = samples.Keys.Aggregate(0, (all, m) => all | m);
			Page page = new Page { DateTime = asked.BeginDateTime, PageNumber = 1, PageVersion = 1, Counter = 1 };
			page.TrackHeader = key.PageType == 2 ? new TrackHeaderIntensive { SamplerMask = mask, SamplePerSecond = 20 } : (TrackHeader)new TrackHeaderCommon { SamplerMask = mask };
			page.ListMeasureHeaders = new SortedMap<int?, MeasureHeader>();
			foreach (int m in samples.Keys)
				page.ListMeasureHeaders[m] = new MeasureHeader { Input = 254, FullScale = 0, Offset = 0, Limit = 0 };
			page.ListMeasures = new List<PageMeasure>();
			for (int i = 0; i < samples.Values.Select(v => v.Length).DefaultIfEmpty(0).Max(); i++)
			{
				PageMeasure measure = new PageMeasure { ListReports = new SortedMap<int?, MeasureReport>() };
				foreach (var sampler in samples.Where(s => i < s.Value.Length))
					measure.ListReports[sampler.Key] = new MeasureReport { Value = (int)Math.Round(sampler.Value[i] * 1000) };
				page.ListMeasures.Add(measure);
			}
			page.PageSize = page.ListMeasures.Count;
			BinMeasureKey pageKey = new BinMeasureKey { PageType = key.PageType, MeasureType = key.MeasureType, SamplerMask = key.SamplerMask, BeginDateTime = key.BeginDateTime ?? asked.BeginDateTime, EndDateTime = key.EndDateTime ?? asked.EndDateTime };
			BinTrackMeasure present = new BinTrackMeasure { Key = pageKey, BeginDateTime = asked.BeginDateTime, EndDateTime = asked.EndDateTime, PageNumber = 1, PageStatus = 1, SequenceProgressive = 1, SequenceSize = 1, Page = page };
			sent = sent && link.Send(request, IMessageType.MESSAGE_STREAMING, present);
			return sent && link.Send(request, IMessageType.MESSAGE_CLOSING, new BinTrackMeasure { Key = pageKey, BeginDateTime = asked.BeginDateTime, EndDateTime = asked.EndDateTime });
		}

		/// <summary>The data file's "pressure &lt;sampler&gt; &lt;input id&gt; &lt;scada address&gt; &lt;operator code&gt;
		/// &lt;value in units&gt;" lines are the sampler configuration the device holds from its start.</summary>
		private void holdPressureSamplers()
		{
			BinSamplerConfiguration samplers = new BinSamplerConfiguration();
			foreach (string[] p in Data("pressure"))
			{
				SamplerConfigurationPressure pressure = new SamplerConfigurationPressure { CommunicationSamplerID = int.Parse(p[2]), AnalogOperatorCode = p[3] };
				samplers.pushSampler(BitMask.getIntBit(int.Parse(p[0])), new SamplerConfiguration { SamplerInputID = int.Parse(p[1]), Flags = 1, SamplerConfigurationPressure = pressure });
			}
			if (samplers.ListSamplerConfigurations != null && samplers.ListSamplerConfigurations.Count > 0)
				held[typeof(BinSamplerConfiguration)] = samplers;
		}

		/// <summary>Adds the pressure lines' values (in thousandths) by sampler mask, with the masks the
		/// encoder does not work out for these fields (samplers; corrected and raw value).</summary>
		private BinDeviceSmartMonitor pressureValues(BinDeviceSmartMonitor message)
		{
			HashMap<int, AnalogSamplerMonitor> values = new HashMap<int, AnalogSamplerMonitor>();
			foreach (string[] p in Data("pressure"))
			{
				int value = (int)Math.Round(double.Parse(p[4], System.Globalization.CultureInfo.InvariantCulture) * 1000);
				values[BitMask.getIntBit(int.Parse(p[0]))] = new AnalogSamplerMonitor { FlagsBitmask = 1, SamplerValueMask = 3, SamplerValue = new AnalogSamplerValue { CorrectedValue = value, ElrarexValue = value } };
			}
			if (values.Count > 0)
			{
				message.AnalogSamplers = values;
				message.AnalogSamplerMask = values.Keys.Aggregate(0, (all, mask) => all | mask);
			}
			return message;
		}

		/// <summary>A calibration GET answers the calibration held for its input (a SET stores one an
		/// input), an empty one of that input until set.</summary>
		private bool calibration(DeviceLink link, BinHeader request)
		{
			BinCalibration message = (BinCalibration)request.Message;
			lock (sync)
			{
				if (request.ModifierSet)
					calibrations[message.Input ?? 0] = message;
				return link.Reply(request, calibrations.TryGetValue(message.Input ?? 0, out BinCalibration held) ? held : new BinCalibration { Input = message.Input });
			}
		}

		/// <summary>Firmware: each streamed page is kept, the confirmation GET answers the pages taken
		/// since the last one, the burn EXECUTE succeeds when every page of the image is held and
		/// makes its version the one the next BIRTH reports.</summary>
		private bool firmware(DeviceLink link, BinHeader request)
		{
			BinFirmware message = (BinFirmware)request.Message;
			lock (sync)
			{
				if (request.ModifierSet)
				{
					firmwarePages[message.PageNumber ?? 0] = message;
					firmwareBlock++;
					return true;
				}
				if (request.ModifierGet)
				{
					BinFirmware ack = new BinFirmware { FirmwareVersion = message.FirmwareVersion, PageCount = message.PageCount, SequenceSize = message.SequenceSize, SuccessCount = firmwareBlock, FailureCount = 0 };
					firmwareBlock = 0;
					return link.Reply(request, ack);
				}
				if (!request.hasModifier(IModifier.MODIFIER_EXECUTE) || firmwarePages.Count != message.PageCount || firmwarePages.Values.Any(p => p.FirmwareVersion != message.FirmwareVersion))
					return link.Fail(request);
				firmwarePages.Clear();
				FirmwareVersion = message.FirmwareVersion.Value;
			}
			Program.Log("device", string.Format("G2-{0} burns firmware {1}", DeviceID, FirmwareVersion));
			return link.Reply(request, message);
		}
	}

	/// <summary>One link to the device: a GalviNia bridge over the accepted socket.</summary>
	public sealed class DeviceLink
	{
		private readonly string name;

		internal DeviceLink(DevicePeer device, TcpClient client)
		{
			Device = device;
			name = "link " + client.Client.RemoteEndPoint;
			Bridge = new DeviceBridge(new SocketIO(client, DevicePeer.Logger));
		}

		public DevicePeer Device { get; }

		public DeviceBridge Bridge { get; }

		/// <summary>Answers the request with the message (the request's own when null), as a success.</summary>
		public bool Reply(BinHeader request, BinMessage message)
		{
			request.Message = message ?? request.Message;
			bool sent = Bridge.replyBinRequest(IMessageType.MESSAGE_SUCCESS, request);
			Program.Log("device", string.Format("{0} answers {1}{2}", this, request.Message.GetType().Name, sent ? "" : " (not sent)"));
			return sent;
		}

		/// <summary>Answers the request as a failure.</summary>
		public bool Fail(BinHeader request)
		{
			bool sent = Bridge.replyBinRequest(IMessageType.MESSAGE_FAILURE, request);
			Program.Log("device", string.Format("{0} answers {1} failure", this, request.Message.GetType().Name));
			return sent;
		}

		/// <summary>Sends a message of the request's stream (streaming or closing) under its id.</summary>
		public bool Send(BinHeader request, int type, BinMessage message)
		{
			BinHeader header = Bridge.newBinRequest(type, message);
			header.RequestID = request.RequestID;
			header.Modifier = request.Modifier;
			bool sent = Bridge.putBinMessage(header);
			Program.Log("device", string.Format("{0} streams {1} {2}{3}", this, message.GetType().Name, type, sent ? "" : " (not sent)"));
			return sent;
		}

		/// <summary>Writes one line of the device's text log.</summary>
		public bool Text(string line)
		{
			Program.Log("device", this + " writes \"" + line + "\"");
			return Bridge.Communication.putln(false, line);
		}

		public void Close()
		{
			Bridge.close();
		}

		public override string ToString()
		{
			return name;
		}
	}

	public sealed class DeviceBridge : MessageBridge<SocketIO>
	{
		public DeviceBridge(SocketIO channel) : base(channel)
		{
		}

		public override int? getStatisticsType()
		{
			return IStatisticsType.STATISTICS_ETH;
		}
	}

	/// <summary>A GalviNia channel over an accepted socket; a read that outlasts SoTimeout throws
	/// TimeoutException, as the channel's takes expect.</summary>
	public sealed class SocketIO : ChannelIO
	{
		private readonly Socket socket;
		private readonly SocketStream stream;
		private bool closed;

		public SocketIO(TcpClient client, Logger logger) : base(logger)
		{
			socket = client.Client;
			socket.NoDelay = true;
			stream = new SocketStream(this);
			refreshStreams();
		}

		public override string Description => closed ? "*DISCONNECTED*" : "CLIENT=" + socket.RemoteEndPoint;

		public override bool Open => !closed;

		public override int SoTimeout { get; set; }

		public override Stream InputStream => closed ? null : stream;

		public override Stream OutputStream => closed ? null : stream;

		public override bool hasTimeoutException()
		{
			return true;
		}

		public override bool close()
		{
			base.close();
			closed = true;
			socket.Close();
			refreshStreams();
			return true;
		}

		private sealed class SocketStream : Stream
		{
			private readonly SocketIO io;

			public SocketStream(SocketIO io)
			{
				this.io = io;
			}

			public override bool CanRead => true;
			public override bool CanSeek => false;
			public override bool CanWrite => true;
			public override long Length => throw new NotSupportedException();
			public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

			public override int Read(byte[] buffer, int offset, int count)
			{
				if (io.SoTimeout > 0 && !io.socket.Poll(io.SoTimeout * 1000, SelectMode.SelectRead))
					throw new TimeoutException("NO DATA RECEIVED WITHIN " + io.SoTimeout + " MILLISECONDS");
				int read = io.socket.Receive(buffer, offset, count, SocketFlags.None);
				if (read == 0)
					io.close();
				return read;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				io.socket.Send(buffer, offset, count, SocketFlags.None);
			}

			public override void Flush()
			{
			}

			public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

			public override void SetLength(long value) => throw new NotSupportedException();
		}
	}
}
