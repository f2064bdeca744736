/*
 * Holds the activation settings that SmsActivationConfiguration carries: nine numeric fields
 * followed by three phone-number strings, each tagged with an IEncoder Order from 1 to 12. The
 * numeric fields also carry a device-side DeviceType. Every numeric value is stored as int?,
 * whether its DeviceType is ULONG_TYPE, UINT_TYPE or INT_TYPE. The properties read and write the
 * fields directly with no range checks, so any int value or null is accepted.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.sms
{
    /// <summary>
    /// gestione dei dati attivazione
    /// </summary>
    public class SmsActivationData
    {
        /// <summary>
        /// frequenza fissa per le attivazioni on demand in secondi
        /// </summary>
        [IEncoder(Order=1, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? activationFrequency;
        
        /// <summary>
        /// definizione del primo timer
        /// </summary>
        [IEncoder(Order=2, DeviceType=IDeviceType.UINT_TYPE)]
        private int? activationShortRetryCount;
        
        /// <summary>
        /// Delay paired with the short retry count above. The count uses UINT_TYPE and the delay
        /// uses ULONG_TYPE, the same pattern as the long pair at Orders 4 and 5.
        /// </summary>
        [IEncoder(Order=3, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? activationShortRetryDelay;
        
        /// <summary>
        /// definizione del secondo timer
        /// </summary>
        [IEncoder(Order=4, DeviceType=IDeviceType.UINT_TYPE)]
        private int? activationLongRetryCount;
        
        /// <summary>
        /// Delay for the long retry pair, at Order 5 directly after its count.
        /// </summary>
        [IEncoder(Order=5, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? activationLongRetryDelay;
        
        /// <summary>
        /// modalita di attivazione
        /// </summary>
        [IEncoder(Order=6, DeviceType=IDeviceType.INT_TYPE)]
        private int? activationMode;
        
        /// <summary>
        /// timeout per le ventivazioni on demand di sessione
        /// </summary>
        [IEncoder(Order=7, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? activationTimeout;
        
        /// <summary>
        /// tempo convenzionale di connessione da assumare nel calcolo del consumo batteria
        /// </summary>
        [IEncoder(Order=8, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? activationDynamicDelay;
        
        /// <summary>
        /// attivazione dinamica per medie riferite ad una tipologia di sampler sample (formato REF8008 [R,R,R,R,R,R,R,S,S,S,S,S,S,S T,T,T,T,T,T,T,T C,C,C,C,C,C,C,C]
        /// </summary>
        [IEncoder(Order=9, DeviceType=IDeviceType.ULONG_TYPE)]
        private int? activationDynamicModule;
        
        /// <summary>
        /// numerazione server (previsti 3 telefoni)
        /// </summary>
        [IEncoder(Order=10, MaxByteSize=16)]
        private string serverPhone1;
        
        /// <summary>
        /// The second and third server numbers share the first one's MaxByteSize of 16 and differ
        /// only in Order. Unlike every numeric field, these strings carry no DeviceType.
        /// </summary>
        [IEncoder(Order=11, MaxByteSize=16)]
        private string serverPhone2;
        
        /// <summary>
        /// Third number, the last encoded field of the block at Order 12.
        /// </summary>
        [IEncoder(Order=12, MaxByteSize=16)]
        private string serverPhone3;
        
        /// <summary>
        /// These properties are plain pass-throughs to the fields. The encoding attributes sit on
        /// the fields, so the order in which the properties are declared does not change any Order
        /// value.
        /// </summary>
        public virtual int? ActivationFrequency
        {
            get
            {
                return activationFrequency;
            }
            set
            {
                activationFrequency = value;
            }
        }
        
        public virtual int? ActivationShortRetryCount
        {
            get
            {
                return activationShortRetryCount;
            }
            set
            {
                activationShortRetryCount = value;
            }
        }
        
        public virtual int? ActivationShortRetryDelay
        {
            get
            {
                return activationShortRetryDelay;
            }
            set
            {
                activationShortRetryDelay = value;
            }
        }
        
        public virtual int? ActivationLongRetryCount
        {
            get
            {
                return activationLongRetryCount;
            }
            set
            {
                activationLongRetryCount = value;
            }
        }
        
        public virtual int? ActivationLongRetryDelay
        {
            get
            {
                return activationLongRetryDelay;
            }
            set
            {
                activationLongRetryDelay = value;
            }
        }
        
        public virtual int? ActivationMode
        {
            get
            {
                return activationMode;
            }
            set
            {
                activationMode = value;
            }
        }
        
        public virtual int? ActivationTimeout
        {
            get
            {
                return activationTimeout;
            }
            set
            {
                activationTimeout = value;
            }
        }
        
        public virtual int? ActivationDynamicDelay
        {
            get
            {
                return activationDynamicDelay;
            }
            set
            {
                activationDynamicDelay = value;
            }
        }
        
        public virtual string ServerPhone1
        {
            get
            {
                return serverPhone1;
            }
            set
            {
                serverPhone1 = value;
            }
        }
        
        public virtual string ServerPhone2
        {
            get
            {
                return serverPhone2;
            }
            set
            {
                serverPhone2 = value;
            }
        }
        
        public virtual string ServerPhone3
        {
            get
            {
                return serverPhone3;
            }
            set
            {
                serverPhone3 = value;
            }
        }
        
        /// <summary>
        /// Declared last although its field is Order 9, between ActivationDynamicDelay and the
        /// phone numbers. The packed format described on the field is not split apart here; the
        /// whole int? is stored as given.
        /// </summary>
        public virtual int? ActivationDynamicModule
        {
            get
            {
                return activationDynamicModule;
            }
            set
            {
                activationDynamicModule = value;
            }
        }
        
    }
}
