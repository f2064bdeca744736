/*
 * Carries one device-history entry: seven nullable fields tagged IEncoder Order 1 to 7, plus two
 * fields marked Exclude. Each field is reached through a virtual property that only stores or
 * returns it, and OperationID always returns ACTIVITY_DEVICE_HISTORY.
 */
using System;

namespace GalviNia.message.txt
{
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using IVectorModbusAddress = GalviNia.vector.IVectorModbusAddress;

	public class TxtActivityDeviceHistory : TxtMessage
	{
	  [IEncoder(Order = 1)]
	  private Nullable<int> activityID;
	  [IEncoder(Order = 2)]
	  private Nullable<System.DateTime> contactDateTime;
	  [IEncoder(Order = 3)]
	  private Nullable<int> groupID;
	  [IEncoder(Order = 4)]
	  private Nullable<int> deviceID;
	  /// <summary>
	  /// Only this field names a Reference type, IVectorModbusAddress, alongside its Order. The
	  /// stored value is still a plain nullable int.
	  /// </summary>
	  [IEncoder(Order = 5, Reference = typeof(IVectorModbusAddress))]
	  private Nullable<int> address;

	  [IEncoder(Order = 6)]
	  private Nullable<System.DateTime> eventDateTime;
	  [IEncoder(Order = 7)]
	  private Nullable<float> eventValue;

	  /// <summary>
	  /// deviceHistoryID and confirmationDateTime get no Order and are marked Exclude = true. They
	  /// still hold values and have public properties like the other fields.
	  /// </summary>
	  [IEncoder(Exclude = true)]
	  private Nullable<int> deviceHistoryID;
	  [IEncoder(Exclude = true)]
	  private Nullable<System.DateTime> confirmationDateTime;

	  /// <summary>
	  /// Read-only: every instance returns the inherited ACTIVITY_DEVICE_HISTORY value.
	  /// </summary>
	  public override Nullable<int> OperationID
	  {
		  get
		  {
			return ACTIVITY_DEVICE_HISTORY;
		  }
	  }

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


	  public virtual Nullable<int> Address
	  {
		  get
		  {
			return address;
		  }
		  set
		  {
			this.address = value;
		  }
	  }


	  public virtual Nullable<System.DateTime> ConfirmationDateTime
	  {
		  get
		  {
			return confirmationDateTime;
		  }
		  set
		  {
			this.confirmationDateTime = value;
		  }
	  }


	  public virtual Nullable<System.DateTime> ContactDateTime
	  {
		  get
		  {
			return contactDateTime;
		  }
		  set
		  {
			this.contactDateTime = value;
		  }
	  }


	  public virtual Nullable<int> DeviceHistoryID
	  {
		  get
		  {
			return deviceHistoryID;
		  }
		  set
		  {
			this.deviceHistoryID = value;
		  }
	  }


	  public virtual Nullable<int> DeviceID
	  {
		  get
		  {
			return deviceID;
		  }
		  set
		  {
			this.deviceID = value;
		  }
	  }


	  /// <summary>
	  /// EventDateTime and EventValue are separate fields, so setting one leaves the other
	  /// unchanged.
	  /// </summary>
	  public virtual Nullable<System.DateTime> EventDateTime
	  {
		  get
		  {
			return eventDateTime;
		  }
		  set
		  {
			this.eventDateTime = value;
		  }
	  }


	  public virtual Nullable<float> EventValue
	  {
		  get
		  {
			return eventValue;
		  }
		  set
		  {
			this.eventValue = value;
		  }
	  }


	  public virtual Nullable<int> GroupID
	  {
		  get
		  {
			return groupID;
		  }
		  set
		  {
			this.groupID = value;
		  }
	  }
	}
}
