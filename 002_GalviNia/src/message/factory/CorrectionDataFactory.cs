/*
 * Resolves correction-data key 1 to CorrectionDataPercentage through a Dictionary built once in a
 * static field.
 */
using System;
using System.Collections.Generic;
using GalviNia.encode.annotation;
using GalviNia.message.common;

namespace GalviNia.message.factory
{
    public class CorrectionDataFactory : IClassFactory
    {
        // key id --> class
        private static IDictionary<int?, Type> newMessages()
		{
            var messages = new Dictionary<int?, Type>();
            messages[1] = typeof(CorrectionDataPercentage);
			return messages;
		}
        // key id --> class
        private static IDictionary<int?, Type> FORMATS = newMessages();

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for any key but 1.
        /// </summary>
        public Type getClass(Object key) { return FORMATS[(int?)key]; }
    }
}
