/*
 * Maps numeric text message codes to their message classes through IClassFactory. The table is
 * built once and shared. It holds the GENERIC and EXIT codes from TxtMessage plus every code from
 * 400 through 417, each mapped to exactly one class.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.message.txt;
using GalviNia.utility;

namespace GalviNia.message.factory
{
    public class TxtMessageFactory : IClassFactory
    {
        private static readonly HashMap<int?, Type> MESSAGES = newMessages();

        /// <summary>
        /// Unboxes the key to int?; a boxed int works, while a boxed long or string throws
        /// InvalidCastException before the lookup.
        /// </summary>
        public Type getClass(object key)
        {
            return MESSAGES[(int?) key];
        }

        private static HashMap<int?, Type> newMessages()
        {
            HashMap<int?, Type> messages = new HashMap<int?, Type>();
            messages[TxtMessage.GENERIC] = typeof (TxtGenericMessage);
            messages[TxtMessage.EXIT] = typeof (TxtExitMessage);

            messages[400] = typeof (TxtActivity);
            messages[404] = typeof (TxtActivityAttempt);
            messages[403] = typeof (TxtActivityDevice);
            messages[401] = typeof (TxtActivityUserRequest);
            messages[402] = typeof (TxtActivityUserReview);
            messages[405] = typeof (TxtInstallation);
            messages[406] = typeof (TxtActivityUserReviewMeasure);
            messages[407] = typeof (TxtActivityUserReviewAccuracy);
            // Codes 415 and 416 use fully qualified names because the device sub-namespace is not
            // imported at the top.
            messages[415] =
                typeof (GalviNia.message.txt.device.TxtActivityDeviceConfiguration);
            messages[416] =
                typeof (GalviNia.message.txt.device.TxtActivitySamplerConfiguration);
            messages[408] = typeof (TxtUser);
            messages[409] = typeof (TxtWrapper);
            messages[410] = typeof (TxtActivityDeviceHistory);
            messages[414] = typeof (TxtProcess);
            messages[411] = typeof (TxtRevision);

            // Codes 412 and 413 pair a file-control message with a file-payload message.
            messages[412] = typeof (TxtFileControl);
            messages[413] = typeof (TxtFilePayload);

            messages[417] = typeof (TxtRectifitor);
            return messages;
        }
    }
}
