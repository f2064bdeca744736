/*
 * Names device-class flag bits and turns a pair of values, a device class number and its flag
 * mask, into text labels and yes/no answers. The same bit numbers are declared again for each
 * hardware family, so a flag only has meaning once the class number picks the family: class 1
 * reads the G2C flags, 2 the G2D, 3 the G2P, 5 the G2IBK, 10 the G4O and 12 the G4C. Every method
 * takes both values as nullable ints and checks them for null before casting. None keeps state, so
 * they can be called in any order.
 */
using TorneLor.utility;
using System;

namespace GalviNia.message.mask
{
    public sealed class IDeviceClassMask
    {

        /// <summary>
        /// The G2D pair, read only when the class is 2; these bit numbers repeat those of every
        /// other family below.
        /// </summary>
        public static readonly int DEVICE_CLASS_G2D__V731 = BitMask.getIntBit(1);
        public static readonly int DEVICE_CLASS_G2D_VCTRL = BitMask.getIntBit(2);

        /// <summary>
        /// G2P flags for class 3; only the two HID bits feed the label, and the expander bit is
        /// handled by the last two methods.
        /// </summary>
        public static readonly int DEVICE_CLASS_G2P_HID = BitMask.getIntBit(1);
        public static readonly int DEVICE_CLASS_G2P_HID_NO_TOUCH = BitMask.getIntBit(2);
        public static readonly int DEVICE_CLASS_G2P_EDOR_MANAGMENT =  BitMask.getIntBit(3);
        public static readonly int DEVICE_CLASS_G2P_EXPANDER_12_DIGITAL = BitMask.getIntBit(4);
        public static readonly int DEVICE_CLASS_G2P_GARDAREL_GOLEM =  BitMask.getIntBit(5);
        public static readonly int DEVICE_CLASS_G2P_GARDAREL_SNODE = BitMask.getIntBit(6);

        /// <summary>
        /// G2IBK flags for class 5; the third bit is read only by hasResampledInstantOff.
        /// </summary>
        public static readonly int DEVICE_CLASS_G2IBK_AEMT = BitMask.getIntBit(1);
        public static readonly int DEVICE_CLASS_G2IBK_VREF = BitMask.getIntBit(2);
        public static readonly int DEVICE_CLASS_G2IBK_RESAMPLED_IOFF = BitMask.getIntBit(3);

        /// <summary>
        /// G2C flags for class 1; in the label, the absence of a bit also produces text, as its
        /// alternative word.
        /// </summary>
        public static readonly int DEVICE_CLASS_G2C_LITE = BitMask.getIntBit(1);
        public static readonly int DEVICE_CLASS_G2C_ALKALINE = BitMask.getIntBit(2);
        public static readonly int DEVICE_CLASS_G2C_SOLAR = BitMask.getIntBit(3);

        /// <summary>
        /// G4O flags for class 10, naming the two bridge variants.
        /// </summary>
        public static readonly int DEVICE_CLASS_G4O_BLE_MIWI_BRIDGE = BitMask.getIntBit(1);
        public static readonly int DEVICE_CLASS_G4O_ONLY_G4O_BRIDGE = BitMask.getIntBit(2);

        /// <summary>
        /// G4C flags for class 12, the widest set; several can be set together, and each set bit
        /// adds its own word to the label.
        /// </summary>
        public static readonly int DEVICE_CLASS_G4C_ALI = BitMask.getIntBit(1);
        public static readonly int DEVICE_CLASS_G4C_SOLAR = BitMask.getIntBit(2);
        public static readonly int DEVICE_CLASS_G4C_LITE = BitMask.getIntBit(3);
        public static readonly int DEVICE_CLASS_G4C_LFP_BAT = BitMask.getIntBit(4);
        public static readonly int DEVICE_CLASS_G4C_MIWI = BitMask.getIntBit(5);
        public static readonly int DEVICE_CLASS_G4C_BRIDGE_BLE_MIWI = BitMask.getIntBit(6);
        public static readonly int DEVICE_CLASS_G4C_GATEWAY = BitMask.getIntBit(7);
        public static readonly int DEVICE_CLASS_G4C_VCTRL = BitMask.getIntBit(8);
        public static readonly int DEVICE_CLASS_G4C_GPS = BitMask.getIntBit(9);
        public static readonly int DEVICE_CLASS_G4C_IBK = BitMask.getIntBit(10);

        /// <summary>
        /// Builds a readable label for the mask; prettyText only changes the output for classes 12
        /// and 10, where it drops the fallback word and the numeric suffix, while classes 1, 2, 3
        /// and 5 ignore it.
        /// </summary>
        public static String getClassMaskText(int? deviceClass, int? deviceClassMask, bool prettyText =false)
        {
            // Stays "-" when either value is null or the class has no case below, and it is the
            // prefix for classes 2, 3 and 5 when no named bit matches.
            String retValue = "-";

            if (deviceClassMask != null && deviceClass != null)
            {
                switch (deviceClass)
                {

                    // The else-if makes the first flag win if both are set; with neither set, the
                    // result is "-" followed by the mask number in parentheses.
                    case 2:
                    {
                        if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G2D__V731, (int) deviceClassMask))
                        {
                            retValue = "V731IPCA" ;
                        }
                        else if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G2D_VCTRL, (int)deviceClassMask))
                        {
                            retValue = "VCTRL" ;
                        }

						retValue = retValue + "(" + deviceClassMask + ")";
                        break;
                    }

                    // As for class 2, only HID or HID_NO_TOUCH is named, HID first, and the other
                    // G2P flags show up only inside the mask number.
                    case 3:
                        if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G2P_HID, (int)deviceClassMask))
                        {
                            retValue = "HID";
                        }
                        else if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G2P_HID_NO_TOUCH, (int)deviceClassMask))
                        {
                            retValue = "HID_NO_TOUCH";
                        }
                        retValue = retValue + "(" + deviceClassMask + ")";
                        break;

                    case 5:
                    {
                        if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G2IBK_AEMT, (int) deviceClassMask))
                        {
                            retValue = "AEMT";
                        }
                        else if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G2IBK_VREF, (int) deviceClassMask))
                        {
                            retValue = "VREF";
                        }

						retValue = retValue + "(" + deviceClassMask + ")";
                        break;
                    }

                    // Always gives LITE or FULL, then ALKALINE or LITIO, then SOLAR only if set,
                    // then the mask; with only the LITE and SOLAR bits set, the text reads "LITE
                    // LITIO SOLAR (" followed by the mask and ")".
                    case 1:
                    {
                        AStringBuilder sb = new AStringBuilder();
                        if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G2C_LITE, (int) deviceClassMask))
                        {
                            sb.Append( "LITE ");
                        }
                        else
                        {
                            sb.Append("FULL ");
                        }

                        if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G2C_ALKALINE, (int) deviceClassMask))
                        {
                            sb.Append("ALKALINE");
                        }
                        else
                        {
                            sb.Append( "LITIO");
                        }

                        if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G2C_SOLAR, (int) deviceClassMask))
                        {
                            sb.Append(" SOLAR");
                        }

                        sb.Append(" (").Append(deviceClassMask).Append(")");
                        retValue = sb.ToString();

                        break;
                    }

					// Starts with one power word, ALI taking precedence over SOL, and falls back
					// to BAT only when prettyText is false; so with prettyText and neither bit
					// set, the text can begin with a space, e.g. " SNODE".
					case 12:
					{
						AStringBuilder sb = new AStringBuilder();
						if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_ALI, (int)deviceClassMask))
						{
							sb.Append("ALI");
						}
						else if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_SOLAR, (int)deviceClassMask))
						{
							sb.Append("SOL");
						}
						else if (!prettyText) {
							sb.Append("BAT");
						}

						// The remaining flags are independent and append in this fixed order:
						// SNODE, VCTRL, LITE, GPS, IBK; e.g. SOLAR, GATEWAY and GPS set with
						// prettyText false gives "SOL SNODE GPS (" plus the mask and ")".
						if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_GATEWAY, (int)deviceClassMask))
						{
							sb.Append(" SNODE");
						}

						if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_VCTRL, (int)deviceClassMask))
						{
							sb.Append(" VCTRL");
						}

						if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_LITE, (int)deviceClassMask))
						{
							sb.Append(" LITE");
						}

						if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_GPS, (int)deviceClassMask))
						{
							// In pretty text, a device with both GPS and IBK shows only IBK; with
							// prettyText false, both words appear.
							if (!prettyText || !BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_IBK, (int)deviceClassMask))
							{
								sb.Append(" GPS");
							}
						}
						if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_IBK, (int)deviceClassMask))
						{
							sb.Append(" IBK");
						}

						if (!prettyText) {
							sb.Append(" (").Append(deviceClassMask).Append(")");
						}
						retValue = sb.ToString();
						break;
					}
					// Yields BRIDGE or ADAPTER, BRIDGE winning when both bits are set, and nothing
					// when neither is set, so the plain text is then " (" plus the mask and ")"
					// while the pretty text is empty.
					case 10:{
						AStringBuilder sb = new AStringBuilder();
						if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G4O_BLE_MIWI_BRIDGE, (int)deviceClassMask))
						{
							sb.Append("BRIDGE");
						}
						else if (BitMaskUtility.areBitsSet(DEVICE_CLASS_G4O_ONLY_G4O_BRIDGE, (int)deviceClassMask))
						{
							sb.Append("ADAPTER");
						}
						else
						{
							sb.Append("");
						}
						if (!prettyText) {
							sb.Append(" (").Append(deviceClassMask).Append(")");
						}
						retValue = sb.ToString();
						break;
					}
				}


            }


            return retValue;
        }


        /// <summary>
        /// True only for class 5 with the resampled bit; a null class or mask gives false.
        /// </summary>
        public static bool hasResampledInstantOff(int? deviceClass, int? deviceClassMask)
        {
            return deviceClass != null && deviceClass == 5 && deviceClassMask != null && BitMaskUtility.areBitsSet(DEVICE_CLASS_G2IBK_RESAMPLED_IOFF, (int)deviceClassMask);
        }

        /// <summary>
        /// Only classes 1 and 12 are tested, each against its own solar bit; a null mask is passed
        /// on as 0, and any other class or a null class gives false.
        /// </summary>
        public static bool isSolarDevice(int? deviceClass, int? deviceClassMask)
        {
            bool retValue = false;
            if (deviceClass != null)
            {
                int value = deviceClassMask != null ? (int)deviceClassMask : 0;
                switch (deviceClass)
                {
                    case 1:
                        retValue = BitMaskUtility.areBitsSet(DEVICE_CLASS_G2C_SOLAR, value);
                        break;
                    case 12:
                        retValue = BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_SOLAR, value);
                        break;
                }
            }

            return retValue;
        }

        public static bool isAliExtDevice(int? deviceClass, int? deviceClassMask)
        {
            // Tests only the ALI bit, unlike the label, which shows ALI ahead of SOL; so a class
            // 12 mask with both bits makes this and isSolarDevice both true.
            return deviceClass != null && deviceClass == 12 && deviceClassMask != null && BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_ALI, (int)deviceClassMask);
        }

        /// <summary>
        /// Both bridge tests require class 10 and read different bits, so a mask with both bits set
        /// makes both methods true.
        /// </summary>
        public static bool isBluetoothMiWiBridge(int? deviceClass, int? deviceClassMask)
        {
            return deviceClass != null && deviceClass == 10 && deviceClassMask != null && BitMaskUtility.areBitsSet(DEVICE_CLASS_G4O_BLE_MIWI_BRIDGE, (int)deviceClassMask);
        }

        public static bool isOnlyBluetoothMiWiBridge(int? deviceClass, int? deviceClassMask)
        {
            return deviceClass != null && deviceClass == 10 && deviceClassMask != null && BitMaskUtility.areBitsSet(DEVICE_CLASS_G4O_ONLY_G4O_BRIDGE, (int)deviceClassMask);
        }

        /// <summary>
        /// GPS and IBK are reported separately here, without the pretty-text rule in
        /// getClassMaskText that hides GPS when IBK is also set.
        /// </summary>
        public static bool isG4CGps(int? deviceClass, int? deviceClassMask)
        {
            bool retValue = false;
            if(deviceClass != null && deviceClassMask != null)
            {
                switch (deviceClass)
                {
                    case 12:
                        retValue = BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_GPS, (int)deviceClassMask);
                        break;
                }
            }

            return retValue;
        }

        public static bool isG4CIbk(int? deviceClass, int? deviceClassMask)
        {
            bool retValue = false;
            if (deviceClass != null && deviceClassMask != null)
            {
                switch (deviceClass)
                {
                    case 12:
                        retValue = BitMaskUtility.areBitsSet(DEVICE_CLASS_G4C_IBK, (int)deviceClassMask);
                        break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// For class 3 only, returns the result of calling setBitSet with false on the expander
        /// bit; for any other class, or when either value is null, the mask comes back unchanged.
        /// </summary>
        public static int? removeNotCompatibilityBit(int? deviceClass, int? deviceClassMask)
        {

            if (deviceClass != null && deviceClassMask != null)
            {
                switch (deviceClass)
                {
                    case 3:
                        deviceClassMask = BitMaskUtility.setBitSet(DEVICE_CLASS_G2P_EXPANDER_12_DIGITAL, (int)deviceClassMask, false);
                        break;


                }
            }
            return deviceClassMask;
        }

        /// <summary>
        /// Reads, for class 3 only, the same expander bit that removeNotCompatibilityBit passes to
        /// setBitSet; a null class or mask gives false.
        /// </summary>
        public static bool isG2PExpander12Digital(int? deviceClass, int? deviceClassMask)
        {
            return deviceClass != null && deviceClass == 3 && deviceClassMask != null && BitMaskUtility.areBitsSet(DEVICE_CLASS_G2P_EXPANDER_12_DIGITAL, (int)deviceClassMask);
        }


    }
}
