/*
 * Builds one user-request message from nullable scalar fields and two header lists, tagged
 * IEncoder Order 1 to 17. Each list is paired with a count field. binMessageCount is declared
 * SizeOf listBinMessages, and listBinMessages declares Loop over binMessageCount; the SMS pair is
 * arranged the same way. Values are set through plain virtual properties, while pushBinHeader and
 * pushSmsHeader grow a list one header at a time, creating it on first use. OperationID always
 * returns ACTIVITY_USER_REQUEST.
 */
using System;
using System.Collections.Generic;

namespace GalviNia.message.txt
{
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using ICollectionEncoder = GalviNia.encode.annotation.ICollectionEncoder;
	using BinHeader = GalviNia.message.bin.BinHeader;
	using SmsHeader = GalviNia.message.sms.SmsHeader;

	public class TxtActivityUserRequest : TxtMessage
	{
	  [IEncoder(Order = 1)]
	  private Nullable<int> activityID;
	  [IEncoder(Order = 2)]
	  private Nullable<int> messageFormat;
	  [IEncoder(Order = 3)]
	  private Nullable<int> userRequest;
	  [IEncoder(Order = 4)]
	  private Nullable<System.DateTime> eventD0;
	  [IEncoder(Order = 5)]
	  private Nullable<System.DateTime> eventD1;
	  [IEncoder(Order = 6)]
	  private Nullable<System.DateTime> eventD2;
	  [IEncoder(Order = 7)]
	  private Nullable<float> eventV0;
	  [IEncoder(Order = 8)]
	  private Nullable<float> eventV1;
	  [IEncoder(Order = 9)]
	  private Nullable<float> eventV2;
	  [IEncoder(Order = 10)]
	  private Nullable<int> maxRetries;
	  [IEncoder(Order = 11)]
	  private Nullable<int> retries;
	  [IEncoder(Order = 12)]
	  private Nullable<int> messageCount;
	  /// <summary>
	  /// The SizeOf and Loop strings link count and list in both directions by field name. The
	  /// compiler does not check them, so renaming either field means editing the string that
	  /// points at it.
	  /// </summary>
	  [IEncoder(Order = 13, SizeOf = "listBinMessages")]
	  private Nullable<int> binMessageCount;
	  /// <summary>
	  /// Value = typeof(BinHeader) names the element type for the collection attribute. The list
	  /// stays null until a push call or the setter supplies one.
	  /// </summary>
	  [IEncoder(Order = 14), ICollectionEncoder(Loop = "binMessageCount", Value = typeof(BinHeader))]
	  private List<BinHeader> listBinMessages;
	  [IEncoder(Order = 15, SizeOf = "listSmsMessages")]
	  private Nullable<int> smsMessageCount;
	  [IEncoder(Order = 16), ICollectionEncoder(Loop = "smsMessageCount", Value = typeof(SmsHeader))]
	  private List<SmsHeader> listSmsMessages;
	  /// <summary>
	  /// measureOrderCode is the only plain string field, and it is null until set.
	  /// </summary>
	  [IEncoder(Order = 17)]
	  private string measureOrderCode;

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


	  public virtual Nullable<int> MessageFormat
	  {
		  get
		  {
			  return messageFormat;
		  }
		  set
		  {
			this.messageFormat = value;
		  }
	  }


	  public virtual Nullable<int> UserRequest
	  {
		  get
		  {
			  return userRequest;
		  }
		  set
		  {
			this.userRequest = value;
		  }
	  }


	  public virtual Nullable<System.DateTime> EventD0
	  {
		  get
		  {
			  return eventD0;
		  }
		  set
		  {
			this.eventD0 = value;
		  }
	  }


	  public virtual Nullable<System.DateTime> EventD1
	  {
		  get
		  {
			  return eventD1;
		  }
		  set
		  {
			this.eventD1 = value;
		  }
	  }


	  public virtual Nullable<System.DateTime> EventD2
	  {
		  get
		  {
			  return eventD2;
		  }
		  set
		  {
			this.eventD2 = value;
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


	  public virtual Nullable<float> EventV2
	  {
		  get
		  {
			  return eventV2;
		  }
		  set
		  {
			this.eventV2 = value;
		  }
	  }


	  public virtual Nullable<int> MaxRetries
	  {
		  get
		  {
			  return maxRetries;
		  }
		  set
		  {
			this.maxRetries = value;
		  }
	  }


	  public virtual Nullable<int> Retries
	  {
		  get
		  {
			  return retries;
		  }
		  set
		  {
			this.retries = value;
		  }
	  }


	  public virtual Nullable<int> MessageCount
	  {
		  get
		  {
			  return messageCount;
		  }
		  set
		  {
			this.messageCount = value;
		  }
	  }


	  public virtual Nullable<int> BinMessageCount
	  {
		  get
		  {
			  return binMessageCount;
		  }
		  set
		  {
			this.binMessageCount = value;
		  }
	  }


	  /// <summary>
	  /// The setter stores the caller's list object itself, so later pushBinHeader calls add to
	  /// that same list.
	  /// </summary>
	  public virtual List<BinHeader> ListBinMessages
	  {
		  get
		  {
			  return listBinMessages;
		  }
		  set
		  {
			this.listBinMessages = value;
		  }
	  }


	  public virtual Nullable<int> SmsMessageCount
	  {
		  get
		  {
			return smsMessageCount;
		  }
		  set
		  {
			this.smsMessageCount = value;
		  }
	  }


	  public virtual List<SmsHeader> ListSmsMessages
	  {
		  get
		  {
			return listSmsMessages;
		  }
		  set
		  {
			this.listSmsMessages = value;
		  }
	  }


	  public override Nullable<int> OperationID
	  {
		  get
		  {
			return ACTIVITY_USER_REQUEST;
		  }
	  }


	  public virtual string MeasureOrderCode
	  {
		  get
		  {
			return measureOrderCode;
		  }
		  set
		  {
			measureOrderCode = value;
		  }
	  }


	  /// <summary>
	  /// Creates the list on the first call, then appends. binMessageCount is not updated. For
	  /// example, pushing three headers onto a fresh message leaves the list with three entries but
	  /// BinMessageCount still null until that property is set.
	  /// </summary>
	  public virtual void pushBinHeader(BinHeader header)
	  {
		if (listBinMessages == null)
		{
		  listBinMessages = new List<BinHeader>();
		}
		listBinMessages.Add(header);
	  }

	  /// <summary>
	  /// Same pattern for SMS headers: listSmsMessages is created on first use, then Add is called,
	  /// and smsMessageCount is left as it is.
	  /// </summary>
	  public virtual void pushSmsHeader(SmsHeader header)
	  {
		if (listSmsMessages == null)
		{
		  listSmsMessages = new List<SmsHeader>();
		}
		listSmsMessages.Add(header);
	  }
	}
}
