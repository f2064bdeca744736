/*
 * Maps the single-bit keys 1, 2, 4, 8, 16 and 32 to account types. getClass reads one table that
 * the static field initializer builds once and that all instances share.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.utility;
using GalviNia.account;

namespace GalviNia.message.factory
{
    public class AccountFactory : IClassFactory
    {
        private static HashMap<int?, Type> newMessages()
		{
			HashMap<int?, Type> messages = new HashMap<int?, Type>();
            messages[1] = typeof(CommandAccount);
            messages[2] = typeof(DeviceAccount);
            messages[4] = typeof(GatewayAccount);
            messages[8] = typeof(ListenerAccount);
            messages[16] = typeof(LoggerAccount);
            messages[32] = typeof(RetrieverAccount);
			return messages;
		}

		public Type getClass(Object key)
		{
			// The key must be a boxed int or null; any other boxed type makes the cast throw
			// before the lookup.
			return accounts[(int?)key];
		}

		private static readonly HashMap<int?, Type> accounts = newMessages();
    }
}
