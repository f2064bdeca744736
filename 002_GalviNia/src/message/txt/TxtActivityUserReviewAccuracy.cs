/*
 * Holds the values of one review-accuracy message: a reference, a scale, four sampler readings, a
 * confirmation mask and a tolerance. All are nullable and tagged IEncoder Order 1 to 9.
 * OperationID always returns ACTIVITY_USER_REVIEW_ACCURACY, and every other property just stores
 * or returns its field.
 */
using System;

namespace GalviNia.message.txt
{
	using BitMask = GalviNia.message.mask.BitMask;
	using IEncoder = GalviNia.encode.annotation.IEncoder;

	public class TxtActivityUserReviewAccuracy : TxtMessage
	{
	  /// <summary>
	  /// These are static readonly, not const. Each value comes from BitMask.getIntBit when the
	  /// type initializes, so none can be used as a switch label or an attribute argument. They
	  /// share the numbers 1 to 4 with sampler1 to sampler4, but nothing in this class ties them to
	  /// any field.
	  /// </summary>
	  public static readonly int SAMPLER_1_NOT_VALID = BitMask.getIntBit(1);
	  public static readonly int SAMPLER_2_NOT_VALID = BitMask.getIntBit(2);
	  public static readonly int SAMPLER_3_NOT_VALID = BitMask.getIntBit(3);
	  public static readonly int SAMPLER_4_NOT_VALID = BitMask.getIntBit(4);

	  [IEncoder(Order = 1)]
	  private Nullable<int> activityID;
	  [IEncoder(Order = 2)]
	  private Nullable<float> reference;
	  [IEncoder(Order = 3)]
	  private Nullable<float> scale;
	  [IEncoder(Order = 4)]
	  private Nullable<float> sampler1;
	  [IEncoder(Order = 5)]
	  private Nullable<float> sampler2;
	  [IEncoder(Order = 6)]
	  private Nullable<float> sampler3;
	  [IEncoder(Order = 7)]
	  private Nullable<float> sampler4;
	  /// <summary>
	  /// confirmationMask is a plain Nullable&lt;int&gt;; a lifted &amp; against one of the
	  /// SAMPLER_ values gives null when the mask is null.
	  /// </summary>
	  [IEncoder(Order = 8)]
	  private Nullable<int> confirmationMask;
	  [IEncoder(Order = 9)]
	  private Nullable<float> tolerance;

	  public override Nullable<int> ActivityID
	  {
		  get
		  {
			return activityID;
		  }
		  set
		  {
			this.activityID = value;
		  }
	  }


	  /// <summary>
	  /// Read-only: every instance returns the inherited ACTIVITY_USER_REVIEW_ACCURACY value.
	  /// </summary>
	  public override Nullable<int> OperationID
	  {
		  get
		  {
			return ACTIVITY_USER_REVIEW_ACCURACY;
		  }
	  }


	  public virtual Nullable<float> Reference
	  {
		  get
		  {
			return reference;
		  }
		  set
		  {
			this.reference = value;
		  }
	  }


	  public virtual Nullable<float> Scale
	  {
		  get
		  {
			return scale;
		  }
		  set
		  {
			this.scale = value;
		  }
	  }


	  public virtual Nullable<float> Sampler1
	  {
		  get
		  {
			return sampler1;
		  }
		  set
		  {
			this.sampler1 = value;
		  }
	  }


	  public virtual Nullable<float> Sampler2
	  {
		  get
		  {
			return sampler2;
		  }
		  set
		  {
			this.sampler2 = value;
		  }
	  }


	  public virtual Nullable<float> Sampler3
	  {
		  get
		  {
			return sampler3;
		  }
		  set
		  {
			this.sampler3 = value;
		  }
	  }


	  public virtual Nullable<float> Sampler4
	  {
		  get
		  {
			return sampler4;
		  }
		  set
		  {
			this.sampler4 = value;
		  }
	  }


	  public virtual Nullable<int> ConfirmationMask
	  {
		  get
		  {
			return confirmationMask;
		  }
		  set
		  {
			this.confirmationMask = value;
		  }
	  }


	  /// <summary>
	  /// Tolerance is stored as given; the class does not compare it with the sampler readings or
	  /// the reference.
	  /// </summary>
	  public virtual Nullable<float> Tolerance
	  {
		  get
		  {
			return tolerance;
		  }
		  set
		  {
			this.tolerance = value;
		  }
	  }
	}
}
