using System;
using GalviNia.message.id;
using TorneLor.utility;
using TorneLor.util;

namespace GalviNia.message.id
{
    /// <summary>
    /// Several encodings share values here: millivolt scales for plain inputs, index codes 0 to 3
    /// for cathodic inputs, and pressure input codes. 0 and 3 occur in both the cathodic and
    /// pressure sets, and -1 is both UNKNOWN and the unknown partition, so always know which set a
    /// value comes from.
    /// </summary>
    public class ISamplerInput
    {
        /**
         * Indica modalità alta sensibilità del campionamento.
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_250mV}</b>.
         */
        public const int SAMPLER_INPUT_250mV = 250;

        /**
         * Indica modalità alta sensibilità del campionamento.
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_500mV}</b>.
         * <p>
         * Utilizzata fino a versione firmware 1.8.54 (elettronica rev. 0)
         */
        public const int SAMPLER_INPUT_500mV = 500;

        /**
         * Indica modalità bassa sensibilità del campionamento
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_20V}</b>.
         */
        public const int SAMPLER_INPUT_20V = 20000;

        /**
         * Indica modalitò bassa sensibilità del campionamento
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_50V}</b>.
         */
        public const int SAMPLER_INPUT_50V = 50000;

        /**
         * Indica modalitò bassa sensibilità del campionamento
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_100V}</b>.
         */
        public const int SAMPLER_INPUT_100V = 100000;

        /**
         * Indica modalitò non gestita.
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_1000X}</b>.
         */
        public const int SAMPLER_INPUT_1000X = 1000;


        /**
         * Per golem: Indica partizione di campionamento non correntemente utilizzata.
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_SCALE_PARTITION_UNKNOWN}</b>.
         */
        public const int SAMPLER_INPUT_SCALE_PARTITION_UNKNOWN = -1;

        /**
         * Per elrarex console/monitor: Indica partizione di campionamento con minimo scale.
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_SCALE_PARTITION_0}</b>.
         */
        public const int SAMPLER_INPUT_SCALE_PARTITION_0 = 0;

        /**
         * Per elrarex console/monitor: Indica partizione di campionamento
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_SCALE_PARTITION_1}</b>.
         */
        public const int SAMPLER_INPUT_SCALE_PARTITION_1 = 1;

        /**
         * Per elrarex console/monitor: Indica partizione di campionamento
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_SCALE_PARTITION_2}</b>.
         */
        public const int SAMPLER_INPUT_SCALE_PARTITION_2 = 2;

        /**
         * Per elrarex console/monitor: Indica partizione di campionamento
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_SCALE_PARTITION_3}</b>.
         */
        public const int SAMPLER_INPUT_SCALE_PARTITION_3 = 3;

        /**
         * Per elrarex console/monitor: Indica partizione di campionamento con scale naturale.
         * <p>
         * Valore: <b>{@value #SAMPLER_INPUT_SCALE_PARTITION_NATURAL}</b>.
         */
        public const int SAMPLER_INPUT_SCALE_PARTITION_NATURAL = 254;

        /**
         * Indica modalitò non gestita.
         * <p>
         * Valore: <b>{@value #UNKNOWN}</b>.
         */
        public const int UNKNOWN = -1;

        /**
         * Catodic (IMPSSED) input: Indica modalitò intensiva del campionamento.
         * <p>
         * Valore: <b>{@value #CATHODIC_SAMPLER_INPUT_250mV}</b>.
         */
        public const int CATHODIC_SAMPLER_INPUT_250mV = 0;

        /**
         * Catodic (IMPSSED) input: Indica modalitò alta sensibilitò del campionamento.
         * <p>
         * Valore: <b>{@value #CATHODIC_SAMPLER_INPUT_20V}</b>.
         */
        public const int CATHODIC_SAMPLER_INPUT_20V = 1;

        /**
         * Catodic (IMPSSED) input: Indica modalitò alta sensibilitò
         * del campionamento.
         * <p>
         * Valore: <b>{@value #CATHODIC_SAMPLER_INPUT_50V}</b>.
         */
        public const int CATHODIC_SAMPLER_INPUT_50V = 2;

        /**
         * Catodic (IMPSSED) input: Indica modalitò bassa sensibilitò
         * del campionamento.
         * <p>
         * Valore: <b>{@value #CATHODIC_SAMPLER_INPUT_100V}</b>.
         */
        public const int CATHODIC_SAMPLER_INPUT_100V = 3;

        /**
         * Catodic (IMPSSED) input: Indica modalitò non gestita.
         * <p>
         * Valore: <b>{@value #CATHODIC_SAMPLER_INPUT_1000X}</b>.
         */
        public const int CATHODIC_SAMPLER_INPUT_1000X = 254;

        /**
         * Pressure input: Indica campionamento trasmettitore 4-20mA.
         * <p>
         * Valore: <b>{@value #PRESSURE_INPUT_TRANSMITTER}</b>.
         */
        public const int PRESSURE_INPUT_TRANSMITTER = 0;

        /**
         * Pressure input: Indica campionamento termocoppia K.
         * <p>
         * Valore: <b>{@value #PRESSURE_INPUT_TEMPERATURE}</b>.
         */
        public const int PRESSURE_INPUT_TEMPERATURE = 3;

        /**
         * Pressure input: Indica campionamento GEMS/STS x1000000. SOLO SE supportato.
         * <p>
         * Valore: <b>{@value #PRESSURE_INPUT_GEMS_X1000000}</b>.
         */
        public const int PRESSURE_INPUT_GEMS_X1000000 = 5;

        /**
         * Pressure input: Indica campionamento GEMS x1000. SOLO SE supportato.
         * <p>
         * Valore: <b>{@value #PRESSURE_INPUT_GEMS_X1000}</b>.
         */
        public const int PRESSURE_INPUT_GEMS_X1000 = 6;

        /**
         * Pressure input: Indica campionamento MECI.
         * <p>
         * Valore: <b>{@value #PRESSURE_INPUT_MECI_ANALOG}</b>.
         */
        public const int PRESSURE_INPUT_MECI_ANALOG = 21;

        /**
         * Pressure input: Indica campionamento MECI.
         * <p>
         * Valore: <b>{@value #PRESSURE_INPUT_MECI_FLOW}</b>.
         */
        public const int PRESSURE_INPUT_MECI_FLOW = 19;

        /// <summary>
        /// Cathodic index codes 0 to 3 get their named scale; any other value is formatted by
        /// MathUtil.formatTwoValue with a V suffix, so 254 prints as a number, not a label. Null
        /// gives a dash.
        /// </summary>
        public static String getText(int? scale)
        {
            String spanName = "-";
            if (scale != null)
            {
                switch ((int)scale)
                {
                    case ISamplerInput.CATHODIC_SAMPLER_INPUT_250mV: spanName = "250mV"; break;
                    case ISamplerInput.CATHODIC_SAMPLER_INPUT_20V: spanName = "20V"; break;
                    case ISamplerInput.CATHODIC_SAMPLER_INPUT_50V: spanName = "50V"; break;
                    case ISamplerInput.CATHODIC_SAMPLER_INPUT_100V: spanName = "100V"; break;

                    default: spanName = MathUtil.formatTwoValue(scale, false) + "V"; break;
                }
            }
            return spanName;
        }

        /// <summary>
        /// Selectable cathodic scales in ascending range; the 1000X code is left out.
        /// </summary>
        public static int[] CATHODIC_INPUTS = new int[]
        {
            ISamplerInput.CATHODIC_SAMPLER_INPUT_250mV,
            ISamplerInput.CATHODIC_SAMPLER_INPUT_20V,
            ISamplerInput.CATHODIC_SAMPLER_INPUT_50V,
            ISamplerInput.CATHODIC_SAMPLER_INPUT_100V
        };


        /// <summary>
        /// Numbered partitions only; the natural partition 254 and the unknown partition -1 are not
        /// included.
        /// </summary>
        public static readonly int[] INPUT_SCALE_PARTITIONS = new int[]
        {
            ISamplerInput.SAMPLER_INPUT_SCALE_PARTITION_0,
            ISamplerInput.SAMPLER_INPUT_SCALE_PARTITION_1,
            ISamplerInput.SAMPLER_INPUT_SCALE_PARTITION_2,
            ISamplerInput.SAMPLER_INPUT_SCALE_PARTITION_3
        };

    }
}
