using GalviNia.message.id;

namespace FidoUniversal.core.tools
{
    /// <summary>
    /// The device customizations whose firmware revisions enable special features.
    /// </summary>
    public enum FirmwareSpecialCustomizationType
    {
        SPAIN = IDeviceCustomization.DEVICE_CUSTOMIZATION_G2P_CYDEVEX_SPAIN,
        GARDAREL = IDeviceCustomization.DEVICE_CUSTOMIZATION_G2P_GARDAREL
    }
}
