/*
 * Represents one user-review message as forty-two fields tagged IEncoder Order 1 to 42, mixing
 * nullable ints, doubles and bools with strings. Every property but one just stores or returns its
 * field. OperatorSuccess is the single derived value, read fresh from operatorConfirmation on each
 * call. OperationID always returns ACTIVITY_USER_REVIEW. Eight REVIEW_STATE_ constants, 0 to 7,
 * sit beside the fields, but nothing in the class checks reviewState against them.
 */
using System;

namespace GalviNia.message.txt
{
	using IEncoder = GalviNia.encode.annotation.IEncoder;

	/// <summary>
	/// Overrides only ActivityID and OperationID from TxtMessage; every other member is its own.
	/// </summary>
	public class TxtActivityUserReview : TxtMessage
	{
	  /// <summary>
	  /// These are compile-time int constants, so they can serve as switch labels. Note that 0 is
	  /// named UNDEFINED, while a reviewState that was never set is null, not 0.
	  /// </summary>
	  public const int REVIEW_STATE_UNDEFINED = 0;
	  public const int REVIEW_STATE_INSTALLATION_INITIALIZE = 1;
	  public const int REVIEW_STATE_INSTALLATION_TERMINATE = 2;
	  public const int REVIEW_STATE_DEVICE_MONITOR = 3;
	  public const int REVIEW_STATE_POINT_MEASURE = 4;
	  public const int REVIEW_STATE_DEVICE_MEASURE_ACCURACY_CHECK = 5;
	  public const int REVIEW_STATE_INSTALLATION = 6;
	  public const int REVIEW_STATE_DEVICE_UNINSTALLATION = 7;

	  /// <summary>
	  /// Order values run 1 to 42 in field order. The properties below are arranged differently,
	  /// and that has no effect on the numbers.
	  /// </summary>
	  [IEncoder(Order = 1)]
	  private Nullable<int> activityID;
	  [IEncoder(Order = 2)]
	  private Nullable<int> reviewState;

	  [IEncoder(Order = 3)]
	  private Nullable<int> changeDeviceID;
	  /// <summary>
	  /// pointName is Order 4, but the second to fourth points come much later, as ID and name
	  /// pairs at Orders 26 to 31.
	  /// </summary>
	  [IEncoder(Order = 4)]
	  private string pointName;
	  [IEncoder(Order = 5)]
	  private Nullable<int> cable;
	  /// <summary>
	  /// The first shunt reading pair is Orders 6 and 7; the second and third pairs sit at Orders
	  /// 37 to 40. All of them are ints.
	  /// </summary>
	  [IEncoder(Order = 6)]
	  private Nullable<int> shuntMilliVoltage;
	  [IEncoder(Order = 7)]
	  private Nullable<int> shuntMilliAmpere;

	  /// <summary>
	  /// latitude, longitude and scalingFactor are the only double fields here.
	  /// </summary>
	  [IEncoder(Order = 8)]
	  private Nullable<double> latitude;
	  [IEncoder(Order = 9)]
	  private Nullable<double> longitude;
	  /// <summary>
	  /// battery is an int in this message, unlike the float battery in TxtActivityDevice.
	  /// </summary>
	  [IEncoder(Order = 10)]
	  private Nullable<int> battery;
	  [IEncoder(Order = 11)]
	  private Nullable<int> firmware;
	  [IEncoder(Order = 12)]
	  private Nullable<int> abortMask;
	  [IEncoder(Order = 13)]
	  private string operatorFullname;
	  [IEncoder(Order = 14)]
	  private Nullable<int> operationMask;
	  /// <summary>
	  /// Nullable&lt;bool&gt; gives three states: true, false, or null when never set. filterChange
	  /// behaves the same way.
	  /// </summary>
	  [IEncoder(Order = 15)]
	  private Nullable<bool> batteryChange;
	  [IEncoder(Order = 16)]
	  private Nullable<bool> filterChange;
	  [IEncoder(Order = 17)]
	  private string description;
	  [IEncoder(Order = 18)]
	  private Nullable<int> expirationID;
	  /// <summary>
	  /// operatorConfirmation feeds OperatorSuccess; supervisorConfirmation, declared next, plays
	  /// no part in it.
	  /// </summary>
	  [IEncoder(Order = 19)]
	  private Nullable<int> operatorConfirmation;
	  [IEncoder(Order = 20)]
	  private Nullable<int> supervisorConfirmation;
	  [IEncoder(Order = 21)]
	  private string assistantHostname;
	  [IEncoder(Order = 22)]
	  private Nullable<int> assistantPort;
	  /// <summary>
	  /// address is a string in this class, unlike the nullable int address in
	  /// TxtActivityDeviceHistory.
	  /// </summary>
	  [IEncoder(Order = 23)]
	  private string address;
	  [IEncoder(Order = 24)]
	  private string place;
	  [IEncoder(Order = 25)]
	  private Nullable<int> gsmSQ;
	  [IEncoder(Order = 26)]
	  private Nullable<int> secondPointID;
	  [IEncoder(Order = 27)]
	  private string secondPointName;
	  [IEncoder(Order = 28)]
	  private Nullable<int> thirdPointID;
	  [IEncoder(Order = 29)]
	  private string thirdPointName;
	  [IEncoder(Order = 30)]
	  private Nullable<int> fourthPointID;
	  [IEncoder(Order = 31)]
	  private string fourthPointName;
	  [IEncoder(Order = 32)]
	  private Nullable<int> coreRequestMask;
	  [IEncoder(Order = 33)]
	  private Nullable<int> cycleOn;
	  [IEncoder(Order = 34)]
	  private Nullable<int> cycleOff;
	  [IEncoder(Order = 35)]
	  private Nullable<int> switchOffSampleDelay;
	  [IEncoder(Order = 36)]
	  private Nullable<int> switchOffSampleLength;

	  [IEncoder(Order = 37)]
	  private Nullable<int> shunt2MilliVoltage;
	  [IEncoder(Order = 38)]
	  private Nullable<int> shunt2MilliAmpere;
	  [IEncoder(Order = 39)]
	  private Nullable<int> shunt3MilliVoltage;
	  [IEncoder(Order = 40)]
	  private Nullable<int> shunt3MilliAmpere;
	  [IEncoder(Order = 41)]
	  private Nullable<double> scalingFactor;
	  /// <summary>
	  /// anomalyMask is last at Order 42, so a field added after it would take Order 43 to keep the
	  /// sequence unbroken.
	  /// </summary>
	  [IEncoder(Order = 42)]
	  private Nullable<int> anomalyMask;

	  /// <summary>
	  /// Read-only: every instance returns the inherited ACTIVITY_USER_REVIEW value.
	  /// </summary>
	  public override Nullable<int> OperationID
	  {
		  get
		  {
			return ACTIVITY_USER_REVIEW;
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


	  /// <summary>
	  /// Derived and read-only. The == on Nullable&lt;int&gt; is lifted, so it yields false when
	  /// operatorConfirmation is null. Null, 0, 1 or 3 all give false; only 2 gives true.
	  /// </summary>
	  public virtual bool OperatorSuccess
	  {
		  get
		  {
			return operatorConfirmation == 2;
		  }
	  }

	  /// <summary>
	  /// Accepts any int or null; the REVIEW_STATE_ values above are not enforced here.
	  /// </summary>
	  public virtual Nullable<int> ReviewState
	  {
		  get
		  {
			return reviewState;
		  }
		  set
		  {
			this.reviewState = value;
		  }
	  }


	  public virtual Nullable<int> ChangeDeviceID
	  {
		  get
		  {
			return changeDeviceID;
		  }
		  set
		  {
			this.changeDeviceID = value;
		  }
	  }


	  public virtual Nullable<int> Cable
	  {
		  get
		  {
			return cable;
		  }
		  set
		  {
			this.cable = value;
		  }
	  }


	  public virtual Nullable<int> ShuntMilliAmpere
	  {
		  get
		  {
			return shuntMilliAmpere;
		  }
		  set
		  {
			this.shuntMilliAmpere = value;
		  }
	  }


	  public virtual Nullable<double> Latitude
	  {
		  get
		  {
			return latitude;
		  }
		  set
		  {
			this.latitude = value;
		  }
	  }


	  public virtual Nullable<double> Longitude
	  {
		  get
		  {
			return longitude;
		  }
		  set
		  {
			this.longitude = value;
		  }
	  }


	  public virtual Nullable<int> Battery
	  {
		  get
		  {
			return battery;
		  }
		  set
		  {
			this.battery = value;
		  }
	  }


	  public virtual Nullable<int> Firmware
	  {
		  get
		  {
			return firmware;
		  }
		  set
		  {
			this.firmware = value;
		  }
	  }


	  public virtual string OperatorFullname
	  {
		  get
		  {
			return operatorFullname;
		  }
		  set
		  {
			this.operatorFullname = value;
		  }
	  }


	  public virtual Nullable<int> OperationMask
	  {
		  get
		  {
			return operationMask;
		  }
		  set
		  {
			this.operationMask = value;
		  }
	  }


	  public virtual Nullable<bool> BatteryChange
	  {
		  get
		  {
			return batteryChange;
		  }
		  set
		  {
			this.batteryChange = value;
		  }
	  }


	  public virtual Nullable<bool> FilterChange
	  {
		  get
		  {
			return filterChange;
		  }
		  set
		  {
			this.filterChange = value;
		  }
	  }


	  public virtual string Description
	  {
		  get
		  {
			return description;
		  }
		  set
		  {
			this.description = value;
		  }
	  }


	  public virtual Nullable<int> ExpirationID
	  {
		  get
		  {
			return expirationID;
		  }
		  set
		  {
			this.expirationID = value;
		  }
	  }


	  public virtual string PointName
	  {
		  get
		  {
			return pointName;
		  }
		  set
		  {
			this.pointName = value;
		  }
	  }


	  /// <summary>
	  /// Setting this changes OperatorSuccess at once, since that property reads the field on every
	  /// call and caches nothing.
	  /// </summary>
	  public virtual Nullable<int> OperatorConfirmation
	  {
		  get
		  {
			return operatorConfirmation;
		  }
		  set
		  {
			this.operatorConfirmation = value;
		  }
	  }


	  public virtual Nullable<int> SupervisorConfirmation
	  {
		  get
		  {
			return supervisorConfirmation;
		  }
		  set
		  {
			this.supervisorConfirmation = value;
		  }
	  }


	  public virtual Nullable<int> ShuntMilliVoltage
	  {
		  get
		  {
			return shuntMilliVoltage;
		  }
		  set
		  {
			this.shuntMilliVoltage = value;
		  }
	  }


	  public virtual Nullable<int> AbortMask
	  {
		  get
		  {
			return abortMask;
		  }
		  set
		  {
			this.abortMask = value;
		  }
	  }


	  public virtual string AssistantHostname
	  {
		  get
		  {
			return assistantHostname;
		  }
		  set
		  {
			this.assistantHostname = value;
		  }
	  }


	  public virtual Nullable<int> AssistantPort
	  {
		  get
		  {
			return assistantPort;
		  }
		  set
		  {
			this.assistantPort = value;
		  }
	  }


	  /// <summary>
	  /// Plain string property; null or empty values pass through unchanged.
	  /// </summary>
	  public virtual string Address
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


	  public virtual string Place
	  {
		  get
		  {
			return place;
		  }
		  set
		  {
			this.place = value;
		  }
	  }


	  public virtual Nullable<int> GsmSQ
	  {
		  get
		  {
			return gsmSQ;
		  }
		  set
		  {
			this.gsmSQ = value;
		  }
	  }


	  /// <summary>
	  /// Each extra point has its ID and its name as separate properties, so setting one does not
	  /// touch the other.
	  /// </summary>
	  public virtual Nullable<int> SecondPointID
	  {
		  get
		  {
			return secondPointID;
		  }
		  set
		  {
			this.secondPointID = value;
		  }
	  }


	  public virtual string SecondPointName
	  {
		  get
		  {
			return secondPointName;
		  }
		  set
		  {
			this.secondPointName = value;
		  }
	  }


	  public virtual Nullable<int> FourthPointID
	  {
		  get
		  {
			return fourthPointID;
		  }
		  set
		  {
			this.fourthPointID = value;
		  }
	  }


	  public virtual string FourthPointName
	  {
		  get
		  {
			return fourthPointName;
		  }
		  set
		  {
			this.fourthPointName = value;
		  }
	  }


	  public virtual Nullable<int> ThirdPointID
	  {
		  get
		  {
			return thirdPointID;
		  }
		  set
		  {
			this.thirdPointID = value;
		  }
	  }


	  public virtual string ThirdPointName
	  {
		  get
		  {
			return thirdPointName;
		  }
		  set
		  {
			this.thirdPointName = value;
		  }
	  }


	  public virtual Nullable<int> CoreRequestMask
	  {
		  get
		  {
			return coreRequestMask;
		  }
		  set
		  {
			this.coreRequestMask = value;
		  }
	  }


	  public virtual Nullable<int> SwitchOffSampleDelay
	  {
		  get
		  {
			return switchOffSampleDelay;
		  }
		  set
		  {
			this.switchOffSampleDelay = value;
		  }
	  }


	  public virtual Nullable<int> SwitchOffSampleLength
	  {
		  get
		  {
			return switchOffSampleLength;
		  }
		  set
		  {
			this.switchOffSampleLength = value;
		  }
	  }


	  public virtual Nullable<int> CycleOn
	  {
		  get
		  {
			return cycleOn;
		  }
		  set
		  {
			this.cycleOn = value;
		  }
	  }


	  public virtual Nullable<int> CycleOff
	  {
		  get
		  {
			return cycleOff;
		  }
		  set
		  {
			this.cycleOff = value;
		  }
	  }


	  public virtual Nullable<int> Shunt2MilliVoltage
	  {
		  get
		  {
			return shunt2MilliVoltage;
		  }
		  set
		  {
			this.shunt2MilliVoltage = value;
		  }
	  }


	  public virtual Nullable<int> Shunt2MilliAmpere
	  {
		  get
		  {
			return shunt2MilliAmpere;
		  }
		  set
		  {
			this.shunt2MilliAmpere = value;
		  }
	  }


	  public virtual Nullable<int> Shunt3MilliVoltage
	  {
		  get
		  {
			return shunt3MilliVoltage;
		  }
		  set
		  {
			this.shunt3MilliVoltage = value;
		  }
	  }


	  public virtual Nullable<int> Shunt3MilliAmpere
	  {
		  get
		  {
			return shunt3MilliAmpere;
		  }
		  set
		  {
			this.shunt3MilliAmpere = value;
		  }
	  }


	  /// <summary>
	  /// ScalingFactor is a double, unlike the int shunt readings around it.
	  /// </summary>
	  public virtual Nullable<double> ScalingFactor
	  {
		  get
		  {
			return scalingFactor;
		  }
		  set
		  {
			this.scalingFactor = value;
		  }
	  }


	  public virtual Nullable<int> AnomalyMask
	  {
		  get
		  {
			return anomalyMask;
		  }
		  set
		  {
			this.anomalyMask = value;
		  }
	  }
	}
}
