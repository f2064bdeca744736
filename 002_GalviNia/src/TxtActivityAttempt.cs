using System;
using GalviNia.message;
using GalviNia.encode.annotation;
using GalviNia.message.bin;
using GalviNia.message.sms;

namespace GalviNia
{
	namespace message
	{
		namespace txt
		{

			/// <summary>
			/// A Message activity attempt text to encode and decode a activity attempt
			/// 
			/// It contains the following fields:
			/// 
			/// <code>ACTIVITY_ATTEMPT, ACTIVITY_ATTEMPT_ID, ACTIVITY_ID, ATTEMPT_DATE_TIME, ATTEMPT_GATEWAYNAME, ATTEMPT_STATUS, ATTEMPT_TIME, EVENT_V0, EVENT_V1, EVENT_V2 </code>
			/// 
			/// </summary>
			public class TxtActivityAttempt : TxtMessage
			{
				/// <summary>
				/// Id of the activity attempt
				/// </summary>
				[IEncoder(Order = 1)]
				private int? activityAttemptID;

				/// <summary>
				/// Id of the parent activity
				/// </summary>
				[IEncoder(Order = 2)]
				private int? activityID;

				/// <summary>
				/// DateTime of the attempt
				/// </summary>
				[IEncoder(Order = 3)]
				private DateTime? attemptDateTime;


				/// <summary>
				/// Message Operation ID of cause
				/// </summary>
				[IEncoder(Order = 4)]
				private int? messageOperationID;

				/// <summary>
				/// GatewayName of cause
				/// </summary>
				[IEncoder(Order = 5)]
				private string gatewayName;

				/// <summary>
				/// time left in seconds to retry
				/// </summary>
				[IEncoder(Order = 6)]
				private int? attemptTime;

				/// <summary>
				/// The status of the attempt
				/// </summary>
				[IEncoder(Order = 7)]
				private int? attemptStatus;

				/// <summary>
				/// An event value proposition 0
				/// </summary>
				[IEncoder(Order = 8)]
				private float? eventV0;

				/// <summary>
				/// An event value propisition 1
				/// </summary>
				[IEncoder(Order = 9)]
				private float? eventV1;

				/// <summary>
				/// An event value proposition 2
				/// </summary>
				[IEncoder(Order = 10)]
				private float? eventV2;


				// complex

				/// <summary>
				/// A bin request built on its point
				/// </summary>
				[IEncoder(Order = 13), IClassEncoder(Mask = "binRequestMask")]
				private BinHeader binRequest;

				/// <summary>
				/// A bin request built on its point
				/// </summary>
				[IEncoder(Order = 12, MaskOf = "binRequest")]
				private int? binRequestMask;

				/// <summary>
				/// A bin response built on its point
				/// </summary>
				[IEncoder(Order = 15), IClassEncoder(Mask = "binResponseMask")]
				private BinHeader binResponse;

				/// <summary>
				/// A bin response built on its point
				/// </summary>
				[IEncoder(Order = 14, MaskOf = "binResponse")]
				private int? binResponseMask;

				/// <summary>
				/// A sms request built on its point
				/// </summary>
				[IEncoder(Order = 17), IClassEncoder(Mask = "smsRequestMask")]
				private SmsHeader smsRequest;

				/// <summary>
				/// A sms request built on its point
				/// </summary>
				[IEncoder(Order = 16, MaskOf = "smsRequest")]
				private int? smsRequestMask;


				/// <summary>
				/// Allows to set or get the activity attempt ID
				/// </summary>
				public virtual int? ActivityAttemptID
				{
					// The IEncoder Order values fix the field position in the text. Each mask (12,
					// 16) precedes the header it belongs to (13, 17).
					get
					{
						return activityAttemptID;
					}
					set
					{
						this.activityAttemptID = value;
					}
				}



				/// <summary>
				/// States that the activity success
				/// </summary>
				public virtual bool StatusSuccess
				{
					get
					{
						// Same rule as TxtActivity: only attempt status 3 counts as success.
						return this.attemptStatus != null && attemptStatus == 3;
					}
				}
				/// <summary>
				/// Allows to set or obtain the activityID
				/// </summary>
				public override int? ActivityID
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
				/// Allows to set or get the date time
				/// </summary>
				public virtual DateTime? AttemptDateTime
				{
					get
					{
						return attemptDateTime;
					}
					set
					{
						// Assigning null clears the stored date.
						this.attemptDateTime = value;
					}
				}

				public virtual string GatewayName
				{
					get
					{
						// The stored field itself is cut to 50 characters on first read. A
						// whitespace-only name is never cut.
						if (gatewayName != null && gatewayName.Trim().Length > 0 && gatewayName.Length > 50)
						{
							//only 50
							gatewayName = gatewayName.Substring(0, 50);
						}
						return gatewayName;
					}
					set
					{
						this.gatewayName = value;
					}
				}

				public virtual int? AttemptTime
				{
					get
					{
						return attemptTime;
					}
					set
					{
						this.attemptTime = value;
					}
				}



				public virtual int? AttemptStatus
				{
					get
					{
						return attemptStatus;
					}
					set
					{
						this.attemptStatus = value;
					}
				}



				public virtual float? EventV0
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



				public virtual float? EventV1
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



				public virtual float? EventV2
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

				/// <summary>
				/// Provide the operationID if it is requested (Food for the device invoke)
				/// </summary>
				public override int? OperationID
				{
					get
					{
						// Fixed per class, so the encoder treats this message as an activity
						// attempt.
						return ACTIVITY_ATTEMPT;
					}
				}

				public virtual int? MessageOperationID
				{
					get
					{
						return messageOperationID;
					}
					set
					{
						this.messageOperationID = value;
					}
				}

				public virtual BinHeader BinRequest
				{
					get
					{
						return binRequest;
					}
					set
					{
						this.binRequest = value;
					}
				}

				public virtual BinHeader BinResponse
				{
					get
					{
						return binResponse;
					}
					set
					{
						this.binResponse = value;
					}
				}

				public virtual SmsHeader SmsRequest
				{
					get
					{
						return smsRequest;
					}
					set
					{
						this.smsRequest = value;
					}
				}

				public virtual int? BinRequestMask
				{
					get
					{
						return binRequestMask;
					}
					set
					{
						this.binRequestMask = value;
					}
				}

				public virtual int? BinResponseMask
				{
					get
					{
						return binResponseMask;
					}
					set
					{
						this.binResponseMask = value;
					}
				}


				public virtual int? SmsRequestMask
				{
					get
					{
						return smsRequestMask;
					}
					set
					{
						this.smsRequestMask = value;
					}
				}
			}

		}
	}
}
