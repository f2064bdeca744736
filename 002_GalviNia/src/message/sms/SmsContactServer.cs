/*
 * Models an SmsMessage whose OperationID is fixed at 210 and whose encoded body is an int contact
 * mask at Order 1 followed by a ContactServer object at Order 2.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.common;

namespace GalviNia.message.sms
{

    /// <summary>
    /// gestione del messaggio di configurazione contatti
    /// </summary>
    public class SmsContactServer : SmsMessage
    {
        
        public override int? OperationID
        {
            get
            {
                return 210;
            }
        }
        
        /// <summary>
        /// The MaskOf string here and the IClassEncoder Mask string on contact name each other's
        /// fields, which pairs the mask with the object it governs. SmsActivationConfiguration uses
        /// the same pattern.
        /// </summary>
        [IEncoder(Order=1, MaskOf = "contact", DeviceType=IDeviceType.INT_TYPE)]
        private int? contactMask;
        
        [IEncoder(Order=2)]
        [IClassEncoder(Mask="contactMask")]
        private ContactServer contact;
        
        public virtual int? ContactMask
        {
            get
            {
                return contactMask;
            }
            set
            {
                contactMask = value;
            }
        }
        
        public virtual ContactServer Contact
        {
            get
            {
                return contact;
            }
            set
            {
                contact = value;
            }
        }
        
    }
}
