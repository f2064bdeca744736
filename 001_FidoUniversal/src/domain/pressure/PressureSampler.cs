/*
 * Base class for the channel types of a pressure device. Its state lives in fields, and each
 * virtual property reads or writes one of them unchanged. SamplerActive, Name and the Type checks
 * are the exceptions: they derive their values from those fields. Subclasses supply the copy and
 * the export text.
 */
using System.Collections.Generic;

using FidoUniversal.domain.id;
using FidoUniversal.jalroza.domain.id;
using GalviNia.message.id;

namespace FidoUniversal.domain.pressure
{

	/// <summary>
	/// One channel of a pressure device: its sampler id and type, the SCADA address it is
	/// published on, its state flags and its last value. Active is the stored 0/1 flag that
	/// SamplerActive reads and writes as a bool.
	/// </summary>
	public abstract class PressureSampler
	{
		/// <summary>
		/// These fields can be reached from subclasses and from the same assembly, so code there
		/// can bypass the setters, and any logic added to a setter is skipped.
		/// </summary>
		protected internal int? pressureSamplerID;
		protected internal int? pressureSamplerReviewID;
		protected internal int? scadaAddress;
		protected internal string operatorCode;
		protected internal float? samplerValue;
		protected internal int? type;
		protected internal int? unit;
		/// <summary>
		/// Shared by Active and SamplerActive, so writing either one changes what the other
		/// returns.
		/// </summary>
		protected internal int? active;
		/// <summary>
		/// Unlike the nullable fields, denied and polarity cannot be unset; a new sampler starts at
		/// false and 0.
		/// </summary>
		protected internal bool denied;
		protected internal int? unconfirmedEventCounter;
		protected internal int? multiplier;
		protected internal int polarity;
		protected internal int? currentState;

		/// <summary>
		/// Each concrete sampler decides which fields its copy carries.
		/// </summary>
		public abstract PressureSampler cloneSampler ();

		public abstract IList<string> toExportLines ();

		public virtual int? PressureSamplerID {
			set {
				this.pressureSamplerID = value;
			}
			get {
				return pressureSamplerID;
			}
		}



		public virtual int? PressureSamplerReviewID {
			set {
				this.pressureSamplerReviewID = value;
			}
			get {
				return pressureSamplerReviewID;
			}
		}



		public virtual int? ScadaAddress {
			set {
				this.scadaAddress = value;
			}
			get {
				return scadaAddress;
			}
		}



		public virtual string OperatorCode {
			set {
				this.operatorCode = value;
			}
			get {
				return operatorCode;
			}
		}



		public virtual float? SamplerValue {
			set {
				this.samplerValue = value;
			}
			get {
				return samplerValue;
			}
		}



		public virtual int? Type {
			set {
				this.type = value;
			}
			get {
				return type;
			}
		}



		public virtual int? Unit {
			set {
				this.unit = value;
			}
			get {
				return unit;
			}
		}



		public virtual int? Active {
			set {
				this.active = value;
			}
			get {
				return active;
			}
		}



		/// <summary>
		/// Converts between bool and the stored flag through IBinaryStatusID, so the field keeps
		/// its numeric form.
		/// </summary>
		public virtual bool SamplerActive {
			set {
				this.active = IBinaryStatusID.getStatus(value);
			}
			get {
				return IBinaryStatusID.isTrue(active);
			}
		}



		public virtual bool Denied {
			set {
				this.denied = value;
			}
			get {
				return denied;
			}
		}



		public virtual int? UnconfirmedEventCounter {
			set {
				this.unconfirmedEventCounter = value;
			}
			get {
				return unconfirmedEventCounter;
			}
		}



		public virtual int? Multiplier {
			set {
				this.multiplier = value;
			}
			get {
				return multiplier;
			}
		}



		public virtual int Polarity {
			set {
				this.polarity = value;
			}
			get {
				return polarity;
			}
		}



		public virtual int? CurrentState {
			set {
				this.currentState = value;
			}
			get {
				return currentState;
			}
		}



		/// <summary>
		/// Short label of type and id, as IPressureSamplerTypeID.getShortText gives it ("S0" for
		/// the first sensor); null while type or id is missing.
		/// </summary>
		public virtual string Name {
			get {
				// Both parts build the label, so a sampler with only a type or only an id has no
				// name yet.
				if (type == null || pressureSamplerID == null) {
					return null;
				}
				return IPressureSamplerTypeID.getShortText(type.Value, pressureSamplerID.Value);
			}
		}



		public virtual bool TypeSensor {
			get {
				// Comparing an int? with a constant is false for null, so an untyped sampler fails
				// every Type check.
				return type == IPressureSamplerType.TYPE_SENSOR;
			}
		}



		public virtual bool TypeTemperature {
			get {
				return type == IPressureSamplerType.TYPE_TEMPERATURE;
			}
		}



		public virtual bool TypeExtra {
			get {
				return type == IPressureSamplerType.TYPE_EXTRA;
			}
		}



		public virtual bool TypeCorrector {
			get {
				return type == IPressureSamplerType.TYPE_CORRECTOR;
			}
		}
	}
}
