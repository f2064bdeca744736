/*
 * Answers a device smart-monitor request by filling the monitor section of the received message
 * and sending the same header back through the bridge. The plain reply uses fixed battery, signal
 * and sampler figures. The context reply copies these values from the device context's monitor and
 * scales each sampler's average into an integer.
 */
using GalviNia.device;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.io;
using System;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.utility;
using GalviNia.message.status;
using TorneLor.utility;
using GalviNia.device.context;

namespace GalviNia.action.device
{
    public class DeviceSmartMonitor<B> : GalviNia.action.device.DeviceResponse<B, GalviNia.message.bin.BinDeviceSmartMonitor,GalviNia.message.bin.BinHeader> where B : GalviNia.io.IDeviceBridge
    {
        public DeviceSmartMonitor(DeviceInstance<B> instance, BinHeader header) : base(instance, header)
        {
        }
        public override void takeResponse(B bridge, GalviNia.logger.Logger logger)
        {
            logger.debug("TAKE RESPONSE OF BINDEVICESMARTMONITOR..");
            BinHeader header = getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            BinDeviceSmartMonitor binSmartMonitor = (BinDeviceSmartMonitor)getMessage<BinMessage, BinHeader>(typeof(BinDeviceSmartMonitor));
            // These constant battery and signal values and the four sampler readings are used
            // whenever no device context is supplied.
            SmartMonitor monitor = new SmartMonitor() { Battery =1450, Dbm=120, Rs=10, GprsSQ=1, GsmSQ=19};
            SortedMap<int?, SamplerMeasureValue> list = new SortedMap<int?, SamplerMeasureValue>();
            list[ISampler.SAMPLER_1] = new SamplerMeasureValue(3, -2123);
            list[ISampler.SAMPLER_2] = new SamplerMeasureValue(9, 1234);
            list[ISampler.SAMPLER_3] = new SamplerMeasureValue(6, 778);
            list[ISampler.SAMPLER_7] = new SamplerMeasureValue(10, 15600);
            monitor.ListMeasureValues = list;
            // Monitor is set on the message read from the header, so the header sent next carries
            // it.
            binSmartMonitor.Monitor = monitor;


            
            // A failed reply is only logged; the handler does not retry and does not close the
            // bridge.
            if (!bridge.replyBinRequest(8, header))
            {
                logger.error(String.Format("ERRORS DURING SENDING MESSAGE \"{0}\"..", header), header);
            }
        }

        public override void takeMessageResponse(B bridge, GalviNia.logger.Logger logger, DeviceContext context)
        {
            logger.debug("TAKE RESPONSE OF BINDEVICESMARTMONITOR..");
            BinHeader header = getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            BinDeviceSmartMonitor binSmartMonitor = (BinDeviceSmartMonitor)getMessage<BinMessage, BinHeader>(typeof(BinDeviceSmartMonitor));

            // context must be non-null here, because its Monitor supplies every scalar field of
            // the reply.
            MonitorContext monitorIn = context.Monitor;
            SmartMonitor monitor = new SmartMonitor() { Battery = monitorIn.Battery, Dbm = monitorIn.Dbm, Rs = monitorIn.Rs, GprsSQ = monitorIn.GprsSQ, GsmSQ = monitorIn.GsmSQ };

            HashMap<int?, SamplerContext> list_samplers = monitorIn.ListSamplers;

            // When the context has no samplers, ListMeasureValues is left unassigned instead of
            // being set to an empty map.
            if(list_samplers!=null && list_samplers.Count>0)
            {
                SortedMap<int?, SamplerMeasureValue> list = new SortedMap<int?, SamplerMeasureValue>();
                foreach (int? sampler in list_samplers.Keys)
                {
                    SamplerContext samplerContext = list_samplers[sampler];
                    // Each sampler keeps its key, measure unit and point; Value stays unset when
                    // the context has no average.
                    SamplerMeasureValue value = new SamplerMeasureValue() { Sampler = sampler, Unit =samplerContext.MeasureUnit, Point = samplerContext.Point  };
                    float? mu = samplerContext.MeasureAvgValue;
                    if (mu.HasValue)
                    {
                        // The average is scaled to thousandths and truncated toward zero: 12.3456
                        // becomes 12345, and -0.0017 becomes -1.
                        value.Value = (int)(mu.Value * 1000);
                    }
                    list[sampler] = value;
                }
                monitor.ListMeasureValues = list;
            }
            binSmartMonitor.Monitor = monitor;
            
            if (!bridge.replyBinRequest(8, header))
            {
                logger.error(String.Format("ERRORS DURING SENDING MESSAGE \"{0}\"..", header), header);
            }
        }
    }
}
