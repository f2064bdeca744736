using System;
using FidoUniversal.domain.js;

namespace FidoUniversal.core.tools
{
	/// <summary>
	/// Decides firmware feature support from the customization type plus a minimum firmware version
	/// for that customization.
	/// </summary>
	public sealed class FidoRevisionTools
	{
		public static int REVISION_SPAIN_831_FIRMWARE_VERSION = 831;
		public static int REVISION_GARDAREL_823_FIRMWARE_VERSION = 823;

		/// <summary>
		/// Only SPAIN firmware from 831 and GARDAREL firmware from 823 qualify. A null version or
		/// any other customization gives false.
		/// </summary>
		public static Boolean isRevisionXbatScaleCompatible(int? firmwareVersion, int? customization)
		{
			return firmwareVersion != null && 
				((customization == (int)FirmwareSpecialCustomizationType.SPAIN && firmwareVersion >= REVISION_SPAIN_831_FIRMWARE_VERSION) ||
				 (customization == (int)FirmwareSpecialCustomizationType.GARDAREL && firmwareVersion >= REVISION_GARDAREL_823_FIRMWARE_VERSION));
			 
		}

		/// <summary>
		/// Only SPAIN firmware from 831 upward qualifies. GARDAREL firmware never does, whatever its
		/// version.
		/// </summary>
		public static Boolean isRevisionSecondarySimCompatible(int? firmwareVersion, int? customization)
		{		
			return firmwareVersion != null && 
				(customization == (int)FirmwareSpecialCustomizationType.SPAIN && firmwareVersion >= REVISION_SPAIN_831_FIRMWARE_VERSION);			
		}
		
	}
}
