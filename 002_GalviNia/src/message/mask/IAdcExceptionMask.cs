using TorneLor.utility;
using System;

namespace GalviNia.message.mask
{
    /// <summary>
    /// Bit positions for the ADC exception word, passed to BitMask.getIntBit. The word is laid out
    /// in five blocks. Positions 1 to 24 flag changes to the configuration register: 1 to 21 are in
    /// use and 22 to 24 are unused. Positions 25 to 36 flag ports found selected in the measure
    /// check. Positions 37 to 48 flag ports whose value was altered at deselection. Positions 49 to
    /// 60 flag ports where the time between two TMR1 interrupts was shorter than the forced delay.
    /// Each port block lists the ports in the same order: A06, E04, E03, G14, G12, G13, E02, G00,
    /// G01, F01, F00, then one unused slot. So a port's position is its block start plus its index
    /// in that list. For example, G14 is index 3, giving 28 in MEASURE, 40 in DESELECTION and 52 in
    /// DISACTIVATION. The unused slot closes each block at 36, 48 and 60. Keep this order and the
    /// block size of twelve if entries are added or moved, or the port blocks stop lining up with
    /// each other.
    /// </summary>
    public static class IAdcExceptionMask
    {
        /**
		 * Exception on Configuration_Register 
		 * this exception means that the BCS bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_BCS = BitMask.getIntBit(1);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the Mux_SP range has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Mux_SP = BitMask.getIntBit(2);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the Mux_SN range has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Mux_SN = BitMask.getIntBit(3);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the VBias bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_VBias = BitMask.getIntBit(4);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the CLK_STAT bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_ClkStat = BitMask.getIntBit(5);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the VRef_Cons bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_VRefCon = BitMask.getIntBit(6);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the Ref_Sel bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_RefSel = BitMask.getIntBit(7);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the Mux_Cal range has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_MuxCal = BitMask.getIntBit(8);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the PGA range has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Pga = BitMask.getIntBit(9);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the DOR bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Dor = BitMask.getIntBit(10);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the OFC bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Ofc = BitMask.getIntBit(11);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the FSC bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Fsc = BitMask.getIntBit(12);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the ID bits has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Id = BitMask.getIntBit(13);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the DRDY_Mode bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_DrdyMode = BitMask.getIntBit(14);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the IMag bits has beed altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_IMag = BitMask.getIntBit(15);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the I1DIR bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_I1Dir = BitMask.getIntBit(16);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the I2DIR bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_I2Dir = BitMask.getIntBit(17);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the IO_Cfg bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_GpioCfg = BitMask.getIntBit(18);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the IO_Dir bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_GpioDir = BitMask.getIntBit(19);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the IO_Dat bit has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_GpioDat = BitMask.getIntBit(20);

        /**
		 * Exception on Configuration_Register 
		 * this exception means that the ADC sample mode (bipolar or unipolar) has been altered
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Sample = BitMask.getIntBit(21);

        /**
		 * not used
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Bit22 = BitMask.getIntBit(22);

        /**
		 * not used
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Bit23 = BitMask.getIntBit(23);

        /**
		 * not used
		 */
        public static readonly int ADC_EXCEPTION_CONFIGURATION_Bit24 = BitMask.getIntBit(24);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port A06" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortA6 = BitMask.getIntBit(25);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port E04" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortE4 = BitMask.getIntBit(26);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port E03" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortE3 = BitMask.getIntBit(27);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port G14" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortG14 = BitMask.getIntBit(28);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port G12" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortG12 = BitMask.getIntBit(29);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port G13" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortG13 = BitMask.getIntBit(30);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port E02" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortE2 = BitMask.getIntBit(31);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port G00" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortG0 = BitMask.getIntBit(32);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port G01" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortG1 = BitMask.getIntBit(33);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port F01" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortF1 = BitMask.getIntBit(34);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port F00" has been selected
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_PortF0 = BitMask.getIntBit(35);

        /**
		 * not used
		 */
        public static readonly int ADC_EXCEPTION_MEASURE_Bit12 = BitMask.getIntBit(36);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port A06" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortA6 = BitMask.getIntBit(37);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port E04" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortE4 = BitMask.getIntBit(38);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port E03" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortE3 = BitMask.getIntBit(39);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port G14" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortG14 = BitMask.getIntBit(40);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port G12" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortG12 = BitMask.getIntBit(41);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port G13" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortG13 = BitMask.getIntBit(42);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port E02" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortE2 = BitMask.getIntBit(43);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port G00" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortG0 = BitMask.getIntBit(44);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port G01" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortG1 = BitMask.getIntBit(45);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port F01" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortF1 = BitMask.getIntBit(46);

        /**
		 * Exception on Port_Selection_Register 
		 * this exception means that the "Port F00" value has been altered
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_PortF0 = BitMask.getIntBit(47);

        /**
		 * not used
		 */
        public static readonly int ADC_EXCEPTION_DESELECTION_Bit12 = BitMask.getIntBit(48);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port A06" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port A06".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortA6 = BitMask.getIntBit(49);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port E04" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port E04".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortE4 = BitMask.getIntBit(50);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port E03" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port E03".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortE3 = BitMask.getIntBit(51);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port G14" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port G14".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortG14 = BitMask.getIntBit(52);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port G12" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port G12".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortG12 = BitMask.getIntBit(53);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port G13" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port G13".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortG13 = BitMask.getIntBit(54);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port E02" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port E02".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortE2 = BitMask.getIntBit(55);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port G00" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port G00".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortG0 = BitMask.getIntBit(56);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port G01" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port G01".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortG1 = BitMask.getIntBit(57);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port F01" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port F01".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortF1 = BitMask.getIntBit(58);

        /**
		 * Exception on analog input measurement 
		 * this exception on "Port F00" means that the lapsed time between two "TMR1" 
		 * interrupts is less than the forced delay before to activate the current 
		 * on the "Port F00".
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_PortF0 = BitMask.getIntBit(59);

        /**
		 * not used
		 */
        public static readonly int ADC_EXCEPTION_DISACTIVATION_Bit12 = BitMask.getIntBit(60);
    }
}
