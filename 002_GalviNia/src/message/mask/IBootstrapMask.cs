using TorneLor.utility;

namespace GalviNia.message.mask
{
    /// <summary>
    /// Start-up failure flags. Each flash area takes four consecutive positions in the order read,
    /// store, compare, restore, starting at 2 for area 1. Area n's read flag is therefore at 2 + 4
    /// × (n − 1); area 3 read is 2 + 8 = 10 and its restore is 13. Area 4 ends at 17, and the ADC,
    /// MiWi and manifest flags follow from 18.
    /// </summary>
    public static class IBootstrapMask
    {
        /**
		 * RTCC clock write failure
		 */
        public static readonly int BOOTSTRAP_RTCC_CLOCK_FAILURE = BitMask.getIntBit(1);

        /**
		 * Flash area 1 read failure
		 */
        public static readonly int BOOTSTRAP_FLASH_1_READ_FAILURE = BitMask.getIntBit(2);

        /**
		 * Flash area 1 store failure
		 */
        public static readonly int BOOTSTRAP_FLASH_1_STORE_FAILURE = BitMask.getIntBit(3);

        /**
		 * Flash area 1 compare failure
		 */
        public static readonly int BOOTSTRAP_FLASH_1_COMPARE_FAILURE = BitMask.getIntBit(4);

        /**
		 * Flash area 1 restore failure
		 */
        public static readonly int BOOTSTRAP_FLASH_1_RESTORE_FAILURE = BitMask.getIntBit(5);

        /**
		 * Flash area 2 read failure
		 */
        public static readonly int BOOTSTRAP_FLASH_2_READ_FAILURE = BitMask.getIntBit(6);

        /**
		 * Flash area 2 store failure
		 */
        public static readonly int BOOTSTRAP_FLASH_2_STORE_FAILURE = BitMask.getIntBit(7);

        /**
		 * Flash area 2 compare failure
		 */
        public static readonly int BOOTSTRAP_FLASH_2_COMPARE_FAILURE = BitMask.getIntBit(8);

        /**
		 * Flash area 2 restore failure
		 */
        public static readonly int BOOTSTRAP_FLASH_2_RESTORE_FAILURE = BitMask.getIntBit(9);

        /**
		 * Flash area 3 read failure
		 */
        public static readonly int BOOTSTRAP_FLASH_3_READ_FAILURE = BitMask.getIntBit(10);

        /**
		 * Flash area 3 store failure
		 */
        public static readonly int BOOTSTRAP_FLASH_3_STORE_FAILURE = BitMask.getIntBit(11);

        /**
		 * Flash area 3 compare failure
		 */
        public static readonly int BOOTSTRAP_FLASH_3_COMPARE_FAILURE = BitMask.getIntBit(12);

        /**
		 * Flash area 3 restore failure
		 */
        public static readonly int BOOTSTRAP_FLASH_3_RESTORE_FAILURE = BitMask.getIntBit(13);

        /**
		 * Flash area 4 read failure
		 */
        public static readonly int BOOTSTRAP_FLASH_4_READ_FAILURE = BitMask.getIntBit(14);

        /**
		 * Flash area 4 store failure
		 */
        public static readonly int BOOTSTRAP_FLASH_4_STORE_FAILURE = BitMask.getIntBit(15);

        /**
		 * Flash area 4 compare failure
		 */
        public static readonly int BOOTSTRAP_FLASH_4_COMPARE_FAILURE = BitMask.getIntBit(16);

        /**
		 * Flash area 4 restore failure
		 */
        public static readonly int BOOTSTRAP_FLASH_4_RESTORE_FAILURE = BitMask.getIntBit(17);

        /**
		 * Invalid default for the ADC offset
		 */
        public static readonly int BOOTSTRAP_ADC_INVALID_DEFAULT_OFFSET = BitMask.getIntBit(18);

        /**
		 * Invalid default for the ADC gain
		 */
        public static readonly int BOOTSTRAP_ADC_INVALID_DEFAULT_GAIN = BitMask.getIntBit(19);

        /**
		 * Setting the ADC default offset failed
		 */
        public static readonly int BOOTSTRAP_ADC_SET_OFFSET_FAILURE = BitMask.getIntBit(20);

        /**
		 * Setting the ADC default gain failed
		 */
        public static readonly int BOOTSTRAP_ADC_SET_GAIN_FAILURE = BitMask.getIntBit(21);

        /**
		 * MiWi initialization failed
		 */
        public static readonly int BOOTSTRAP_MIWI_INIT_FAILURE = BitMask.getIntBit(22);

        /**
		 * Loading the manifest from flash memory failed
		 */
        public static readonly int BOOTSTRAP_MANIFEST_LOAD_FAILURE = BitMask.getIntBit(23);

        /**
		 * The hardware version property could not be found in the manifest
		 */
        public static readonly int BOOTSTRAP_MANIFEST_HW_VERSION_PROPERTY_NOT_FOUND = BitMask.getIntBit(24);

        /**
		 * The power supply property could not be found in the manifest
		 */
        public static readonly int BOOTSTRAP_MANIFEST_POWER_SUPPLY_PROPERTY_NOT_FOUND = BitMask.getIntBit(25);

        /**
		 * A failure has occurred within the manifest flash memory
		 */
        public static readonly int BOOTSTRAP_MANIFEST_FLASH_MEMORY_FAILURE = BitMask.getIntBit(26);
    }
}
