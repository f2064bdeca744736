/*
 * Wraps a TxtMessage body with a version, operation ID, request ID, message type, modifier, a
 * field mask and a CRC32 checksum. The body field is built through TxtMessageFactory, keyed on
 * operationID, and the Message setter keeps that key in step with the body it is given. The
 * Modifier properties test the modifier against IModifier codes and return false when it is null.
 * Device ID, MAC address, generic message and exit message are not carried by this header type and
 * all read as null.
 */
using GalviNia.crc;
using GalviNia.encode.annotation;
using GalviNia.message.factory;
using GalviNia.message.id;
using System;
namespace GalviNia.message.txt
{
	[IVariableEncoder(Name = "txtHeader")]
	public class TxtHeader : Header<TxtMessage, TxtHeader>
	{
		/// <summary>
		/// CURRENT_VERSION is 2, and the constructor writes the literal 2, so a new header starts
		/// at the current version unless Version is set.
		/// </summary>
		public const int VERSION_1 = 1;

		public const int CURRENT_VERSION = 2;

		/// <summary>
		/// crc has the highest Order, 8, so it follows the body at 7; the attribute marks it as a
		/// checksum computed with CRC32.
		/// </summary>
		[IChecksumEncoder(Algorithm = typeof(CRC32)), IEncoder(Order = 8)]
		private Nullable<int> crc;

		/// <summary>
		/// The body's concrete class is looked up through TxtMessageFactory by the operationID
		/// field. messageMask is named as this field's mask, and messageMask names this field back
		/// through MaskOf, so these strings must match the field names.
		/// </summary>
		[IEncoder(Order = 7), IClassEncoder(FactoryKey = "operationID", Factory = typeof(TxtMessageFactory), Mask = "messageMask")]
		private TxtMessage message;

		[IEncoder(MaskOf = "message", Order = 6)]
		private Nullable<long> messageMask;

		[IEncoder(Order = 4)]
		private Nullable<int> messageType;

		[IEncoder(Order = 5)]
		private Nullable<int> modifier;

		[IEncoder(Order = 2)]
		private Nullable<int> operationID;

		[IEncoder(Order = 3)]
		private Nullable<int> requestID;

		[IEncoder(Order = 1)]
		private Nullable<int> version;

		public TxtHeader()
		{
			this.version = new Nullable<int>(2);
		}

		public virtual bool ModifierGet
		{
			get
			{
				if (this.modifier.HasValue)
				{
					int? nullable = this.modifier;
					int num = IModifier.MODIFIER_GET;
					return nullable.GetValueOrDefault() == num & nullable.HasValue;
				}
				return false;
			}
		}

		public virtual bool ModifierSet
		{
			get
			{
				if (this.modifier.HasValue)
				{
					int? nullable = this.modifier;
					int num = IModifier.MODIFIER_SET;
					return nullable.GetValueOrDefault() == num & nullable.HasValue;
				}
				return false;
			}
		}

		public virtual bool ModifierVerify
		{
			get
			{
				if (this.modifier.HasValue)
				{
					int? nullable = this.modifier;
					int num = IModifier.MODIFIER_VERIFY;
					return nullable.GetValueOrDefault() == num & nullable.HasValue;
				}
				return false;
			}
		}

		public virtual bool ModifierExecute
		{
			get
			{
				if (this.modifier.HasValue)
				{
					int? nullable = this.modifier;
					int num = IModifier.MODIFIER_EXECUTE;
					return nullable.GetValueOrDefault() == num & nullable.HasValue;
				}
				return false;
			}
		}

		public virtual Nullable<int> Version
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
			}
		}

		public override Nullable<int> OperationID
		{
			get
			{
				return this.operationID;
			}
			set
			{
				this.operationID = value;
			}
		}

		public override TxtMessage Message
		{
			get
			{
				return this.message;
			}
			set
			{
				this.message = value;
				// Assigning a body copies its OperationID into operationID, so setting a
				// TxtFileControl makes operationID FILE_CONTROL. Assigning null clears the body
				// but leaves the previous operationID in place.
				if (value != null)
				{
					this.operationID = value.OperationID;
				}
			}
		}

		public virtual Nullable<int> Crc
		{
			get
			{
				return this.crc;
			}
			set
			{
				this.crc = value;
			}
		}

		public override Nullable<int> MessageType
		{
			get
			{
				return this.messageType;
			}
			set
			{
				this.messageType = value;
			}
		}

		public override Nullable<int> RequestID
		{
			get
			{
				return this.requestID;
			}
			set
			{
				this.requestID = value;
			}
		}

		public override Nullable<int> DeviceID
		{
			get
			{
				return default(Nullable<int>);
			}
			set
			{
			}
		}

		public override Nullable<int> MacAddress
		{
			get
			{
				return default(Nullable<int>);
			}
			set
			{
			}
		}

		public override TxtMessage GenericMessage
		{
			get
			{
				return default(TxtMessage);
			}
		}

		public override TxtMessage ExitMessage
		{
			get
			{
				return default(TxtMessage);
			}
		}

		public override string HeaderType
		{
			get
			{
				return "TXT-HEADER";
			}
		}

		public virtual Nullable<long> MessageMask
		{
			get
			{
				return this.messageMask;
			}
			set
			{
				this.messageMask = value;
			}
		}

		public virtual Nullable<int> Modifier
		{
			get
			{
				return this.modifier;
			}
			set
			{
				this.modifier = value;
			}
		}
	}
}
