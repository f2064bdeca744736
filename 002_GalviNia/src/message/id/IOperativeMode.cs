/*
 * Operative mode codes 1 to 3, with getText giving a display label for each.
 */
namespace GalviNia.message.id
{
    public sealed class IOperativeMode
    {
        public const int MODE_BATTERY = 1;
        public const int MODE_ALWAYS_REGISTRED = 2;
        public const int MODE_ALWAYS_CONNECTED = 3;

        public static string getText(int mode)
        {
            // Any value outside 1 to 3 leaves text null, so callers get null instead of a label.
            string text = null;
            switch (mode)
            {
                case MODE_BATTERY: text = "BATTERY"; break;
                case MODE_ALWAYS_CONNECTED: text = "ALWAYS-ON"; break;
                case MODE_ALWAYS_REGISTRED: text = "REGISTRED"; break;
            }
            return text;
        }
    }
}
