/*
 * Names the device-mask bits that customize a device; each member takes its value from the
 * matching IFidoDeviceMask constant, so [Flags] tests line up with the stored DeviceMask.
 */
using System;

using FidoUniversal.domain.id;

namespace FidoUniversal.domain
{
    /// <summary>
    /// Customization bits of FidoDeviceConfiguration.DeviceMask.
    /// </summary>
    [Flags]
    public enum DeviceCustomizationMask
    {
        I_OFF_24 = IFidoDeviceMask.ACTIVATE_IOFF_24H,
        CUSTOM_I_OFF = IFidoDeviceMask.INSTANT_OFF_CONFIGURABLE,
        PBT_SAMPLER = IFidoDeviceMask.ENABLE_PBT,
        AC_SAMPLER = IFidoDeviceMask.ENABLE_AC,
        INVERTED_COUPON_ON_CURRENT = IFidoDeviceMask.INVERTED_COUPON_ON_CURRENT
    }
}
