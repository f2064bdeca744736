namespace FidoUniversal.core.device
{
    /// <summary>
    /// State of each step of a pressure device contact request: 0 until the step starts, then in
    /// progress, then completed.
    /// </summary>
    public class DevicePressureContactStatus
    {
        public const int STATUS_REQUEST_IN_PROGRESS = 1;

        public const int STATUS_REQUEST_COMPLETED = 2;

        public int requestState;
        public int deviceConfigurationStatus;
        public int sensorConfigurationStatus;
        public int monitorStatus;
    }
}
