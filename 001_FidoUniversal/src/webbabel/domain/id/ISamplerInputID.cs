/*
 * Adds display text for sampler input scales and a test for two input IDs to the ISamplerInput
 * members it inherits.
 */
namespace FidoUniversal.webbabel.domain.id
{
	/// <summary>
	/// Summary description for ISamplerInputID.
	/// </summary>
	public class ISamplerInputID : GalviNia.message.id.ISamplerInput
	{
        public static string getText(float? scale)
        {
            string valueStr = "-";

            if (scale != null)
            {
                // The cast truncates, so 1.7 shows as 20V and 0.4 as 250mV; other values go
                // through MathUtil.formatTwoValue with a V suffix, and null shows as -.
                switch (((int)scale.Value))
                {
                    case 0: valueStr = string.Format("{0}{1}", "250", "mV"); break;
                    case 1: valueStr = string.Format("{0}{1}", "20", "V"); break;
                    case 2: valueStr = string.Format("{0}{1}", "50", "V"); break;
                    case 3: valueStr = string.Format("{0}{1}", "100", "V"); break;

                    default:
                        valueStr = string.Format("{0}{1}", TorneLor.util.MathUtil.formatTwoValue(scale, true), "V"); break;
                }
            }

            return valueStr;
        }

        /// <summary>
        /// True only for input IDs 19 and 21; null gives false.
        /// </summary>
        public static bool isMeciSampler(int? samplerInput)
        {
            bool isMeci = false;

            if (samplerInput != null)
            {
                int samplerInputID = (int)samplerInput;
                if (samplerInputID == 19
                                || samplerInputID == 21)
                    isMeci = true;
            }

            return isMeci;
        }


    }
}
