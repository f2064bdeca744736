/*
 * Resolves bundle-data key 1 to EventBundleData; getClass looks it up in a table built once when
 * HEADERS is initialized.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.utility;
using GalviNia.message.pressure;

namespace GalviNia.message.factory
{
    public class BundleDataFactory : IClassFactory
    {
        private static HashMap<int?, Type> newMessages()
        {
            HashMap<int?, Type> messages = new HashMap<int?, Type>();
            messages[1] = typeof(EventBundleData);
            return messages;
        }

        public Type getClass(Object key)
        {
            return HEADERS[(int?)key];
        }

        private static readonly HashMap<int?, Type> HEADERS = newMessages();
    }
}
