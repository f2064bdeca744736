/*
 * Holds one scheduled measurement event: an index, a bit set of states, the BinMeasureKey of the
 * measure, a packed point string and an operator, encoded in that order by the IEncoder
 * annotations. State flags are single bits combined in one int and read back through the boolean
 * properties, hasState and ToString. Point data travels as one string that formatPointData builds
 * and parsePointData splits back into plant, system, point and cable. Events sort by their key
 * alone.
 */
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.utility;
using System;
using BitMask = GalviNia.message.mask.BitMask;

namespace GalviNia.message.bin
{



	public class BinMeasureCalendarEvent : IComparable<BinMeasureCalendarEvent>
	{
		/// <summary>
		/// Each state is its own bit from BitMask.getIntBit, so several can be set together in
		/// state; STATE_BLANK (0) means no flag at all.
		/// </summary>
		public static readonly int STATE_SCHEDULED = BitMask.getIntBit(1);
		public static readonly int STATE_COMPLETED = BitMask.getIntBit(2);
		public static readonly int STATE_ON_PROGESS = BitMask.getIntBit(3);
		public static readonly int STATE_ABORTED = BitMask.getIntBit(4);
		public static readonly int STATE_CONFIRMED = BitMask.getIntBit(5);
		public static readonly int STATE_SERVER_CONNECT = BitMask.getIntBit(6);
		public static readonly int STATE_CONNECTION_RAISED = BitMask.getIntBit(7);
		public const int STATE_BLANK = 0;

		[IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]
		private int? index = null;

		[IEncoder(Order = 2, DeviceType = IDeviceType.UINT_TYPE)]
		private int? state = null;

		[IClassEncoder]
		[IEncoder(Order = 3)]
		private BinMeasureKey key = null;

		[IEncoder(Order = 4, MaxByteSize = 64)]
		private string point = null;

		[IEncoder(Order = 5, MaxByteSize = 16)]
		private string @operator = null;

		public BinMeasureCalendarEvent() : base()
		{
			// Starting at STATE_BLANK keeps state non-null, which the flag properties below rely
			// on because they read state.Value; if State is set to null they throw
			// InvalidOperationException.
			state = STATE_BLANK;
		}

		public virtual int? Index
		{
			get
			{
				return this.index;
			}
			set
			{
				this.index = value;
			}
		}



		public virtual int? State
		{
			get
			{
				return this.state;
			}
			set
			{
				this.state = value;
			}
		}




		public virtual BinMeasureKey Key
		{
			get
			{
				return this.key;
			}
			set
			{
				this.key = value;
			}
		}




		public virtual string Point
		{
			get
			{
				return this.point;
			}
			set
			{
				this.point = value;
			}
		}




		public virtual string Operator
		{
			get
			{
				return this.@operator;
			}
			set
			{
				this.@operator = value;
			}
		}




		public virtual bool Completed
		{
			get
			{
				return BitMaskUtility.areBitsSet(STATE_COMPLETED, state.Value);
			}
		}

		public virtual bool Confirmed
		{
			get
			{
				return BitMaskUtility.areBitsSet(STATE_CONFIRMED, state.Value);
			}
		}

		public virtual bool Aborted
		{
			get
			{
				return BitMaskUtility.areBitsSet(STATE_ABORTED, state.Value);
			}
		}

		public virtual bool Scheduled
		{
			get
			{
				return BitMaskUtility.areBitsSet(STATE_SCHEDULED, state.Value);
			}
		}

		public virtual bool OnProgress
		{
			get
			{
				return BitMaskUtility.areBitsSet(STATE_ON_PROGESS, state.Value);
			}
		}

		public virtual int CompareTo(BinMeasureCalendarEvent o)
		{
			// Ordering depends only on the key; a null argument is compared as a null key, so
			// index, state, point and operator never affect sorting.
			return CompareUtility.compare(0, key, o != null ? o.Key : null);
		}

		public virtual bool hasState(int bitmask)
		{
			// A null or blank state gives false before any bit test, so this never throws, unlike
			// the flag properties.
			return state != null && !state.Equals(STATE_BLANK) && BitMaskUtility.isAlmostOneBitSet(bitmask, state.Value);
		}

		public override string ToString()
		{
			AStringBuilder sb = new AStringBuilder();
			sb.Append(index).Append(";");
			if (this.state != null)
			{
				if (!state.Equals(STATE_BLANK))
				{
					// Labels are appended in this fixed order whatever the bit order;
					// STATE_CONNECTION_RAISED prints as CONNECTION and STATE_SERVER_CONNECT as
					// DOWNLOAD.
					if (hasState(STATE_ABORTED))
					{
					sb.Append(">ABORTED");
					}
					if (hasState(STATE_COMPLETED))
					{
					sb.Append(">COMPLETED");
					}
					if (hasState(STATE_CONFIRMED))
					{
					sb.Append(">CONFIRMED");
					}
					if (hasState(STATE_ON_PROGESS))
					{
					sb.Append(">PROGRESS");
					}
					if (hasState(STATE_SCHEDULED))
					{
					sb.Append(">SCHEDULED");
					}
					if (hasState(STATE_CONNECTION_RAISED))
					{
					sb.Append(">CONNECTION");
					}
					if (hasState(STATE_SERVER_CONNECT))
					{
					sb.Append(">DOWNLOAD");
					}
				}
			}
			sb.Append(";");
			sb.Append(key).Append(";");
			// Null point and operator become empty fields, so the output keeps its layout
			// index;flags;key;point;operator.
			sb.Append(point != null ? point : "").Append(";");
			sb.Append(@operator != null ? @operator : "");
			return sb.ToString();
		}

		public virtual object[] parsePointData()
		{
			object[] point = null;



			// Null or empty point gives null; otherwise a four-slot array of plant, system and
			// point name as strings plus the cable as an int, e.g. "P1/S2/T3;4" gives {"P1", "S2",
			// "T3", 4}.
			if (this.point != null && this.point.Length > 0)
			{
				point = new object[4];
				string[] pointArray = StringHelperClass.Split(this.point, ";", true);
				if (pointArray.Length > 0)
				{
					// With no cable part, reading index 1 throws, and that exception is swallowed
					// like a non-numeric cable, leaving slot 3 null.
					try
					{
					point[3] = int.Parse(pointArray[1]);
					}
					catch (System.Exception)
					{
					}
				}
				pointArray = StringHelperClass.Split(pointArray[0], "/", true);
				for (int i = 0; i < pointArray.Length && i < 3; i++)
				{
					// A literal "null" token, in any case, leaves its slot null instead of storing
					// the text; only the first three '/' parts are read.
					if (pointArray[i] != null && pointArray[i].Equals("null", StringComparison.CurrentCultureIgnoreCase))
					{
						pointArray[i] = null;
					}
					else
					{
						point[i] = pointArray[i];
					}
				}

			}

			return point;
		}

		public virtual void formatPointData(string plantName, string systemName, string pointName, int? cable)
		{
			// Writes plant/system/point;cable, the layout parsePointData reads back, replacing any
			// earlier point string.
			AStringBuilder sb = new AStringBuilder();
			sb.Append(plantName).Append("/");
			sb.Append(systemName).Append("/");
			sb.Append(pointName).Append(";");
			sb.Append(cable);
			point = sb.ToString();
		}
	}

}
