/*
 * Describes a digital pressure sampler on top of the shared PressureSampler fields, adding only
 * the CounterConfigurable flag. It copies its fields into a new instance and exports them as
 * name=value text.
 */
using System.Collections.Generic;
using System.Text;

using GalviNia.domain;
using GalviNia.message.common;


namespace FidoUniversal.domain.pressure
{
	
	public class DigitalPressureSampler : PressureSampler
	{
		/// <summary>
		/// counterConfigurable starts true, not the default false of a bool field.
		/// </summary>
		public DigitalPressureSampler()
		{
			this.counterConfigurable = true;
		}

		private bool counterConfigurable;

		public virtual bool CounterConfigurable {
			set {
				this.counterConfigurable = value;
			}
			get {
				return counterConfigurable;
			}
		}



		/// <summary>
		/// The clone copies the base fields, multiplier, polarity, review ID and the counter flag;
		/// currentState is not set on it.
		/// </summary>
		public override PressureSampler cloneSampler ()
		{
			PressureSampler clone = new DigitalPressureSampler () {
				Active					= active,
				Denied					= denied,
				OperatorCode			= operatorCode,
				Multiplier  			= multiplier,
				Polarity   				= polarity,
				PressureSamplerID      	= pressureSamplerID,
				ScadaAddress           	= scadaAddress,
				Type                   	= type,
				UnconfirmedEventCounter	= unconfirmedEventCounter,
				Unit                   	= unit,
				SamplerValue		  	= samplerValue,
				PressureSamplerReviewID = pressureSamplerReviewID,

				CounterConfigurable = counterConfigurable

			};

			return clone;
		}

		/// <summary>
		/// Exports currentState even though the clone does not copy it; a null value prints as
		/// nothing after the equals sign.
		/// </summary>
		public override IList<string> toExportLines ()
		{
			IList<string> result = new List<string>();

			addExportLine(result, "pressureSamplerID", pressureSamplerID);
			addExportLine(result, "scadaAddress", scadaAddress);
			addExportLine(result, "operatorCode", operatorCode);
			addExportLine(result, "samplerValue", samplerValue);
			addExportLine(result, "type", type);
			addExportLine(result, "unit", unit);
			addExportLine(result, "active", active);
			addExportLine(result, "multiplier", multiplier);

			addExportLine(result, "polarity", polarity);
			addExportLine(result, "currentState", currentState);

			return result;
		}

		private void addExportLine (IList<string> lines, string field, object value)
		{
			StringBuilder line = new StringBuilder ();
			line.Append(field).Append("=").Append(value == null ? "" : value.ToString());

			lines.Add(line.ToString());
		}
	}
}
