/*
 * Treats any device ID from 30000 upward as a pressure device; a null ID returns false.
 */
namespace GalviNia.message.id
{
    public static class IDeviceIdentifier
    {
        public static bool isPressureDevice(int? deviceID)
        {
            bool ret = false;
            if (deviceID >= 30000)
            {
                ret = true;
            }

            return ret;
        }
    }
}
