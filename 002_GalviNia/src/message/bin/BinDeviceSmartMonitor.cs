/*
 * Carries a smart monitor report as operation 110, under two attribute layouts. IEncoder covers a
 * SmartMonitor with no mask plus two masked objects, NewSmartMonitor and MachineMonitor. The three
 * sampler maps and their 32-bit masks are excluded there and appear only under IEncoderP, at
 * orders 6 to 11, each map keyed by int and preceded by its own mask field. blow only builds and
 * blows the SmartMonitor, and getDeviceResponse hands the device instance and header to a
 * DeviceSmartMonitor.
 */
using GalviNia.action.device;
using GalviNia.device;
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.utility;
using System;

namespace GalviNia.message.bin
{
    public class BinDeviceSmartMonitor : BinMessage
    {
        
        /// <summary>
        /// The only field here with neither a mask nor Blow = false, and the only one this class's
        /// blow method touches.
        /// </summary>
        [IEncoder(Order=1)]
        [IClassEncoder]
        private SmartMonitor monitor = null;

        /// <summary>
        /// Carries Bits = 8 alongside a signed 32-bit device type, whereas the sampler masks below
        /// set Bits = 32.
        /// </summary>
        [IEncoder(Order = 2, Blow = false, MaskOf = "newSmartMonitor", DeviceType = IEncoderDeviceType.SIGNEDINT32, Exclude = false, Bits = 8)]
        private Int32? newSmartMonitorMask = null;

        [IEncoder(Order = 3, Blow = false, Exclude = false)]
        [IClassEncoder(Mask = "newSmartMonitorMask")]
        private NewSmartMonitor newSmartMonitor = null;

        [IEncoder(Order = 4, Blow = false, MaskOf = "machineMonitor", DeviceType = IEncoderDeviceType.SIGNEDINT32)]
        private Int32? machineMonitorMask = null;

        [IEncoder(Order = 5, Blow = false)]
        [IClassEncoder(Mask = "machineMonitorMask")]
        private MachineMonitor machineMonitor = null;

        /// <summary>
        /// A plain Int32, not nullable, so it starts at 0 rather than null; the same holds for
        /// counterSamplerMask and analogSamplerMask.
        /// </summary>
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 6, MaskOf = "digitalSamplers", DeviceType = IEncoderDeviceType.SIGNEDINT32, Bits = 32, Blow = false, Pressure = true, Exclude = false)]
        private Int32  digitalSamplerMask;

        /// <summary>
        /// A map of DigitalSamplerMonitor values by int key; it starts null and blow does not
        /// create it, so it stays null until assigned, as do the other two sampler maps.
        /// </summary>
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 7, Blow = false, Pressure = true, Exclude = false)]
        [IMapEncoder(Mask = "digitalSamplerMask", Value = typeof(DigitalSamplerMonitor))]
        private HashMap<int, DigitalSamplerMonitor> digitalSamplers;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 8, MaskOf = "counterSamplers", DeviceType = IEncoderDeviceType.SIGNEDINT32, Bits = 32, Blow = false, Pressure = true, Exclude = false)]
        private Int32 counterSamplerMask;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 9, Blow = false, Pressure = true, Exclude = false)]
        [IMapEncoder(Mask = "counterSamplerMask", Value = typeof(CounterSamplerMonitor))]
        private HashMap<int, CounterSamplerMonitor> counterSamplers;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 10, MaskOf = "analogSamplers", DeviceType = IEncoderDeviceType.SIGNEDINT32, Bits = 32, Blow = false, Pressure = true, Exclude = false)]
        private Int32 analogSamplerMask;

        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 11, Blow = false, Pressure = true, Exclude = false)]
        [IMapEncoder(Mask = "analogSamplerMask", Value = typeof(AnalogSamplerMonitor))]
        private HashMap<int, AnalogSamplerMonitor> analogSamplers;

        public override int? OperationID
        {
            get
            {
                return 110;
            }
        }


        public virtual SmartMonitor Monitor
        {
            get
            {
                return this.monitor;
            }
            set
            {
                this.monitor = value;
            }
        }

        public virtual Int32? NewSmartMonitorMask
        {
            get
            {
                return this.newSmartMonitorMask;
            }
            set
            {
                this.newSmartMonitorMask = value;
            }
        }

        public virtual NewSmartMonitor NewSmartMonitor
        {
            get
            {
                return this.newSmartMonitor;
            }
            set
            {
                this.newSmartMonitor = value;
            }
        }



        public virtual Int32? MachineMonitorMask
        {
            get
            {
                return this.machineMonitorMask;
            }
            set
            {
                this.machineMonitorMask = value;
            }
        }

        public virtual MachineMonitor MachineMonitor
        {
            get
            {
                return this.machineMonitor;
            }
            set
            {
                this.machineMonitor = value;
            }
        }


        public int DigitalSamplerMask
        {
            get
            {
                return this.digitalSamplerMask;
            }
            set
            {
                this.digitalSamplerMask = value;
            }
        }

        public HashMap<int, DigitalSamplerMonitor> DigitalSamplers
        {
            get
            {
                return this.digitalSamplers;
            }
            set
            {
                this.digitalSamplers = value;
            }
        }

        public int CounterSamplerMask
        {
            get
            {
                return this.counterSamplerMask;
            }
            set
            {
                this.counterSamplerMask = value;
            }
        }

        public HashMap<int, CounterSamplerMonitor> CounterSamplers
        {
            get
            {
                return this.counterSamplers;
            }
            set
            {
                this.counterSamplers = value;
            }
        }

        public int AnalogSamplerMask
        {
            get
            {
                return this.analogSamplerMask;
            }
            set
            {
                this.analogSamplerMask = value;
            }
        }

        public HashMap<int, AnalogSamplerMonitor> AnalogSamplers
        {
            get
            {
                return this.analogSamplers;
            }
            set
            {
                this.analogSamplers = value;
            }
        }

        
        
        /// <summary>
        /// Returns a DeviceSmartMonitor built from the device instance and the inherited header.
        /// </summary>
        public override GalviNia.action.IDeviceResponse getDeviceResponse <B>(DeviceInstance<B> instance)
        {
            return new DeviceSmartMonitor<B>(instance, header);
        }

        /// <summary>
        /// The message itself is not passed to ClassUtility.blow; only the SmartMonitor is, after
        /// being created if missing. The masked objects and the sampler maps are not created here.
        /// </summary>
        public override void blow()
        {
            if(monitor == null)
            {
                monitor = new SmartMonitor();
            }
            ClassUtility.blow(monitor);
        }

        
    }
}
