using GalviNia.io.ethernet;
using GalviNia.message.tcp;
using System;


namespace GalviNia.logger {


//
// The logger listener displays elsewhere the logs, such as a socket.
//
	public class LoggerListener : ILoggerListener {

		/// <summary>
		/// May be null; Open then depends only on the error count, and close reports false.
		/// </summary>
		private readonly EthernetBridge io;
		private readonly TcpLogging logging;

		//
		// The errors count.
		//
		private int errors;

		//
		// The maximum errors count.
		//
		public const int MAX_ERRORS = 5;

		//
		// Creates a LoggerListener instance.
		//
		//@param listenerID the listener ID
		//@param io the ethernet bridge
		//@param logging the tcp logging
		public LoggerListener(int? listenerID, EthernetBridge io, TcpLogging logging) {
			ListenerID = listenerID;
			this.io = io;
			this.logging = logging;
			this.errors = 0;
		}

		//
		// Tests whether or not the listener is open.
		//
		//@return if the listener is open, and no IO errors occurred.
		public virtual bool Open {
			get {
				// The listener counts as closed once errors exceed MAX_ERRORS, so the sixth failed
				// write retires it on the dispatcher's next pass.
				return (this.io == null || this.io.Open) && !(this.errors > MAX_ERRORS);
			}
		}

		//
		// Gets the listener ID.
		//
		//@return the listener ID
		public virtual int? ListenerID {
			get;
		}

		//
		// Closes the listener.
		//
		//@return if the listener has been closed
		public virtual bool close() {
			bool closed = false;
			if (this.io != null) {
				closed = this.io.close();
			}
			return closed;
		}

		//
		// Increments the error count.
		//
		public virtual void incErrors() {
			this.errors++;
		}

		//
		// Gets the TCP header to send.
		//
		//@param entry the logger entry
		//@return the TCP header
		private TcpHeader getTcpHeader(LoggerEntry entry) {
			// Entries without a category or source are skipped, and write treats that as success.
			if (entry.CategoryID == null || entry.SourceID == null) {
				return null;
			}

			if (logging.CategoryMask != null) {
				// zeroed means nothing, at least, for the moment
				int? flag = logging.CategoryMask & entry.CategoryID;
				// The entry is dropped when it shares no category bit with the subscribed mask; a
				// null mask accepts every category.
				if (flag == 0) {
					return null;
				}
			}

			if (logging.DeviceID != null) {
				// Entries from the subscription's own device ID are not sent back, when that ID is
				// positive.
				if (logging.DeviceID > 0 && logging.DeviceID.Equals(entry.DeviceID)) {
					return null;
				}
			}

			int flags = (int)entry.SourceID;
			if (logging.SourceMask != null) {
				// zeroed means nothing, at least, for the moment
				int? flag = logging.SourceMask & flags;
				if (flag == 0) {
					return null;
				}
			}
			// Entries with any of these source bits are never forwarded.
			if ((flags & 0x1000) != 0) {
				return null;
			}
			if ((flags & 0x2000) != 0) {
				return null;
			}
			if ((flags & 0x10000) != 0) {
				return null;
			}

			//
			// we now create the TCP header to send
			//

			TcpLogging @new = new TcpLogging();

			@new.CategoryMask = entry.CategoryID;
			@new.DeviceID = entry.DeviceID;
			@new.FileDate = entry.Date;
			@new.Name = entry.Filename;
			@new.SourceMask = entry.SourceID;

			string message = entry.Message;
			if (entry.Parameters != null && entry.Parameters.Length > 0) {
				// This uses string.Format, unlike the console path; a format failure throws and is
				// caught by write, which counts as an error.
				message = string.Format(message, entry.Parameters);
			}
			@new.Data = message;

			// Request type 1 carries the log entry as a TcpLogging body.
			return this.io.newTcpRequest(1, @new);
		}

		//
		// Writes the logger entry.
		//
		//@param entry the logger entry
		//@return if the logger entry has been written
		public virtual bool write(LoggerEntry entry) {
			bool writeable;
			try {
				TcpHeader header = getTcpHeader(entry);
				if (header != null) {
					writeable = this.io.putMessage<TcpHeader, TcpMessage>(header);
				} else {
					// A filtered entry is not an error, so it does not raise the error count.
					writeable = true;
				}
			} catch (Exception ex) {
				LoggingException.exception(ex);
				// Failures return false, and the dispatcher then increments this listener's error
				// count.
				writeable = false;
			}
			return writeable;
		}

	}

}
