

/*
 * Numbers the app's customization variants as integer constants from 0 to 14, with no gaps, and
 * reports the active one through a virtual property. The base class always reports the standard
 * variant.
 */
namespace FidoUniversal.customization
{
    public class ApplicationCustomization
    {
        /// Standard app configuration. Fido Universal. /// 
        public const int CUSTOMIZATION_STANDARD = 0;

        public const int CUSTOMIZATION_CYDEVEX_SPAIN = 1;

        public const int CUSTOMIZATION_CYDEVEX_COLOMBIA = 2;

        public const int CUSTOMIZATION_BRIVIREN_UDINE = 3;

        public const int CUSTOMIZATION_FENNENIA = 4;

        public const int CUSTOMIZATION_GARRITIX = 5;

        public const int CUSTOMIZATION_IXTEFEN = 6;

        public const int CUSTOMIZATION_DORRAVEX = 7;

        public const int CUSTOMIZATION_DALRANOR = 8;

        public const int CUSTOMIZATION_GARDAREL = 9;

        public const int CUSTOMIZATION_ZALLEREL = 10;

        public const int CUSTOMIZATION_WELDENIX = 11;

        public const int CUSTOMIZATION_IDEA = 12;

        public const int CUSTOMIZATION_ZENDENIA = 13;

        public const int CUSTOMIZATION_SOLTALIO = 14;

        /// <summary>
        /// Virtual so that a derived class can report a different key. To select another variant, a
        /// subclass must override this property and return one of the constants above.
        /// </summary>
        public virtual int CustomizationKey
        {
            get
            {
                return CUSTOMIZATION_STANDARD;
            }
        }

    }
}
