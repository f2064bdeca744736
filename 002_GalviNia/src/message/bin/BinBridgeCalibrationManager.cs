using GalviNia.action;
using GalviNia.action.device;
using GalviNia.device;
using GalviNia.message;
using GalviNia.message.id;
using TorneLor.utility;
using GalviNia.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.bin
{
    public class BinBridgeCalibrationManager : BinMessage
	{
        /// <summary>
        /// state, command, ledState and cyclicTestResult are typed through their reference
        /// interfaces with DeviceType 14.
        /// </summary>
        [IEncoder(Order = 1, Reference = typeof(IBridgeCalibrationState), DeviceType = IDeviceType.BYTE_TYPE)]
			private int? state;
        [IEncoder(Order = 2, Reference = typeof(IBridgeCalibrationCommand), DeviceType = IDeviceType.BYTE_TYPE)]
			private int? command;
        [IEncoder(Order = 3, DeviceType = IDeviceType.LONG_TYPE)]
			private int? batteryValue;
        [IEncoder(Order = 4, DeviceType = IDeviceType.LONG_TYPE)]
			private int? powerConsumptionValue;
        /// <summary>
        /// ledBlinkCounter is the only long field, using DeviceType 4.
        /// </summary>
        [IEncoder(Order = 5, DeviceType = IDeviceType.ULONG_TYPE)]
			private long? ledBlinkCounter;
        [IEncoder(Order = 6, DeviceType = IDeviceType.BYTE_TYPE)]
			private int? ledState;
        [IEncoder(Order = 7, Reference = typeof(IBridgeCalibrationCyclicTestResult), DeviceType = IDeviceType.BYTE_TYPE)]
			private int? cyclicTestResult;
		/// <summary>
		/// Fixed operation ID 117 identifies bridge calibration messages.
		/// </summary>
		public override int? OperationID
		{
			get
			{
				return 117;
			}
		}

		public override void blow()
		{
			ClassUtility.blow(this);
		}

		/// <summary>
		/// Compare state with actual state.
		/// </summary>
		/// <param name="state"> </param>
		/// <returns> {@code true} if state and actual state are same, {@code false} otherwise. </returns>
		public virtual bool isSameState(int? state)
		{
			// Equality goes through CompareUtility.areEquals, so nullable values are compared
			// without unboxing.
			return CompareUtility.areEquals(this.state, state);
		}

		/// <returns> the state </returns>
		public virtual int? State
		{
			get
			{
				return state;
			}
			set
			{
			    this.state = value;
			}
		}

		/// <returns> the command </returns>
		public virtual int? Command
		{
			get
			{
				return command;
			}
			set
			{
			    this.command = value;
			}
		}

		/// <returns> the batteryValue </returns>
		public virtual int? BatteryValue
		{
			get
			{
				return batteryValue;
			}
			set
			{
			    this.batteryValue = value;
			}
		}

		/// <returns> the powerConsumptionValue </returns>
		public virtual int? PowerConsumptionValue
		{
			get
			{
				return powerConsumptionValue;
			}
			set
			{
			    this.powerConsumptionValue = value;
			}
		}

		/// <returns> the ledBlinkCounter </returns>
		public virtual long? LedBlinkCounter
		{
			get
			{
				return ledBlinkCounter;
			}
			set
			{
			    this.ledBlinkCounter = value;
			}
		}

		/// <returns> the ledState </returns>
		public virtual int? LedState
		{
			get
			{
				return ledState;
			}
			set
			{
			    this.ledState = value;
			}
		}

		/// <returns> the cyclicTestResult </returns>
		public virtual int? CyclicTestResult
		{
			get
			{
				return cyclicTestResult;
			}
			set
			{
			    this.cyclicTestResult = value;
			}
		}
	}

}
