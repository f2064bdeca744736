/*
 * Holds one on/off cycling setup as nullable timing values plus an Active flag, with a check that
 * all timings are present.
 */
namespace FidoUniversal.domain
{
    public class FidoOnOffConfiguration
    {
        public FidoOnOffConfiguration()
        {

        }

        #region public properties

        public virtual bool Active
        {
            get { return active; }
            set { active = value; }
        }
        

        public virtual int? CycleOff
        {
            get { return cycleOff; }
            set { cycleOff = value; }
        }

        public virtual int? CycleOn
        {
            get { return cycleOn; }
            set { cycleOn = value; }
        }

        

        public virtual int? SampleLength
        {
            get { return sampleLength; }
            set { sampleLength = value; }
        }

        public virtual int? SwitchOffSampleDelay
        {
            get { return switchOffSampleDelay; }
            set { switchOffSampleDelay = value; }
        }

        /// <summary>
        /// Only null makes the configuration invalid, so zero values pass. Active is not part of
        /// the check.
        /// </summary>
        public virtual bool ValidConfiguration
        {
            get { return cycleOn != null && cycleOff != null && switchOffSampleDelay != null && sampleLength != null; }
        }

        #endregion

        #region -- private attributes ----
        private bool active;
        private int? cycleOn;
        private int? cycleOff;
        private int? switchOffSampleDelay;
        private int? sampleLength;
        #endregion
    }
}
