/*
 * Maps numeric track header codes to header classes through IClassFactory, using a static table
 * built once. The codes are 1, 2, 3, 4 and 7, with no entries for 5 or 6.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.utility;

namespace GalviNia.message.factory
{
    public class TrackHeaderFactory : IClassFactory
    {
        private static readonly HashMap<int?, Type> HEADERS = newMessages();

        /// <summary>
        /// The key is unboxed to int?, so it must be a boxed int or null, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public Type getClass(object key)
        {
            return HEADERS[(int?) key];
        }

        private static HashMap<int?, Type> newMessages()
        {
            HashMap<int?, Type> messages = new HashMap<int?, Type>();
            messages[1] = typeof (TrackHeaderCommon);
            messages[2] = typeof (TrackHeaderIntensive);
            messages[4] = typeof (TrackHeaderReport);
            messages[3] = typeof (TrackHeaderResample);
            messages[7] = typeof (TrackHeaderResampledIntensive);
            return messages;
        }
    }
}
