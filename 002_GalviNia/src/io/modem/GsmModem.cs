/*
 * Drives a GSM modem over a wrapped com-port channel using AT commands. It covers opening with
 * baud-rate probing and setup, switching between command and data mode, PIN handling, GPRS socket
 * setup and transfer, SMS in text and PDU form, and dialling or answering calls. Most operations
 * build an AtRequest and an AtResponse and pass them to putRequest, which times and logs
 * doRequest. doRequest sends the command, skips an echoed line and checks incoming lines against a
 * cached list of TextCompare matchers built from the response's expected patterns. Most members
 * lock on the instance, and since Monitor locks are reentrant, locked members calling each other
 * do not block. The echo, verbose, data-mode and GPRS flags change only after the modem confirms
 * the command, and lastAtTime drives a periodic check in put that closes the channel when the
 * modem turns out to be in command mode.
 */
namespace GalviNia.io.modem {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using TorneLor.matcher;
	using TorneLor.utility;
	using GalviNia.io.com;
	using GalviNia.logger;
	using GalviNia.message;
	using GalviNia.message.common;
	using GalviNia.message.sms;
	using GalviNia.service;
	using GalviNia.utility;

	/// <summary>
	/// Implements the channel interface by forwarding most channel calls to the wrapped channel,
	/// and the device interface with the modem-specific AT operations.
	/// </summary>
	public class GsmModem : IComPortIO, IDeviceCommunication {
		/// <summary>
		/// Marker token in expected-response lists: a pair of these brackets a group of patterns
		/// that getListTextCompare turns into one IteratorCompare, with the token after the closing
		/// marker as that compare's terminator.
		/// </summary>
		private const string IT = "<IT>";

		/// <summary>
		/// Cache of compiled matcher lists keyed by the expected patterns joined with newlines,
		/// shared by all instances and guarded by a lock on the type.
		/// </summary>
		private static readonly IDictionary<string, IList<TextCompare>> mapTextCompares = new Dictionary<string, IList<TextCompare>>();

		/// <summary>
		/// Character 26, sent after SMS bodies and GPRS payloads to end the text the modem collects
		/// after its prompt.
		/// </summary>
		public static readonly string CTRL_Z = ((char) 26).ToString();//"\u001a";

		/// <summary>
		/// Rates tried in this order when the configured rate gets no answer; the configured rate
		/// itself is skipped in that loop.
		/// </summary>
		public static readonly int[] BAUD_RATES = new int[] {2400, 4800, 9600, 19200, 38400, 57600, 115200};

		public const int LIST_SMS_UNREAD = 0;

		public const int LIST_SMS_READ = 1;

		public const int LIST_SMS_ALL = 4;

		public const string MEMORY_SIM_CARD = "SM";

		public const string MEMORY_MODEM = "ME";

		public const string MEMORY_ALL = "MT";

		public const string MEMORY_BROADCAST = "BM";

		public const string MEMORY_STATUS_REPORT = "SR";

		public const string MEMORY_TERMINAL_ADAPTOR = "TA";

		/// <summary>
		/// Character limit for one text-mode SMS; smsAsText rejects longer text and
		/// sendMultipleSmsAsText splits into parts of at most this size.
		/// </summary>
		public const int MAX_MESSAGE_LENGTH = 160;

		public const int LISTEN_SLEEPING = 500;

		/// <summary>
		/// Delay in milliseconds after each of the three '+' characters of the escape sequence.
		/// </summary>
		public const int PLUSPLUSPLUS_CHAR_TIMEOUT = 500;

		/// <summary>
		/// Pause in milliseconds before and after the escape sequence and around the hangup
		/// commands.
		/// </summary>
		public const int PLUSPLUSPLUS_TIMEOUT = 1000;

		public const int MAX_UNEXPECTED_RING = 3;

		public const int PING_TIMEOUT = 1000;

		public const int COMMAND_TIMEOUT = 2000;

		public const int SHORT_TIMEOUT = 2000;

		public const int MEDIUM_TIMEOUT = 5000;

		public const int LONG_TIMEOUT = 45000;

		/// <summary>
		/// Values returned by PinCodeState for a ready SIM, a SIM waiting for its PIN and one
		/// waiting for its PUK.
		/// </summary>
		public static int? PIN_READY = 0;

		public static int? PIN_SIM = 1;

		public static int? PUK_SIM = 2;

		/// <summary>
		/// Codes passed to AT+CMEE; open uses the verbose one.
		/// </summary>
		public static int? ERROR_MESSAGE_QUITE = 0;

		public static int? ERROR_MESSAGE_VERBOSE = 2;

		public const int CALL_RESPONSE_TYPE = 0;

		public const int ANSWER_RING_CYCLES = 0;

		public const int CARRIER_WAITING_TIME = 60;

		/// <summary>
		/// Channel that carries all I/O; the forwarding members below delegate to it.
		/// </summary>
		private readonly IComPortIO modem;

		/// <summary>
		/// Set only by answer and cleared by open, close and take; while true, take treats a NO
		/// CARRIER line as the end of the call and closes the channel.
		/// </summary>
		private bool connect = false;

		private string countryPhonePrefix;

		/// <summary>
		/// True after a confirmed dial, answer or ATO; putData uses it to decide whether to send
		/// ATO first.
		/// </summary>
		private bool dataMode;

		private bool echo;

		private bool gprsInitialized;

		/// <summary>
		/// Unix milliseconds of the last confirmed data-mode activity, set by dial, answer and the
		/// periodic check in put. It starts at zero, so the first put before any dial or answer
		/// always runs the check.
		/// </summary>
		private long lastAtTime;

		private IMessageUtility messageUtility;

		private bool registeredServer;

		private bool verbose;

		private bool smsTextMode = false;

		/// <summary>
		/// Age in milliseconds of lastAtTime beyond which put verifies that the modem is still in
		/// data mode before sending.
		/// </summary>
		private const int AT_TIMEOUT = 30000;

		/// <summary>
		/// Stores the port name as the parameter's host name; when ComEthernet is set, the channel
		/// is an Ethernet com channel built from the same parameters.
		/// </summary>
		public GsmModem(Logger logger, string portname, ComPortParameter parameter) {
			this.connect = false;
			parameter.Hostname = portname;
			if (parameter.ComEthernet) {
				this.modem = new ethernet.ComEthernetIO(logger, parameter);
			}

			this.messageUtility = MessageUtilityFactory.DefaultMessageUtility;

			this.initData();
		}

		/// <summary>
		/// Wraps an existing channel; the message utility is not assigned here, so MessageUtility
		/// must be set before sendSmsHeaderAsPDU is used.
		/// </summary>
		public GsmModem(IComPortIO modem) {
			this.modem = modem;
			this.initData();
		}

		public virtual bool Verbose {
			get {
				lock (this) {
					return this.verbose;
				}
			}
		}

		public virtual bool Echo {
			get {
				lock (this) {
					return this.echo;
				}
			}
		}

		public virtual bool DataMode {
			get {
				lock (this) {
					return this.dataMode;
				}
			}
		}

		/// <summary>
		/// Queries AT+CPIN? and maps the first +CPIN line. READY is checked first, then PIN, then
		/// PUK, so a line such as "+CPIN: SIM PIN" gives PIN_SIM. Null is returned when the command
		/// fails or the line has none of these words.
		/// </summary>
		public virtual int? PinCodeState {
			get {
				lock (this) {
					int? pin = null;
					AtRequest req = new AtRequest(true, "AT+CPIN?");
					AtResponse rsp = new AtResponse(2000, true, "+CPIN:*", "OK");
					if (this.putRequest("getPinCodeState", req, rsp)) {
						string line = rsp.getResponse(0);
						if (line.Contains("READY")) {
							pin = GsmModem.PIN_READY;
						}
						else if (line.Contains("PIN")) {
							pin = GsmModem.PIN_SIM;
						}
						else if (line.Contains("PUK")) {
							pin = GsmModem.PUK_SIM;
						}
					}
					return pin;
				}
			}
		}

		/// <summary>
		/// Queries the SIM lock with AT+CLCK="SC",2. The result defaults to true and turns false
		/// only when the command succeeds and its +CLCK line contains a 0, so a failed query
		/// reports the PIN as enabled.
		/// </summary>
		public virtual bool PinCodeEnable {
			get {
				lock (this) {
					bool enable = true;
					AtRequest req = new AtRequest(true, "AT+CLCK=\"SC\",2");
					AtResponse rsp = new AtResponse(2000, true, "+CLCK:*", "OK");
					if (this.putRequest("isPinCodeEnable", req, rsp) && rsp.getResponse(0).Contains("0")) {
						enable = false;
					}
					return enable;
				}
			}
		}

		/// <summary>
		/// Reads bytes with the long timeout until three '+' bytes arrive in a row or a read
		/// returns -1. Any other byte resets the count, so "+a++" does not stop the read.
		/// Everything read, including the closing '+' characters, is appended, and null is returned
		/// when nothing arrived.
		/// </summary>
		public string Data {
			get {
				int countPlus = 0;
				string ret = null;
				AStringBuilder sb = new AStringBuilder();
				for (int read = this.takeByte(GsmModem.LONG_TIMEOUT); read != -1 && countPlus != 3; read = this.takeByte(GsmModem.LONG_TIMEOUT)) {
					if ((ushort)read != '+') {
						countPlus = 0;
					}
					else {
						countPlus++;
					}
					sb.Append(read);
					if (countPlus == 3) {
						break;
					}
				}
				if (sb.Length > 0) {
					ret = sb.ToString();
				}
				return ret;
			}
		}

		/// <summary>
		/// Same value as SoTimeout on the wrapped channel.
		/// </summary>
		public virtual int Timeout {
			get {
				lock (this) {
					return this.SoTimeout;
				}
			}
			set {
				lock (this) {
					this.SoTimeout = value;
				}
			}
		}

		public virtual bool GprsInitialized {
			get {
				lock (this) {
					return this.gprsInitialized;
				}
			}
			set {
				lock (this) {
					this.gprsInitialized = value;
				}
			}
		}

		public virtual bool RegisteredServer {
			get {
				lock (this) {
					return this.registeredServer;
				}
			}
			set {
				lock (this) {
					this.registeredServer = value;
				}
			}
		}

		public virtual string Smsc {
			get;
			set;
		}

		/// <summary>
		/// Forwards sms ad phone numbers starting with '+' and replacing country prefix with it's phone prefix number.
		/// 
		/// @since 4.24
		/// </summary>
		public virtual string CountryPhonePrefix {
			get {
				return this.countryPhonePrefix;
			}
			set {
				this.countryPhonePrefix = value;
			}
		}

		public virtual int NetworkTimeout {
			get;
			set;
		}

		public virtual IMessageUtility MessageUtility {
			get {
				return this.messageUtility;
			}
			set {
				this.messageUtility = value;
			}
		}

		/// <summary>
		/// Wrapped channel description with a MODEM- prefix.
		/// </summary>
		public string Description {
			get {
				AStringBuilder sb = new AStringBuilder();
				sb.Append("MODEM-").Append(this.modem.Description);
				return sb.ToString();
			}
		}

		/// <summary>
		/// Opens the channel and prepares the modem. The port is first opened and then closed
		/// through close to check that it is free and to leave any data call, and then the
		/// configured rate is tried. If that fails on a port with a settable rate, the other rates
		/// are tried until one answers, and the configured rate is tried again. On success, the
		/// setup commands run in sequence, each only if the previous one succeeded.
		/// </summary>
		public bool open() {
			lock (this) {
				this.connect = false;
				Logger logger = this.Logger;
				// Captured before probing changes the rate, so the final reopen returns to it.
				int defaultBitrate = this.modem.ComBitrate;
				if (!this.modem.open()) {
					logger.error(String.Format("UNABLE TO OPEN PORT DUE \"{0}\" PORT ALREADY OPEN!", this.Portname), this.Portname);
					return false;
				}
				// close sends the escape and hangup sequence before closing, so a modem left in a
				// data call from an earlier session is back in command mode for the probe.
				this.close();
				bool result = this.open(defaultBitrate, true);
				if (!result) {
					if (!this.hasComBitrate()) {
						logger.error(String.Format("MODEM \"{0}\" HASN'T COM BITRATE CONFIGURABLE! POSSIBLE ETHERNET CHANNEL?", this.Portname), this.Portname);
					}
					else {
						int i = 0;
						bool opened = false;
						// Example: with 9600 configured, the loop tries 2400, 4800, 19200 and so
						// on; if 4800 answers, i stops at 1 and the port is reopened at 9600.
						for (; i < GsmModem.BAUD_RATES.Length; i++) {
							if (GsmModem.BAUD_RATES[i] != defaultBitrate) {
								if (this.open(GsmModem.BAUD_RATES[i], false)) {
									opened = true;
									break;
								}
							}
							if (opened) {
								break;
							}
						}
						// i reaches the array length only when no alternate rate answered.
						if (i == GsmModem.BAUD_RATES.Length) {
							result = false;
						}
						else if (!this.open(defaultBitrate, true)) {
							result = false;
						}
						else {
							result = true;
						}
					}
				}
				if (result) {
					logger.debug("PORT OPENED USING BITRATE %d", defaultBitrate);
					// Echo off first, so later replies do not begin with the echoed command;
					// verbose result codes and verbose errors give text replies, which the text
					// patterns such as OK and CONNECT match.
					result = this.setEcho(false);
					if (result) {
						result = this.setVerbose(true);
						if (result) {
							result = this.setErrorMessage(GsmModem.ERROR_MESSAGE_VERBOSE);
							if (result) {
								result = this.setCallResponseType(GsmModem.CALL_RESPONSE_TYPE);
								if (result) {
									result = this.setAnswerMode(GsmModem.ANSWER_RING_CYCLES);
									if (result) {
										result = this.setCarrierWaitingTime(GsmModem.CARRIER_WAITING_TIME);
										if (result) {
											result = this.setCellularResponseCode(false);
										}
									}
								}
							}
						}
					}
				}
				// Any failure leaves the port closed, so callers see either an open, configured
				// modem or a closed channel.
				if (!result) {
					this.modem.close();
				}
				return result;
			}
		}

		/// <summary>
		/// Leaves data mode with +++ and hangs up before closing the physical channel; an exception
		/// there counts as failure, but the channel is still closed. Returns true at once when
		/// already closed, otherwise true only when both steps succeed.
		/// </summary>
		public bool close() {
			lock (this) {
				Logger logger = this.Logger;
				this.connect = false;
				if (!this.Open) {
					logger.debug("CHANNEL ALREADY CLOSED.");
					return true;
				}
				bool result = true;

				try {
					result = this.setDataMode(false, true);
				} catch (Exception e) {
					result = false;
				}
                
				bool result2 = this.modem.close();
				if (!result2) {
					logger.error("ERRORS DURING CLOSING PHISICAL CHANNEL!");
				}
				bool result3 = result & result2;
				if (!result3) {
					logger.error("ERRORS CLOSING CHANNEL!");
				}
				return result3;
			}
		}

		/// <summary>
		/// Sends raw text during a data call, first checking data mode when more than AT_TIMEOUT
		/// has passed since lastAtTime. A ping answered with OK, or a hangup that succeeds after a
		/// failed ping, means the modem is in command mode, so the channel is closed and nothing is
		/// sent. Only when neither gets a reply is data mode assumed, the timer restarted and the
		/// text sent. Example: 31000 ms since lastAtTime exceeds 30000 and runs the check; 10000 ms
		/// does not.
		/// </summary>
		public bool put(bool codePoint, string format, params object[] args) {
			if (!this.Open) {
				return false;
			}
			Logger logger = this.Logger;
			bool done = true;
			long delta = DateTimeHelperClass.CurrentUnixTimeMillis() - this.lastAtTime;
			// A clock moving backwards would give a negative age; clamping to zero skips the check
			// this time.
			if (delta < 0) {
				delta = 0;
			}
			if (delta > GsmModem.AT_TIMEOUT) {//Every 30 seconds check data-mode
				bool success = this.ping(false);
				if (!success) {
					success = this.hangup(false);
					if (success) {
						logger.error("PERIODIC DATA-MODE CHECK FAILURE DUE HANGUP CORRECTLY RECEIVED, COMMAND-MODE IS ACTIVE!");
						this.close();
						done = false;
					}
					else {
						logger.info("PERIODIC DATA-MODE SUCCESS DUE NO PING AND HANGUP RESPONSE RECEIVED, DATA-MODE IS ALREADY ACTIVE!");
					}
				}
				else {
					logger.error("PERIODIC DATA-MODE CHECK FAILURE DUE PING CORRECTLY RECEIVED, COMMAND-MODE IS ACTIVE!");
					this.close();
					done = false;
				}
				if (done) {
					this.lastAtTime = DateTimeHelperClass.CurrentUnixTimeMillis();
					done = true;
				}
			}
			if (done) {
				done = this.modem.put(codePoint, format, args);
				logger.debug(String.Format("DATA SENT LEAVE \"AT-COUNTDOWN\" OF {0} MILLISECONDS", GsmModem.AT_TIMEOUT - delta), GsmModem.AT_TIMEOUT - delta);
			}
			return done;
		}

		/// <summary>
		/// Forwards to the wrapped channel under the instance lock, as do the channel members that
		/// follow.
		/// </summary>
		public bool hasComBitrate() {
			lock (this) {
				return this.modem.hasComBitrate();
			}
		}

		public int ComBitrate {
			get {
				lock (this) {
					return this.modem.ComBitrate;
				}
			}
			// Private setter used by the rate probing in open; the boolean result of setComBitrate
			// is dropped.
			private set {
				this.setComBitrate(value);
			}
		}

		public bool setComBitrate(int bitrate) {
			lock (this) {
				return this.modem.setComBitrate(bitrate);
			}
		}

		public string Portname {
			get {
				lock (this) {
					return this.modem.Portname;
				}
			}
		}

		public Logger Logger {
			get {
				lock (this) {
					return this.modem.Logger;
				}
			}
		}

		public bool Open {
			get {
				lock (this) {
					return this.modem.Open;
				}
			}
		}

		public int SoTimeout {
			get {
				lock (this) {
					return this.modem.SoTimeout;
				}
			}
			set {
				lock (this) {
					this.modem.SoTimeout = value;
				}
			}
		}

		public bool putTarget(bool codePoint, char? startTarget, char? endTarget, string message,
			params object[] parameters) {
			lock (this) {
				return this.modem.putTarget(codePoint, startTarget, endTarget, message, parameters);
			}
		}

		public bool putTarget(bool codePoint, string startTarget, string endTarget, string message,
			params object[] parameters) {
			lock (this) {
				return this.modem.putTarget(codePoint, startTarget, endTarget, message, parameters);
			}
		}

		public bool putln(bool codePoint, string format, params object[] args) {
			lock (this) {
				return this.modem.putln(codePoint, format, args);
			}
		}

		public bool fastTake(int maxTime) {
			lock (this) {
				return this.modem.fastTake(maxTime);
			}
		}

		public string takeln(int timeout) {
			lock (this) {
				return this.modem.takeln(timeout);
			}
		}

		public string takeTarget(char? startTarget, char? endTarget, int timeout) {
			lock (this) {
				return this.modem.takeTarget(startTarget, endTarget, timeout);
			}
		}

		public string takeTarget(string startTarget, string endTarget, int timeout) {
			lock (this) {
				return this.modem.takeTarget(startTarget, endTarget, timeout);
			}
		}

		public BridgeStatistics Statistics {
			get {
				lock (this) {
					return this.modem.Statistics;
				}
			}
			set {
				lock (this) {
					this.modem.Statistics = value;
				}
			}
		}

		public int takeByte(int timeout) {
			lock (this) {
				return this.modem.takeByte(timeout);
			}
		}

		public string LastTakeMessage {
			get {
				lock (this) {
					return this.modem.LastTakeMessage;
				}
			}
		}

		public Stream OutputStream {
			get {
				lock (this) {
					return this.modem.OutputStream;
				}
			}
		}

		public Stream InputStream {
			get {
				lock (this) {
					return this.modem.InputStream;
				}
			}
		}

		public virtual bool hasTimeoutException() {
			lock (this) {
				return this.modem.hasTimeoutException();
			}
		}

		public virtual void addChannelIOListener(IChannelIOListener listener) {
		}

		public virtual void removeChannelIOListener(IChannelIOListener listener) {
		}

		public virtual void removeChannelIOListeners() {
		}

		/// <summary>
		/// Turns an expected-response list into matchers and caches them. Plain tokens outside
		/// markers each become a PatternCompare. An IT marker opens a group, and the next one
		/// closes it, taking the tokens between them and consuming the following token as
		/// terminator, giving one IteratorCompare. Example: IT, "+CMGL:*", "*", IT, "OK" yields one
		/// IteratorCompare over two patterns ending at OK, while "+CPIN:*", "OK" yields two
		/// PatternCompares. Null or empty input returns null.
		/// </summary>
		private static IList<TextCompare> getListTextCompare(IList<string> list) {
			lock (typeof(GsmModem)) {
				if (list == null || list.Count == 0) {
					return null;
				}
				// Newline-joined key, so lists with the same tokens in the same order share one
				// cached matcher list.
				string key = string.Join("\n", list);
				IList<TextCompare> listCompares;
				GsmModem.mapTextCompares.TryGetValue(key, out listCompares);
				if (listCompares == null) {
					listCompares = new List<TextCompare>();
					IList<string> semiList = null;
					IEnumerator<string> iterator = list.GetEnumerator();
					while (iterator.MoveNext()) {
						string token = iterator.Current;
						if (token == IT) { //NOSONAR
							if (semiList == null) {
								semiList = new List<string>();
							}
							else {
								string nextIO = null;
								if (iterator.MoveNext()) {
									nextIO = iterator.Current;
								}
								IteratorCompare compare = new IteratorCompare(semiList, nextIO);
								listCompares.Add(compare);
							}
						}
						else if (semiList == null) {
							PatternCompare compare = new PatternCompare(token);
							listCompares.Add(compare);
						}
						else {
							semiList.Add(token);
						}
					}
					GsmModem.mapTextCompares[key] = listCompares;
				}
				return listCompares;
			}
		}

		/// <summary>
		/// Defaults matching a modem after open's setup: echo off, verbose on, no data call, GPRS
		/// not set up and no server registered.
		/// </summary>
		private void initData() {
			this.echo = false;
			this.verbose = true;
			this.dataMode = false;
			this.gprsInitialized = false;
			this.registeredServer = false;
		}

		/// <summary>
		/// Tries one rate: sets it, opens, pings while flushing until OK, turns echo off and sends
		/// AT+IPR=0, which in the standard AT command set selects automatic rate detection. A
		/// failed ping or echo command closes the port and returns false. With leaveOpen false, the
		/// port is closed even on success, as open does for alternate rates.
		/// </summary>
		private bool open(int bitrate, bool leaveOpen) {
			lock (this) {
				this.Logger.debug("TRYING TO OPEN PORT WITH BITRATE %d", bitrate);
				// Closing first lets the new rate take effect on the reopen.
				if (this.Open) {
					this.modem.close();
				}
				this.ComBitrate = bitrate;
				bool result = this.modem.open();
				if (result) {
					if (!this.ping(true)) {
						this.modem.close();
						return false;
					}
					if (!this.setEcho(false)) {
						this.modem.close();
						return false;
					}
					result = this.setBaudRate(0);
					if (!leaveOpen) {
						this.modem.close();
					}
				}
				return result;
			}
		}

		/// <summary>
		/// ATV1 selects text result codes and ATV0 numeric ones; the field changes only when the
		/// modem answers OK.
		/// </summary>
		public virtual bool setVerbose(bool verbose) {
			lock (this) {
				string code = verbose ? "ATV1" : "ATV0";
				AtRequest req = new AtRequest(true, code);
				AtResponse rsp = new OkResponse();
				bool ret = this.putRequest("setVerbose", req, rsp);
				if (!ret) {
					this.Logger.error(String.Format("UNABLE TO SET VERBOSITY AT VALUE \"{0}\" DUE MODEM ERRORS!", verbose), verbose ? "TRUE" : "FALSE");
				}
				else {
					this.verbose = verbose;
				}
				return ret;
			}
		}

		public virtual bool setEcho(bool echo) {
			lock (this) {
				string code = echo ? "ATE1" : "ATE0";
				AtRequest req = new AtRequest(true, code);
				AtResponse rsp = new OkResponse();
				bool ret = this.putRequest("setEcho", req, rsp);
				if (!ret) {
					this.Logger.error(String.Format("UNABLE TO SET ECHO AT VALUE \"{0}\" DUE MODEM ERRORS!", echo), echo ? "TRUE" : "FALSE");
				}
				else {
					this.echo = echo;
				}
				return ret;
			}
		}

		/// <summary>
		/// Entering data mode sends ATO and waits for CONNECT. Leaving it sends +++ one character
		/// at a time with a 500 ms gap and a 1000 ms pause before and after, the silence a modem
		/// needs to treat the characters as an escape, and waits for OK. The flag changes only when
		/// the final result is true.
		/// </summary>
		public virtual bool setDataMode(bool dataMode, bool hangup) {
			lock (this) {
				Logger logger = this.Logger;
				bool ret = this.Open;
				if (ret) {
					if (dataMode) {
						AtRequest req = new AtRequest(true, "ATO");
						AtResponse rsp = new AtResponse(GsmModem.SHORT_TIMEOUT, true, "CONNECT");
						ret = this.putRequest("setDataMode", req, rsp);
					}
					else {
						//CHANGE FROM ONLINE MODE (DATA) TO COMMAND MODE 
						AtRequest req = new AtRequest(false, "+++");
						req.CharTimeout = GsmModem.PLUSPLUSPLUS_CHAR_TIMEOUT;
						req.BeginTimeout = GsmModem.PLUSPLUSPLUS_TIMEOUT;
						req.EndTimout = GsmModem.PLUSPLUSPLUS_TIMEOUT;
						AtResponse rsp = new OkResponse();
						ret = this.putRequest("setDataMode", req, rsp);
					}
				}
				if (!ret) {
					logger.error(String.Format("UNABLE TO SET DATAMODE AT VALUE \"{0}\" DUE MODEM ERRORS!", this.DataMode), dataMode ? "TRUE" : "FALSE");
				}
				// The hangup result replaces ret here, so a failed escape followed by a successful
				// hangup still returns true and updates the flag.
				if (hangup) {
					ret = this.hangup(true);
				}
				if (ret) {
					this.dataMode = dataMode;
				}
				return ret;
			}
		}

		/// <summary>
		/// Sends ATH and reads lines until OK, then sends ATO and expects NO CARRIER, which
		/// confirms there is no call to return to. Both must succeed. errors only controls logging;
		/// put passes false during its periodic check.
		/// </summary>
		private bool hangup(bool errors) {
			lock (this) {
				Logger logger = this.Logger;
				AtRequest req = new AtRequest(true, "ATH") {BeginTimeout = GsmModem.PLUSPLUSPLUS_TIMEOUT, EndTimout = GsmModem.PLUSPLUSPLUS_TIMEOUT};
				AtResponse rsp = new OkResponse();
				rsp.WhileNotMatch = true;
				bool ret = this.putRequest("hangup", req, rsp);
				if (!ret & errors) {
					logger.error("UNABLE TO HANGUP CALL DUE MODEM ERRORS!");
				}
				req = new AtRequest(true, "ATO") {BeginTimeout = GsmModem.PLUSPLUSPLUS_TIMEOUT, EndTimout = GsmModem.PLUSPLUSPLUS_TIMEOUT};
				rsp = new AtResponse(GsmModem.SHORT_TIMEOUT, true, "NO CARRIER");
				bool ret2 = this.putRequest("hangup", req, rsp);
				if (!ret2 & errors) {
					logger.error("UNABLE TO VERIFY DATA-MODE INACTIVITY DUE MODEM ERRORS!");
				}
				return ret2 & ret;
			}
		}

		/// <summary>
		/// Plain AT with a one-second OK wait; with flush set, non-matching lines such as leftover
		/// output are skipped until OK arrives or the response's MaxTimeout passes.
		/// </summary>
		public virtual bool ping(bool flush) {
			lock (this) {
				AtRequest req = new AtRequest(true, "AT");
				AtResponse rsp = new OkResponse(GsmModem.PING_TIMEOUT);
				rsp.WhileNotMatch = flush;
				return this.putRequest("ping", req, rsp);
			}
		}

		public virtual bool setErrorMessage(int? code) {
			lock (this) {
				AtRequest req = new AtRequest(true, "AT+CMEE=%d", code);
				AtResponse rsp = new OkResponse();
				return this.putRequest("setErrorMessage", req, rsp);
			}
		}

		/// <summary>
		/// open passes 0 ring cycles, which in the standard register meaning disables automatic
		/// answering.
		/// </summary>
		public virtual bool setAnswerMode(int ringCycles) {
			lock (this) {
				AtRequest req = new AtRequest(true, "ATS0=%d", ringCycles);
				AtResponse rsp = new OkResponse();
				return this.putRequest("setAnswerMode", req, rsp);
			}
		}

		/// <summary>
		/// ATS7 sets the seconds to wait for a carrier; open uses 60.
		/// </summary>
		public virtual bool setCarrierWaitingTime(int seconds) {
			lock (this) {
				AtRequest req = new AtRequest(true, "ATS7=%d", seconds);
				AtResponse rsp = new OkResponse();
				return this.putRequest("setCarrierWaitingTime", req, rsp);
			}
		}

		public virtual bool setCellularResponseCode(bool extended) {
			lock (this) {
				int mode = extended ? 1 : 0;
				AtRequest req = new AtRequest(true, "AT+CRC=%d", mode);
				AtResponse rsp = new OkResponse();
				return this.putRequest("setCellularResponseCode", req, rsp);
			}
		}

		public virtual bool setCallResponseType(int mode) {
			lock (this) {
				AtRequest req = new AtRequest(true, "ATX%d", mode);
				AtResponse rsp = new OkResponse();
				return this.putRequest("setCallResponseType", req, rsp);
			}
		}

		/// <summary>
		/// Sends AT+IPR with the given value; the private open passes 0.
		/// </summary>
		public virtual bool setBaudRate(int bitrate) {
			lock (this) {
				AtRequest req = new AtRequest(true, "AT+IPR=%d", bitrate);
				AtResponse rsp = new OkResponse();
				return this.putRequest("setBaudRate", req, rsp);
			}
		}

		/// <summary>
		/// A non-positive timeout falls back to OkResponse's default wait; the one-argument
		/// overload passes -1.
		/// </summary>
		public virtual bool insertPinCode(string pin, int timeout) {
			lock (this) {
				AtRequest req = new AtRequest(true, String.Format("AT+CPIN=\"{0}\"",pin), pin);
				AtResponse rsp = timeout > 0 ? new OkResponse(timeout) : new OkResponse();
				return this.putRequest("insertPinCode", req, rsp);
			}
		}

		public virtual bool insertPinCode(string pin) {
			lock (this) {
				return this.insertPinCode(pin, -1);
			}
		}

		public virtual bool enablePinCode(string pin, bool enable) {
			lock (this) {
				int code = enable ? 1 : 0;
				AtRequest req = new AtRequest(true, String.Format("AT+CLCK=\"SC\",{0},\"{1}\"",code,pin), code, pin);
				AtResponse rsp = new OkResponse();
				return this.putRequest("enablePinCode", req, rsp);
			}
		}

		/// <summary>
		/// Sends AT+CPWD only when PinCodeEnable reports the lock as on, which includes a failed
		/// query; otherwise returns false.
		/// </summary>
		public virtual bool changePinCode(string oldPin, string newPin) {
			lock (this) {
				bool ret = false;
				if (this.PinCodeEnable) {
					AtRequest req = new AtRequest(true, String.Format("AT+CPWD=\"SC\",\"{0}\",\"{1}\"", oldPin, newPin), oldPin, newPin);
					AtResponse rsp = new OkResponse();
					ret = this.putRequest("changePinCode", req, rsp);
				}
				return ret;
			}
		}

		/// <summary>
		/// Configures connection profile 0 with AT^SICS (alphabet, user, password, APN, a 20 second
		/// inactivity timeout and two DNS servers), then binds service profile 0 as a socket on
		/// connection 0 with AT^SISS. The first failure returns false and leaves earlier settings
		/// applied. GprsInitialized is set only when every command succeeded. One OkResponse
		/// instance is reused for all of them.
		/// </summary>
		public virtual bool initGprs(string apnAddress, string username, string password, string primaryDns, string secondaryDns) {
			lock (this) {
				AtResponse rsp = new OkResponse();
				AtRequest req = new AtRequest(true, "AT^SICS=0,alphabet,\"1\"");
				if (!this.putRequest("initGprs", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, String.Format("AT^SICS=0,user,\"{0}\"", username), username);
				if (!this.putRequest("initGprs", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, String.Format("AT^SICS=0,passwd,\"{0}\"",password), password);
				if (!this.putRequest("initGprs", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, String.Format("AT^SICS=0,apn,\"{0}\"", apnAddress), apnAddress);
				if (!this.putRequest("initGprs", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, "AT^SICS=0,\"inactTO\",\"20\"");
				if (!this.putRequest("initGprs", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, String.Format("AT^SICS=0,dns1,\"{0}\"", primaryDns), primaryDns);
				if (!this.putRequest("initGprs", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, String.Format("AT^SICS=0,dns2,\"{0}\"", secondaryDns), secondaryDns);
				if (!this.putRequest("initGprs", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, "AT^SISS=0,srvType,socket");
				if (!this.putRequest("initGprs", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, "AT^SISS=0,conId,\"0\"");
				if (!this.putRequest("initGprs", req, rsp)) {
					return false;
				}
				bool ret = true;
				if (ret) {
					this.GprsInitialized = true;
				}
				return ret;
			}
		}

		public virtual bool registerGprsServer(string server, int port) {
			lock (this) {
				AtResponse rsp = new OkResponse();
				AtRequest req = new AtRequest(true, "AT^SISS=%d,%s,\"%s://%s:%d\"", 0, "address", "socktcp", server, port);
				if (!this.putRequest("registerGprsServer", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, "AT^SCFG=%s,%s", "Tcp/WithURCs", "off");
				rsp = rsp = new AtResponse(GsmModem.SHORT_TIMEOUT, true, "^SCFG:*,*", "OK");
				if (!this.putRequest("registerGprsServer", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, "AT^SISO=%d", 0);
				rsp = new OkResponse(GsmModem.MEDIUM_TIMEOUT);
				if (!this.putRequest("registerGprsServer", req, rsp)) {
					return false;
				}
				bool ret = true;
				if (ret) {
					this.RegisteredServer = true;
				}
				return ret;
			}
		}

		/// <summary>
		/// Turns URCs off again and closes service profile 0 with AT^SISC; the flag clears only
		/// when both succeed.
		/// </summary>
		public virtual bool unregisterServer() {
			lock (this) {
				AtRequest req = new AtRequest(true, "AT^SCFG=%s,%s", "Tcp/WithURCs", "off");
				AtResponse rsp;
				rsp = rsp = new AtResponse(GsmModem.SHORT_TIMEOUT, true, "^SCFG:*,*", "OK");
				if (!this.putRequest("unregisterServer", req, rsp)) {
					return false;
				}
				req = new AtRequest(true, "AT^SISC=%d", 0);
				rsp = new OkResponse();
				if (!this.putRequest("unregisterServer", req, rsp)) {
					return false;
				}
				bool ret = true;
				if (ret) {
					this.RegisteredServer = false;
				}
				return ret;
			}
		}

		/// <summary>
		/// Requests a write on service profile 0 with AT^SISW and waits for the three-field ^SISW
		/// line, then sends the message followed by CTRL_Z and waits for OK. When the first step
		/// fails, the body is not sent and false is returned.
		/// </summary>
		public virtual bool sendDataOverGprs(string message) {
			lock (this) {
				bool ret = false;
				AtRequest req = new AtRequest(true, "AT^SISW=%d,%d,%d,%d", 0, 1500, 0, 1);
				AtResponse rsp = new AtResponse(GsmModem.SHORT_TIMEOUT, true, "^SISW:*,*,*");
				if (this.putRequest("sendDataOverGprs", req, rsp)) {
					req = new AtRequest(false, message + GsmModem.CTRL_Z, message, GsmModem.CTRL_Z);
					rsp = new OkResponse();
					ret = this.putRequest("sendDataOverGprs", req, rsp);
				}
				return ret;
			}
		}

		/// <summary>
		/// Reads with AT^SISR on profile 0 and parses the first two comma-separated numbers after
		/// the six-character ^SISR: prefix; e.g. "^SISR: 0,12" gives FirstValue 0 and SecondValue
		/// 12. Null means the command failed, and a line with fewer than two fields leaves the
		/// buffer's values unset.
		/// </summary>
		public virtual GPRSBuffer readGprsBuffer() {
			lock (this) {
				GPRSBuffer buffer = null;
				AtRequest req = new AtRequest(true, "AT^SISR=0,1500");
				AtResponse rsp = new AtResponse(GsmModem.SHORT_TIMEOUT, true, "^SISR:*,*", "OK");
				if (this.putRequest("readGprsBuffer", req, rsp)) {
					buffer = new GPRSBuffer();
					string line = rsp.getResponse(0);
					string[] tokens = StringHelperClass.Split(line.Substring(6, line.Length - 6).Trim(), "[,]", true);
					if (tokens != null && tokens.Length > 1) {
						buffer.FirstValue = int.Parse(tokens[0]);
						buffer.SecondValue = int.Parse(tokens[1]);
					}
				}
				return buffer;
			}
		}

		/// <summary>
		/// Null when AT+CSQ fails; otherwise the first +CSQ line is handed to SignalQuality.
		/// </summary>
		public SignalQuality getSignalQuality() {
			AtRequest req = new AtRequest(true, "AT+CSQ");
			AtResponse rsp = new AtResponse(GsmModem.SHORT_TIMEOUT, true, "+CSQ:*,*", "OK");
			SignalQuality signalQuality = null;
			if (this.putRequest("getSignalQuality", req, rsp)) {
				signalQuality = new SignalQuality(rsp.getResponse(0));
			}
			return signalQuality;
		}

		/// <summary>
		/// Waits up to 45 seconds for a line containing CONNECT. On success, it marks data mode and
		/// restarts the put timer; unlike answer, it does not set connect, so take does not react
		/// to NO CARRIER after a dialled call.
		/// </summary>
		public bool dial(string phone) {
			AtRequest req = new AtRequest(true, String.Format("ATD{0}", phone), phone);
			AtResponse rsp = new AtResponse(GsmModem.LONG_TIMEOUT, true, "*CONNECT*");
			bool connect = this.putRequest("dial", req, rsp);
			if (connect) {
				this.lastAtTime = DateTimeHelperClass.CurrentUnixTimeMillis();
				this.dataMode = true;
			}
			return connect;
		}

		/// <summary>
		/// Sends ATA and keeps reading past non-matching lines until one contains CONNECT, stopping
		/// early on a line containing NO CARRIER or when MaxTimeout passes.
		/// </summary>
		public bool answer() {
			AtRequest req = new AtRequest(true, "ATA");
			AtResponse rsp = new AtResponse(GsmModem.LONG_TIMEOUT, true, "*CONNECT*") {WhileNotMatch = true, Exit = "*NO CARRIER*"};
			bool connect = this.putRequest("answer", req, rsp);
			if (connect) {
				this.lastAtTime = DateTimeHelperClass.CurrentUnixTimeMillis();
				this.dataMode = true;
			}
			this.connect = connect;
			return connect;
		}

		/// <summary>
		/// Sends ATO first when not in data mode, and sends the text even if that switch fails; put
		/// then applies its periodic check.
		/// </summary>
		public bool putData(string data) {
			if (!this.Open) {
				return false;
			}
			if (!this.DataMode) {
				this.setDataMode(true, false);
			}
			return this.put(true, data);
		}

		/// <summary>
		/// Sends AT+CMGF without touching the smsTextMode field, unlike the SmsTextMode setter.
		/// </summary>
		public bool setSmsTextMode(bool textMode) {
			int mode = textMode ? 1 : 0;
			AtRequest req = new AtRequest(true, "AT+CMGF=%d", mode);
			AtResponse rsp = new OkResponse();
			return this.putRequest("setSmsTextMode", req, rsp);
		}

		public IList<Sms> listSms(int? type) {
			return this.listSms(type, null);
		}
		
		/// <summary>
		/// With a position, reads one message with AT+CMGR; otherwise switches to PDU mode and
		/// lists by status with AT+CMGL. After the last line is dropped, the rest must come in
		/// header/body pairs, and an odd count yields an empty list. Each header loses its
		/// six-character prefix and is split on commas. For CMGR, the first field and the position
		/// are passed, while CMGL passes the second field then the first; the paired body line is
		/// always the third argument.
		/// </summary>
		public IList<Sms> listSms(int? type, int? position) {
			IList<Sms> list = new List<Sms>();
			AtRequest req = null;
			AtResponse rsp = null;
			if (position.HasValue) {
				req = new AtRequest(true, "AT+CMGR=%d", position);
				// IT markers bracket the repeated part of the reply, which ends at OK; see
				// getListTextCompare.
				rsp = new AtResponse(GsmModem.MEDIUM_TIMEOUT, true, GsmModem.IT, "+CMGR:*", GsmModem.IT, "OK");
			}
			else {
				//Forcing to disable SmsTextMode to to obtain the byte length.
				this.SmsTextMode = false;
				req = new AtRequest(true, "AT+CMGL=%d", type);
				rsp = new AtResponse(GsmModem.MEDIUM_TIMEOUT, true, GsmModem.IT, "+CMGL:*", "*", GsmModem.IT, "OK");
			}
			if (this.putRequest("listSms", req, rsp)) {
				IList<string> data = new List<string>();
				((List<string>) data).AddRange(rsp.ListResponse);
				// Drops the last collected line, the one matched by the closing OK, so only
				// message lines remain.
				data.RemoveAt(data.Count - 1);
				if (data.Count % 2 == 0) {
					IEnumerator<string> iterator = data.GetEnumerator();
					while (iterator.MoveNext()) {
						string token0 = iterator.Current;
						string phoneNumber = iterator.MoveNext() ? iterator.Current : null;
						Sms sms = null;
						// Example: "+CMGL: 3,1,,24" becomes "3,1,,24", giving index 3 as the first
						// field and status 1 as the second.
						string[] tokens = StringHelperClass.Split(token0.Substring(6, token0.Length - 6).Trim(), "[,]", true);
						if (position.HasValue) {
							if (tokens != null && tokens.Length > 0) {
								sms = new Sms(int.Parse(tokens[0]), position.Value, phoneNumber);
							}
						}
						else if (tokens != null && tokens.Length > 1) {
							sms = new Sms(int.Parse(tokens[1]), int.Parse(tokens[0]), phoneNumber);
						}
						if (sms != null) {
							list.Add(sms);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// The setter sends AT+CMGF and stores whether the modem answered OK, not the requested
		/// value: setting true stores false when the command fails, and setting false stores false
		/// either way.
		/// </summary>
		public bool SmsTextMode {
			get {
				return this.smsTextMode;
			}
			set {
				int mode = value ? 1 : 0;
				AtRequest req = new AtRequest(true, "AT+CMGF=%d", mode);
				AtResponse rsp = new OkResponse();
				bool ret = this.putRequest("setSmsTextMode", req, rsp);
				this.smsTextMode = ret;
			}
		}

		/// <summary>
		/// Splits the text into parts of at most 160 characters, breaking after the last space or
		/// newline before the limit when there is one, and sends the parts in order. Returns the
		/// number sent, or -1 as soon as one fails, in which case later parts are not sent. Null or
		/// empty text sends nothing and returns 0.
		/// </summary>
		public int sendMultipleSmsAsText(string destination, string message) {
			if (message == null) {
				message = "";
			}
			IList<string> list = new List<string>();
			if (message != null && message.Length > 0) {
				int start = 0;
				int len = message.Length;
				int end = message.Length;
				while (start < len) {
					if (end - start > GsmModem.MAX_MESSAGE_LENGTH) {
						end = start + GsmModem.MAX_MESSAGE_LENGTH;
						bool fond = false;
						int j;
						// Example: 200 characters with a space at index 150: end is first 160, the
						// scan from 159 down stops at 150, so the first part holds characters 0 to
						// 150 (151 characters) and the second the remaining 49. With no space or
						// newline, j ends at 0 and the cut stays at exactly 160.
						for (j = end - 1; !fond && j > 0; j--) {
							char c = message.ToCharArray()[j];
							if (c == '\n' || c == ' ') {
								fond = true;
							}
							if (fond) {
								break;
							}
						}
						if (j > 0) {
							end = j + 1;
						}
					}
					string part = message.Substring(start, end - start);
					list.Add(part);
					start = end;
					end = len;
				}
			}
			int errors = 0;
			IEnumerator<string> iterator = list.GetEnumerator();
			while (iterator.MoveNext()) {
				string text = iterator.Current;
				if (this.sendSmsAsText(destination, text) < 0) {
					errors = -1;
					break;
				}
				errors++;
			}
			return errors;
		}

		/// <summary>
		/// Simplifies the text with toSimpleText and sends it. When that fails and a country prefix
		/// is set, it removes every '+' from the destination, prepends the prefix and tries once
		/// more; e.g. "+12345" with prefix "00" becomes "0012345". Returns the reference parsed
		/// from the +CMGS line, or -1.
		/// </summary>
		public int sendSmsAsText(string destination, string message) {
			message = GalviNia.utility.StringUtility.toSimpleText(message);
			int id = this.smsAsText("CMGS", destination, message);
			if (id < 0 && !string.IsNullOrEmpty(this.countryPhonePrefix)) {
				Logger logger = new Logger(2, "CountryPhonePrefix");
				logger.debug("sendSmsAsText");
				logger.debug(String.Format("PREVIOUS DESTINATION={0}", destination), destination);
				destination = destination.Replace("+", "");
				destination = this.countryPhonePrefix + destination;
				logger.debug(String.Format("MODIFIED DESTINATION={0}", destination), destination);
				id = this.smsAsText("CMGS", destination, message);
				logger.debug(id > -1, "SEND MODIFIED DESTINATION WITH COUNTRY PHONE PREFIX");
			}
			return id;
		}

		/// <summary>
		/// Encodes the header text with the message utility, expecting "length;body", and sends it
		/// as a PDU. A result that does not split into a number and a body leaves length 0 and a
		/// null body, which smsAsPDU rejects. On failure with a country prefix set, the header's
		/// phone is rewritten as in sendSmsAsText, re-encoded and sent once more. The original
		/// phone is then put back, so the caller's header keeps its number.
		/// </summary>
		public bool sendSmsHeaderAsPDU(SmsHeader header) {
			string text = header.MessageAsText;
			string sms = this.messageUtility.jtext2sms(text);
			new Logger(2, "TestModem").info(String.Format("SEND PDU {0} -> {1} ", text, sms), text, sms);
			int length = 0;
			string body = null;
			try
			{
				String[] tokens = TorneLor.utility.StringUtility.splitText(sms, ';');
				length = int.Parse(tokens[0]);
				body = tokens[1];
			}
			catch (Exception e) {
				length = 0;
				body = null;
			}
			bool success = this.sendSmsAsPDU(length,body) > -1;
			if (!success && !string.IsNullOrEmpty(this.countryPhonePrefix)) {
				Logger logger = new Logger(2, "CountryPhonePrefix");
				logger.debug("sendSmsHeaderAsPDU");
				string phone = header.Phone;
				logger.debug(String.Format("PREVIOUS PHONE={0}", phone), phone);
				string s = header.Phone.Replace("+", "");
				s = this.countryPhonePrefix + s;
				header.Phone = s;
				logger.debug(String.Format("MODIFIED PHONE={0}", s), s);
				text = header.MessageAsText;
				sms = this.messageUtility.jtext2sms(text);
				logger.debug(String.Format("TEXT={0}", text), text);
				logger.debug(String.Format("SMS={0}", sms), sms);
				length = 0;
				body = null;
				try {
					String[] tokens = TorneLor.utility.StringUtility.splitText(sms, ';');
					length = int.Parse(tokens[0]);
					body = tokens[1];
				} catch (Exception e)  {
					length = 0;
					body = null;
				}
				success = this.sendSmsAsPDU(length, body) > -1;
				logger.debug(success, "SEND MODIFIED DESTINATION WITH COUNTRY PHONE PREFIX");
				header.Phone = phone;
			}
			return success;
		}

		public int sendSmsAsPDU(int length, string pdu) {
			return this.smsAsPDU("CMGS", length, pdu);
		}

		public bool deleteSms(int? position) {
			AtRequest req;
			req = req = new AtRequest(true, "AT+CMGD=%d", position);
			AtResponse rsp = new OkResponse();
			bool ret = this.putRequest("deleteSms", req, rsp);
			if (!ret) {
				this.Logger.error("UNABLE TO DELETE SMS IN POSITION %d", position);
			}
			return ret;
		}

		/// <summary>
		/// Lists every stored message and deletes each by position; the returned list is what was
		/// listed, whether or not each delete succeeded.
		/// </summary>
		public IList<Sms> deleteAllSms() {
			IList<Sms> list = this.listSms(GsmModem.LIST_SMS_ALL);
			if (list == null || list.Count == 0) {
				return list;
			}
			int errors = 0;
			IEnumerator<Sms> iterator = list.GetEnumerator();
			while (iterator.MoveNext()) {
				Sms sms = iterator.Current;
				int pos = sms.Position;
				if (this.deleteSms(pos)) {
					errors++;
				}
			}
			return list;
		}

		/// <summary>
		/// Selects read, write and receive storage with AT+CPMS, using one, two or three areas
		/// depending on which trailing arguments are null, and returns the usage counts. A null
		/// read area returns an empty SmsMemory without any command. The six numbers after "+CPMS:"
		/// are read as used and max pairs for read, write and received; fewer than six leaves the
		/// defaults.
		/// </summary>
		public SmsMemory setSmsMemoryArea(string memoryRead, string memoryWrite, string memoryReceived) {
			SmsMemory memory = new SmsMemory();
			AtRequest req = null;
			if (memoryRead == null) {
				return memory;
			}
			if (memoryWrite == null) {
				req = new AtRequest(true, String.Format("AT+CPMS={0}",memoryRead), memoryRead);
			}
			else if (memoryReceived == null) {
				req = new AtRequest(true, String.Format("AT+CPMS={0},{1}",memoryRead,memoryWrite), memoryRead,memoryWrite);
			}
			else {
				req = new AtRequest(true, String.Format("AT+CPMS={0},{1},{2}",memoryRead,memoryWrite,memoryReceived), memoryRead,memoryWrite,memoryReceived);
			}
			AtResponse rsp = new AtResponse(GsmModem.SHORT_TIMEOUT, true, "+CPMS:*,*,*,*,*,*", "OK");
			if (this.putRequest("setSmsMemoryArea", req, rsp)) {
				string line = rsp.getResponse(0);
				line = line.Substring(6, line.Length - 6).Trim();
				string[] tokens = StringHelperClass.Split(line, "[,]", true);
				if (tokens.Length > 5) {
					memory.ReadMeamoryUsed = int.Parse(tokens[0]);
					memory.ReadMeamoryMax = int.Parse(tokens[1]);
					memory.WriteMeamoryUsed = int.Parse(tokens[2]);
					memory.WriteMeamoryMax = int.Parse(tokens[3]);
					memory.ReceivedMeamoryUsed = int.Parse(tokens[4]);
					memory.ReceivedMeamoryMax = int.Parse(tokens[5]);
				}
			}
			return memory;
		}

		public int writeSmsInMemoryAsText(string destination, string message) {
			return this.smsAsText("CMGW", destination, message);
		}

		public int writeSmsInMemoryAsPDU(int length, string pdu) {
			return this.smsAsPDU("CMGW", length, pdu);
		}

		/// <summary>
		/// Sends text in three steps: AT+CMGF=1 for text mode,
		/// AT+&lt;command&gt;=&lt;destination&gt; waiting for the '&gt;' prompt, then the body and
		/// CTRL_Z, waiting for "+&lt;command&gt;:" and OK. Text over 160 characters is rejected
		/// before anything is sent. A reference that fails to parse is logged and gives -1.
		/// </summary>
		private int smsAsText(string command, string destination, string message) {
			if (message == null) {
				message = "";
			}
			if (message.Length > GsmModem.MAX_MESSAGE_LENGTH) {
				this.Logger.error(String.Format("MESSAGE \"{0}\" EXCEED {1} CHARACTERS!", message, GsmModem.MAX_MESSAGE_LENGTH), message, GsmModem.MAX_MESSAGE_LENGTH);
				return -1;
			}
			AtRequest req = new AtRequest(true, "AT+CMGF=1");
			AtResponse rsp = new OkResponse();
			bool success = this.putRequest("smsAsText", req, rsp);
			if (success) {
				req = new AtRequest(true, String.Format("AT+{0}={1}",command, destination), command, destination);
				rsp = new AtResponse(GsmModem.SHORT_TIMEOUT, false, ">");
				success = this.putRequest("smsAsText", req, rsp);
				if (success) {
					req = new AtRequest(false, String.Format("{0}{1}",message,GsmModem.CTRL_Z), message, GsmModem.CTRL_Z);
					rsp = new AtResponse(GsmModem.LONG_TIMEOUT, true, "+" + command + ":*", "OK");
					success = this.putRequest("smsAsText", req, rsp);
				}
			}
			if (success) {
				string line = rsp.getResponse(0);
				// "+CMGS:" and "+CMGW:" are both six characters long, so the substring leaves only
				// the number; e.g. "+CMGS: 17" gives 17.
				line = line.Substring(6, line.Length - 6).Trim();
				int position = -1;
				try {
					position = int.Parse(line);
				}
				catch (Exception e) {
					Logger logger = this.Logger;
					logger.exception(e);
					logger.error(String.Format("EXCEPTION PARSING STORED-POSITION ON \"{0}\" TEXT", line), line);
				}
				return position;
			}
			return -1;
		}

		/// <summary>
		/// Same three steps in PDU mode (AT+CMGF=0), with the caller's length in the command and
		/// the PDU text after the prompt. An empty PDU or non-positive length returns -1 before any
		/// command is sent.
		/// </summary>
		private int smsAsPDU(string command, int length, string pdu) {
			Logger logger = this.Logger;
			if (string.IsNullOrEmpty(pdu)) {
				logger.error("PDU UNIT IS UNKNOW!");
				return -1;
			}
			if (length <= 0) {
				logger.error("PDU LENGTH IS UNKNOW!");
				return -1;
			}
			AtRequest req = null;
			AtResponse rsp = null;
			req = new AtRequest(true, "AT+CMGF=0");
			rsp = new OkResponse();
			bool success = this.putRequest("smsAsPDU", req, rsp);
			if (success) {
				req = new AtRequest(true, String.Format("AT+{0}={1}", command, length),command, length);
				rsp = new AtResponse(GsmModem.SHORT_TIMEOUT, false, ">");
				success = this.putRequest("smsAsPDU", req, rsp);
				if (success) {
					req = new AtRequest(false, String.Format("{0}{1}", pdu, GsmModem.CTRL_Z), pdu, GsmModem.CTRL_Z);
					rsp = new AtResponse(GsmModem.LONG_TIMEOUT, true, "+" + command + ":*", "OK");
					success = this.putRequest("smsAsPDU", req, rsp);
				}
			}
			if (success) {
				string line = rsp.getResponse(0);
				line = line.Substring(6, line.Length - 6).Trim();
				return int.Parse(line);
			}
			return -1;
		}

		/// <summary>
		/// Any text containing RING counts, including longer lines.
		/// </summary>
		public bool isRinging(string text) {
			return text != null && text.Contains("RING");
		}

		/// <summary>
		/// Waits for one unsolicited line: turns off message and timeout debugging, sleeps 500 ms
		/// and reads a line with ring set, so a RING is returned rather than skipped. Both debug
		/// flags are then restored.
		/// </summary>
		public string listen(int timeout) {
			bool debugMessage = ServiceContext.DebugMessage;
			bool debugTimeout = ServiceContext.DebugTimeout;
			ServiceContext.DebugMessage = false;
			ServiceContext.DebugTimeout = false;
			MonitorUtility.sleeping(GsmModem.LISTEN_SLEEPING);
			string text = this.take(true, "*", timeout, true);
			ServiceContext.DebugMessage = debugMessage;
			ServiceContext.DebugTimeout = debugTimeout;
			return text;
		}

		/// <summary>
		/// Wraps doRequest with logging and records the elapsed milliseconds and the success flag
		/// on the response, which callers read afterwards; a closed channel fails without touching
		/// the response.
		/// </summary>
		private bool putRequest(string name, AtRequest request, AtResponse response) {
			Logger logger = this.Logger;
			logger.info(String.Format("REQUESTING \"{0}\" COMMAND.", name), name);
			if (!this.Open) {
				logger.error(String.Format("UNABLE TO SERVE REQUEST \"{0}\" DUE CHANNEL IS CLOSED!", request), request);
				return false;
			}
			long start = DateTimeHelperClass.CurrentUnixTimeMillis();
			bool done = this.doRequest(request, response);
			if (!done) {
				logger.error(String.Format("AT COMMAND \"{0}\" FAILURE!", request.Request), request.Request);
			}
			start = DateTimeHelperClass.CurrentUnixTimeMillis() - start;
			response.Time = (int) start;
			response.Success = done;
			logger.info(String.Format("RESULT {0} FOR \"{1}\" COMMAND.", done, name), done ? "SUCCESS" : "FAILURE", name);
			return done;
		}

		/// <summary>
		/// Non-positive times return at once; an exception during the sleep is logged, not thrown.
		/// </summary>
		private void sleepTime(int sleepTime) {
			Logger logger = this.Logger;
			if (sleepTime <= 0) {
				return;
			}
			try {
				logger.debug(String.Format("SLEEPING FOR {0} MILLISECONDS", sleepTime), sleepTime);
				MonitorUtility.sleeping(sleepTime);
			} catch (Exception e) {
				logger.exception(e);
			}
		}

		/// <summary>
		/// Writes the whole command through the wrapped channel directly, bypassing put's periodic
		/// data-mode check.
		/// </summary>
		private bool putAt(string text) {
			return this.modem.put(true, text);
		}

		/// <summary>
		/// Sends the request up to MaxRetry times until an attempt succeeds. Before each attempt,
		/// it waits RetryTimeout (from the second attempt on) and then BeginTimeout, and after each
		/// it waits EndTimout. ListResponse is created when missing. With no expected patterns, a
		/// successful write alone counts as success.
		/// </summary>
		private bool doRequest(AtRequest request, AtResponse response) {
			lock (this) {
				Logger logger = this.Logger;
				if (!this.Open) {
					logger.error(String.Format("UNABLE TO SEND REQUEST \"{0}\" DUE CHANNEL IS CLOSED!", request), request);
					return false;
				}
				int maxRetry = request.MaxRetry;
				bool done = false;
				long start = DateTimeHelperClass.CurrentUnixTimeMillis();
				while (!done && maxRetry > 0) {
					response.incRetries();
					maxRetry--;
					logger.debug(String.Format("TRYING COMMAND #{0} OF {1} ON PROGRESS..", response.Retries, request.MaxRetry), response.Retries, request.MaxRetry);
					if (response.Retries > 1) {
						this.sleepTime(request.RetryTimeout);
					}
					//Sleep the start-to-command suggested time...
					this.sleepTime(request.BeginTimeout);
					//Send request...
					string text = request.Request;

					try {
						// A positive CharTimeout writes the low byte of each code point and pauses
						// after every character, as the +++ escape needs; otherwise the text goes
						// through putAt in one call.
						int charTimeout = request.CharTimeout;
						if (charTimeout <= 0) {
							done = this.putAt(text);
						}
						else {
							logger.debug(String.Format("PUT \"{0}\" WITH CHAR TIMEOUT OF {1} MILLISECONDS..", text, charTimeout), text, charTimeout);
							Stream output = this.OutputStream;
							int len = text.Length;
							int i = 0;
							while (i < len) {
								int j = Char.ConvertToUtf32(text,i);
								output.WriteByte((byte) j);
								MonitorUtility.sleeping(charTimeout);
								i += Char.IsSurrogatePair(text, i) ? 2 : 1;
							}
							done = true;
						}
					} catch (Exception e) {
                        logger.exception(e);
						done = false;
					}
					//Wait response...
					if (done) { //Wait or timeout...
						done = false;
						IList<string> listExpected = response.ListExpected;
						IList<string> listResponse = response.ListResponse;
						if (listResponse == null) {
							listResponse = new List<string>();
							response.ListResponse = listResponse;
						}
						if (listExpected != null && listExpected.Count > 0) {
							// If the first line equals the sent text, the modem is echoing; this
							// is logged and, for newline requests, the next line is read in its
							// place.
							string firstline = this.takeln(response.Timeout);
							if (firstline != null && text.Equals(firstline)) {
								logger.error(String.Format("ECHO MODE ACTIVE FOR COMMAND \"{0}\"", text), text);
								if (request.Newline) {
									firstline = this.takeln(response.Timeout);
								}
							}
							StringMatcher exmatch = null;
							if (!string.IsNullOrEmpty(response.Exit)) {
								exmatch = new StringMatcher(response.Exit);
							}
							response.Firstline = firstline;
							//From now, validate response by profile
							if (firstline != null) {
								// Matchers run in list order, each reading and checking its own
								// input through this instance; after a failed match, the last line
								// taken is inspected.
								IList<TextCompare> list = GsmModem.getListTextCompare(listExpected);
								done = list != null && list.Count > 0;
								if (!done) {
									logger.error(String.Format("UNABLE TO CREATE TextCompare FOR INPUT \"{0}\"", listExpected), listExpected);
								}
								else {
									IEnumerator<TextCompare> iterator = list.GetEnumerator();
									bool retry = false;
									// With retry set, the same compare runs again without
									// advancing the iterator. A RING is logged and matching moves
									// to the next compare. With WhileNotMatch, other non-empty
									// text is skipped and the compare retried unless the text
									// matches Exit or MaxTimeout has passed since the first
									// attempt. Without WhileNotMatch, the first mismatch ends the
									// attempt.
									while (retry || iterator.MoveNext()) {
										retry = false;
										TextCompare compare = iterator.Current;
										AStringBuilder b = new AStringBuilder();
										done = compare.match(this, response, logger, b);
										if (!done) {
											text = this.LastTakeMessage;
											if (this.isRinging(text)) {
												logger.error("RECEIVING UNEXPECTED RING RESPONSE DURING AT COMMAND..");
											}
											else if (response.WhileNotMatch && text != null && text.Length > 0) {
												if (exmatch != null && exmatch.match(text, false)) {
													logger.error(String.Format("EXIT DUE RESPONSE \"{0}\" MATCH WITH FORCEFULLY MATCHER \"{1}\".", text, exmatch), text, exmatch);
													break;
												}
												if (DateTimeHelperClass.CurrentUnixTimeMillis() - start >= response.MaxTimeout) {
													logger.error(String.Format("UNABLE TO MATCH INCOMING DATA WITH COMPARE \"{0}\" DUE MAX TIMEOUT OF {1} MILLISECONDS OCCURS!", text, response.MaxTimeout), text, response.MaxTimeout);
													break;
												}
												logger.error(String.Format("RETRYING DUE TEXT \"{0}\" DOES NOT MATCH WITH \"{1}\" BECAUSE WHILE-NOT-MATCH ACTIVE..", text, compare), text, compare);
												retry = true;
											}
											else {
												logger.error(String.Format("UNABLE TO MATCH \"{0}\" WITH COMPARE \"{1}\"", text, compare), text, compare);
												break;
											}
										}
									}
								}
							}
						}
						else {
							done = true;
							logger.debug("COMMAND DOES NOT NEED ANY RESPONSE.");
						}
					}
					//Sleep the end of command suggested time...
					this.sleepTime(request.EndTimout);
				}
				return done;
			}
		}

		/// <summary>
		/// Reads one message, skipping empty ones. With newline set, a whole line is read;
		/// otherwise as many bytes as expected holds, and on a mismatch the rest of the line is
		/// appended so the logged and returned text is complete. While a call taken by answer is
		/// up, a NO CARRIER line closes the channel. With ring set, the first non-empty result is
		/// returned; without it, RING lines are skipped.
		/// </summary>
		internal string take(bool newline, string expected, int timeout, bool ring) {
			lock (this) {
				Logger logger = this.Logger;
				bool done = false;
				string text = null;
				while (!done) {
					if (newline) {
						text = this.takeln(timeout);
					}
					else {
						AStringBuilder b;
						if (expected != null && expected.Length > 0) {
							b = new AStringBuilder();
							for (int i = 0; i < expected.Length; i++) {
								int r = this.takeByte(timeout);
								if (r == -1) {
									b = null;
									break;
								}
								b.Append(r);
							}
							if (b != null) {
								text = b.ToString();
							}
							if (text != null && !text.Equals(expected)) {
								string line = this.takeln(timeout);
								b.Append(line);
								logger.error(String.Format("EXCPECTED \"{0}\" DOES NOT MATCH WITH \"{1}\", TAKE ERROR RESULT \"{2}{3}\"..", expected, text, text, line), expected, text, text, line);
								text = b.ToString();
							}
						}
					}
					if (text != null && text.Length == 0) {
						done = false;
					}
					else {
						if (this.connect && text != null && text.Length > 0 && text.Equals("NO CARRIER")) {
							logger.error("UNEXPECTED \"NO CARRIER\" DETECTED, FORCEFULLY CLOSING CONNECTION!");
							this.close();
							this.connect = false;
							break;
						}
						if (ring) {
							done = true;
							break;
						}
						if (this.isRinging(text)) {
							logger.error("UNEXPECTED \"RING\" DETECTED, TAKING NEXT MESSAGE..");
							done = false;
						}
						else {
							done = true;
						}
					}
				}
				return text;
			}
		}
	}
}
