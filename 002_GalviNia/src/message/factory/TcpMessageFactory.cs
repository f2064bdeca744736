/*
 * Maps numeric TCP message codes to their message classes. Through IClassFactory, a decoder can
 * turn a code into a type. The table is built once when the class is first used and is shared by
 * all instances.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.message.tcp;
using GalviNia.utility;

namespace GalviNia.message.factory
{
    public class TcpMessageFactory : IClassFactory
    {
        private static readonly HashMap<int?, Type> MESSAGES = newMessages();

        /// <summary>
        /// The key must be a boxed int or null; another boxed type, such as a long, makes the int?
        /// cast throw InvalidCastException.
        /// </summary>
        public Type getClass(object key)
        {
            return MESSAGES[(int?) key];
        }

        private static HashMap<int?, Type> newMessages()
        {
            HashMap<int?, Type> messages = new HashMap<int?, Type>();
            messages[TcpMessage.GENERIC] = typeof (TcpGenericMessage);
            messages[TcpMessage.EXIT] = typeof (TcpExitMessage);

            // Fixed codes are 101 and 300 to 307, next to the GENERIC and EXIT constants defined
            // on TcpMessage.
            messages[306] = typeof (TcpSessionNotifier);
            messages[101] = typeof (TcpDeviceConnection);
            messages[304] = typeof (TcpGatewayStatistics);
            messages[305] = typeof (TcpLogging);
            messages[300] = typeof (TcpRegistration);
            messages[303] = typeof (TcpRetrieveMessage);
            messages[302] = typeof (TcpTransportMessage);
            messages[307] = typeof (TcpDeliverSms);
            return messages;
        }
    }
}
