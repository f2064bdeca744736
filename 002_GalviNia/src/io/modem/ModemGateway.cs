/*
 * Drives a GSM modem to accept or place calls and to send SMS for TCP clients. AtRequest and
 * AtResponse describe one AT exchange. PatternCompare and IteratorCompare take text from the
 * GsmModem and check it through TextCompare, which adds every matched line to the response's
 * ListResponse. ModemIO adapts a GsmModem to ChannelIO, ModemBridge exposes it as a message
 * bridge, and ModemConnector accepts calls or dials out on it. SmsGateway accepts TCP clients and
 * runs one SmsGatewayInstance per client on a background task, each holding the shared LockMutex
 * while it sends a batch through the shared modem.
 */
namespace GalviNia.io.modem
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using TorneLor.id;
	using AStringBuilder = TorneLor.utility.AStringBuilder;
	using StringMatcher = TorneLor.matcher.StringMatcher;

	/// <summary>
	/// Matches a repeating block of lines: listText gives one pattern per line of the block, and
	/// blocks are taken until the first line of a block matches exitPattern.
	/// </summary>
	internal class IteratorCompare : TextCompare
	{
		private readonly string exitPattern;
		private readonly IList<string> listText;

		internal IteratorCompare(IList<string> listText, string exitPattern)
		{
			this.listText = listText;
			this.exitPattern = exitPattern;
		}

		public override string ToString()
		{
			AStringBuilder b = new AStringBuilder();
			b.Append("DO {").Append("\r\n\t");
			if (listText == null || listText.Count == 0)
			{
				b.Append("[]");
			}
			else
			{
				b.Append(listText);
			}
			b.Append("\r\nWHILE (").Append(exitPattern).Append(");");
			return b.ToString();
		}

		/// <summary>
		/// The outer loop restarts the pattern list on each pass. Only the first line of a pass is
		/// tested against exitPattern, with error logging off, and a match ends the call with true.
		/// For example, with patterns A and B, lines are taken in pairs. The call returns true at
		/// the first pair whose first line matches exitPattern. It returns false when a take gives
		/// null or a line fails its pattern.
		/// </summary>
		public override bool match(GsmModem channel, AtResponse response, GalviNia.logger.Logger logger, AStringBuilder buffer)
		{
			bool newline = response.Newline;
			int timeout = response.Timeout;
			bool exit = false;
			bool test = true;
			while (!exit && test)
			{
				IEnumerator<string> iterator = listText.GetEnumerator();
				bool first = true;
				while (iterator.MoveNext())
				{
					string pattern = iterator.Current;
					// A null result from take counts as failure and ends the whole call with
					// false, not just this pass.
					string text = channel.take(newline, pattern, timeout, false);
					test = text != null;
					if (test)
					{
						buffer.Append(text);
						if (newline)
						{
							buffer.AppendLine();
						}
						if (first)
						{
							first = false;
							// A line matched as the exit is still in buffer, and base.match has
							// added it to ListResponse.
							if (base.match(text, this.exitPattern, channel, response, logger, false))
							{
								test = true;
								exit = true;
								break;
							}
						}
						// Also reached when the exit check misses, so the first line of each pass
						// must satisfy its own pattern too.
						test = base.match(text, pattern, channel, response, logger, true);
						if (!test)
						{
							logger.error(string.Format("ITERATION TEXT \"{0}\" DOES NOT MATCH WITH PATTERN \"{1}\"", text, pattern), text, pattern);
							exit = true;
							break;
						}
					}
					else
					{
						logger.error(string.Format("UNABLE TO TAKE ITERATION TEXT AS PATTERN \"{0}\" FROM CHANNEL UNTIL \"{1}\"", pattern, this.exitPattern), pattern, this.exitPattern);
						test = false;
						exit = true;
						break;
					}
				}
			}
			return test;
		}
	}

	internal class PatternCompare : TextCompare
	{
		private readonly string pattern;

		internal PatternCompare(string pattern)
		{
			this.pattern = pattern;
		}

		public virtual string Pattern
		{
			get
			{
				return pattern;
			}
		}

		/// <summary>
		/// Takes one piece of text for the single pattern. When Newline is set, a line break
		/// follows it in buffer. Logs and returns false when nothing is taken or the text does not
		/// match.
		/// </summary>
		public override bool match(GsmModem channel, AtResponse response, GalviNia.logger.Logger logger, AStringBuilder buffer)
		{
			bool newline = response.Newline;
			string text = channel.take(newline, pattern, response.Timeout, false);
			bool test = text != null;
			if (test)
			{
				buffer.Append(text);
				if (newline)
				{
					buffer.AppendLine();
				}
				test = base.match(text, pattern, channel, response, logger, true);
				if (!test)
				{
					logger.error(string.Format("TEXT \"{0}\" DOES NOT MATCH WITH PATTERN \"{1}\"", text, pattern), text, pattern);
					test = false;
				}
			}
			else
			{
				logger.error(string.Format("UNABLE TO TAKE TEXT AS PATTERN \"{0}\" FROM CHANNEL", pattern), pattern);
				test = false;
			}
			return test;
		}

		public override string ToString()
		{
			return pattern;
		}
	}

	/// <summary>
	/// Base for the compare steps: subclasses take text from the modem in match(GsmModem, ...), and
	/// the protected overload checks that text and records each success.
	/// </summary>
	internal abstract class TextCompare
	{
		protected TextCompare()
		{
		}

		public abstract bool match(GsmModem channel, AtResponse response, GalviNia.logger.Logger logger, AStringBuilder buffer);

		/// <summary>
		/// A new StringMatcher is built for every call. Only a successful match adds text to
		/// response.ListResponse, so that list gathers every accepted line from all compare steps
		/// of one response. error only decides whether a mismatch is logged.
		/// </summary>
		protected internal virtual bool match(string text, string pattern, GsmModem channel, AtResponse response, GalviNia.logger.Logger logger, bool error)
		{
			StringMatcher matcher = new StringMatcher(pattern);
			bool test = matcher.match(text, true);
			if (!test)
			{
				if (error)
				{
					logger.error(string.Format("TEXT \"{0}\" DOES NOT MATCH WITH PATTERN \"{1}\"", text, matcher), text, matcher);
				}
				test = false;
			}
			else
			{
				response.ListResponse.Add(text);
			}
			return test;
		}
	}

	internal class OkResponse : AtResponse
	{
		/// <summary>
		/// Defaults to a 2000 ms timeout, newline framing and the single expected pattern "*OK*".
		/// </summary>
		internal OkResponse() : this(2000)
		{
		}

		internal OkResponse(int timeout) : base(timeout, true, "*OK*")
		{
		}
	}

	/// <summary>
	/// Carries the settings and results of one AT exchange. Timeout, Newline and ListExpected are
	/// fixed at construction, while Success, Time, Firstline, Retries and ListResponse are set as
	/// the exchange runs.
	/// </summary>
	internal class AtResponse
	{
		/// <summary>
		/// MaxTimeout starts at this value, separate from the per-response Timeout.
		/// </summary>
		private static readonly int DEFAULT_MAX_TIMEOUT = 45000;

		private IList<string> listResponse;
		private int maxTimeout;

		private int retries;

		public AtResponse(int timeout, bool newline, params string[] expected)
		{
			maxTimeout = DEFAULT_MAX_TIMEOUT;
			retries = 0;
			Timeout = timeout;
			if (expected == null || expected.Length == 0)
			{
				ListExpected = new List<string>();
			}
			else
			{
				// The params array itself becomes ListExpected, so this list has a fixed size: Add
				// or Remove on it throws NotSupportedException, unlike the List made when no
				// pattern is given.
				ListExpected = expected;
			}
			Newline = newline;
			listResponse = new List<string>();
		}

		public virtual int Timeout { get; }

		public virtual IList<string> ListExpected { get; }

		public virtual bool Newline { get; }

		public virtual bool Success { get; set; }

		public virtual int Time { get; set; }

		public virtual IList<string> ListResponse
		{
			set
			{
				listResponse = value;
			}
			get
			{
				return listResponse;
			}
		}

		public virtual string Firstline { get; set; }

		public virtual int Retries
		{
			set
			{
				retries = value;
			}
			get
			{
				return retries;
			}
		}

		public virtual void incRetries()
		{
			retries++;
		}

		public virtual bool WhileNotMatch { get; set; }

		public virtual int MaxTimeout
		{
			set
			{
				maxTimeout = value;
			}
			get
			{
				return maxTimeout;
			}
		}

		public virtual string Exit { get; set; }

		public override string ToString()
		{
			AStringBuilder b = new AStringBuilder();
			if (listResponse == null || listResponse.Count == 0)
			{
				b.Append("[]");
			}
			else
			{
				b.Append(listResponse);
			}
			return b.ToString();
		}

		/// <summary>
		/// An index outside ListResponse raises inside the try. The exception is logged and null is
		/// returned, so callers must check for null.
		/// </summary>
		internal string getResponse(int index)
		{
			string text = null;
			try
			{
				text = listResponse[index];
			}
			catch (Exception e)
			{
				GalviNia.logger.LoggingException.exception(e);
				text = null;
			}
			return text;
		}
	}

	/// <summary>
	/// Holds one AT command string and its timing. MaxRetry starts at DEFAULT_MAX_RETRY,
	/// RetryTimeout at DEFAULT_RETRY_TIMEOUT, and BeginTimeout and EndTimout at 0.
	/// </summary>
	internal class AtRequest
	{
		public const int DEFAULT_MAX_RETRY = 1;

		public const int DEFAULT_RETRY_TIMEOUT = 1000;

		private readonly string request;
		private int beginTimeout;
		private int endTimout;
		private int maxRetry;
		private bool newline;
		private int retryTimeout;

		public AtRequest(bool newline, string request, params object[] parameters)
		{
			maxRetry = DEFAULT_MAX_RETRY;
			retryTimeout = DEFAULT_RETRY_TIMEOUT;
			beginTimeout = 0;
			endTimout = 0;
			this.newline = newline;
			// The request is formatted only when there are parameters, Java-style "%d"/"%s" markers
			// included. This keeps literal braces in requests that have no parameters.
			if (parameters == null || parameters.Length == 0)
			{
				this.request = request;
			}
			else
			{
				this.request = TorneLor.utility.StringUtility.format(request, parameters);
			}
			// The CRLF is appended once, after formatting. Setting Newline later does not add it
			// to Request or remove it.
			if (newline)
			{
				this.request += "\r\n";
			}
		}

		public virtual string Request
		{
			get
			{
				return request;
			}
		}

		public virtual int MaxRetry
		{
			set
			{
				maxRetry = value;
			}
			get
			{
				return maxRetry;
			}
		}

		public virtual int BeginTimeout
		{
			set
			{
				beginTimeout = value;
			}
			get
			{
				return beginTimeout;
			}
		}

		public virtual int EndTimout
		{
			set
			{
				endTimout = value;
			}
			get
			{
				return endTimout;
			}
		}

		public virtual int RetryTimeout
		{
			set
			{
				retryTimeout = value;
			}
			get
			{
				return retryTimeout;
			}
		}

		public virtual int CharTimeout { get; set; }

		public virtual bool Newline
		{
			set
			{
				newline = value;
			}
			get
			{
				return newline;
			}
		}

		public override string ToString()
		{
			return request;
		}
	}

	public class ModemBridge : MessageBridge<ModemIO>
	{
		public const int CONNECT_TIMEOUT = 3000;

		public const int MESSAGE_TIMEOUT = 4000;

		public ModemBridge(ModemIO channel) : base(channel)
		{
			Timeout = MESSAGE_TIMEOUT;
		}

		/// <summary>
		/// Only the ModemIO constructor sets Timeout to MESSAGE_TIMEOUT. This one wraps the modem
		/// in a new ModemIO and passes it to the base without setting Timeout.
		/// </summary>
		public ModemBridge(GsmModem channel) : base(new ModemIO(channel))
		{
		}

		public int? StatisticsType
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// A null or empty phone returns false without touching the channel. Otherwise the result
		/// is that of ModemIO.connect, which opens the modem and dials.
		/// </summary>
		public override bool connect(GalviNia.message.common.DeviceConnection connection)
		{
			bool test = false;
			string phone = connection.Phone;
			if (phone != null && phone.Length > 0)
			{
				test = Communication.connect(phone);
			}
			return test;
		}

		public virtual bool open()
		{
			return Communication.open();
		}

		public virtual bool accept(int timeout)
		{
			return Communication.accept(timeout);
		}

		public override int? getStatisticsType()
		{
			return 2;
		}
	}

	public class ModemConnector : DeviceConnector
	{
		private const int RING_TIMEOUT = 2000;
		/// <summary>
		/// One bridge is created per connector and reused by accept, connect and close.
		/// </summary>
		private readonly ModemBridge modem;

		public ModemConnector(GalviNia.gateway.GatewayService<ModemConnector, GalviNia.gateway.GatewayContextCOM> gateway, string portname, GalviNia.io.com.ComPortParameter parameter) : base(gateway)
		{
			modem = new ModemBridge(new GsmModem(gateway.Logger, portname, parameter));
			modem.Logger = Logger;
		}

		public override string BridgeDescription
		{
			get
			{
				return modem.Description;
			}
		}

		/// <summary>
		/// Blocks until incomingMutex is unlocked, then loops until a call is accepted. Each pass
		/// closes and reopens the modem, then polls accept in RING_TIMEOUT slices of 2000 ms while
		/// the modem stays open. If the modem closes during polling, the outer loop reopens it. The
		/// method therefore returns only a non-null bridge, the same modem instance every time.
		/// </summary>
		protected internal override IDeviceBridge accept(TorneLor.utility.LockMutex incomingMutex)
		{
			GalviNia.logger.Logger logger = Logger;
			incomingMutex.waitUnlock();
			IDeviceBridge device = null;
			do
			{
				bool success = modem.close();
				success = modem.open();
				if (!success)
				{
					logger.throwException(string.Format("UNABLE TO CONNECT AT MODEM \"{0}\" USING \"{1}\" CHANNEL..", modem, modem.Communication), modem, modem.Communication);
				}
				logger.info("WAITING FOR INCOMING DEVICE CALL..");
				success = false;
				while (!success && modem.Open)
				{
					success = modem.accept(RING_TIMEOUT);
					if (success)
					{
						device = modem;
						logger.info("INCOMING CALL CONNECTION ENGAGED, WAITING FOR RECOGNIZING..");
					}
				}
			} while (device == null);
			return device;
		}

		protected internal override bool close()
		{
			bool test = false;
			// Closes only when the modem reports it is open. When it is not open, nothing is done
			// and false is returned.
			if (modem != null && modem.Open)
			{
				test = modem.close();
			}
			return test;
		}

		/// <summary>
		/// On a successful dial this gives back the connector's single ModemBridge, so every
		/// successful connect returns the same object.
		/// </summary>
		protected internal override IDeviceBridge connect(GalviNia.message.common.DeviceConnection connection)
		{
			IDeviceBridge device = null;
			if (modem.connect(connection))
			{
				device = modem;
			}
			return device;
		}
	}

	/// <summary>
	/// Every open, close, connect and accept call runs refreshStreams in finally, even after a
	/// failure or an early return, so the streams are refreshed after each modem state change.
	/// Exceptions are logged and reported as false.
	/// </summary>
	public class ModemIO : ChannelIO
	{
		private const int RING_COUNTDOWN = 3;
		private readonly GsmModem modem;

		public ModemIO(GsmModem modem) : base(modem.Logger)
		{
			this.modem = modem;
		}

		public ModemIO(GalviNia.logger.Logger logger, string portname, GalviNia.io.com.ComPortParameter parameter) : base(logger)
		{
			modem = new GsmModem(logger, portname, parameter);
		}

		public override bool Open
		{
			get
			{
				return modem.Open;
			}
		}

		public override int SoTimeout
		{
			set
			{
				modem.Timeout = value;
			}
			get
			{
				return modem.Timeout;
			}
		}

		public override Stream InputStream
		{
			get
			{
				return modem.InputStream;
			}
		}

		public override Stream OutputStream
		{
			get
			{
				return modem.OutputStream;
			}
		}

		public override string Description
		{
			get
			{
				return modem.Description;
			}
		}

		/// <summary>
		/// Nothing happens unless listen gives a ringing response. One line is then taken, and up
		/// to three more are taken while the last is null or not ringing, so there are at most four
		/// takeln calls. For example, RING from listen, then null, then RING answers the call. If
		/// no second ring is seen, an error is logged and false is returned.
		/// </summary>
		public virtual bool accept(int timeout)
		{
			GalviNia.logger.Logger logger = Logger;
			long beginTime = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis();
			bool test = false;
			try
			{
				string response = modem.listen(timeout);
				if (modem.isRinging(response))
				{
					logger.debug("RINGING 1/2, ATTEMTING RING..");
					response = modem.takeln(timeout);
					for (int i = 3; i > 0 && (response == null || !modem.isRinging(response)); response = modem.takeln(timeout), i--)
					{
					}
					if (response != null && modem.isRinging(response))
					{
						logger.debug("RINGING 2/2, ATTEMPTING ANSWER..");
						test = modem.answer();
						if (test)
						{
							logger.info("CALL SUCCESSFULLY ANSWERED ON %d MILLISECONDS!", TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis() - beginTime);
						}
					}
					else
					{
						logger.error("FAILURE DURING ANSWERING INCOMING CALL ON %d MILLISECONDS!", TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis() - beginTime);
					}
				}
			}
			catch (Exception e)
			{
				Logger.exception(e);
			}
			finally
			{
				refreshStreams();
			}
			return test;
		}

		public virtual bool connect(string phone)
		{
			bool test = false;
			try
			{
				if (!modem.open())
				{
					return false;
				}
				test = modem.dial(phone);
			}
			catch (Exception e)
			{
				Logger.exception(e);
			}
			finally
			{
				refreshStreams();
			}
			return test;
		}

		/// <summary>
		/// base.close runs before the modem is closed. Only the modem's result is returned.
		/// </summary>
		public override bool close()
		{
			base.close();
			bool test = false;
			try
			{
				test = modem.close();
			}
			catch (Exception e)
			{
				Logger.exception(e);
			}
			finally
			{
				refreshStreams();
			}
			return test;
		}

		public virtual bool open()
		{
			bool test = false;
			try
			{
				test = modem.open();
			}
			catch (Exception e)
			{
				Logger.exception(e);
			}
			finally
			{
				refreshStreams();
			}
			return test;
		}

		public override bool hasTimeoutException()
		{
			return modem.hasTimeoutException();
		}

		public virtual bool putData(string text)
		{
			return modem.putData(text);
		}
	}

	public class SignalQuality
	{
		private readonly int quality;

		public SignalQuality(string response)
		{
			// Drops the first five characters, trims the rest and splits it with the "[,]"
			// pattern. A response shorter than five characters throws from Substring. For example,
			// a five-character prefix followed by " 15,99" gives Quality 15 and BitErrorRate 99.
			response = response.Substring(5, response.Length - 5).Trim();
			string[] items = TorneLor.utility.StringHelperClass.Split(response, "[,]", true);
			quality = getValue(items, 0);
			BitErrorRate = getValue(items, 1);
		}

		public virtual bool Good
		{
			get
			{
				// Strictly above 10, so a Quality of -1 from a parse failure is never Good.
				return quality > 10;
			}
		}

		public virtual int BitErrorRate { get; }

		public virtual int Quality
		{
			get
			{
				return quality;
			}
		}

		/// <summary>
		/// A missing item or non-integer text gives -1 rather than an exception.
		/// </summary>
		private int getValue(string[] text, int index)
		{
			int value = -1;
			try
			{
				value = int.Parse(text[index]);
			}
			catch (Exception)
			{
				value = -1;
			}
			return value;
		}
	}

	public class Sms
	{
		private string pdu;
		private int position;
		private int status;

		public Sms(int status, int position, string pdu)
		{
			this.status = status;
			this.position = position;
			this.pdu = pdu;
		}

		public virtual int Status
		{
			set
			{
				status = value;
			}
			get
			{
				return status;
			}
		}

		public virtual string Pdu
		{
			set
			{
				pdu = value;
			}
			get
			{
				return pdu;
			}
		}

		public virtual int Position
		{
			set
			{
				position = value;
			}
			get
			{
				return position;
			}
		}

		/// <summary>
		/// Decoding the pdu is left to the given IMessageUtility.
		/// </summary>
		public virtual string getText(GalviNia.message.IMessageUtility messageUtility)
		{
			return messageUtility.jsms2text(pdu);
		}

		/// <summary>
		/// Position 3 and status 1 give "#3(1) " followed by the pdu.
		/// </summary>
		public override string ToString()
		{
			AStringBuilder b = new AStringBuilder();
			b.Append("#").Append(position);
			b.Append("(").Append(status).Append(") ");
			b.Append(pdu);
			return b.ToString();
		}
	}

	public class SmsGateway : IMonitorable
	{
		private readonly GsmModem modem;
		private readonly TorneLor.utility.LockMutex mutex;

		private readonly int port;

		public SmsGateway(int port, TorneLor.utility.LockMutex mutex, GsmModem modem)
		{
			this.port = port;
			this.mutex = mutex;
			this.modem = modem;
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

		public virtual void execute()
		{
		}

		/// <summary>
		/// test is never set to true, so the accept loop ends only when an exception escapes it,
		/// and finally then logs the exit. When accept returns null, the thread sleeps 10123 ms
		/// before listening again. Each client gets its own logger instance and SmsGatewayInstance,
		/// all sharing this gateway's mutex and modem. Task.Run starts the instance and is not
		/// awaited.
		/// </summary>
		public void run()
		{
			GalviNia.logger.Logger logger = new GalviNia.logger.Logger(262144, "SmsGateway" + modem.Portname);
			GalviNia.io.ethernet.EthernetIO ethernetChannel = new GalviNia.io.ethernet.EthernetIO(logger);
			try
			{
				bool test = false;
				while (!test)
				{
					Sockets.Plugin.TcpSocketClient client = (Sockets.Plugin.TcpSocketClient)ethernetChannel.accept(port, 1000, "SMS-GATEWAY");
					if (client == null)
					{
						TorneLor.utility.MonitorUtility.sleeping(10123);
					}
					else
					{
						logger.info(string.Format("ASSERVING REQUEST FROM {0}..", client), client);
						// The instance is created and its run() is started on a background task.
						SmsGatewayInstance instance = new SmsGatewayInstance(logger.newLoggerInstance(), client, mutex, modem);
						if (instance != null)
						{
							logger.debug("INSTANCE OF SMS-GATEWAY CORRECTLY CREATED.");
							System.Threading.Tasks.Task.Run(() => instance.run());
						}
					}
				}
			}
			catch (Exception e)
			{
				logger.exception(e);
				logger.error("ERRORS DURING SMS-GATEWAY DUE PREVIOUS ERRORS!");
			}
			finally
			{
				logger.error("EXITING SMS-GATEWAY DUE PREVIOUS ERRORS!");
			}
		}
	}

	public class SmsGatewayInstance : IMonitorable
	{
		public const int MAX_COUNTDOWN = 8;
		private readonly GalviNia.io.ethernet.EthernetBridge bridge;

		private readonly GalviNia.logger.Logger logger;
		private readonly GsmModem modem;
		private readonly TorneLor.utility.LockMutex mutex;

		public SmsGatewayInstance(GalviNia.logger.Logger logger, Sockets.Plugin.TcpSocketClient socket, TorneLor.utility.LockMutex mutex, GsmModem modem)
		{
			this.mutex = mutex;
			this.modem = modem;
			this.logger = logger;
			bridge = new GalviNia.io.ethernet.EthernetBridge(logger, socket);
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
		/// Serves TcpDeliverSms requests until the bridge closes or the countdown drops below zero.
		/// Only empty takes decrement it, and requests never restore it, so a client gets nine null
		/// takes in all: 8 down to 0 stay in the loop and -1 ends it. Requests are answered with
		/// 0x10 for an empty list, a lock timeout or a failed batch, and with 8 when every SMS was
		/// sent.
		/// </summary>
		public void run()
		{
			int countDown = MAX_COUNTDOWN;
			while (countDown >= 0 && bridge.Open)
			{
				GalviNia.message.tcp.TcpHeader request = bridge.takeTcpMessage<GalviNia.message.tcp.TcpDeliverSms>(typeof(GalviNia.message.tcp.TcpDeliverSms));
				if (request == null)
				{
					countDown--;
				}
				else if (!bridge.Open)
				{
					logger.error("FORCEFULLY CLOSING DUE CHANNEL ALREADY CLOSED!");
					break;
				}
				else
				{
					GalviNia.message.tcp.TcpDeliverSms @event = request.getContent<GalviNia.message.tcp.TcpDeliverSms>();
					IList<GalviNia.message.sms.SmsHeader> listSms = @event.ListSms;
					if (listSms == null || listSms.Count == 0)
					{
						logger.error("REPLYING FAILURE DUE LIST-SMS IS EMPTY!");
						bridge.replyTcpRequest(0x10, request);
					}
					else
					{
						if (!@event.MaxWaitTime.HasValue)
						{
							@event.MaxWaitTime = 0;
						}
						// MaxWaitTime is in seconds and a missing value becomes 0. For example, 5
						// sets a deadline 5000 ms ahead. The loop retries lock, waits for an
						// unlock with the remaining milliseconds, and sets maxWaitTime to 0 once
						// the deadline passes, which ends it. With 0 seconds the lock is tried
						// once.
						long maxWaitTime = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis() + @event.MaxWaitTime.Value * 1000L;
						while (maxWaitTime > 0 && mutex != null && !mutex.@lock())
						{
							long millis = maxWaitTime - TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis();
							if (millis <= 0)
							{
								maxWaitTime = 0;
							}
							else
							{
								mutex.waitUnlock((int)millis);
							}
						}
						// Lock is read to learn whether the loop above obtained the lock. With no
						// mutex, the batch is sent without locking.
						if (mutex != null && !mutex.Lock)
						{
							logger.error("REPLYING FAILURE DUE UNABLE TO ACQUIRE LOCK OF LOCK-MUTEX DUE TIMOUT FIRED!");
							bridge.replyTcpRequest(0x10, request);
						}
						else
						{
							try
							{
								logger.debug("LOCK MUTEX CORRECTLY ACQUIRED.");
								bool test = doSms(listSms);
								if (!test)
								{
									logger.error("ERRORS PROCESSING LIST OF MESSAGES DUE PREVIOUS ERRORS!");
								}
								int? answer = test ? 8 : 0x10;
								bridge.replyTcpRequest(answer, request);
							}
							catch (Exception e)
							{
								logger.exception(e);
								logger.error(string.Format("ERRORS DURING PROCESSING \"{0}\" SMS-GATEWAY-REQUEST", request), request);
							}
							finally
							{
								// Released in finally, so a failed or throwing batch still frees
								// the mutex shared with the other instances.
								if (mutex != null)
								{
									mutex.unlock();
								}
								logger.debug("LOCK-MUTEX CORRECTLY RELEASED.");
							}
						}
					}
				}
			}
			// When the loop ended by countdown with the channel still open, a 1000 ms pause comes
			// before the close.
			if (bridge.Open)
			{
				int timeout = 1000;
				logger.debug(string.Format("WAITING {0} MILLISECONDS DUE CHANNEL IS OPENED.", timeout));
				TorneLor.utility.MonitorUtility.sleeping(timeout);
			}
			bridge.close();
			logger.debug("BYE FROM SMS-GATEWAY-INSTANCE :)");
		}

		/// <summary>
		/// Sends the headers in order and stops at the first failure. Each header first gets the
		/// modem's Smsc. Operation ID 208 sends its SmsHumanText as multiple text messages, where a
		/// positive count means success. Any other header is sent as a PDU.
		/// </summary>
		private bool doSms(IList<GalviNia.message.sms.SmsHeader> list)
		{
			bool success = false;
			GalviNia.message.sms.SmsHeader sms = null;
			int progress = 0;
			try
			{
				IEnumerator<GalviNia.message.sms.SmsHeader> iterator = list.GetEnumerator();
				while (iterator.MoveNext())
				{
					sms = iterator.Current;
					if (sms == null)
					{
						list.Remove(sms);
						continue;
					}
					logger.info(string.Format("SENDING SMS-HEADER \"{0}\"..", sms), sms);
					sms.Smsc = modem.Smsc;
					if (sms.hasOperationID(208))
					{
						string text = sms.getContent<GalviNia.message.sms.SmsHumanText>().Text;
						string phone = sms.Phone;
						logger.debug("SENDING SMS AS MULTIPLE-SMS-AS-TEXT..");
						long now = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis();
						int answer = modem.sendMultipleSmsAsText(phone, text);
						now = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis() - now;
						if (answer > 0)
						{
							logger.info(string.Format("CORRECTLY SENT TEXT \"{0}\" AT \"{1}\" AS {2} MESSAGES IN {3} MILLISECONDS.", text, phone, answer, now), text, phone, answer, now);
						}
						else
						{
							logger.error(string.Format("UNABLE TO SENT TEXT \"{0}\" AT \"{1}\" IN {2} MILLISECONDS.", text, phone, now), text, phone, now);
							break;
						}
					}
					else
					{
						logger.info(string.Format("SENDING TEXT MESSAGE AT DEVICEID {0} USING PHONE \"{1}\"..", sms.DeviceID, sms.Phone), sms.DeviceID, sms.Phone);
						long now = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis();
						bool answer = modem.sendSmsHeaderAsPDU(sms);
						now = TorneLor.utility.DateTimeHelperClass.CurrentUnixTimeMillis() - now;
						if (answer)
						{
							logger.info(string.Format("CORRECTLY SENT SMS AT \"{0}\" DESTINATION", sms.Phone), sms.Phone);
						}
						else
						{
							logger.error(string.Format("ERRORS SENDING SMS AT \"{0}\" DESTINATION", sms.Phone), sms.Phone);
							break;
						}
					}
					progress++;
				}
			}
			catch (Exception e)
			{
				logger.exception(e);
				logger.error(string.Format("ERRORS DURING SENDING SMS \"{0}\" FROM SMS-GATEWAY-REQUEST", sms), sms);
				success = false;
			}
			// Success means every entry was sent. Otherwise the list is cut from the end down to
			// its first progress entries, the ones that were sent. For example, with five headers
			// and a failure on the third, progress is 2 and two headers remain.
			success = progress == list.Count;
			if (!success)
			{
				while (progress != list.Count)
				{
					list.RemoveAt(list.Count - 1);
				}
			}
			return success;
		}
	}

	/// <summary>
	/// Plain holder of the used and maximum counts for the read, write and received SMS memories.
	/// </summary>
	public class SmsMemory
	{
		public virtual int ReadMeamoryUsed { get; set; }

		public virtual int ReadMeamoryMax { get; set; }

		public virtual int WriteMeamoryUsed { get; set; }

		public virtual int WriteMeamoryMax { get; set; }

		public virtual int ReceivedMeamoryUsed { get; set; }

		public virtual int ReceivedMeamoryMax { get; set; }
	}
}
