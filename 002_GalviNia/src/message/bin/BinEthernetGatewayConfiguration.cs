/*
 * Holds an Ethernet gateway's network settings as operation 120, in seventeen flat fields.
 * Gateway, device and subnet IPv4 addresses are each split into four octet fields, and the rest
 * are three signed 16-bit ports and two unsigned 16-bit counters. Only the octet fields are
 * encoded. The string properties DeviceIPAddress, GatewayIPAddress and SubnetIPAddress join the
 * four parts on read and split a string into them on write, using the StringUtility that the alias
 * pins to TorneLor.utility so the name cannot clash with GalviNia.utility. blow passes the message
 * to ClassUtility.blow.
 */
using TorneLor.utility;
using GalviNia.encode.annotation;
using GalviNia.utility;
using StringUtility = TorneLor.utility.StringUtility;

namespace GalviNia.message.bin
{
    public class BinEthernetGatewayConfiguration : BinMessage
    {
        /// <summary>
        /// Each octet uses a 16-bit unsigned slot, although an octet needs only 0 to 255, so each
        /// address takes eight bytes in the encoding.
        /// </summary>
        [IEncoder(Order=1, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? gatewayIPAddressP1 = null;

        [IEncoder(Order = 2, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? gatewayIPAddressP2 = null;

        [IEncoder(Order = 3, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? gatewayIPAddressP3 = null;

        [IEncoder(Order = 4, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? gatewayIPAddressP4 = null;
        
        [IEncoder(Order = 5, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? deviceIPAddressP1 = null;

        [IEncoder(Order = 6, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? deviceIPAddressP2 = null;

        [IEncoder(Order = 7, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? deviceIPAddressP3 = null;

        [IEncoder(Order = 8, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? deviceIPAddressP4 = null;

        /// <summary>
        /// Ports are signed 16-bit, so as non-negative values only 0 to 32767 can be represented.
        /// </summary>
        [IEncoder(Order = 9, DeviceType = IEncoderDeviceType.SIGNEDINT16)]
        private int? commPort = null;
        
        [IEncoder(Order = 10, DeviceType = IEncoderDeviceType.SIGNEDINT16)]
        private int? nodeDebugPort = null;
        
        [IEncoder(Order = 11, DeviceType = IEncoderDeviceType.SIGNEDINT16)]
        private int? elrarexDebugPort = null;
        
        /// <summary>
        /// This field sits between the ports and the subnet, so the subnet octets come at orders 13
        /// to 16 rather than next to the other two addresses.
        /// </summary>
        [IEncoder(Order = 12, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? periodicCommunicationTimePeriod = null;

        [IEncoder(Order = 13, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? subnetIPAddressP1 = null;

        [IEncoder(Order = 14, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? subnetIPAddressP2 = null;

        [IEncoder(Order = 15, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? subnetIPAddressP3 = null;

        [IEncoder(Order = 16, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? subnetIPAddressP4 = null;

        /// <summary>
        /// Unsigned 16-bit, so the largest value is 65535 minutes.
        /// </summary>
        [IEncoder(Order = 17, DeviceType = IEncoderDeviceType.UNSIGNEDINT16)]
        private int? maxMinutesWithoutScadaRequest = null;


        /// <summary>
        /// Fixed operation number 120 for the gateway configuration message.
        /// </summary>
        public override int? OperationID
        {
            get
            {
                return 120;
            }
            
        }


        public override void blow()
        {
            ClassUtility.blow(this);
        }

        /// <summary>
        /// Each octet property is a plain store and does not check that the value lies in 0 to 255.
        /// </summary>
        public virtual int? GatewayIPAddressP1
        {
            get
            {
                return gatewayIPAddressP1;
            }
            set
            {
                this.gatewayIPAddressP1 = value;
            }
        }

        public virtual int? GatewayIPAddressP2
        {
            get
            {
                return gatewayIPAddressP2;
            }
            set
            {
                this.gatewayIPAddressP2 = value;
            }
        }

        public virtual int? GatewayIPAddressP3
        {
            get
            {
                return gatewayIPAddressP3;
            }
            set
            {
                this.gatewayIPAddressP3 = value;
            }
        }


        public virtual int? GatewayIPAddressP4
        {
            get
            {
                return gatewayIPAddressP4;
            }
            set
            {
                this.gatewayIPAddressP4 = value;
            }
        }


        public virtual int? DeviceIPAddressP1
        {
            get
            {
                return deviceIPAddressP1;
            }
            set
            {
                this.deviceIPAddressP1 = value;
            }
        }

        public virtual int? DeviceIPAddressP2
        {
            get
            {
                return deviceIPAddressP2;
            }
            set
            {
                this.deviceIPAddressP2 = value;
            }
        }

        public virtual int? DeviceIPAddressP3
        {
            get
            {
                return deviceIPAddressP3;
            }
            set
            {
                this.deviceIPAddressP3 = value;
            }
        }


        public virtual int? DeviceIPAddressP4
        {
            get
            {
                return deviceIPAddressP4;
            }
            set
            {
                this.deviceIPAddressP4 = value;
            }
        }


        public virtual int? CommPort
        {
            get
            {
                return commPort;
            }
            set
            {
                this.commPort = value;
            }
        }


        public virtual int? NodeDebugPort
        {
            get
            {
                return nodeDebugPort;
            }
            set
            {
                this.nodeDebugPort = value;
            }
        }


        public virtual int? ElrarexDebugPort
        {
            get
            {
                return elrarexDebugPort;
            }
            set
            {
                this.elrarexDebugPort = value;
            }
        }


        public virtual int? PeriodicCommunicationTimePeriod
        {
            get
            {
                return periodicCommunicationTimePeriod;
            }
            set
            {
                this.periodicCommunicationTimePeriod = value;
            }
        }

        public virtual int? SubnetIPAddressP1
        {
            get
            {
                return subnetIPAddressP1;
            }
            set
            {
                this.subnetIPAddressP1 = value;
            }
        }

        public virtual int? SubnetIPAddressP2
        {
            get
            {
                return subnetIPAddressP2;
            }
            set
            {
                this.subnetIPAddressP2 = value;
            }
        }

        public virtual int? SubnetIPAddressP3
        {
            get
            {
                return subnetIPAddressP3;
            }
            set
            {
                this.subnetIPAddressP3 = value;
            }
        }


        public virtual int? SubnetIPAddressP4
        {
            get
            {
                return subnetIPAddressP4;
            }
            set
            {
                this.subnetIPAddressP4 = value;
            }
        }

        public virtual int? MaxMinutesWithoutScadaRequest
        {
            get
            {
                return maxMinutesWithoutScadaRequest;
            }
            set
            {
                this.maxMinutesWithoutScadaRequest = value;
            }
        }


        /// <summary>
        /// Reads and writes the four device octets as one string; the gateway and subnet properties
        /// below work the same way on their own octets.
        /// </summary>
        public virtual string DeviceIPAddress 
        {
            get
            {
                // joinIPAddress receives the four nullable parts in order, P1 to P4.
                return StringUtility.joinIPAddress(deviceIPAddressP1, deviceIPAddressP2, deviceIPAddressP3, deviceIPAddressP4);
            }
            set
            {
                // If splitIPAddress returns null, the four octets keep their previous values.
                // Otherwise the first four entries go to P1 to P4; for example, a result of {10,
                // 0, 0, 5} sets P1 = 10, P2 = 0, P3 = 0 and P4 = 5.
                int[] b = StringUtility.splitIPAddress(value);
                if (b != null)
                {
                    deviceIPAddressP1 = b[0];
                    deviceIPAddressP2 = b[1];
                    deviceIPAddressP3 = b[2];
                    deviceIPAddressP4 = b[3];
                }
            }
        }
        public virtual string GatewayIPAddress
        {
            get
            {
                return StringUtility.joinIPAddress(gatewayIPAddressP1, gatewayIPAddressP2, gatewayIPAddressP3, gatewayIPAddressP4);
            }
            set
            {
                // Same pattern for the gateway octets: a null result from the split leaves them
                // unchanged.
                int[] b = StringUtility.splitIPAddress(value);
                if (b != null)
                {
                    gatewayIPAddressP1 = b[0];
                    gatewayIPAddressP2 = b[1];
                    gatewayIPAddressP3 = b[2];
                    gatewayIPAddressP4 = b[3];
                }
            }
        }
        public virtual string SubnetIPAddress
        {
            get
            {
                return StringUtility.joinIPAddress(subnetIPAddressP1, subnetIPAddressP2, subnetIPAddressP3, subnetIPAddressP4);
            }
            set
            {
                // Same pattern for the subnet octets, which sit at orders 13 to 16 in the encoded
                // message.
                int[] b = StringUtility.splitIPAddress(value);
                if (b != null)
                {
                    subnetIPAddressP1 = b[0];
                    subnetIPAddressP2 = b[1];
                    subnetIPAddressP3 = b[2];
                    subnetIPAddressP4 = b[3];
                }
            }
        }
    }


}
