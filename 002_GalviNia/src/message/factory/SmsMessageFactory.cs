/*
 * Resolves an SMS message code, 200 through 210, to the class that handles it. The codes form one
 * run with no gaps, and the static MESSAGES table that getClass reads is filled once.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.message.sms;
using GalviNia.utility;

namespace GalviNia.message.factory
{
    public class SmsMessageFactory : IClassFactory
    {
		private static HashMap<int?, Type> newMessages()
		{
			HashMap<int?, Type> messages = new HashMap<int?, Type>();

            // new messages
			messages[200] = typeof(SmsActivationConfiguration);
			messages[201] = typeof(SmsSmartConfiguration);
            messages[202] = typeof(SmsScheduleConfiguration);

            messages[203] = typeof(SmsMeasureReport);
            messages[204] = typeof(SmsStatusReport);
            messages[205] = typeof(SmsDeviceTest);
            messages[206] = typeof(SmsDeviceSyncro);

            messages[207] = typeof(SmsSimBirth);
            messages[208] = typeof(SmsHumanText);

            messages[209] = typeof(SmsDeviceSmartMonitor);
            messages[210] = typeof(SmsContactServer);

			return messages;
		}

		public Type getClass(Object key)
		{
			// The key must be a boxed int or null; the cast throws for any other boxed type.
			return MESSAGES[(int?)key];
		}

		private static readonly HashMap<int?, Type> MESSAGES = newMessages();
    }
}
