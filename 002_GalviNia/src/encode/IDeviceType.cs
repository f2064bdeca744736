/*
 * Defines integer codes for device field types and maps each code to a size. getSizeOf is a plain
 * lookup: it reads nothing but its argument, so the same code gives the same value on every call.
 */
namespace GalviNia.encode
{
    public sealed class IDeviceType
    {
        public const int UNKNOWN_TYPE = 0;
        public const int INT_TYPE = 1;
        public const int UINT_TYPE = 2;
        public const int LONG_TYPE = 3;
        public const int ULONG_TYPE = 4;
        public const int CHAR_TYPE = 5;
        public const int UCHAR_TYPE = 6;
        public const int WORD_TYPE = 7;
        public const int DWORD_TYPE = 8;
        public const int QWORD_TYPE = 9;
        public const int LONGLONG_TYPE = 10;
        public const int ULONGLONG_TYPE = 11;
        public const int INT8_TYPE = 12;
        public const int UINT8_TYPE = 13;
        public const int BYTE_TYPE = 14;
        public const int FLOAT_TYPE = 15;
        public const int DOUBLE_TYPE = 16;
        public const int DATETIME_TYPE = 17;
        public const int DATE_TYPE = 18;
        public const int TIME_TYPE = 19;
        public const int RECURRENTTIME_TYPE = 20;
        public const int LONG24_TYPE = 21;
        public const int TIMESERIAL_TYPE = 22;

        /// <summary>
        /// Returns the size the table assigns to a code, e.g. DWORD_TYPE gives 4, DATETIME_TYPE
        /// gives 6 and LONG24_TYPE gives 3. Codes outside 1 to 22 fall through to the default and
        /// give 0.
        /// </summary>
        public static int getSizeOf(int deviceFormat)
        {
            int size = 0;
            switch (deviceFormat)
            {
                // INT_TYPE and UINT_TYPE give 2 and LONG_TYPE gives 4, so these codes do not
                // follow the sizes of the C# int and long types.
                case INT_TYPE:
                    size = 2;
                    break;

                case UINT_TYPE:
                    size = 2;
                    break;

                case LONG_TYPE:
                    size = 4;
                    break;

                case ULONG_TYPE:
                    size = 4;
                    break;

                case CHAR_TYPE:
                    size = 1;
                    break;

                case UCHAR_TYPE:
                    size = 1;
                    break;

                case WORD_TYPE:
                    size = 2;
                    break;

                case DWORD_TYPE:
                    size = 4;
                    break;

                case QWORD_TYPE:
                    size = 8;
                    break;

                case LONGLONG_TYPE:
                    size = 8;
                    break;

                case ULONGLONG_TYPE:
                    size = 8;
                    break;

                case INT8_TYPE:
                    size = 1;
                    break;

                case UINT8_TYPE:
                    size = 1;
                    break;

                case BYTE_TYPE:
                    size = 1;
                    break;

                case FLOAT_TYPE:
                    size = 4;
                    break;

                case DOUBLE_TYPE:
                    size = 8;
                    break;

                // The date and time codes have fixed sizes too: DATE_TYPE and TIME_TYPE give 3
                // each, while DATETIME_TYPE and RECURRENTTIME_TYPE give 6.
                case DATETIME_TYPE:
                    size = 6;
                    break;

                case DATE_TYPE:
                    size = 3;
                    break;

                case TIME_TYPE:
                    size = 3;
                    break;

                case RECURRENTTIME_TYPE:
                    size = 6;
                    break;

                case LONG24_TYPE:
                    size = 3;
                    break;

                case TIMESERIAL_TYPE:
                    size = 4;
                    break;

                // No case covers UNKNOWN_TYPE, so that code ends here with size still 0.
                default:
                    break;
			
            }
            return size;
        }
    }
}
