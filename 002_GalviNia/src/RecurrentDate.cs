using System;

namespace GalviNia
{
	namespace message
	{
		/// <summary>
		/// This class contains an initial date and a period in which an event needs to be executed.
		/// 
		/// It is useful to schedule things like calibration, version updates.
		/// </summary>
		public class RecurrentDate
		{

			/// <summary>
			/// The initial date where the recurrence will start happenning
			/// </summary>
			private DateTime? date = null;

			/// <summary>
			/// The period in which new events need to be be executed.
			/// </summary>
			private int? interval = null;

			/// <summary>
			/// The kind of recurrence.
			/// </summary>
			private int? recurrence = null;


			/// <summary>
			/// Stored as int? in Recurrence. The parse and text helpers map exactly these six
			/// values.
			/// </summary>
			public const int RECURRENCE_NONE = 0;
			public const int RECURRENCE_HOURLY = 1;
			public const int RECURRENCE_DAILY = 2;
			public const int RECURRENCE_WEEKLY = 3;
			public const int RECURRENCE_MONTHLY = 4;
			public const int RECURRENCE_YEARLY = 5;


			/// <summary>
			/// The initial date where the recurrence will start happenning
			/// </summary>
			public virtual DateTime? Date
			{
				get
				{
					return date;
				}
				set
				{
					this.date = value;
				}
			}


			/// <summary>
			/// The kind of recurrence, NONE, HOURLY, DAILY, WEEKLY, MONTHLY,
			/// </summary>
			public virtual int? Recurrence
			{
				get
				{
					return recurrence;
				}
				set
				{
					this.recurrence = value;
				}
			}


			/// <summary>
			/// Time(s) Interval until the next recurrence
			/// </summary>
			public virtual int? Interval
			{
				get
				{
					return interval;
				}
				set
				{
					this.interval = value;
				}
			}


			public static string getRecurrenceText(int? recurrence)
			{
				// Null gives "NONE". A non-null value outside 0..5 gives "UNKNOWN".
				string text = "NONE";
				if (recurrence != null)
				{
					text = "UNKNOWN";
					switch (recurrence)
					{
						case RECURRENCE_NONE:
							text = "NONE";
							break;
						case RECURRENCE_HOURLY:
							text = "HOUR";
							break;
						case RECURRENCE_DAILY:
							text = "DAY";
							break;
						case RECURRENCE_WEEKLY:
							text = "WEEK";
							break;
						case RECURRENCE_MONTHLY:
							text = "MONTH";
							break;
						case RECURRENCE_YEARLY:
							text = "YEAR";
							break;
					}
				}
				return text;
			}


			public static string getRecurrenceShortText(int? recurrence)
			{
				// Null, NONE and unknown values all give an empty string.
				string text = "";
				if (recurrence != null)
				{
					switch (recurrence)
					{
						case RECURRENCE_NONE:
							text = "";
							break;
						case RECURRENCE_HOURLY:
							text = "H";
							break;
						case RECURRENCE_DAILY:
							text = "D";
							break;
						case RECURRENCE_WEEKLY:
							text = "W";
							break;
						case RECURRENCE_MONTHLY:
							text = "M";
							break;
						case RECURRENCE_YEARLY:
							text = "Y";
							break;
					}
				}
				return text;
			}

			/// <summary>
			/// Case-insensitive through ToUpper. Accepts the short, long and -LY forms, e.g. "w",
			/// "WEEK" and "Weekly" all give 3. Anything unmatched, including "UNKNOWN", gives NONE.
			/// </summary>
			public static int parseRecurrenceText(string text)
			{
				int recurrence = RECURRENCE_NONE;
				if (text != null)
				{
					text = text.ToUpper();
					if (text.Equals("Y") || text.Equals("YEAR") || text.Equals("YEARLY"))
					{
						recurrence = RECURRENCE_YEARLY;
					}
					else if (text.Equals("M") || text.Equals("MONTH") || text.Equals("MONTHLY"))
					{
						recurrence = RECURRENCE_MONTHLY;
					}
					else if (text.Equals("W") || text.Equals("WEEK") || text.Equals("WEEKLY"))
					{
						recurrence = RECURRENCE_WEEKLY;
					}
					else if (text.Equals("D") || text.Equals("DAY") || text.Equals("DAILY"))
					{
						recurrence = RECURRENCE_DAILY;
					}
					else if (text.Equals("H") || text.Equals("HOUR") || text.Equals("HOURLY"))
					{
						recurrence = RECURRENCE_HOURLY;
					}
				}
				return recurrence;
			}


			public override string ToString()
			{
				string text = null;
				if (date != null)
				{
					// Only the date is shown, and null is returned when there is none. Recurrence
					// and interval are left out.
					text = date.ToString();
				}
				return text;
			}


			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}
				if (this.GetType() != obj.GetType())
				{
					return false;
				}
				RecurrentDate r = (RecurrentDate)obj;
				// Two nulls count as equal, and a null against a value does not.
				if ((this.date != r.date) && (this.date == null || !this.date.Equals(r.date)))
				{
					return false;
				}
				if ((this.recurrence != r.recurrence) && (this.recurrence == null || !this.recurrence.Equals(r.recurrence)))
				{
					return false;
				}
				if ((this.interval != r.interval) && (this.interval == null || !this.interval.Equals(r.interval)))
				{
					return false;
				}
				return true;
			}

			public override int GetHashCode()
			{
				// Combines all three fields, matching Equals. With all fields null, 3 becomes 39,
				// then 507, then 6591.
				int hash = 3;
				hash = 13 * hash + (this.date != null ? this.date.GetHashCode() : 0);
				hash = 13 * hash + (this.recurrence != null ? this.recurrence.GetHashCode() : 0);
				hash = 13 * hash + (this.interval != null ? this.interval.GetHashCode() : 0);
				return hash;
			}

		}

	}

}
