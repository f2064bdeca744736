/*
 * Collects the latest device monitor events under one mutex. peek hands them over as a snapshot
 * and resets the stored state, so each event is reported once to the reader.
 */
using GalviNia.message.bin;
using GalviNia.message.tcp;

namespace GalviNia.action.application
{
	public class DeviceMonitorMemory : IDeviceMonitorListener
	{
		/// <summary>
		/// Values stored in connectionState; peek resets it to STATE_UNKNOW.
		/// </summary>
		public const int STATE_UNKNOW = 0;
		public const int STATE_ATTEMPT = 1;
		public const int STATE_SUCCESS = 2;
		public const int STATE_FAILURE = 3;

		private readonly object MUTEX = new object();

		private bool abort;
		private BinBirth birth;

		private TcpDeviceConnection connection;
		private int connectionState;
		private bool exit;

		private BinDeviceMonitor monitor;


		public virtual bool Abort
		{
			get
			{
				return abort;
			}
		}

		public virtual bool Exit
		{
			get
			{
				return exit;
			}
		}

		public virtual TcpDeviceConnection Connection
		{
			get
			{
				return connection;
			}
		}

		public virtual BinDeviceMonitor Monitor
		{
			get
			{
				return monitor;
			}
		}

		public virtual BinBirth Birth
		{
			get
			{
				return birth;
			}
		}

		public virtual int ConnectionState
		{
			get
			{
				return connectionState;
			}
		}

		public virtual void onAbort()
		{
			lock (MUTEX)
			{
				abort = true;
			}
		}

		public virtual void onExit()
		{
			lock (MUTEX)
			{
				exit = true;
			}
		}

		/// <summary>
		/// Each connection callback overwrites both state and connection, so only the most recent
		/// event survives until peek.
		/// </summary>
		public virtual void onConnectionAttempt(TcpDeviceConnection connection)
		{
			lock (MUTEX)
			{
				this.connectionState = STATE_ATTEMPT;
				this.connection = connection;
			}
		}

		public virtual void onConnectionSuccess(TcpDeviceConnection connection)
		{
			lock (MUTEX)
			{
				this.connectionState = STATE_SUCCESS;
				this.connection = connection;
			}
		}

		public virtual void onConnectionFailure(TcpDeviceConnection connection)
		{
			lock (MUTEX)
			{
				this.connectionState = STATE_FAILURE;
				this.connection = connection;
			}
		}

		/// <summary>
		/// Records a failure with no connection attached.
		/// </summary>
		public virtual void onConnectionFailure()
		{
			onConnectionFailure(null);
		}

		/// <summary>
		/// Null monitors are ignored, so the last non-null value stays until peek clears it.
		/// onBirth behaves the same way.
		/// </summary>
		public virtual void onMonitor(BinDeviceMonitor monitor)
		{
			lock (MUTEX)
			{
				if (monitor != null)
				{
					this.monitor = monitor;
				}
			}
		}

		public virtual void onBirth(BinBirth birth)
		{
			lock (MUTEX)
			{
				if (birth != null)
				{
					this.birth = birth;
				}
			}
		}

		/// <summary>
		/// Copies and resets in one locked step, so no event can land between the read and the
		/// reset and be lost. The copy is a new instance that nothing else holds, so its getters
		/// give one consistent view.
		/// </summary>
		public virtual DeviceMonitorMemory peek()
		{
			DeviceMonitorMemory copy = new DeviceMonitorMemory();
			lock (MUTEX)
			{
				copy.abort = this.abort;
				copy.exit = this.exit;
				copy.connectionState = this.connectionState;
				copy.connection = this.connection;
				copy.monitor = this.monitor;
				copy.birth = this.birth;
				this.abort = false;
				this.exit = false;
				this.connectionState = STATE_UNKNOW;
				this.connection = null;
				this.monitor = null;
				this.birth = null;
			}
			return copy;
		}
	}

}
