/*
 * Describes how to reach a server: a contact time, private and public addresses, a phone number
 * and the hostname, user name and password of the APN. Each field carries an IEncoder order from 1
 * to 7 and, except the time, a MaxByteSize. The last three also set Blow = false. swapAddress is
 * the only logic: it fills an empty public address from the private one.
 */
using System;

namespace GalviNia.message.common
{
    public class ContactServer
    {
        /// <summary>
        /// The only field with an explicit DeviceType, TIMESERIAL_TYPE; the string fields give a
        /// MaxByteSize instead.
        /// </summary>
        [encode.annotation.IEncoder(Order = 1, DeviceType = encode.IDeviceType.TIMESERIAL_TYPE)] private DateTime? contactDateTime;
        [encode.annotation.IEncoder(Order = 2, MaxByteSize = 64)] private string privateAddress;
        [encode.annotation.IEncoder(Order = 3, MaxByteSize = 64)] private string publicAddress;
        [encode.annotation.IEncoder(Order = 4, MaxByteSize = 16)] private string serverPhone;

        [encode.annotation.IEncoder(Order = 5, Blow = false, MaxByteSize =
            64)] private string apnHostname;

        [encode.annotation.IEncoder(Order = 6, Blow = false, MaxByteSize =
            32)] private string apnUsername;

        [encode.annotation.IEncoder(Order = 7, Blow = false, MaxByteSize =
            32)] private string apnPassword;

        public virtual DateTime? ContactDateTime
        {
            get { return contactDateTime; }

            set { contactDateTime = value; }
        }

        public virtual string PrivateAddress
        {
            get { return privateAddress; }

            set { privateAddress = value; }
        }

        public virtual string PublicAddress
        {
            get { return publicAddress; }

            set { publicAddress = value; }
        }

        public virtual string ServerPhone
        {
            get { return serverPhone; }

            set { serverPhone = value; }
        }

        public virtual string ApnHostname
        {
            get { return apnHostname; }

            set { apnHostname = value; }
        }

        public virtual string ApnUsername
        {
            get { return apnUsername; }

            set { apnUsername = value; }
        }

        public virtual string ApnPassword
        {
            get { return apnPassword; }

            set { apnPassword = value; }
        }

        /// <summary>
        /// Copies the private address into the public one only when the public address is null or
        /// empty and the private address is non-empty. It never moves data the other way or clears
        /// the private address. For example, public null and private "A" gives public "A". Public
        /// "B" stays "B", and public "" with private "" stays "".
        /// </summary>
        public virtual void swapAddress()
        {
            if (publicAddress == null || publicAddress.Length == 0)
            {
                if (privateAddress != null && privateAddress.Length > 0)
                {
                    publicAddress = privateAddress;
                }
            }
        }
    }
}
