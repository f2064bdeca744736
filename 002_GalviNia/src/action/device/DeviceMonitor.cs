/*
 * Answers a device monitor request and, when the request asks for a countdown above one, streams
 * generated monitor messages at the requested frequency. Each message is built fresh from a status
 * report, a device state and a map of sampler states for four sampler codes. Their numbers come
 * from a static counter, so successive messages carry different values.
 */
using System;
using TorneLor.utility;
using GalviNia.device;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.status;
using GalviNia.utility;
using System.Collections.Generic;
using GalviNia.device.context;

namespace GalviNia.action.device
{
    public class DeviceMonitor<B> : DeviceResponse<B, BinDeviceMonitor, BinHeader> where B : IDeviceBridge
    {
        /// <summary>
        /// Shared by all instances with the same B, never reset, and advanced by every use below,
        /// so the values keep growing across messages and requests.
        /// </summary>
        private static int MONITOR_COUNTER = 0;

        public DeviceMonitor(DeviceInstance<B> instance, BinHeader header)
            : base(instance, header)
        {
        }

        /// <summary>
        /// Example: with the counter at 0, BatteryMin becomes 1000, ByteRxGprs 30, ByteTxGprs 33
        /// and UnsentReports 4. The first sampler then gets Unit 5 and, since 6 % 7 is not 0, Value
        /// 7 * -1234 = -8638.
        /// </summary>
        private BinDeviceMonitor BinDeviceMonitor
        {
            get
            {
                StatusReport report = new StatusReport();
                ClassUtility.blow(report);

                report.BatteryMin = ++DeviceMonitor<B>.MONITOR_COUNTER * 1000;
                report.ByteRxGprs = ++DeviceMonitor<B>.MONITOR_COUNTER * 15;
                report.ByteTxGprs = ++DeviceMonitor<B>.MONITOR_COUNTER * 11;

                DeviceState state = new DeviceState();
                ClassUtility.blow(state);

                state.HeadCommonMeasure = DateTime.Now;
                state.HeadIntensiveMeasure = DateTime.Now;
                state.NextCycleStart = DateTime.Now;
                state.NextCycleStop = DateTime.Now;
                state.UnsentReports = ++DeviceMonitor<B>.MONITOR_COUNTER;

                SortedMap<int?, SamplerState> samplers = new SortedMap<int?, SamplerState>();
                IList<int?> codes = new List<int?>()
                {
                    ISampler.SAMPLER_1
                    , ISampler.SAMPLER_2
                    , ISampler.SAMPLER_3
                    , ISampler.SAMPLER_5
                };

                ClassUtility.blowMap<int?, SamplerState>(samplers, codes, typeof(SamplerState));
                state.ListSamplers = samplers;
                foreach(int? code in samplers.Keys)
                {
                    SamplerState driver = samplers[code];
                    driver.NextCommonStart = DateTime.Now;
                    driver.NextCommonStop = DateTime.Now;
                    driver.NextIntensiveStart = DateTime.Now;
                    driver.NextIntensiveStop = DateTime.Now;

                    // Each sampler advances the counter three times, for Unit, for the test and
                    // for Value; Value is positive only when the tested counter value is a
                    // multiple of 7.
                    driver.Unit = ++DeviceMonitor<B>.MONITOR_COUNTER % 10;
                    if (++DeviceMonitor<B>.MONITOR_COUNTER % 7 == 0)
                    {
                        driver.Value = ++DeviceMonitor<B>.MONITOR_COUNTER * 1234;
                    }
                    else
                    {
                        driver.Value = ++DeviceMonitor<B>.MONITOR_COUNTER * -1234;
                    }

                }

                return new BinDeviceMonitor() { SenderTime = DateTime.Now, Frequency = 2, State = state, Status = report};
            }
        }

        public override void takeResponse(B bridge, Logger logger)
        {
            logger.debug("TAKE RESPONSE OF BINDEVICEMONITOR..");

            BinHeader hdr = this.getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            BinDeviceMonitor bin = hdr.getContent<BinDeviceMonitor>();

            // The request is acknowledged first; if that fails, no monitor is streamed and the
            // bridge is closed.
            if (!bridge.replyBinRequest(8, hdr))
            {
                logger.error("UNABLE TO SEND MEASURE TRACK DATA DUE UNABLE TO REPLY COMMAND MEASURE TRACK DATA DUE NETWORK PROBLEMS?");
                bridge.close();
                return;
            }

            logger.debug("REQUESTING DEVICE MONITOR {0}", bin);
            // A missing countdown, or one of 0 or 1, gets only the acknowledgement.
            if (bin.Countdown == null || bin.Countdown <= 1)
                return;

            BinDeviceMonitor respBin = null;
            BinHeader respHdr = null;
            // Frequency is the number of seconds between messages, 3 when absent. Example:
            // Countdown 3 with no Frequency sends messages numbered 3, 2 and 1, each followed by a
            // 3000 ms pause.
            int time = bin.Frequency ?? 3;
            for (int countdown = bin.Countdown.Value; countdown > 0; countdown--)
            {
                respBin = this.BinDeviceMonitor;
                respBin.Countdown = countdown;

                logger.debug("SENDING MONITOR WITH COUNTDOWN #{0}..", countdown);
                respHdr = bridge.getGetBinHeader(respBin, 2);
                // A failed send stops the stream without closing the bridge.
                if (!bridge.putBinMessage(respHdr))
                {
                    logger.error("ERRORS SENDING DEVICE MONITOR.. STOP STREAMING!");
                    return;
                }

                MonitorUtility.sleeping(time * 1000);
            }
        }

        public override void takeMessageResponse(B bridge, Logger logger, DeviceContext context)
        {
            throw new NotSupportedException("Not supported yet.");
        }
    }
}
