/*
 * Models an SmsMessage whose OperationID is fixed at 209 and whose only encoded field is a
 * SmartMonitor. A sorted map of SamplerMeasureValue entries keyed by int? is kept alongside the
 * monitor but is excluded from encoding.
 */
using TorneLor.utility;
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.utility;

namespace GalviNia.message.sms
{
    /// <summary>
    /// gestione del messaggio di smart monitor
    /// </summary>
    public class SmsDeviceSmartMonitor: SmsMessage
    {      
        /// <summary>
        /// metodo invocato per gestire il blow interno
        /// </summary>
        public virtual void blow()
        {
            // A message built without a monitor gets a new SmartMonitor here first, so
            // ClassUtility.blow always receives this object with monitor set.
            if (monitor == null)
            {
                monitor = new SmartMonitor();
            }
            ClassUtility.blow(this);
        }
        
        [IClassEncoder]
        [IEncoder(Order=1)]
        private SmartMonitor monitor;
        
        /// <summary>
        /// Starts as an empty map rather than null; the setter can replace it, including with null.
        /// </summary>
        [IEncoder(Exclude=true)]
        private SortedMap<int?, SamplerMeasureValue> listPoints = new SortedMap<int?, SamplerMeasureValue>();
        
        public override int? OperationID
        {
            get
            {
                return 209;
            }
        }
        
        public virtual SmartMonitor Monitor
        {
            get
            {
                return monitor;
            }
            set
            {
                monitor = value;
            }
        }
        
        public virtual SortedMap<int?, SamplerMeasureValue> ListPoints
        {
            get
            {
                return listPoints;
            }
            set
            {
                listPoints = value;
            }
        }
        
    }
}
