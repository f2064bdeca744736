/*
 * Resolves a format key to its header class: 1 to BinHeader, 2 to SmsHeader, 4 to TcpHeader and 8
 * to TxtHeader. The keys are single bits, and getClass reads a table built once into a static
 * field.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.message.bin;
using GalviNia.utility;
using GalviNia.message.sms;
using GalviNia.message.tcp;
using GalviNia.message.txt;

namespace GalviNia.message.factory
{
    public class FormatFactory : IClassFactory
    {
        // key id -> class
        private static HashMap<int?, Type> newMessages()
		{
			HashMap<int?, Type> messages = new HashMap<int?, Type>();
			messages[1] = typeof(BinHeader);
            messages[2] = typeof(SmsHeader);
			messages[4] = typeof(TcpHeader);
            messages[8] = typeof(TxtHeader); 
			return messages;
		}
        public Type getClass(Object key)
		{
			return FORMATS[(int?)key];
		}

		private static readonly HashMap<int?, Type> FORMATS = newMessages();
    }
}
