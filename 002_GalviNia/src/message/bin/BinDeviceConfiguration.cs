/*
 * Carries a DeviceConfiguration as operation 101, behind an unsigned 64-bit mask linked to it
 * through MaskOf and Mask. blow makes sure the configuration exists, then passes both the message
 * and the configuration to ClassUtility.blow.
 */
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.utility;

namespace GalviNia.message.bin
{
    public class BinDeviceConfiguration : BinMessage
    {

        [IEncoder(Order = 1, MaskOf = "configuration", DeviceType = IEncoderDeviceType.UNSIGNEDINT64)]
        private long? configurationMask = null;

        [IEncoder(Order = 2)]
        [IClassEncoder(Mask = "configurationMask")]
        private DeviceConfiguration configuration = null;


        public override int? OperationID
        {
            get
            {
                return 101;
            }
        }


        public virtual long? ConfigurationMask
        {
            get
            {
                return configurationMask;
            }
            set
            {
                this.configurationMask = value;
            }
        }

        public virtual DeviceConfiguration Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                this.configuration = value;
            }
        }



        public override void blow()
        {
            // Creating the object first keeps null out of the second blow call; a configuration
            // that is already set is kept rather than replaced.
            if (configuration == null)
            {
                configuration = new DeviceConfiguration();
            }
            ClassUtility.blow(this);
            ClassUtility.blow(this.configuration);
        }
    }
}
