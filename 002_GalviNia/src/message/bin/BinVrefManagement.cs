/*
 * Bin message with operation ID 114 that carries an analog IO mask, eight signed sampler readings
 * and four 8-bit digital masks, encoded in field order. Each digital side has a management mask,
 * which marks the positions in use, and a state mask, which holds their values. The set methods
 * update both masks together, and the read methods report a position only when it is set in both.
 * The text properties render each pair for ToString.
 */
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;
using GalviNia.utility;
using BitMask = GalviNia.message.mask.BitMask;

namespace GalviNia.message.bin
{
	/// <summary>
	/// Reads or configure VREF tracking opetation.
	/// </summary>
	public class BinVrefManagement : BinMessage
	{
		/// <summary>
		/// Negative values named for sampler error states; the samplers are encoded as signed INT,
		/// so these values fit beside readings.
		/// </summary>
		public const int OUT_OF_RANGE_SAMPLER_VALUE = -3;
		public const int WRONG_CONFIGURATION_SAMPLER_VALUE = -2;
		public const int CHANNEL_FAULT_SAMPLER_VALUE = -1;
		/// <summary>
		/// Values defined for measureUnit.
		/// </summary>
		public const int UNIT_MILLIVOLT = 0;
		public const int UNIT_MILLIAMPERE = 1;

		[IEncoder(Order = 1, DeviceType = IDeviceType.UINT8_TYPE)]
		private int? analogMaskIO;

		[IEncoder(Order = 2, DeviceType = IDeviceType.INT_TYPE)]
		private int? sampler1;

		[IEncoder(Order = 3, DeviceType = IDeviceType.INT_TYPE)]
		private int? sampler2;

		[IEncoder(Order = 4, DeviceType = IDeviceType.INT_TYPE)]
		private int? sampler3;

		[IEncoder(Order = 5, DeviceType = IDeviceType.INT_TYPE)]
		private int? sampler4;

		[IEncoder(Order = 6, DeviceType = IDeviceType.INT_TYPE)]
		private int? sampler5;

		[IEncoder(Order = 7, DeviceType = IDeviceType.INT_TYPE)]
		private int? sampler6;

		[IEncoder(Order = 8, DeviceType = IDeviceType.INT_TYPE)]
		private int? sampler7;

		[IEncoder(Order = 9, DeviceType = IDeviceType.INT_TYPE)]
		private int? sampler8;

		[IEncoder(Order = 10, DeviceType = IDeviceType.UINT8_TYPE)]
		private int? digitalInputsManagementMask;

		[IEncoder(Order = 11, DeviceType = IDeviceType.UINT8_TYPE)]
		private int? digitalInputsStateMask;

		[IEncoder(Order = 12, DeviceType = IDeviceType.UINT8_TYPE)]
		private int? digitalOutputsManagementMask;

		[IEncoder(Order = 13, DeviceType = IDeviceType.UINT8_TYPE)]
		private int? digitalOutputsStateMask;

		/// <summary>
		/// Local only: it can be set and read on this object but is never encoded, and ToString
		/// leaves it out.
		/// </summary>
		[IEncoderP(Exclude = true)]
		[IEncoder(Exclude = true)]
		private int? measureUnit;

		public override int? OperationID
		{
			get
			{
				return 114;
			}
		}

		public virtual int? AnalogMaskIO
		{
			get
			{
				return analogMaskIO;
			}
			set
			{
				this.analogMaskIO = value;
			}
		}


		public virtual int? Sampler1
		{
			get
			{
				return sampler1;
			}
			set
			{
				this.sampler1 = value;
			}
		}


		public virtual int? Sampler2
		{
			get
			{
				return sampler2;
			}
			set
			{
				this.sampler2 = value;
			}
		}


		public virtual int? Sampler3
		{
			get
			{
				return sampler3;
			}
			set
			{
				this.sampler3 = value;
			}
		}


		public virtual int? Sampler4
		{
			get
			{
				return sampler4;
			}
			set
			{
				this.sampler4 = value;
			}
		}


		public virtual int? Sampler5
		{
			get
			{
				return sampler5;
			}
			set
			{
				this.sampler5 = value;
			}
		}


		public virtual int? Sampler6
		{
			get
			{
				return sampler6;
			}
			set
			{
				this.sampler6 = value;
			}
		}


		public virtual int? Sampler7
		{
			get
			{
				return sampler7;
			}
			set
			{
				this.sampler7 = value;
			}
		}


		public virtual int? Sampler8
		{
			get
			{
				return sampler8;
			}
			set
			{
				this.sampler8 = value;
			}
		}


		public virtual int? DigitalInputsManagementMask
		{
			get
			{
				return digitalInputsManagementMask;
			}
			set
			{
				this.digitalInputsManagementMask = value;
			}
		}


		public virtual int? DigitalInputsStateMask
		{
			get
			{
				return digitalInputsStateMask;
			}
			set
			{
				this.digitalInputsStateMask = value;
			}
		}


		public virtual int? DigitalOutputsManagementMask
		{
			get
			{
				return digitalOutputsManagementMask;
			}
			set
			{
				this.digitalOutputsManagementMask = value;
			}
		}


		public virtual int? DigitalOutputsStateMask
		{
			get
			{
				return digitalOutputsStateMask;
			}
			set
			{
				this.digitalOutputsStateMask = value;
			}
		}

		public virtual int? MeasureUnit
		{
			get
			{
				return measureUnit;
			}
			set
			{
				this.measureUnit = value;
			}
		}
		
		/// <summary>
		/// Inputs show a set state bit as OPEN and a clear one as CLOSED; OutputStateBitmaskText
		/// uses the opposite labels.
		/// </summary>
		public virtual string InputStateBitmaskText
		{
			get
			{
				return getBitmaskText(digitalInputsManagementMask, digitalInputsStateMask, "CLOSED", "OPEN");
			}
		}


		public virtual string OutputStateBitmaskText
		{
			get
			{
				return getBitmaskText(digitalOutputsManagementMask, digitalOutputsStateMask, "OPEN", "CLOSED");
			}
		}

		public override void blow()
		{
			ClassUtility.blow(this);
		}

		/// <summary>
		/// Positions outside 1 to 8 are ignored. Missing masks start at 0, the position is marked
		/// managed, and only its state bit follows set; e.g. setDigitalInput(3, false) marks
		/// position 3 managed and clears its state bit.
		/// </summary>
		public virtual void setDigitalInput(int bitIndex, bool set)
		{
			if (bitIndex < 1 || bitIndex > 8)
			{
				return;
			}
			if (!digitalInputsManagementMask.HasValue)
			{
				digitalInputsManagementMask = 0;
			}
			if (!digitalInputsStateMask.HasValue)
			{
				digitalInputsStateMask = 0;
			}

			int intBit = BitMask.getIntBit(bitIndex);
			digitalInputsManagementMask = BitMaskUtility.setBitSet(intBit, digitalInputsManagementMask.Value, true);
			digitalInputsStateMask = BitMaskUtility.setBitSet(intBit, digitalInputsStateMask.Value, set);
		}

		/// <summary>
		/// Same rules as setDigitalInput, applied to the output masks.
		/// </summary>
		public virtual void setDigitalOutput(int bitIndex, bool set)
		{
			if (bitIndex < 1 || bitIndex > 8)
			{
				return;
			}
			if (!digitalOutputsManagementMask.HasValue)
			{
				digitalOutputsManagementMask = 0;
			}
			if (!digitalOutputsStateMask.HasValue)
			{
				digitalOutputsStateMask = 0;
			}

			int intBit = BitMask.getIntBit(bitIndex);
			digitalOutputsManagementMask = BitMaskUtility.setBitSet(intBit, digitalOutputsManagementMask.Value, true);
			digitalOutputsStateMask = BitMaskUtility.setBitSet(intBit, digitalOutputsStateMask.Value, set);
		}

		/// <summary>
		/// Reads the position from the AND of the management and state masks, so a state bit on an
		/// unmanaged position reads false. A missing mask is stored as 0 here, so this call changes
		/// the fields. Unlike the setters, it does not range-check bitIndex.
		/// </summary>
		public virtual bool isSetDigitalInput(int bitIndex)
		{
			if (!digitalInputsManagementMask.HasValue)
			{
				digitalInputsManagementMask = 0;
			}
			if (!digitalInputsStateMask.HasValue)
			{
				digitalInputsStateMask = 0;
			}
			return BitMaskUtility.areBitsSet(BitMask.getIntBit(bitIndex), digitalInputsManagementMask.Value & digitalInputsStateMask.Value);
		}

		public virtual bool isSetDigitalOutput(int bitIndex)
		{
			if (!digitalOutputsManagementMask.HasValue)
			{
				digitalOutputsManagementMask = 0;
			}
			if (!digitalOutputsStateMask.HasValue)
			{
				digitalOutputsStateMask = 0;
			}
			return BitMaskUtility.areBitsSet(BitMask.getIntBit(bitIndex), digitalOutputsManagementMask.Value & digitalOutputsStateMask.Value);
		}

		/// <summary>
		/// Lists positions from 1 up to the value getMostSignificativeBitSet returns for the
		/// management mask. Each position is labelled NO when unmanaged, or else with the set or
		/// not-set label chosen by its state bit. E.g. with that value at 2, position 1 unmanaged
		/// and position 2 managed with its state bit set, the input text reads "1:NO, 2:OPEN".
		/// </summary>
		private string getBitmaskText(int? managementMask, int? stateMask, string notSetLabel, string setLabel)
		{
			AStringBuilder sb = new AStringBuilder();
			// These are local copies of nullable values, so treating a missing mask as 0 leaves
			// the fields unchanged.
			if (!managementMask.HasValue)
			{
				managementMask = 0;
			}
			if (!stateMask.HasValue)
			{
				stateMask = 0;
			}
			int max = BitMaskUtility.getMostSignificativeBitSet(managementMask.Value);
			for (int i = 1; i <= max; i++)
			{
				sb.Append(i).Append(":");
				if (BitMaskUtility.areBitsSet(BitMask.getIntBit(i), managementMask.Value))
				{
					if (BitMaskUtility.areBitsSet(BitMask.getIntBit(i), stateMask.Value))
					{
						sb.Append(setLabel);
					}
					else
					{
						sb.Append(notSetLabel);
					}
				}
				else
				{
					sb.Append("NO");
				}
				// The separator goes only between entries, so there is no trailing comma.
				if (i < max)
				{
					sb.Append(", ");
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Multi-line dump of every encoded field, with each digital state mask followed by its
		/// decoded text in parentheses.
		/// </summary>
		public override string ToString()
		{
			AStringBuilder sb = new AStringBuilder();
			sb.Append("[AnalogMaskIO:").Append(analogMaskIO).Append(",\r\n").Append("Sampler1:").Append(sampler1).Append(",\r\n").Append("Sampler2:").Append(sampler2).Append(",\r\n").Append("Sampler3:").Append(sampler3).Append(",\r\n").Append("Sampler4:").Append(sampler4).Append(",\r\n").Append("Sampler5:").Append(sampler5).Append(",\r\n").Append("Sampler6:").Append(sampler6).Append(",\r\n").Append("Sampler7:").Append(sampler7).Append(",\r\n").Append("Sampler8:").Append(sampler8).Append(",\r\n").Append("DigitalInputsManagementMask:").Append(digitalInputsManagementMask).Append(",\r\n").Append("DigitalInputsStateMask:").Append(digitalInputsStateMask).Append(" (").Append(InputStateBitmaskText).Append(") ").Append(",\r\n").Append("DigitalOutputsManagementMask:").Append(digitalOutputsManagementMask).Append(",\r\n").Append("DigitalOutputsStateMask:").Append(digitalOutputsStateMask).Append(" (").Append(OutputStateBitmaskText).Append(") ").Append("]");
			return sb.ToString();
		}
	}

}
