/*
 * Holds two nullable failure masks for encoding and a status report id that the encoder skips, and
 * places itself into a StatusReport when attach is called.
 */
using GalviNia.encode.annotation;

namespace GalviNia.message.status
{
		public class ActivityStatusFlash : IAttachStatusReport
		{
						
			[IEncoder(Order = 1, DeviceType = (int)DeviceType.SLOT64)]
			private int? writeFailureMask;
			
			[IEncoder(Order = 2, DeviceType = (int)DeviceType.SLOT64)]
			private int? readFailureMask;
			
			/// <summary>
			/// Marked Exclude, so this id stays on the object but is left out of the encoded form.
			/// </summary>
			[IEncoder(Exclude = true)]
			private int? statusReportID;
			
			public virtual int? WriteFailureMask {
				get{ return writeFailureMask; }
				
				set{
					this.writeFailureMask = value;
				}
			}

			public virtual int? ReadFailureMask {
				get{ return readFailureMask; }
				
				set{
					this.readFailureMask = value;
				}
			}

			public virtual int? StatusReportID {
				get{ return statusReportID; }
				
				set{
					this.statusReportID = value;
				}
			}
			
			public virtual void attach(StatusReport report){
				report.ActivityStatusFlash = this;
			}
		}
	
}
