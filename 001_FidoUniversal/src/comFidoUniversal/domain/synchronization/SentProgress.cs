/*
 * Holds the counters of a file transfer: start time, files and bytes sent against their totals,
 * and a message.
 */
using System;

namespace comFidoUniversal.domain.synchronization
{
    public class SentProgress
	{
		private System.DateTime startDateTime;
		private int fileSent;
		private int fileSize;
		private int byteSent;
		private int byteSize;
		private string message;
		public SentProgress ()
		{
			this.startDateTime = System.DateTime.Now;
		}

		/// <summary>
		/// Returns 0 before anything is sent (including the -1 left by initialize) and 100 once
		/// sent exceeds size, so division only happens when byteSize is at least 1; for example,
		/// 150 of 600 bytes gives 15000 / 600 = 25.
		/// </summary>
		public virtual int BytePercentage{
			get{
				if (this.byteSent <= 0) {
					return 0;
				}
				if (this.byteSent > this.byteSize) {
					return 100;
				}
				// The long cast keeps byteSent * 100 from overflowing int for large byte counts.
				return (int)((long)this.byteSent * 100 / this.byteSize);
			}
		}

		public virtual System.DateTime StartDateTime{
			get{
				return this.startDateTime;
			}
		}

		public virtual int FileSent{
			get{
				return this.fileSent;
			}
			set{
				this.fileSent = value;
			}
		}

		public virtual void  incFileSent ()
		{
			this.fileSent ++;
		}

		/// <summary>
		/// The constructor leaves the counters at 0, but this sets every counter to -1 as not yet
		/// known and restarts the clock.
		/// </summary>
		public virtual void  initialize ()
		{
			this.startDateTime = System.DateTime.Now;
			this.message = null;
			this.byteSent = - 1;
			this.byteSize = - 1;
			this.fileSent = - 1;
			this.fileSize = - 1;
		}

		public virtual int FileSize{
			get{
				return this.fileSize;
			}
			set{
				this.fileSize = value;
			}
		}

		public virtual int ByteSent{
			get{
				return this.byteSent;
			}
			set{
				this.byteSent = value;
			}
		}

		public virtual int ByteSize{
			get{
				return this.byteSize;
			}
			set{
				this.byteSize = value;
			}
		}

		public virtual string Message{
			get{
				return this.message;
			}
			set{
				this.message = value;
			}
		}
	}
}
