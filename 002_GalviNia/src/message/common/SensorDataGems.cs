/*
 * Holds sixteen nullable coefficients named A0 to D3 and moves them between the fields and text
 * lines of the form name=value. toExportLines writes one line per coefficient through
 * addCoefficientLine. importLines reads such lines back, strips the SENSORDATAIMPLEMENTATION-GEMS-
 * prefix and lets setCoefficientValue pick the field by the last two characters of the name.
 * putTextChecksum writes the same sixteen values into the buffer it is given, each one wrapped in
 * dollar signs by putText. Export, checksum, ToString and the IEncoderP Order values all walk the
 * coefficients in the same A0, A1, ... D3 sequence.
 */
using System.Collections.Generic;
using System.Text;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.id;
using GalviNia.utility;
using TorneLor.utility;
using StringUtility = GalviNia.utility.StringUtility;


namespace GalviNia.message.common{
	
	
	/// <summary>
	/// Sensor Data Gems class
	/// </summary>
	public class SensorDataGems : ISensorDataImplementation{
		
		/// <summary>
		/// Each coefficient field carries IEncoderP with an Order from 1 (A0) to 16 (D3) and
		/// DOUBLE_TYPE, plus IEncoder with Exclude=true. A new coefficient needs its own Order
		/// value and its own entries in toExportLines, putTextChecksum, ToString and
		/// setCoefficientValue, because each of those lists the fields by hand.
		/// </summary>
		[IEncoderP(Order=1, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientA0;
		
		[IEncoderP(Order=2, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientA1;
		
		
		[IEncoderP(Order=3, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientA2;

		[IEncoderP(Order=4, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientA3;
		
		[IEncoderP(Order=5, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientB0;
		
		[IEncoderP(Order=6, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientB1;
		
		
		[IEncoderP(Order=7, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientB2;

		[IEncoderP(Order=8, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientB3;
		
		[IEncoderP(Order=9, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientC0;
		
		[IEncoderP(Order=10, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientC1;
		
		
		[IEncoderP(Order=11, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientC2;

		[IEncoderP(Order=12, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientC3;
		
		[IEncoderP(Order=13, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientD0;
		
		[IEncoderP(Order=14, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientD1;
		
		[IEncoderP(Order=15, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientD2;

		[IEncoderP(Order=16, DeviceType=IDeviceType.DOUBLE_TYPE)][IEncoder(Exclude=true)]
		private double? coefficientD3;

		/// <summary>
		/// Gets the CoefficientA0 property.
		/// </summary>
		 public virtual double? CoefficientA0 {
			get {
				return coefficientA0;
			} set {
				coefficientA0 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientA1 property.
		/// </summary>
		 public virtual double? CoefficientA1 {
			get {
				return coefficientA1;
			} set {
				coefficientA1 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientA2 property.
		/// </summary>
		 public virtual double? CoefficientA2 {
			get {
				return coefficientA2;
			} set {
				coefficientA2 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientA3 property.
		/// </summary>
		 public virtual double? CoefficientA3 {
			get {
				return coefficientA3;
			} set {
				coefficientA3 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientB0 property.
		/// </summary>
		 public virtual double? CoefficientB0 {
			get {
				return coefficientB0;
			} set {
				coefficientB0 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientB1 property.
		/// </summary>
		 public virtual double? CoefficientB1 {
			get {
				return coefficientB1;
			} set {
				coefficientB1 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientB2 property.
		/// </summary>
		 public virtual double? CoefficientB2 {
			get {
				return coefficientB2;
			} set {
				coefficientB2 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientB3 property.
		/// </summary>
		 public virtual double? CoefficientB3 {
			get {
				return coefficientB3;
			} set {
				coefficientB3 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientC0 property.
		/// </summary>
		 public virtual double? CoefficientC0 {
			get {
				return coefficientC0;
			} set {
				coefficientC0 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientC1 property.
		/// </summary>
		 public virtual double? CoefficientC1 {
			get {
				return coefficientC1;
			} set {
				coefficientC1 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientC2 property.
		/// </summary>
		 public virtual double? CoefficientC2 {
			get {
				return coefficientC2;
			} set {
				coefficientC2 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientC3 property.
		/// </summary>
		 public virtual double? CoefficientC3 {
			get {
				return coefficientC3;
			} set {
				coefficientC3 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientD0 property.
		/// </summary>
		 public virtual double? CoefficientD0 {
			get {
				return coefficientD0;
			} set {
				coefficientD0 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientD1 property.
		/// </summary>
		 public virtual double? CoefficientD1 {
			get {
				return coefficientD1;
			} set {
				coefficientD1 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientD2 property.
		/// </summary>
		 public virtual double? CoefficientD2 {
			get {
				return coefficientD2;
			} set {
				coefficientD2 = value;
			}
		}

		/// <summary>
		/// Gets the CoefficientD3 property.
		/// </summary>
		 public virtual double? CoefficientD3 {
			get {
				return coefficientD3;
			} set {
				coefficientD3 = value;
			}
		}

		/// <summary>
		/// Gets the SensorDataImplementationTag property.
		/// </summary>
		public virtual string SensorDataImplementationTag {
			get {
				// The tag is a fixed string with no setter, so every instance reports the same
				// value whatever its coefficients hold.
				return "GEMS-PRESSURE-THIRD-POLYNOMIAL-ORDER";
			}
		}
		
		/// <summary>
		/// Both attributes set Exclude=true. The ID is also absent from export, import, checksum
		/// and ToString, so here it is only set and read through SensorDatabaseID.
		/// </summary>
		[IEncoderP(Exclude=true)][IEncoder(Exclude=true)]										//  exported for diagnostic purpose, not relevant for monitor 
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
		/// Make lines for exchange with sensor database.
		/// </summary>
		/// <returns> list of strings </returns>
		public override IList<string> toExportLines() {
			// A new list is built on each call. It always ends with exactly sixteen lines, one per
			// coefficient, even when every value is null.
			var lines = new List<string>();
            // Each key is the SENSORDATAIMPLEMENTATION-GEMS- prefix plus the field name, which is
            // the prefix importLines strips before matching on the last two characters. For
            // example, coefficientB2 = 3 gives the line
            // SENSORDATAIMPLEMENTATION-GEMS-coefficientB2=3.
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientA0", coefficientA0);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientA1", coefficientA1);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientA2", coefficientA2);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientA3", coefficientA3);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientB0", coefficientB0);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientB1", coefficientB1);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientB2", coefficientB2);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientB3", coefficientB3);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientC0", coefficientC0);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientC1", coefficientC1);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientC2", coefficientC2);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientC3", coefficientC3);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientD0", coefficientD0);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientD1", coefficientD1);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientD2", coefficientD2);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-GEMS-coefficientD3", coefficientD3);
			
			return lines;
		}

		/// <summary>
		/// Make object from sensor database lines.
		/// </summary>
		/// <param name="lines"> </param>
		public override void importLines(IList<string> lines) {  // GemsSensorData
			// A null or empty list returns at once and leaves every coefficient as it was.
			if (lines == null || lines.Count == 0) {
				return;
			}

			// Fields are not cleared first, so a coefficient with no line in the input keeps its
			// earlier value. When a name appears twice, the later line wins as long as its value
			// parses.
			foreach (string line  in lines) {
				// Lines without an equals sign, blank lines included, are skipped.
				if (line.Contains("=")) {
					string[] asTokens = StringUtility.splitText(line, '=', true);

					// Only the second token is read as the value. When MathUtility.parseDouble
					// yields null the line is skipped rather than setting the field to null, so
					// import can set a coefficient but never clear one.
					double? coefficientValue = MathUtility.parseDouble(asTokens[1]);
					if (coefficientValue != null) {
						// Replace removes the prefix wherever it occurs in the key.
						// setCoefficientValue then upper-cases what is left, so coefficientA0 and
						// COEFFICIENTA0 both land in coefficientA0.
						setCoefficientValue(asTokens[0].Replace("SENSORDATAIMPLEMENTATION-GEMS-", ""), coefficientValue);
					}
				}
			}
		}

		/// <summary>
		/// Used to put checksum
		/// </summary>
		/// <param name="buffer"> </param>
		protected override void putTextChecksum(StringBuilder buffer) {

			// Each value is written as $value$, or as $$ for null, so every coefficient keeps a
			// fixed slot. A0 = 1 and A1 = null give $1$$$ for the first two slots, and an all-null
			// object gives sixteen $$ pairs.
			putText(buffer, coefficientA0);
			putText(buffer, coefficientA1);
			putText(buffer, coefficientA2);
			putText(buffer, coefficientA3);
			putText(buffer, coefficientB0);
			putText(buffer, coefficientB1);
			putText(buffer, coefficientB2);
			putText(buffer, coefficientB3);
			putText(buffer, coefficientC0);
			putText(buffer, coefficientC1);
			putText(buffer, coefficientC2);
			putText(buffer, coefficientC3);
			putText(buffer, coefficientD0);
			putText(buffer, coefficientD1);
			putText(buffer, coefficientD2);
			putText(buffer, coefficientD3);
		}

		/// <summary>
		/// Used for programming and debugging.
		/// 
		/// </summary>
		public override string ToString() {
            var buffer = new StringBuilder();
            // Appending a null double? adds nothing, so an unset coefficient shows as an empty
            // slot such as "COEFF.A1:" followed directly by the next separator.
            buffer.Append("[COEFF.A0:").Append(coefficientA0).Append(", COEFF.A1:").Append(coefficientA1)
                  .Append(", COEFF.A2:").Append(coefficientA2).Append(", COEFF.A3:").Append(coefficientA3)
                  .Append("[COEFF.B0:").Append(coefficientB0).Append(", COEFF.B1:").Append(coefficientB1)
                  .Append(", COEFF.B2:").Append(coefficientB2).Append(", COEFF.B3:").Append(coefficientB3)
                  .Append("[COEFF.C0:").Append(coefficientC0).Append(", COEFF.C1:").Append(coefficientC1)
                  .Append(", COEFF.C2:").Append(coefficientC2).Append(", COEFF.C3:").Append(coefficientC3)
                  .Append("[COEFF.D0:").Append(coefficientD0).Append(", COEFF.D1:").Append(coefficientD1)
                  .Append(", COEFF.D2:").Append(coefficientD2).Append(", COEFF.D3:").Append(coefficientD3);
			return buffer.ToString();
		}

		/// <summary>
		/// Add
		/// </summary>
		/// <param name="lines"> </param>
		/// <param name="fieldName"> </param>
		/// <param name="coefficient"> </param>
		private void addCoefficientLine(IList<string> lines, string fieldName, double? coefficient) {  // GemsSensorData
			// A null coefficient still produces a line with nothing after the equals sign, so the
			// line count and order never depend on which values are set.
			string coefficientValue = "";
			if (coefficient != null) {
				// The text comes from the default double formatting, which follows the current
				// culture's decimal separator.
				coefficientValue = coefficient.ToString();
			}

			lines.Add(fieldName + "=" + coefficientValue);
		}

		/// <summary>
		/// Set
		/// </summary>
		/// <param name="coefficientName"> </param>
		private void setCoefficientValue(string coefficientName, double? value) {  // GemsSensorData

			// Upper-casing first lets the suffix letter match in either case. The ordinal EndsWith
			// checks then compare exact characters.
			coefficientName = coefficientName.ToUpper();

			// Only the last two characters decide the field, so any name ending in A0, such as
			// COEFFICIENTA0 or XA0, sets coefficientA0. The checks run from A0 to D3 and the first
			// match wins.
			if (coefficientName.EndsWith("A0", System.StringComparison.Ordinal)) {
				coefficientA0 = value;
			} else if (coefficientName.EndsWith("A1", System.StringComparison.Ordinal)) {
				coefficientA1 = value;
			} else if (coefficientName.EndsWith("A2", System.StringComparison.Ordinal)) {
				coefficientA2 = value;
			} else if (coefficientName.EndsWith("A3", System.StringComparison.Ordinal)) {
				coefficientA3 = value;
			} else if (coefficientName.EndsWith("B0", System.StringComparison.Ordinal)) {
				coefficientB0 = value;
			} else if (coefficientName.EndsWith("B1", System.StringComparison.Ordinal)) {
				coefficientB1 = value;
			} else if (coefficientName.EndsWith("B2", System.StringComparison.Ordinal)) {
				coefficientB2 = value;
			} else if (coefficientName.EndsWith("B3", System.StringComparison.Ordinal)) {
				coefficientB3 = value;
			} else if (coefficientName.EndsWith("C0", System.StringComparison.Ordinal)) {
				coefficientC0 = value;
			} else if (coefficientName.EndsWith("C1", System.StringComparison.Ordinal)) {
				coefficientC1 = value;
			} else if (coefficientName.EndsWith("C2", System.StringComparison.Ordinal)) {
				coefficientC2 = value;
			} else if (coefficientName.EndsWith("C3", System.StringComparison.Ordinal)) {
				coefficientC3 = value;
			} else if (coefficientName.EndsWith("D0", System.StringComparison.Ordinal)) {
				coefficientD0 = value;
			} else if (coefficientName.EndsWith("D1", System.StringComparison.Ordinal)) {
				coefficientD1 = value;
			} else if (coefficientName.EndsWith("D2", System.StringComparison.Ordinal)) {
				coefficientD2 = value;
			} else if (coefficientName.EndsWith("D3", System.StringComparison.Ordinal)) {
				// A name ending in none of the sixteen suffixes matches no branch and is dropped
				// without notice.
				coefficientD3 = value;
			}
		}

		/// <summary>
		/// Format and put 
		/// </summary>
		private void putText(StringBuilder buffer, object value) {
			// The opening and closing dollar signs are written even for null, which keeps each
			// value's slot visible in the checksum text.
			buffer.Append("$");
			if (value != null) {
				buffer.Append(value);
			}

			buffer.Append("$");
		}
		
	}

}
