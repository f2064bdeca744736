/*
 * Bit flags for operations and changes on devices and points, to be combined in one int mask. Each
 * flag is BitMask.getIntBit of its own position, from 1 to 25 with no position repeated.
 */
using TorneLor.utility;

namespace FidoUniversal.webbabel.domain.mask
{
	/// <summary>
	/// Summary description for IOperationMask.
	/// </summary>
	public sealed class IOperationMask
	{
        /// <summary>
        /// Device and point operations and scope issues take positions 1 to 13.
        /// </summary>
        public static readonly int
			OPERATION_SCOPE_ISSUE_DEVICE_BATTERY = BitMask.getIntBit(1),
			OPERATION_DEVICE_FIRMWARE = BitMask.getIntBit( 2 ),
			OPERATION_SCOPE_ISSUE_DEVICE_FILTER = BitMask.getIntBit( 3 ),
			OPERATION_DEVICE_INSTALLATION = BitMask.getIntBit( 4 ),
			OPERATION_DEVICE_CHANGE = BitMask.getIntBit( 5 ),
			OPERATION_POINT_CREATION = BitMask.getIntBit( 6 ),
			OPERATION_POINT_MEASURE = BitMask.getIntBit( 7 ),
			OPERATION_POINT_CODE = BitMask.getIntBit( 8 ),
			OPERATION_POINT_CABLE = BitMask.getIntBit( 9 ),
			OPERATION_SCOPE_ISSUE_POINT_SHUNT = BitMask.getIntBit( 10 ),
			OPERATION_SCOPE_ISSUE_POINT_ELETTRODE = BitMask.getIntBit( 11 ),
			OPERATION_POINT_EXTERNAL_ANTENNA = BitMask.getIntBit( 12 ),
			OPERATION_POINT_EXTERNAL_BOX = BitMask.getIntBit( 13 );
        /// <summary>
        /// Positions continue from 14 to 25 after the first group, so flags from both groups can
        /// share one mask without clashing.
        /// </summary>
        public static readonly int
			CHANGE_POINT_LATITUDE = BitMask.getIntBit( 14 ),
			CHANGE_POINT_LONGITUDE = BitMask.getIntBit( 15 ),
			CHANGE_POINT_PLACE = BitMask.getIntBit( 16 ),
			CHANGE_POINT_ADDRESS = BitMask.getIntBit( 17 ),
			CHANGE_POINT_CABLE = BitMask.getIntBit( 18 ),
			CHANGE_POINT_SHUNT_MILLI_AMPERE = BitMask.getIntBit( 19 ),
			CHANGE_POINT_SHUNT_MILLI_VOLTAGE = BitMask.getIntBit( 20 ),
			OPERATION_ACTIVATE_IOFF_24H = BitMask.getIntBit( 21 ),
			OPERATION_SCOPE_ISSUE_SIM_CHANGE = BitMask.getIntBit( 22 ),
            OPERATION_SCOPE_ISSUE_CABLE_BOARD_CHANGE = BitMask.getIntBit(23),
            OPERATION_SCOPE_ISSUE_CABLE_CORRECTION = BitMask.getIntBit(24),
            OPERATION_ACTIVATE_OFF_SAMPLER = BitMask.getIntBit(25);

    }
}
