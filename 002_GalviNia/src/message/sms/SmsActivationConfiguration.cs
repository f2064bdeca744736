/*
 * Models an SmsMessage whose OperationID is fixed at 200 and whose encoded body is an int mask at
 * Order 1 followed by an SmsActivationData block at Order 2.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.sms
{

    /// <summary>
    /// gestione dei dati di configurazione per l'attivazione
    /// </summary>
    public class SmsActivationConfiguration: SmsMessage
    {
        public override int? OperationID
        {
            get
            {
                return 200;
            }
        }
        
        /// <summary>
        /// MaskOf here names the data field, and the IClassEncoder on data names this field back,
        /// so both strings must change if either field is renamed.
        /// </summary>
        [IEncoder(Order=1, MaskOf = "data", DeviceType=IDeviceType.INT_TYPE)]
        private int? dataMask;
        
        [IClassEncoder(Mask="dataMask")]
        [IEncoder(Order=2)]
        private SmsActivationData data;
        
        public virtual int? DataMask
        {
            get
            {
                return dataMask;
            }
            set
            {
                dataMask = value;
            }
        }
        
        public virtual SmsActivationData Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }
}
