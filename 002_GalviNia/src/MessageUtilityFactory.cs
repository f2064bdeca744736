using System;
using TorneLor.utility;
using GalviNia.account;
using GalviNia.message.id;

namespace GalviNia {
	namespace message {
		/// <summary>
		/// Factory of a JavaMessageUtility
		/// </summary>
		public sealed class MessageUtilityFactory {
			/// <summary>
			/// A normal messageutility
			/// </summary>
			public const int MESSAGE_UTILITY = 0;

			/// <summary>
			/// A messageutility16
			/// </summary>
			public const int MESSAGE_UTILITY_16 = 1;

			/// <summary>
			/// Returns the default message utility
			/// </summary>
			public static IMessageUtility DefaultMessageUtility {
				// With no account, the 8-bit utility is returned.
				get {
					return getMessageUtility(null);
				}
			}


			/// <summary>
			/// Comparator the default device account should be overwritten to consider a new messag utilty
			/// </summary>
			public static bool newMessageUtilityNeeded(DeviceAccount previous, DeviceAccount current) {
				bool needed = false;
				if (previous == current || (previous == null && current == null)) {
					needed = false;
				} else if (previous == null || current == null) {
					needed = true;
				} else {
					needed = !CompareUtility.areEquals(previous.DeviceClass, current.DeviceClass)
						|| !CompareUtility.areEquals(previous.DeviceCustomization, current.DeviceCustomization);
				}
				return needed;
			}

			/// <summary>
			/// Five-channel and G4O devices are checked first, so they get the 16-bit utility even
			/// if their class is also a pressure class. A null account gives 8-bit.
			/// </summary>
			public static IMessageUtility getMessageUtility(DeviceAccount account) {
				IMessageUtility messageUtility = new MessageUtility();
				if (account != null) {
					if (IDeviceVersion.hasFiveChannels(account) || IDeviceClass.isG4ODevice(account.DeviceClass)) {
						messageUtility = new MessageUtility16();
					} else if (IDeviceClass.isPressureDeviceClass(account.DeviceClass)) {
						messageUtility = new MessageUtilityP();
					}
				}
				return messageUtility;
			}

			public static IMessageUtility getMessageUtilityByText(string text) {
				IMessageUtility messageUtility = new MessageUtility();
				// Any text containing "16", e.g. "X16", selects 16-bit. The pressure variant is
				// never chosen from text.
				if (text != null && text.Length > 0 && text.Contains("16")) {
					messageUtility = new MessageUtility16();
				}
				return messageUtility;
			}
		}

	}
}
