/*
 * Maps each activity type of the server synchronization to an IFidoActionMode action mode. Code
 * keyed on these names therefore follows any change to the action mode values without being
 * edited.
 */
using FidoUniversal.domain.id;

namespace FidoUniversal.core.operation.synchronization.server
{
    /// <summary>
    /// The action modes whose activities the server synchronization sends, one phase each.
    /// </summary>
    public sealed class Constants
    {
        public const int TYPE_ACTIVITY_ACTION_MODE_INSTALLATION = IFidoActionMode.ACTION_MODE_CATHODIC_DEVICE_INSTALLATION;

        public const int TYPE_ACTIVITY_ACTION_MODE_MONITOR = IFidoActionMode.ACTION_MODE_CATHODIC_DEVICE_MONITOR;

        public const int TYPE_ACTIVITY_ACTION_MODE_MEASURE_POINT = IFidoActionMode.ACTION_MODE_CATHODIC_POINT_MEASURE_INSERT;

        /// <summary>
        /// The operator measure activity reuses the accuracy check action mode rather than having a
        /// mode of its own.
        /// </summary>
        public const int TYPE_ACTIVITY_ACTION_MODE_OPERATOR_MEASURE = IFidoActionMode.ACTION_MODE_CATHODIC_DEVICE_MEASURE_ACCURACY_CHECK;

        public const int TYPE_ACTIVITY_ACTION_MODE_MEASURE_MANUAL = IFidoActionMode.ACTION_MODE_OPERATOR_MANUAL_MEASURES;

        public const int TYPE_ACTIVITY_ACTION_MODE_UNINSTALLATION = IFidoActionMode.ACTION_MODE_CATHODIC_DEVICE_UNINSTALLATION;
    }
}
