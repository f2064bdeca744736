/*
 * Resolves a binary message code to the class that handles it. Codes come from the GENERIC and
 * EXIT constants of Message<BinHeader, BinMessage> and from the literal codes 100 through 118 plus
 * 120. newMessages fills the table once, in the static initializer of MESSAGES, and getClass only
 * reads it.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.message.bin;
using GalviNia.utility;

namespace GalviNia.message.factory
{
    public class BinMessageFactory : IClassFactory
    {
        private static HashMap<int?, Type> newMessages()
        {
            HashMap<int?, Type> messages = new HashMap<int?, Type>();

            // old messages
            messages[Message<BinHeader, BinMessage>.GENERIC] = typeof(BinGenericMessage);
            messages[Message<BinHeader, BinMessage>.EXIT] = typeof(BinExitMessage);

            // new messages
            messages[100] = typeof(BinBirth); // + subtype sensors
            // Each code is its own key, so insertion order does not matter; only the key decides
            // which class getClass returns.
            messages[106] = typeof(BinCalibration);
            messages[107] = typeof(BinDeviceTest);
            messages[105] = typeof(BinFirmware);
            messages[102] = typeof(BinSamplerConfiguration);
            messages[101] = typeof(BinDeviceConfiguration);
            messages[104] = typeof(BinTrackMeasure); // + subtype track
            messages[103] = typeof(BinUserData);
            messages[108] = typeof(BinDeviceMonitor);
            messages[110] = typeof(BinDeviceSmartMonitor);
            messages[109] = typeof(BinContactServer);
            messages[111] = typeof(BinMeasureCalendar);
            messages[112] = typeof(BinDeviceConnect);
            messages[113] = typeof(BinTransportSms);
            messages[114] = typeof(BinVrefManagement);
            messages[115] = typeof(BinAemtManagement);
            messages[116] = typeof(BinGarritixSmsConfiguration);
            messages[117] = typeof(BinBridgeCalibrationManager);
            messages[118] = typeof(BinDeviceManifest);
            messages[120] = typeof(BinEthernetGatewayConfiguration);

            return messages;
        }

        /// <summary>
        /// The key has to be a boxed int or null; the cast throws for any other boxed type before
        /// the table is read.
        /// </summary>
        public Type getClass(object key) { return MESSAGES[(int?)key]; }

        // {pageID, class}
        private static readonly HashMap<int?, Type> MESSAGES = newMessages();
    }
}
