/*
 * Holds one activity-device message as twenty-six nullable fields, each tagged with an IEncoder
 * Order from 1 to 26. Every field is read and written through a virtual property that only stores
 * or returns it, so a field nobody sets stays null. The status block is the one cross-linked pair:
 * statusMask names statusReport through MaskOf, and statusReport names statusMask back through
 * IClassEncoder. OperationID is read-only and always returns ACTIVITY_DEVICE.
 * setRequestConfiguration writes one of two request fields chosen by a flag, and blow passes the
 * whole object to ClassUtility.
 */
using System;

namespace GalviNia.message.txt
{
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using IClassEncoder = GalviNia.encode.annotation.IClassEncoder;
	using StatusReport = GalviNia.message.status.StatusReport;
	using ClassUtility = GalviNia.utility.ClassUtility;

	/// <summary>
	/// Derives from TxtMessage and overrides its ActivityID and OperationID; every other member is
	/// declared here.
	/// </summary>
	public class TxtActivityDevice : TxtMessage
	{
	  /// <summary>
	  /// Order values run 1 to 26 down the fields with no gaps or repeats. The number is what each
	  /// attribute records, not the field's place in the source, so a new field needs its own
	  /// unused Order.
	  /// </summary>
	  [IEncoder(Order = 1)]
	  private Nullable<int> activityID;
	  [IEncoder(Order = 2)]
	  private Nullable<DateTime> startDateTime;
	  [IEncoder(Order = 3)]
	  private Nullable<DateTime> stopDateTime;
	  [IEncoder(Order = 4)]
	  private Nullable<int> contactMode;

	  [IEncoder(Order = 5)]
	  private Nullable<int> contactScope;
	  [IEncoder(Order = 6)]
	  private Nullable<int> requestFirmware;
	  [IEncoder(Order = 7)]
	  private Nullable<int> requestCommonTrack;
	  [IEncoder(Order = 8)]
	  private Nullable<int> requestIntensiveTrack;
	  [IEncoder(Order = 9)]
	  private Nullable<int> requestResampleTrack;

	  [IEncoder(Order = 10)]
	  private Nullable<int> requestReportTrack;
	  [IEncoder(Order = 11)]
	  private Nullable<int> requestDeviceConfiguration;
	  [IEncoder(Order = 12)]
	  private Nullable<int> requestSamplerConfiguration;
	  [IEncoder(Order = 13)]
	  private Nullable<int> requestInbox;
	  [IEncoder(Order = 14)]
	  private Nullable<DateTime> deviceTime;

	  /// <summary>
	  /// battery is a float in this message, while TxtActivityUserReview stores its battery as an
	  /// int.
	  /// </summary>
	  [IEncoder(Order = 15)]
	  private Nullable<float> battery;
	  [IEncoder(Order = 16)]
	  private Nullable<int> gprsSQ;
	  [IEncoder(Order = 17)]
	  private Nullable<int> gsmSQ;
	  [IEncoder(Order = 18)]
	  private Nullable<int> systemRestartCounter;
	  [IEncoder(Order = 19)]
	  private Nullable<int> firmwarePrevious;

	  [IEncoder(Order = 20)]
	  private Nullable<int> firmwareNext;
	  [IEncoder(Order = 21)]
	  private Nullable<float> eventV0;
	  [IEncoder(Order = 22)]
	  private Nullable<float> eventV1;
	  [IEncoder(Order = 23)]
	  private Nullable<int> statusReportID;
	  /// <summary>
	  /// MaskOf names the field statusReport as a string, and the IClassEncoder on that field names
	  /// this one back as "statusMask". The compiler does not check either string, so renaming a
	  /// field means editing the string that points at it.
	  /// </summary>
	  [IEncoder(Order = 24, MaskOf = "statusReport")]
	  private Nullable<long> statusMask;

	  /// <summary>
	  /// The only field that is not a Nullable&lt;T&gt;, and the only one carrying two attributes:
	  /// the IClassEncoder link to statusMask and its own Order 25.
	  /// </summary>
	  [IClassEncoder(Mask = "statusMask"), IEncoder(Order = 25)]
	  private StatusReport statusReport;
	  [IEncoder(Order = 26)]
	  private Nullable<int> requestContactServer;

	  /// <summary>
	  /// Overrides TxtMessage's ActivityID, keeping the value in this class's own activityID field,
	  /// the one tagged Order 1.
	  /// </summary>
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


	  public virtual Nullable<DateTime> StartDateTime
	  {
		  get
		  {
			return startDateTime;
		  }
		  set
		  {
			this.startDateTime = value;
		  }
	  }


	  public virtual Nullable<DateTime> StopDateTime
	  {
		  get
		  {
			return stopDateTime;
		  }
		  set
		  {
			this.stopDateTime = value;
		  }
	  }


	  public virtual Nullable<int> ContactMode
	  {
		  get
		  {
			return contactMode;
		  }
		  set
		  {
			this.contactMode = value;
		  }
	  }


	  public virtual Nullable<int> ContactScope
	  {
		  get
		  {
			return contactScope;
		  }
		  set
		  {
			this.contactScope = value;
		  }
	  }


	  public virtual Nullable<int> RequestFirmware
	  {
		  get
		  {
			return requestFirmware;
		  }
		  set
		  {
			this.requestFirmware = value;
		  }
	  }


	  public virtual Nullable<int> RequestCommonTrack
	  {
		  get
		  {
			return requestCommonTrack;
		  }
		  set
		  {
			this.requestCommonTrack = value;
		  }
	  }


	  public virtual Nullable<int> RequestIntensiveTrack
	  {
		  get
		  {
			return requestIntensiveTrack;
		  }
		  set
		  {
			this.requestIntensiveTrack = value;
		  }
	  }


	  public virtual Nullable<int> RequestResampleTrack
	  {
		  get
		  {
			return requestResampleTrack;
		  }
		  set
		  {
			this.requestResampleTrack = value;
		  }
	  }


	  public virtual Nullable<int> RequestReportTrack
	  {
		  get
		  {
			return requestReportTrack;
		  }
		  set
		  {
			this.requestReportTrack = value;
		  }
	  }


	  public virtual Nullable<int> RequestDeviceConfiguration
	  {
		  get
		  {
			return requestDeviceConfiguration;
		  }
		  set
		  {
			this.requestDeviceConfiguration = value;
		  }
	  }


	  public virtual Nullable<int> RequestSamplerConfiguration
	  {
		  get
		  {
			return requestSamplerConfiguration;
		  }
		  set
		  {
			this.requestSamplerConfiguration = value;
		  }
	  }


	  public virtual Nullable<DateTime> DeviceTime
	  {
		  get
		  {
			return deviceTime;
		  }
		  set
		  {
			this.deviceTime = value;
		  }
	  }


	  public virtual Nullable<float> Battery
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


	  public virtual Nullable<int> GprsSQ
	  {
		  get
		  {
			return gprsSQ;
		  }
		  set
		  {
			this.gprsSQ = value;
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


	  public virtual Nullable<int> SystemRestartCounter
	  {
		  get
		  {
			return systemRestartCounter;
		  }
		  set
		  {
			this.systemRestartCounter = value;
		  }
	  }


	  public virtual Nullable<int> FirmwarePrevious
	  {
		  get
		  {
			return firmwarePrevious;
		  }
		  set
		  {
			this.firmwarePrevious = value;
		  }
	  }


	  public virtual Nullable<int> FirmwareNext
	  {
		  get
		  {
			return firmwareNext;
		  }
		  set
		  {
			this.firmwareNext = value;
		  }
	  }


	  public virtual Nullable<float> EventV0
	  {
		  get
		  {
			return eventV0;
		  }
		  set
		  {
			this.eventV0 = value;
		  }
	  }


	  public virtual Nullable<float> EventV1
	  {
		  get
		  {
			return eventV1;
		  }
		  set
		  {
			this.eventV1 = value;
		  }
	  }


	  public virtual Nullable<int> StatusReportID
	  {
		  get
		  {
			return statusReportID;
		  }
		  set
		  {
			this.statusReportID = value;
		  }
	  }


	  /// <summary>
	  /// Setting a new report leaves StatusMask as it is, because the two are set through separate
	  /// properties.
	  /// </summary>
	  public virtual StatusReport StatusReport
	  {
		  get
		  {
			return statusReport;
		  }
		  set
		  {
			this.statusReport = value;
		  }
	  }


	  /// <summary>
	  /// Has no setter and returns the inherited ACTIVITY_DEVICE value, so every instance of this
	  /// class reports the same operation.
	  /// </summary>
	  public override Nullable<int> OperationID
	  {
		  get
		  {
			return ACTIVITY_DEVICE;
		  }
	  }

	  /// <summary>
	  /// Properties do not follow the Order numbering: requestInbox is Order 13, yet its property
	  /// sits after OperationID.
	  /// </summary>
	  public virtual Nullable<int> RequestInbox
	  {
		  get
		  {
			return requestInbox;
		  }
		  set
		  {
			this.requestInbox = value;
		  }
	  }


	  /// <summary>
	  /// Changing the mask does not touch StatusReport, and nothing in this class compares the two.
	  /// </summary>
	  public virtual Nullable<long> StatusMask
	  {
		  get
		  {
			return statusMask;
		  }
		  set
		  {
			statusMask = value;
		  }
	  }


	  public virtual Nullable<int> RequestContactServer
	  {
		  get
		  {
			return requestContactServer;
		  }
		  set
		  {
			this.requestContactServer = value;
		  }
	  }


	  /// <summary>
	  /// Passes this instance to ClassUtility.blow. It does nothing else and returns nothing.
	  /// </summary>
	  public virtual void blow()
	  {
		ClassUtility.blow(this);
	  }


	  /// <summary>
	  /// Routes one request value by the flag. If device is true, the value goes to
	  /// RequestDeviceConfiguration; if false, it goes to RequestSamplerConfiguration. The other
	  /// field keeps its value. For example, setRequestConfiguration(false, 3) sets the sampler
	  /// field to 3 and leaves the device field alone, and passing null clears whichever field was
	  /// chosen. The writes go through the virtual properties, so a subclass override of either
	  /// setter is honored.
	  /// </summary>
	  public virtual void setRequestConfiguration(bool device, Nullable<int> request)
	  {
		if (device)
		{
		  RequestDeviceConfiguration = request;
		}
		else
		{
		  RequestSamplerConfiguration = request;
		}
	  }
	}
}
