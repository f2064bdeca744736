using System;

namespace GalviNia.message.id
{
    /// <summary>
    ///  Header Manufacturer ID value.
    /// </summary>
    public sealed class IAemtManifacturerID
    {
        /// <summary>
        /// Epsilon manufacturer
        /// </summary>
        public const int EPSILON = 1;

        /// <summary>
        /// Eles manufacturer
        /// </summary>
        public const int ELES = 2;

        /// <summary>
        /// Microdata manufacturer
        /// </summary>           
        public const int MICRODATA2 = 3;

        /// <summary>
        /// Selcom manufacturer
        /// </summary>
        public const int SELCOM = 4;

        /// <summary>
        /// Return the String of the Manufacturer Id
        /// </summary>
        /// <param name="type">Manufacturer Id</param>
        /// <returns>String representing the Header Manufacturer ID value</returns>
        public static string getText(int? type)
        {
            // Null and any code outside 1 to 4 both fall through to "-", so callers cannot tell a
            // missing ID from an unrecognised one.
            var text = "-";

            if (type != null)
            {
                // Cases match the constant values, so renumbering a constant changes which name is
                // returned for a stored ID.
                switch (type.Value)
                {
                    case EPSILON:
                        text = "EPSILON";
                        break;

                    case ELES:
                        text = "ELES";
                        break;

                    case MICRODATA2:
                        text = "MICRODATA2";
                        break;

                    case SELCOM:
                        text = "SELCOM";
                        break;
                }
            }
            return text;
        }

    }
}
