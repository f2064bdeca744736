/*
 * Models an SmsMessage whose OperationID is fixed at 206. It carries a sent date-time
 * (DATETIME_TYPE, Order 1) and a sent counter (ULONGLONG_TYPE, Order 2), both nullable and exposed
 * through plain properties.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;
using System;

namespace GalviNia.message.sms
{
    
    /// <summary>
    /// gestione del messaggio di sincronizzazione da server in ingresso
    /// </summary>
    public class SmsDeviceSyncro: SmsMessage
    {
        
        public override int? OperationID
        {
            get
            {
                return 206;
            }
        }
        
        [IEncoder(Order=1, DeviceType=IDeviceType.DATETIME_TYPE)]
        private DateTime? sentDateTime;
        
        /// <summary>
        /// The counter is the only 64-bit field in this message; its property reads and writes the
        /// long? unchanged.
        /// </summary>
        [IEncoder(Order=2, DeviceType=IDeviceType.ULONGLONG_TYPE)]
        private long? sentCounter;
        
        public virtual DateTime? SentDateTime
        {
            get
            {
                return sentDateTime;
            }
            set
            {
                sentDateTime = value;
            }
        }
        
        public virtual long? SentCounter
        {
            get
            {
                return sentCounter;
            }
            set
            {
                sentCounter = value;
            }
        }
        
    }
}
