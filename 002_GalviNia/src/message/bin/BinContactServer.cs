/*
 * Carries a ContactServer object as operation 109, preceded by a signed 16-bit mask that MaskOf
 * and Mask tie to it. blow sets a default mask if none is set and builds a fresh contact.
 */
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.utility;

namespace GalviNia.message.bin
{
    public class BinContactServer : BinMessage
    {
        [IEncoder(Order = 1, MaskOf = "contact", DeviceType = IEncoderDeviceType.SIGNEDINT16)]
        private int? contactMask = null;

        [IEncoder(Order = 2)]
        [IClassEncoder(Mask = "contactMask")]
        private ContactServer contact = null;

        public override int? OperationID
        {
            get
            {
                return 109;
            }
        }


        public virtual int? ContactMask
        {
            get
            {
                return contactMask;
            }
            set
            {
                this.contactMask = value;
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
                this.contact = value;
            }
        }



        public override void blow()
        {
            if(contactMask == null)
            {
                // As a signed 16-bit value, -1 has all sixteen bits set; a mask that is already
                // set is kept.
                contactMask = -1;
            }

            // The contact is replaced even when one was set earlier, and only this new object goes
            // to ClassUtility.blow, not the message itself.
            this.contact = new ContactServer();
            ClassUtility.blow(this.contact);
        }
    }
}
