/*
 * Integer codes for the request field, running 0 to 8 with no gaps; plain const ints, so the field
 * is not limited to these values.
 */
namespace GalviNia.message.id
{
    /// <summary>
    /// AmetID possible value of REQUEST FIELD
    /// </summary>
    public class IAemtOperationRequest
    {
        /// <summary>
        /// Zero is the no-request value.
        /// </summary>
        public const int NO_REQUEST = 0;
        public const int MODE_VARIABLE_CURRENT = 1;
        public const int MODE_CONSTANT_CURRENT = 2;
        public const int OUTPUT_ACTIVATION = 3;
        public const int OUTPUT_DEACTIVATION = 4;
        public const int TEST_ACTIVATION = 5;
        public const int TEST_RESULT = 6;
        public const int SET_DEFAULT_STATE = 7;
        public const int INFO_REQUEST = 8;
    }
}
