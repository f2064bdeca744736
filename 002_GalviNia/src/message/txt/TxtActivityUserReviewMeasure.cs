/*
 * Holds one user-review measurement record for an activity as a message body. Every value is a
 * nullable field with an IEncoder Order number, and each property reads or writes its field with
 * no checks or conversion. ActivityID is kept in its own field rather than dropped. OperationID is
 * fixed to the ACTIVITY_USER_REVIEW_MEASURE code and has no setter. Fields left unset stay null,
 * so a caller fills only the values it has.
 */
using GalviNia.encode.annotation;
using System;
namespace GalviNia.message.txt
{
	public class TxtActivityUserReviewMeasure : TxtMessage
	{
		/// <summary>
		/// Fields are declared in alphabetical order, while their Order numbers run from 1 to 25
		/// with each number used exactly once. To keep that one-to-one numbering, a new field takes
		/// 26 or higher, or the others are renumbered.
		/// </summary>
		[IEncoder(Order = 1)]
		private Nullable<int> activityID;

		[IEncoder(Order = 6)]
		private Nullable<int> confirmation;

		[IEncoder(Order = 20)]
		private Nullable<int> measureCauseMask;

		/// <summary>
		/// The measured, compared, minimum, maximum and Sqm values are single-precision floats,
		/// whereas the four level thresholds further down are doubles.
		/// </summary>
		[IEncoder(Order = 5)]
		private Nullable<float> measureCompare;

		[IEncoder(Order = 14)]
		private Nullable<int> measureCounter;

		[IEncoder(Order = 21)]
		private Nullable<int> measureElectrode;

		/// <summary>
		/// The four level thresholds carry Orders 22 to 25, ascending from LowLow through Low and
		/// High to HighHigh, which is the reverse of how they are declared here.
		/// </summary>
		[IEncoder(Order = 25)]
		private Nullable<double> measureHighHighLevel;

		[IEncoder(Order = 24)]
		private Nullable<double> measureHighLevel;

		[IEncoder(Order = 23)]
		private Nullable<double> measureLowLevel;

		[IEncoder(Order = 22)]
		private Nullable<double> measureLowLowLevel;

		[IEncoder(Order = 11)]
		private Nullable<float> measureMaxCompare;

		[IEncoder(Order = 8)]
		private Nullable<float> measureMaxValue;

		[IEncoder(Order = 10)]
		private Nullable<float> measureMinCompare;

		[IEncoder(Order = 7)]
		private Nullable<float> measureMinValue;

		/// <summary>
		/// measureNumber sits at Order 19, between typeID at 18 and measureCauseMask at 20, so the
		/// Order sequence interleaves the measure fields with the sampler, order-code and tool-code
		/// fields.
		/// </summary>
		[IEncoder(Order = 19)]
		private Nullable<int> measureNumber;

		[IEncoder(Order = 12)]
		private Nullable<float> measureSqmCompare;

		[IEncoder(Order = 9)]
		private Nullable<float> measureSqmValue;

		[IEncoder(Order = 13)]
		private Nullable<int> measureTime;

		[IEncoder(Order = 3)]
		private Nullable<int> measureUnit;

		[IEncoder(Order = 4)]
		private Nullable<float> measureValue;

		/// <summary>
		/// orderCode and toolCode are the only reference-typed fields; for them null means unset,
		/// just as HasValue false does for the others.
		/// </summary>
		[IEncoder(Order = 16)]
		private string orderCode;

		[IEncoder(Order = 2)]
		private Nullable<int> samplerID;

		[IEncoder(Order = 15)]
		private Nullable<int> samplerInfo;

		[IEncoder(Order = 17)]
		private string toolCode;

		[IEncoder(Order = 18)]
		private Nullable<int> typeID;

		/// <summary>
		/// Unlike the exit, generic, file-control and file-payload messages, this override stores
		/// the activity ID, so a value set here is read back unchanged.
		/// </summary>
		public override Nullable<int> ActivityID
		{
			get
			{
				return this.activityID;
			}
			set
			{
				this.activityID = value;
			}
		}

		public virtual Nullable<int> SamplerID
		{
			get
			{
				return this.samplerID;
			}
			set
			{
				this.samplerID = value;
			}
		}

		public virtual Nullable<int> MeasureUnit
		{
			get
			{
				return this.measureUnit;
			}
			set
			{
				this.measureUnit = value;
			}
		}

		public virtual Nullable<float> MeasureValue
		{
			get
			{
				return this.measureValue;
			}
			set
			{
				this.measureValue = value;
			}
		}

		public virtual Nullable<int> Confirmation
		{
			get
			{
				return this.confirmation;
			}
			set
			{
				this.confirmation = value;
			}
		}

		/// <summary>
		/// Read-only because the operation code is constant for the type, so a TxtHeader given this
		/// body through its Message setter picks up ACTIVITY_USER_REVIEW_MEASURE as its operation
		/// ID.
		/// </summary>
		public override Nullable<int> OperationID
		{
			get
			{
				return new Nullable<int>(ACTIVITY_USER_REVIEW_MEASURE);
			}
		}

		public virtual Nullable<float> MeasureCompare
		{
			get
			{
				return this.measureCompare;
			}
			set
			{
				this.measureCompare = value;
			}
		}

		public virtual Nullable<float> MeasureMaxCompare
		{
			get
			{
				return this.measureMaxCompare;
			}
			set
			{
				this.measureMaxCompare = value;
			}
		}

		public virtual Nullable<float> MeasureMaxValue
		{
			get
			{
				return this.measureMaxValue;
			}
			set
			{
				this.measureMaxValue = value;
			}
		}

		public virtual Nullable<float> MeasureMinCompare
		{
			get
			{
				return this.measureMinCompare;
			}
			set
			{
				this.measureMinCompare = value;
			}
		}

		public virtual Nullable<float> MeasureMinValue
		{
			get
			{
				return this.measureMinValue;
			}
			set
			{
				this.measureMinValue = value;
			}
		}

		public virtual Nullable<float> MeasureSqmCompare
		{
			get
			{
				return this.measureSqmCompare;
			}
			set
			{
				this.measureSqmCompare = value;
			}
		}

		public virtual Nullable<float> MeasureSqmValue
		{
			get
			{
				return this.measureSqmValue;
			}
			set
			{
				this.measureSqmValue = value;
			}
		}

		public virtual Nullable<int> MeasureCounter
		{
			get
			{
				return this.measureCounter;
			}
			set
			{
				this.measureCounter = value;
			}
		}

		public virtual Nullable<int> MeasureTime
		{
			get
			{
				return this.measureTime;
			}
			set
			{
				this.measureTime = value;
			}
		}

		public virtual Nullable<int> SamplerInfo
		{
			get
			{
				return this.samplerInfo;
			}
			set
			{
				this.samplerInfo = value;
			}
		}

		public virtual string OrderCode
		{
			get
			{
				return this.orderCode;
			}
			set
			{
				this.orderCode = value;
			}
		}

		public virtual string ToolCode
		{
			get
			{
				return this.toolCode;
			}
			set
			{
				this.toolCode = value;
			}
		}

		public virtual Nullable<int> TypeID
		{
			get
			{
				return this.typeID;
			}
			set
			{
				this.typeID = value;
			}
		}

		public virtual Nullable<int> MeasureNumber
		{
			get
			{
				return this.measureNumber;
			}
			set
			{
				this.measureNumber = value;
			}
		}

		/// <summary>
		/// Exposed as a plain int; the property neither interprets nor validates any bits in it.
		/// </summary>
		public virtual Nullable<int> MeasureCauseMask
		{
			get
			{
				return this.measureCauseMask;
			}
			set
			{
				this.measureCauseMask = value;
			}
		}

		public virtual Nullable<int> MeasureElectrode
		{
			get
			{
				return this.measureElectrode;
			}
			set
			{
				this.measureElectrode = value;
			}
		}

		public virtual Nullable<double> MeasureLowLowLevel
		{
			get
			{
				return this.measureLowLowLevel;
			}
			set
			{
				this.measureLowLowLevel = value;
			}
		}

		public virtual Nullable<double> MeasureLowLevel
		{
			get
			{
				return this.measureLowLevel;
			}
			set
			{
				this.measureLowLevel = value;
			}
		}

		public virtual Nullable<double> MeasureHighLevel
		{
			get
			{
				return this.measureHighLevel;
			}
			set
			{
				this.measureHighLevel = value;
			}
		}

		public virtual Nullable<double> MeasureHighHighLevel
		{
			get
			{
				return this.measureHighHighLevel;
			}
			set
			{
				this.measureHighHighLevel = value;
			}
		}
	}
}
