/*
 * Asks the device to perform one action on one link, as operation 112. destination and execute are
 * each a single unsigned byte, chosen from the two constant lists below.
 */
using GalviNia.encode.annotation;
using GalviNia.utility;

namespace GalviNia.message.bin
{
    public class BinDeviceConnect : BinMessage
    {
        /// <summary>
        /// Codes 0 to 6 for the destination field; all of them fit the unsigned 8-bit encoding.
        /// </summary>
        public const int DESTINATION_COM = 0;
        public const int DESTINATION_MIWI = 1;
        public const int DESTINATION_GPRS = 2;
        public const int DESTINATION_GSM = 3;
        public const int DESTINATION_SMS = 4;
        public const int DESTINATION_REMOTE = 5;
        public const int DESTINATION_MODEM = 6;

        /// <summary>
        /// Codes 0 to 3 for the execute field; for example, destination 2 with execute 1 pairs
        /// DESTINATION_GPRS with EXECUTE_DISCONNECT.
        /// </summary>
        public const int EXECUTE_CONNECT = 0;
        public const int EXECUTE_DISCONNECT = 1;
        public const int EXECUTE_CONNECT_FLUSH = 2;
        public const int EXECUTE_SEND_INSTANT_REPORT = 3;

        [IEncoder(Order =1, DeviceType=IEncoderDeviceType.UNSIGNEDINT8)]
        private int? destination = null;

        [IEncoder(Order = 2, DeviceType = IEncoderDeviceType.UNSIGNEDINT8)]
        private int? execute = null;

        public override int? OperationID
        {
            get
            {
                return 112;
            }
        }
        public virtual int? Destination
        {
            get
            {
                return destination;
            }
            set
            {
                this.destination = value;
            }
        }
        public virtual int? Execute
        {
            get
            {
                return execute;
            }
            set
            {
                this.execute = value;
            }
        }

        /// <summary>
        /// There are no nested objects, so the message alone goes to ClassUtility.blow.
        /// </summary>
        public override void blow()
        {
            ClassUtility.blow(this);
        }
    }
}
