/*
 * Numbers the actions a user can run and sorts them into device and non-device modes. Modes 0 to
 * 19 form one contiguous block. Test (100) and local measure share (101) sit apart from that
 * block. isDeviceActionMode decides the sort with a fixed exclusion list rather than by range.
 */
using System;


namespace FidoUniversal.domain.id
{
    public sealed class IFidoActionMode
    {
        public const int ACTION_MODE_UNKNOWN = 0;

        public const int ACTION_MODE_CATHODIC_DEVICE_INSTALLATION = 1;

        public const int ACTION_MODE_CATHODIC_DEVICE_MONITOR = 2;

        public const int ACTION_MODE_CATHODIC_POINT_MEASURE_INSERT = 3;

        public const int ACTION_MODE_CATHODIC_DEVICE_MEASURE_ACCURACY_CHECK = 4;

        public const int ACTION_MODE_CATHODIC_SYNCHRONIZATION = 5;

        public const int ACTION_MODE_GARRITIX = 6;

        public const int ACTION_MODE_OPERATOR_SCHEDULE = 7;

        public const int ACTION_MODE_OPERATOR_DOWNLOAD = 8;

        public const int ACTION_MODE_OPERATOR_TOOLS = 9;

        public const int ACTION_MODE_OPERATOR_MASSIVE_DOWNLOAD = 10;

        public const int ACTION_MODE_OPERATOR_SYNCHRONIZATION = 11;

        public const int ACTION_MODE_OPERATOR_MANUAL_MEASURES = 12;

        public const int ACTION_MODE_JALNEVIK = 13;


        public const int ACTION_MODE_CATHODIC_DEVICE_UNINSTALLATION = 14;


        public const int ACTION_MODE_PRESSURE_INSTALLATION = 15;

        public const int ACTION_MODE_PRESSURE_TOOLS = 16;

        public const int ACTION_MODE_PRESSURE_MONITOR = 17;

        public const int ACTION_MODE_PRESSURE_SENSOR = 18;

        public const int ACTION_MODE_SENSOR_SYNCHRONIZATION = 19;



        public const int ACTION_MODE_TEST = 100;

        public const int ACTION_MODE_LOCAL_MEASURE_SHARE = 101;


        /// <summary>
        /// Returns false for exactly five modes: unknown, point measure insert, cathodic
        /// synchronization, operator synchronization and operator manual measures. Every other
        /// value returns true, including test (100) and values not defined here such as 50. A newly
        /// added mode therefore counts as a device mode unless it is also added to these cases.
        /// </summary>
        public static Boolean isDeviceActionMode(int actionMode)
        {
            switch (actionMode)
            {
                case IFidoActionMode.ACTION_MODE_CATHODIC_POINT_MEASURE_INSERT:
                case IFidoActionMode.ACTION_MODE_CATHODIC_SYNCHRONIZATION:
                case IFidoActionMode.ACTION_MODE_OPERATOR_MANUAL_MEASURES:
                case IFidoActionMode.ACTION_MODE_UNKNOWN:
                case IFidoActionMode.ACTION_MODE_OPERATOR_SYNCHRONIZATION:
                    return false;
                default:
                    return true;
            }
        }
    }
}
