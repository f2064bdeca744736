using System.Collections.Generic;
using System.Text;
using GalviNia.encode.annotation;
using GalviNia.message.id;
using GalviNia.utility;

namespace GalviNia.message.common{
	
	
	/// <summary>
	/// Sensor Data Sts class
	/// </summary>
	public class SensorDataSts : ISensorDataImplementation{

		/// <summary>
		/// Gets the SensorDataImplementationTag property.
		/// </summary>
		public virtual string SensorDataImplementationTag {
			get {
				// This implementation holds no coefficients: its checksum text is empty and import
				// ignores its input.
				return "STS-PRESSURE-NOT-YET-IMPLEMENTED";
			}
		}
		
		/**
		 * exported for diagnostic purpose, not relevant for monitor
		 */
		[IEncoder(Exclude=true)]
        [IEncoderP(Exclude=true)]
		private int? sensorDatabaseID;

		/// <summary>
		/// Gets or sets the SensorDatabaseID property.
		/// </summary>
		public virtual int? SensorDatabaseID {
			get {
				return sensorDatabaseID;
			}
			set {
				sensorDatabaseID = value;
			}
		}
		
		/// <summary>
		/// Used to put checksum
		/// 			
		/// 			</summary>
		/// <param name="buffer"> </param>
		protected override void putTextChecksum(StringBuilder buffer) {
		}

		/**
		 * Make lines for exchange with sensor database.
		 * 
		 * @return list of strings
		 */
		public override IList<string> toExportLines() {
			List<string> lines = new List<string>();

            // Export always returns this single line with an empty value, whatever state the
            // object is in.
            lines.Add("SENSORDATAIMPLEMENTATION-coefficientD3=");
			
			return lines;
		}

		/// <summary>
		/// Make object from sensor database lines.
		/// 			</summary>
		/// <param name="lines"> </param>
		public override void importLines(IList<string> lines) {  // StsSensorData
		}
	}

}
