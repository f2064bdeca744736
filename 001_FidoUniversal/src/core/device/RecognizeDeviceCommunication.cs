/*
 * Identifies the device on a channel. Execute sends a birth request through the bridge, checks the
 * reply and builds the DeviceCommunication subclass matching the reported device class. It then
 * initialises that object with the channel and bridge, and optionally asks it for monitoring.
 * CurrentDevice is null until an Execute call accepts a reply. Any exception makes Execute return
 * false.
 */
using System;

using GalviNia.io;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.id;

using GalviNia.service;

using GalviNia.logger;

using TorneLor.utility;
using TorneLor.matcher;
using FidoUniversal.core;

namespace FidoUniversal.core.device {
    public class RecognizeDeviceCommunication {
        private CoreContext context;

        private ChannelIO io;
		private IDeviceBridge bridge;

		private bool requestMonitor;

		public RecognizeDeviceCommunication(CoreContext context, ChannelIO io, IDeviceBridge bridge, bool requestMonitor) {
            this.context = context;

            this.io = io;
			this.bridge = bridge;

			this.requestMonitor = requestMonitor;
		}
	
		private DeviceCommunication currentDevice=null;

		public DeviceCommunication CurrentDevice {
            get { return currentDevice; }
        }

		public bool Execute() {
			bool device = false;
			try {
                ServiceContext.BinNative = false;
                BinBirth whoami = new BinBirth();
				// SyncDeviceTime is set just above, so SenderTime is always filled with the local
				// time.
				whoami.SyncDeviceTime = true;
				if (whoami.SyncDeviceTime==true)
					whoami.SenderTime =DateTime.Now;
                BinHeader request = bridge.getBinHeader(whoami, IModifier.MODIFIER_GET, 1);
                BinHeader response = bridge.putBinRequest<BinBirth>(request, typeof(BinBirth));
				if (response!=null) {
					BinBirth whois = response.getContent<BinBirth>();
				
					bool rejectWhois = false;
					// DeviceID, MacAddress and FirmwareVersion must all be present and positive.
					// For example, a FirmwareVersion of 0 rejects the reply, Execute returns false
					// and CurrentDevice keeps its previous value.
					if (whois==null || whois.DeviceID==null || whois.DeviceID<=0) rejectWhois = true;
					if (whois==null || whois.MacAddress==null || whois.MacAddress<=0) rejectWhois = true;
					if (whois==null || whois.FirmwareVersion==null || whois.FirmwareVersion<=0) rejectWhois = true;
					
					if (!rejectWhois) {
						device = true;

						// create device communication object
						this.currentDevice = getDeviceCommunication(whois);

						this.currentDevice.InitCommunication(io, bridge);
						if (requestMonitor) {
							this.currentDevice.putDeviceMonitor();
						}
					}
				}
			}
            catch (Exception) {
				device = false;
			}

			return device;
		}

		private DeviceCommunication getDeviceCommunication(BinBirth whois) {
            DeviceCommunication device = null;
            // A null real class falls back to 1, which hits the default case. Classes 4 and 10 get
            // the operator variant, 9 the cathodic one, 3, 8 and 13 the pressure one, and
            // everything else the base class.
            int brClass = IDeviceClass.getRealDeviceClass(whois.DeviceClass, whois.DeviceID) ?? 1;
			switch(brClass) {
                case 4:
                case 10:
                    {
                        device = new OperatorDeviceCommunication(context);
                    }
                    break;
                case 9:
                    {
                        device = new CathodicG3DDeviceCommunication(context);
                    }
                    break;
                case 3:
                case 8:
                case 13:
                    {
                        device = new PressureDeviceCommunication(context);
                    }
                    break;
                default:
                    {
                        device = new DeviceCommunication(context);
                    }
                    break;
			}
			// The accepted birth reply is stored on whichever object was chosen.
			device.birth = whois;

			return device;
		}
	}
}
