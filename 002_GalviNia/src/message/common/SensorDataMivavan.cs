/*
 * Stores sixteen optional double coefficients in four groups of four, A0–A3 through D0–D3, as one
 * ISensorDataImplementation, plus a database ID that no encoding or text output includes. The
 * coefficients leave the object three ways: through the IEncoderP orders 1 to 16, as the sixteen
 * name=value lines that toExportLines writes and importLines reads back, and as the '$'-delimited
 * text that putTextChecksum builds. Export writes every coefficient under a fixed prefix. Import
 * accepts lines in any order and names in any case, because setCoefficientValue matches only the
 * last two characters of the upper-cased name.
 */
using System.Collections.Generic;
using System.Text;
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.id;
using GalviNia.utility;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.message.common
{
    /// <summary>
    /// Implements the type held by SensorData.sensorDataImpl and overrides the base members
    /// toExportLines, importLines and putTextChecksum.
    /// </summary>
    public class SensorDataMivavan : ISensorDataImplementation
    {
        /// <summary>
        /// The coefficients run A0..A3, B0..B3, C0..C3, D0..D3 with IEncoderP orders 1 to 16 in
        /// that sequence, all DOUBLE_TYPE. toExportLines, putTextChecksum and ToString use the same
        /// sequence, so a new coefficient must be added in each place and at the matching order.
        /// </summary>
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 1, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientA0;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 2, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientA1;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 3, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientA2;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 4, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientA3;

        [IEncoderP(Order = 5, DeviceType = IDeviceType.DOUBLE_TYPE)]
        [IEncoder(Exclude = true)]
        private double? coefficientB0;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 6, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientB1;

        [IEncoderP(Order = 7, DeviceType = IDeviceType.DOUBLE_TYPE)]
        [IEncoder(Exclude = true)]
        private double? coefficientB2;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 8, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientB3;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 9, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientC0;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 10, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientC1;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 11, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientC2;

        [IEncoderP(Order = 12, DeviceType = IDeviceType.DOUBLE_TYPE)]
        [IEncoder(Exclude = true)]
        private double? coefficientC3;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 13, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientD0;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 14, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientD1;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 15, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientD2;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 16, DeviceType = IDeviceType.DOUBLE_TYPE)]
        private double? coefficientD3;

        /// <summary>
        /// This field is excluded from both encoders and is absent from the export lines, the
        /// checksum text and ToString; it is reachable only through its property.
        /// </summary>
        [IEncoder(Exclude = true)]
        [IEncoderP(Exclude = true)]
        private int? sensorDatabaseID;

        public virtual double? CoefficientA0
        {
            get
            {
                return coefficientA0;
            }
            set
            {
                coefficientA0 = value;
            }
        }

        public virtual double? CoefficientA1
        {
            get
            {
                return coefficientA1;
            }
            set
            {
                coefficientA1 = value;
            }
        }

        public virtual double? CoefficientA2
        {
            get
            {
                return coefficientA2;
            }
            set
            {
                coefficientA2 = value;
            }
        }

        public virtual double? CoefficientA3
        {
            get
            {
                return coefficientA3;
            }
            set
            {
                coefficientA3 = value;
            }
        }

        public virtual double? CoefficientB0
        {
            get
            {
                return coefficientB0;
            }
            set
            {
                coefficientB0 = value;
            }
        }

        public virtual double? CoefficientB1
        {
            get
            {
                return coefficientB1;
            }
            set
            {
                coefficientB1 = value;
            }
        }

        public virtual double? CoefficientB2
        {
            get
            {
                return coefficientB2;
            }
            set
            {
                coefficientB2 = value;
            }
        }

        public virtual double? CoefficientB3
        {
            get
            {
                return coefficientB3;
            }
            set
            {
                coefficientB3 = value;
            }
        }

        public virtual double? CoefficientC0
        {
            get
            {
                return coefficientC0;
            }
            set
            {
                coefficientC0 = value;
            }
        }

        public virtual double? CoefficientC1
        {
            get
            {
                return coefficientC1;
            }
            set
            {
                coefficientC1 = value;
            }
        }

        public virtual double? CoefficientC2
        {
            get
            {
                return coefficientC2;
            }
            set
            {
                coefficientC2 = value;
            }
        }

        public virtual double? CoefficientC3
        {
            get
            {
                return coefficientC3;
            }
            set
            {
                coefficientC3 = value;
            }
        }

        public virtual double? CoefficientD0
        {
            get
            {
                return coefficientD0;
            }
            set
            {
                coefficientD0 = value;
            }
        }

        public virtual double? CoefficientD1
        {
            get
            {
                return coefficientD1;
            }
            set
            {
                coefficientD1 = value;
            }
        }

        public virtual double? CoefficientD2
        {
            get
            {
                return coefficientD2;
            }
            set
            {
                coefficientD2 = value;
            }
        }

        public virtual double? CoefficientD3
        {
            get
            {
                return coefficientD3;
            }
            set
            {
                coefficientD3 = value;
            }
        }

        /// <summary>
        /// Returns the same fixed string for every instance; nothing else in this class reads it.
        /// </summary>
        public virtual string SensorDataImplementationTag
        {
            get
            {
                return "MIVAVAN-PRESSURE-THIRD-POLYNOMIAL-ORDER";
            }
        }

        public virtual int? SensorDatabaseID
        {
            get
            {
                return sensorDatabaseID;
            }
            set
            {
                sensorDatabaseID = value;
            }
        }

        /// <summary>
        /// Always writes all sixteen lines, in the encoder order, as
        /// "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientXn=value". An unset coefficient gives an
        /// empty value, e.g. "...coefficientB2=".
        /// </summary>
        public override IList<string> toExportLines()
        {
            // A fresh list is built on each call, so a caller may change it without touching this
            // object.
            IList<string> lines = new List<string>();

            // Each call appends exactly one line; addCoefficientLine handles the unset case.
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientA0", coefficientA0);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientA1", coefficientA1);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientA2", coefficientA2);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientA3", coefficientA3);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientB0", coefficientB0);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientB1", coefficientB1);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientB2", coefficientB2);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientB3", coefficientB3);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientC0", coefficientC0);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientC1", coefficientC1);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientC2", coefficientC2);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientC3", coefficientC3);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientD0", coefficientD0);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientD1", coefficientD1);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientD2", coefficientD2);
            addCoefficientLine(lines, "SENSORDATAIMPLEMENTATION-MIVAVAN-coefficientD3", coefficientD3);

            return lines;
        }

        /// <summary>
        /// Counterpart of toExportLines: it reads name=value lines back into the coefficients.
        /// </summary>
        public override void importLines(IList<string> lines)
        {
            // Null or empty input leaves every coefficient unchanged.
            if (lines == null || lines.Count == 0)
            {
                return;
            }

            // Lines are handled in order, so a coefficient named twice keeps the last parsed
            // value. Coefficients not named in the input keep their current values and are not
            // cleared.
            foreach (string rawLine in lines)
            {
                // Lines with no '=' are ignored, and the export prefix is not required for a line
                // to be used.
                if (rawLine.Contains("="))
                {
                    string[] parts = StringUtility.splitText(rawLine, '=', true);

                    // parts[1] is taken as the value text; when parseDouble yields null the line
                    // sets nothing and the existing value stays.
                    double? value = MathUtility.parseDouble(parts[1]);

                    if (value != null)
                    {
                        // Stripping the prefix leaves a name such as "coefficientB2". Because
                        // setCoefficientValue matches by suffix, a line without the prefix, such
                        // as "coefficientB2=1.5", is accepted as well.
                        setCoefficientValue(parts[0].Replace("SENSORDATAIMPLEMENTATION-MIVAVAN-", ""), value);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps each value in '$' through putText, in field order, with no separator between
        /// pairs. With only A0 = 1.5 set, in a culture that uses '.' as the decimal point, the text
        /// is "$1.5$" followed by fifteen "$$" pairs. Reordering these calls changes the text for
        /// the same values.
        /// </summary>
        protected override void putTextChecksum(StringBuilder buffer)
        {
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

        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            // Lists all sixteen values in field order; an unset one appends nothing, so its label
            // is followed by an empty value.
            buffer.Append("[COEFF.A0:").Append(coefficientA0).Append(", COEFF.A1:").Append(coefficientA1).Append(", COEFF.A2:").Append(coefficientA2).Append(", COEFF.A3:").Append(coefficientA3).Append("[COEFF.B0:").Append(coefficientB0).Append(", COEFF.B1:").Append(coefficientB1).Append(", COEFF.B2:").Append(coefficientB2).Append(", COEFF.B3:").Append(coefficientB3).Append("[COEFF.C0:").Append(coefficientC0).Append(", COEFF.C1:").Append(coefficientC1).Append(", COEFF.C2:").Append(coefficientC2).Append(", COEFF.C3:").Append(coefficientC3).Append("[COEFF.D0:").Append(coefficientD0).Append(", COEFF.D1:").Append(coefficientD1).Append(", COEFF.D2:").Append(coefficientD2).Append(", COEFF.D3:").Append(coefficientD3);

            return buffer.ToString();
        }


        /// <summary>
        /// An unset coefficient gives an empty text after '=', so the export always keeps sixteen
        /// lines. A set value uses the nullable's ToString, which formats with the current culture,
        /// so importLines must parse that same form.
        /// </summary>
        private void addCoefficientLine(IList<string> lines, string fieldName, double? coefficient)
        {
            string co = "";
            if (coefficient != null)
            {
                co = coefficient.ToString();
            }

            lines.Add(fieldName + "=" + co);
        }

        /// <summary>
        /// Upper-cases the name and sets the coefficient whose two-character suffix it ends with.
        /// Worked: "coefficientb2" becomes "COEFFICIENTB2", ends with "B2" and sets coefficientB2.
        /// Names matching none of the sixteen suffixes are ignored, and any name with a matching
        /// ending is accepted whatever precedes it.
        /// </summary>
        private void setCoefficientValue(string coefficientName, double? value)
        {
            coefficientName = coefficientName.ToUpper();

            // The sixteen suffixes are all distinct two-character strings, so at most one test can
            // match a given name and the order of the tests does not change the result.
            if (coefficientName.EndsWith("A0", System.StringComparison.Ordinal))
            {
                coefficientA0 = value;
            }
            else if (coefficientName.EndsWith("A1", System.StringComparison.Ordinal))
            {
                coefficientA1 = value;
            }
            else if (coefficientName.EndsWith("A2", System.StringComparison.Ordinal))
            {
                coefficientA2 = value;
            }
            else if (coefficientName.EndsWith("A3", System.StringComparison.Ordinal))
            {
                coefficientA3 = value;
            }
            else if (coefficientName.EndsWith("B0", System.StringComparison.Ordinal))
            {
                coefficientB0 = value;
            }
            else if (coefficientName.EndsWith("B1", System.StringComparison.Ordinal))
            {
                coefficientB1 = value;
            }
            else if (coefficientName.EndsWith("B2", System.StringComparison.Ordinal))
            {
                coefficientB2 = value;
            }
            else if (coefficientName.EndsWith("B3", System.StringComparison.Ordinal))
            {
                coefficientB3 = value;
            }
            else if (coefficientName.EndsWith("C0", System.StringComparison.Ordinal))
            {
                coefficientC0 = value;
            }
            else if (coefficientName.EndsWith("C1", System.StringComparison.Ordinal))
            {
                coefficientC1 = value;
            }
            else if (coefficientName.EndsWith("C2", System.StringComparison.Ordinal))
            {
                coefficientC2 = value;
            }
            else if (coefficientName.EndsWith("C3", System.StringComparison.Ordinal))
            {
                coefficientC3 = value;
            }
            else if (coefficientName.EndsWith("D0", System.StringComparison.Ordinal))
            {
                coefficientD0 = value;
            }
            else if (coefficientName.EndsWith("D1", System.StringComparison.Ordinal))
            {
                coefficientD1 = value;
            }
            else if (coefficientName.EndsWith("D2", System.StringComparison.Ordinal))
            {
                coefficientD2 = value;
            }
            else if (coefficientName.EndsWith("D3", System.StringComparison.Ordinal))
            {
                coefficientD3 = value;
            }

        }

        /// <summary>
        /// A null value appends only the two markers "$$", so an unset coefficient still keeps its
        /// place in the text; a set value is appended through its ToString.
        /// </summary>
        private void putText(StringBuilder buffer, object value)
        {
            buffer.Append("$");

            if (value != null)
            {
                buffer.Append(value);
            }

            buffer.Append("$");
        }
    }
}
