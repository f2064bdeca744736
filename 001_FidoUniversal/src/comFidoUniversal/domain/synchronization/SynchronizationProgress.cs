/*
 * Tracks one synchronization run: which step Type is active (one of the SYNCHRONIZATION_ codes), a
 * counter against a total, and a state mask that the class stores but does not interpret.
 */
using System;

namespace comFidoUniversal.domain.synchronization
{
    public class SynchronizationProgress
	{
		public const int SYNCHRONIZATION_UNKNOWN = - 1;
		public const int SYNCHRONIZATION_CONNECTION = 0;
		public const int SYNCHRONIZATION_USERS = 1;
		public const int SYNCHRONIZATION_POINTS = 2;
		public const int SYNCHRONIZATION_DEVICE_INSTALLATION = 3;
		public const int SYNCHRONIZATION_DEVICE_MONITOR = 4;
		public const int SYNCHRONIZATION_POINT_MEASURE = 5;
		public const int SYNCHRONIZATION_DEVICE_MEASURE_ACCURACY_CHECK = 6;
		public const int SYNCHRONIZATION_DISCONNECTION = 7;
		public const int SYNCHRONIZATION_OPERATOR_DEVICE_MEASURES = 8;
		public const int SYNCHRONIZATION_OPERATOR_MANUAL_MEASURES = 9;
		public const int SYNCHRONIZATION_ORDER_CONFIGURATION = 10;
		public const int SYNCHRONIZATION_ORDER_LIST = 11;
		public const int SYNCHRONIZATION_LATEST_MEASURES = 12;
		public const int SYNCHRONIZATION_DEVICE_UNINSTALLATION = 13;
		private int type;
		private int counter;
		private int total;
		private int stateMask;
		/// <summary>
		/// Type is not set here, so a new instance reports 0, the CONNECTION code, not
		/// SYNCHRONIZATION_UNKNOWN.
		/// </summary>
		public SynchronizationProgress ()
		{
			this.reset ();
		}

		/// <summary>
		/// Clears the progress numbers but keeps Type, so a reset during a step stays on that step.
		/// </summary>
		public virtual void  reset ()
		{
			this.counter = 0;
			this.total = 0;
			this.stateMask = 0;
		}


		public virtual int Type{
			get{
				return this.type;
			}
			set{
				this.type = value;
			}
		}
		public virtual int Counter{
			get{
				return this.counter;
			}
			set{
				this.counter = value;
			}
		}

		public virtual int Total{
			get{
				return this.total;
			}
			set{
				this.total = value;
			}
		}

		public virtual int StateMask{
			get{
				return this.stateMask;
			}
			set{
				this.stateMask = value;
			}
		}


	}
}
