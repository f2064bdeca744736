/*
 * Models an SmsMessage whose OperationID is fixed at 205 and whose entire encoded body is a single
 * int test mask, exposed through TestMask.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.sms
{
    
    /// <summary>
    /// gestione del messaggio di test in ingresso
    /// </summary>
    public class SmsDeviceTest: SmsMessage
    {
        
        public override int? OperationID
        {
            get
            {
                return 205;
            }
        }
        
        [IEncoder(Order=1, DeviceType=IDeviceType.INT_TYPE)]
        private int? testMask;
        
        public virtual int? TestMask
        {
            get
            {
                return testMask;
            }
            set
            {
                testMask = value;
            }
        }
        
    }
}
