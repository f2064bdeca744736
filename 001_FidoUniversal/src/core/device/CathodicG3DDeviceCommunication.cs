using System;

using TorneLor.util;
using TorneLor.utility;
using GalviNia.message;
using GalviNia.message.txt;
using GalviNia.message.txt.device;

using FidoUniversal.core.operation;
using FidoUniversal.domain;
using FidoUniversal.domain.js;

namespace FidoUniversal.core.device {
	/// <summary>
	/// BLUETOOTH COMMUNICATION WITH A CATHODIC G3D DEVICE
	/// </summary>
	public class CathodicG3DDeviceCommunication : CathodicDeviceCommunication {
		/// <summary>
		/// INSTANTIATES THE OBJECT
		/// </summary>
		/// <param name="context">APPLICATION CONTEXT</param>
		public CathodicG3DDeviceCommunication(CoreContext context) : base(context) {
		}

		//USED IN POSITION-BASED RESPONSE
		//THIS TIME IS GLOBAL INSTEAD OF CHARACTERISTIC BECAUSE FEW OLD FIRMWARES DON'T REPORT IT, BUT THIS LITTLE BUG DELAYS ONLY THE STATUS UPDATES
		public override int getFirmwarePacketThroughputTime() {
			// This is fixed at 1000 ms for every firmware, because some older firmwares do not
			// report the value.
			return 1000; //1s
		}

		//DIFFERENCES:
		//1) IGNORE CME ERRORS ON CERTAIN FIRMWARES
		//2) MAX CME
		public override void populateServerConnectionParameters(ServerConnectionCruncher cruncher) {
			base.populateServerConnectionParameters(cruncher);

			//IGNORE ERRORS ON CERTAIN FIRMWARES
			int[] firmwareVersionsWithoutError = context.configuration.GetIntegerArrayValue("Application.G3dRestartFirmwareVersions"); //FIRMWARE WITHOUT SOCK ERROR
			if (birth != null) {
				if (birth.FirmwareVersion.HasValue && firmwareVersionsWithoutError != null && firmwareVersionsWithoutError.Length > 0) {
					// The match compares a nullable value with a plain int and is guarded by
					// HasValue. Firmware versions not listed set SkipErrors to false, overriding
					// whatever the base class set.
					cruncher.SkipErrors = Array.Exists(firmwareVersionsWithoutError, element => element == birth.FirmwareVersion);
				}
			}

			// This is always applied, and it falls back to 0 when the setting is missing,
			// replacing any value the base class set.
			cruncher.MaxCmeErrors = context.configuration.GetIntegerValue("Application.MaxCmeErrors", 0);
		}
	}
}
