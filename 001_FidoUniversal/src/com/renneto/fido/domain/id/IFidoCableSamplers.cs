/*
 * Turns a cable code and a device identity into a list of sampler configurations. Configuration
 * flags and the device's class set option bits on a CableBuilder, which then yields a device whose
 * sampler items are copied into FidoSamplerConfiguration entries. Whether PBT is enabled feeds the
 * builder call and also decides whether coupon-unit samplers are kept.
 */
using System;
using System.Collections.Generic;
using TorneLor.matcher;
using FidoUniversal.core;
using FidoUniversal.domain;
using FidoUniversal.webbabel.builder;
using FidoUniversal.webbabel.domain;
using GalviNia.message.id;
using GalviNia.message.mask;

namespace com.renneto.fido.domain.id
{
    public sealed class IFidoCableSamplers
	{
		// GENERATE SAMPLER DESCRIPTORS
		public static System.Collections.Generic.List<FidoSamplerConfiguration> getSamplerConfiguration (int cable, double? scalingFactor, CoreContext context, int? deviceClass, int? deviceClassMask, int? deviceCustomization)
		{
			System.Collections.Generic.List<FidoSamplerConfiguration> samplerList = new System.Collections.Generic.List<FidoSamplerConfiguration> ();
			CableBuilder cableBuilder = new CableBuilder ();
			if (context.configuration.GetBooleanValue ("Device.ActivateIOff24", false)) {
                cableBuilder.setMaskBit(CableBuilder.OPTION_ACTIVATE_IOFF_24H, true);
                // CustomIoff is read only when ActivateIOff24 is true, so on its own it sets no
                // bit.
                if (context.configuration.GetBooleanValue("Device.CustomIoff", false)) {
                    cableBuilder.setMaskBit(CableBuilder.OPTION_ACTIVATE_OFF_SAMPLER, true);
                }
			}
			ArrayStringMatcher pbtEnabledMatcher = context.configuration.GetArrayStringMatcher ("Application.PbtEnabledConfigurations", null);
			// PBT is on when the cable is always PBT-enabled or its text matches the configured
			// list; with no list configured, only the first test counts.
			bool samplerPbtEnabled = ICable.isAlwaysPbtEnabled (cable) || ((Object)pbtEnabledMatcher != null && pbtEnabledMatcher.match (ICable.getText (cable), true));

			DeviceItem device = DeviceItem.newDeviceIdentity (null, deviceClass, new int?[] { deviceClassMask, deviceCustomization });
			if (IDeviceVersion.isIbkDevice (device) && IDeviceClass.isG4E_G4C_Device (deviceClass)) {
				cableBuilder.setMaskBit (CableBuilder.OPTION_G4C_IBK, true);
			}
			device = cableBuilder.getDevice (device, cable, samplerPbtEnabled, null, null, null, null, null, null, true, new int?[0]);

            var samplerItemList = device.ListSamplers;
            if (samplerItemList != null && samplerItemList.Count > 0) {
				foreach (var samplerItem in samplerItemList) {
					bool isCoupon = IMeasureUnit.isCouponUnit (samplerItem.MeasureUnit);
					// Equivalent to samplerPbtEnabled || !isCoupon: coupon samplers are dropped
					// only when PBT is off.
					if (!(!samplerPbtEnabled && isCoupon)) {
						var itemConfiguration = samplerItem.Configuration;
                        // GetValueOrDefault reads null Flags or IntensiveFlags as 0, and each
                        // boolean test is stored as 1 or 0.
                        var samplerConfiguration = new FidoSamplerConfiguration
                        {
                            SamplerID = samplerItem.SamplerID,
                            MeasureUnit = samplerItem.MeasureUnit,
                            Enabled = ISamplerFlagMask.isSamplerActive(itemConfiguration.Flags.GetValueOrDefault()) ? 1 : 0,
                            OnOffContinuos = ISamplerFlagMask.isSamplerOnOffContinuos(itemConfiguration.Flags.GetValueOrDefault()) ? 1 : 0,
                            IntensiveSampler = ISamplerIntensiveFlagMask.isSamplerIntensiveActive(itemConfiguration.IntensiveFlags.GetValueOrDefault()) ? 1 : 0,
                        };
						// The given factor applies only to samplers the cable scales; for example,
						// scalingFactor 2.5 gives 2.5 for a scaled sampler and 1 for any other,
						// and a null factor gives 1 either way.
						double? samplerScalingFactor = ((ICable.isScaledSampler (cable, samplerItem.SamplerID.Value) && scalingFactor != null) ? scalingFactor : 1);
                        samplerConfiguration.ScalingFactor = samplerScalingFactor;
						samplerList.Add (samplerConfiguration);
					}
				}
			}
			// The list is empty, not null, when the device has no samplers or all of them are
			// filtered out.
			return samplerList;
		}


	}
}
