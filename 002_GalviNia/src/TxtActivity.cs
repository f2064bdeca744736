using System;
using GalviNia;
using GalviNia.message.id;
using GalviNia.encode.annotation;

namespace GalviNia
{
	namespace message
	{
		namespace txt
		{

			/// <summary>
			/// A Message activity text to encode and decode a activity
			/// 
			/// It contains the following fields:
			/// 
			/// <code>ID_ACTIVITY, ACTIVITY_DATE_TIME_START, ACTIVITY_DATE_TIME_STOP, ACTIVITY_SCOPE, ACTIVITY_STATUS, DEVICE_ID, POINT_ID, TIME, USERNAME</code>
			/// 
			/// </summary>
			public class TxtActivity : TxtMessage
			{
				public const int REVIEW_STATUS_COMPLETED = IActivityStatus.ACTIVITY_STATUS_SUCCESS;

				/// <summary>
				/// ID of the device activity
				/// </summary>
				[IEncoder(Order = 1)]
				private int? activityID;

				/// <summary>
				/// Activity start date
				/// </summary>
				[IEncoder(Order = 2)]
				private DateTime? activityDateTimeStart;

				/// <summary>
				/// Activity stop date
				/// </summary>
				[IEncoder(Order = 3)]
				private DateTime? activityDateTimeStop;

				/// <summary>
				/// Target entity of the activity: Sensor, Device
				/// </summary>
				[IEncoder(Order = 4, Reference = typeof(IActivityScope))]
				private int? activityScope;

				/// <summary>
				/// Progress of the activity
				/// </summary>
				[IEncoder(Order = 5, Reference = typeof(IActivityStatus))]
				private int? activityStatus;

				/// <summary>
				/// The id of the target device controller
				/// </summary>
				[IEncoder(Order = 6)]
				private int? deviceID;

				/// <summary>
				/// The id of the target sensor
				/// </summary>
				[IEncoder(Order = 7)]
				private int? pointID;


				/// <summary>
				/// The time that it will take or the block time to set the device in sleep mode.
				/// </summary>
				[IEncoder(Order = 8)]
				private int? activityTime;

				/// <summary>
				/// The username that started the activity
				/// </summary>
				[IEncoder(Order = 9)]
				private string username;


				/// <summary>
				/// States that the message has the deviceID
				/// </summary>
				public virtual bool DeviceSet
				{
					get
					{
						// Zero and negative ids count as not set.
						return this.deviceID != null && deviceID > 0;
					}
				}

				public virtual bool PointSet
				{
					get
					{
						// Same rule as DeviceSet: only ids above zero count.
						return this.pointID != null && pointID > 0;
					}
				}

				public virtual bool UsernameSet
				{
					get
					{
						// A whitespace-only username counts as not set.
						return this.username != null && username.Trim().Length > 0;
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
				/// States that the activity success
				/// </summary>
				public virtual bool StatusSuccess
				{
					get
					{
						// Status value 3 is taken as success here. Null or any other value gives
						// false.
						return this.activityStatus != null && activityStatus == 3;
					}
				}

				/// <summary>
				/// Allows to set or get the activity start date
				/// </summary>
				public virtual DateTime? ActivityDateTimeStart
				{
					get
					{
						return activityDateTimeStart;
					}
					set
					{
						this.activityDateTimeStart = value;
					}
				}

				/// <summary>
				/// Allows to set or get the activity stop date
				/// </summary>
				public virtual DateTime? ActivityDateTimeStop
				{
					get
					{
						return activityDateTimeStop;
					}
					set
					{
						this.activityDateTimeStop = value;
					}
				}

				/// <summary>
				/// Allows to set or get the activity scope: Device or sensor
				/// </summary>
				public virtual int? ActivityScope
				{
					get
					{
						return activityScope;
					}
					set
					{
						this.activityScope = value;
					}
				}

				/// <summary>
				/// Allows to set or get the activity status: Pending, Running, Successful, etc
				/// </summary>
				public virtual int? ActivityStatus
				{
					get
					{
						return activityStatus;
					}
					set
					{
						this.activityStatus = value;
					}
				}

				/// <summary>
				/// Allows to set or get the activity time
				/// </summary>
				public virtual int? ActivityTime
				{
					get
					{
						return activityTime;
					}
					set
					{
						this.activityTime = value;
					}
				}

				/// <summary>
				/// Allows to set or get the id of the target device
				/// </summary>
				public virtual int? DeviceID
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
				/// Allows to set or get the id of the target sensor
				/// </summary>
				public virtual int? PointID
				{
					get
					{
						return pointID;
					}
					set
					{
						this.pointID = value;
					}
				}


				/// <summary>
				/// Allows to set or get the username that started the activity.
				/// </summary>
				public virtual string Username
				{
					get
					{
						return username;
					}
					set
					{
						this.username = value;
					}
				}

				/// <summary>
				/// Provide the operationID if it is requested (Food for the device invoke)
				/// </summary>
				public override int? OperationID
				{
					get
					{
						// Fixed per class. The encoder uses it to identify this message as an
						// activity.
						return ACTIVITY;
					}
				}


				public virtual bool hasPointID()
				{
					// Same test as PointSet.
					return this.pointID != null && pointID > 0;
				}
			}

		}
	}
}
