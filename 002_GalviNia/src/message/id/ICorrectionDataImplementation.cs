/*
 * Declares the percentage correction-type code beside a private, getter-only static tag.
 */
using GalviNia.message;
namespace GalviNia.message.id
{
    public class ICorrectionDataImplementation
    {
        private static string CorrecionDataImplementationTag
        {
            get;
        }

        public const int CORRECTION_TYPE_PERCENTAGE = 1;
    }
}
