/*
 * Stores an operator's identity and contact fields together with a rights bit mask. It answers
 * whether phone or mail alarms are enabled by testing flags from IOperatorRightMask against that
 * mask. Name formatting comes two ways, ToString and Fullname, which treat missing parts
 * differently.
 */
using System.Text;

using BitMaskUtility = TorneLor.utility.BitMaskUtility;

using IOperatorRightMask = FidoUniversal.jalroza.domain.mask.IOperatorRightMask;

namespace FidoUniversal.jalroza.domain
{
	public class OperatorItem
	{
		protected internal int? operatorID;
		protected internal string name;
		protected internal string surname;
		protected internal string operatorRole;
		protected internal string tel;
		protected internal string fax;
		protected internal string email;
		protected internal string cell;
		private int? operatorTypeID;
		private int? operatorRightsMask;

		public OperatorItem()
		{
			// The mask starts at 0, so both alarm checks report false until rights are assigned;
			// the other constructors chain here.
			operatorRightsMask = 0;
		}

		public OperatorItem(int? operatorID) : this()
		{
			// A null ID falls back to 1 in this constructor, while the three-argument constructor
			// stores null as given.
			if (operatorID.HasValue)
			{
				this.operatorID = operatorID;
			}
			else
			{
				this.operatorID = 1;
			}
		}

		public OperatorItem(int? operatorID, string surname, string name) : this()
		{
			this.operatorID = operatorID;
			this.surname = surname;
			this.name = name;
		}

		/// <summary>
		/// Always inserts the separating space. StringBuilder appends nothing for a null surname,
		/// so the result then starts with a space.
		/// </summary>
		public override string ToString()
		{
			StringBuilder filename = new StringBuilder();
			filename.Append(surname).Append(" ").Append(name);

			return filename.ToString();
		}

		public virtual int? OperatorID
		{
			get
			{
				return operatorID;
			}
			set
			{
				operatorID = value;
			}
		}


		public virtual string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}


		public virtual string Surname
		{
			get
			{
				return surname;
			}
			set
			{
				surname = value;
			}
		}


		public virtual string OperatorRole
		{
			get
			{
				return operatorRole;
			}
			set
			{
				operatorRole = value;
			}
		}


		public virtual string Tel
		{
			get
			{
				return tel;
			}
			set
			{
				tel = value;
			}
		}


		public virtual string Fax
		{
			get
			{
				return fax;
			}
			set
			{
				fax = value;
			}
		}


		public virtual string Email
		{
			get
			{
				return email;
			}
			set
			{
				email = value;
			}
		}


		public virtual string Cell
		{
			get
			{
				return cell;
			}
			set
			{
				cell = value;
			}
		}


		public virtual int? OperatorTypeID
		{
			get
			{
				return operatorTypeID;
			}
			set
			{
				operatorTypeID = value;
			}
		}


		public virtual int? OperatorRightsMask
		{
			get
			{
				return operatorRightsMask;
			}
			set
			{
				operatorRightsMask = value;
			}
		}


		public virtual bool hasPhoneAlarmEnabled()
		{
			// A mask set to null through the property yields false instead of a cast exception;
			// otherwise BitMaskUtility.areBitsSet decides, using the RIGHT_PHONE_ALARM flag.
			return (operatorRightsMask != null) ? BitMaskUtility.areBitsSet(IOperatorRightMask.RIGHT_PHONE_ALARM, (int)operatorRightsMask) : false;
		}

		public virtual bool hasMailAlarmEnabled()
		{
			return (operatorRightsMask != null) ? BitMaskUtility.areBitsSet(IOperatorRightMask.RIGHT_MAIL_ALARM, (int)operatorRightsMask) : false;
		}

		/// <summary>
		/// Skips null parts. A surname alone gives the surname plus a trailing space, a name alone
		/// gives just the name, and both null give an empty string.
		/// </summary>
		public virtual string Fullname
		{
			get
			{
				string fn = "";
				if (Surname != null)
				{
					fn += Surname + " ";
				}
				if (Name != null)
				{
					fn += Name;
				}
				return fn;
			}
		}
	}
}
