/*
 * Watches the device's text output during a connection session and turns it into state flags and
 * DeviceConnectionProgress events. listen reads bridge lines in up to two attempts of 120000 ms
 * each. It tests every line against fixed patterns for modem open and close, configuration
 * results, readiness, soft reset and SIM or GSM errors. A soft reset starts the next attempt.
 * Fatal patterns, a closed channel, too many CME errors or cancellation stop listening. Flags
 * persist across attempts, so each pattern is reported at most once per call.
 */
using System;



using GalviNia.service;
using GalviNia.logger;
using GalviNia.io;
using GalviNia.message.bin;

using TorneLor.utility;
using TorneLor.matcher;
using System.Threading;

namespace FidoUniversal.core.device
{
	public class ServerConnectionCruncher
	{
		// Log
		private Logger logger;

		// Device Bridge
		private IDeviceBridge bridge;

		/// <summary>
		/// The token is only polled between reads, so cancellation takes effect after the current
		/// takeln returns.
		/// </summary>
		public ServerConnectionCruncher(
            Logger logger, IDeviceBridge bridge, CancellationToken cancellationToken)
		{
			this.logger = logger;

			this.bridge = bridge;
            this.cancellationToken = cancellationToken;
        }

        public event EventHandler<DeviceConnectionEventArgs> DeviceConnectionProgress;

        /// <summary>
        /// When false, the first CME error line stops listening; when true, up to MaxCmeErrors such
        /// lines are tolerated.
        /// </summary>
        public bool SkipErrors { get; set; }
        public int MaxCmeErrors { get; set; }

        private CancellationToken cancellationToken;

        private bool isCancelled()
        {
            return this.cancellationToken.IsCancellationRequested;
        }


        public bool listen()
        {
            // attempts-- > 0 in the loop condition allows at most MAX_ATTEMPTS passes.
            const int MAX_ATTEMPTS = 2;

            bool open = false;


            // Device Ready
            ArrayStringMatcher deviceReady = new ArrayStringMatcher(new string[] {
                    "*C*L*O*S*E**G*P*R*S*"
              });
            bool deviceConfiguratedSuccess = false;
            ArrayStringMatcher deviceConfiguratedSuccessSig = new ArrayStringMatcher(new string[] {
                    "*DEVICE-CONFIG*SUCCESS*CONFIG*"
              });
            bool deviceConfiguratedFailure = false;
            ArrayStringMatcher deviceConfiguratedFailureSig = new ArrayStringMatcher(new string[] {
                    "*DEVICE-CONFIG*FAILURE*CONFIG*"
              });
            bool samplerConfiguratedSuccess = false;
            ArrayStringMatcher samplerConfiguratedSuccessSig = new ArrayStringMatcher(new string[] {
                    "*SAMPLER-CONFIG*SUCCESS*CONFIG*"
              });
            bool samplerConfiguratedFailure = false;
            ArrayStringMatcher samplerConfiguratedFailureSig = new ArrayStringMatcher(new string[] {
                    "*SAMPLER-CONFIG*FAILURE*CONFIG*"
              });
            bool serverConnected = false;
            ArrayStringMatcher serverConnectedSuccessSig = new ArrayStringMatcher(new string[] {
                    "*M*O*D*E*M*-*C*O*M*M*S*U*C*C*E*S*S*O*P*E*N*G*P*R*S*"
              });
            bool serverConnectedFailure = false;
            ArrayStringMatcher serverConnectedFailureSig = new ArrayStringMatcher(new string[] {
                    "*M*O*D*E*M*-*C*O*M*M*F*A*I*L*U*R*E*O*P*E*N*G*P*R*S*"
              });
            bool serverDisconnected = false;
            ArrayStringMatcher serverDisconnectedSig = new ArrayStringMatcher(new string[] {
                    "*C*O*N*N*E*C*T*I*O*N*T*E*R*M*I*N*"
              });
            bool serverDisconnectedFailure = false;
            ArrayStringMatcher serverDisconnectedFailureSig = new ArrayStringMatcher(new string[] {
                    "*B*I*N*E*X*I*T*N*O*T*R*E*C*E*I*V*"
              });
            int cmeErrors = 0;
            bool softReset = false;
            StringMatcher softResetMatch = new StringMatcher("*SOFT*RESET*");
            StringMatcher gsmInitKoMatch = new StringMatcher("*ERROR*GSM*INIT*KO*");
            StringMatcher gsmSimNotInsertedMatch = new StringMatcher("*SIM*NOT*INSERTED*");
            StringMatcher cmeIgnoreErrors = new StringMatcher("*CME*ERROR*");


            logger.info("START EXCLUSIVE LISTENING OF DEVICE-CONNECTION..");
            bool stop = false;
            int attempts = MAX_ATTEMPTS;
            while (!isCancelled() && !stop && !open && attempts-- > 0)
            {
                // 5 * 24000 = 120000 ms of reading per attempt.
                long READ_TIMEOUT = 5 * 24000L;
                softReset = false;

                // If the channel is already closed, the attempt is used up without reading, so
                // both attempts pass immediately and listen returns false.
                if (this.bridge.Open)
                {
                    long startTime1 = Environment.TickCount;
                    long lastReadTime = Environment.TickCount;
                    while (!isCancelled() && !stop && !softReset && !open && (Environment.TickCount - startTime1 < READ_TIMEOUT))
                    {
                        string line = this.bridge.takeln(3123);
                        if (line == null || line.Trim().Length == 0)
                        {
                            // Prevent ReadTimeout Programming Error.
                            if (Environment.TickCount - lastReadTime < 500)
                            {
                                // Wait
                                MonitorUtility.sleeping(500);
                            }
                            lastReadTime = Environment.TickCount;
                            // With the channel open, empty reads keep going until the attempt's
                            // 120000 ms window closes.
                            if (this.bridge.Open) continue; // NOTE: Cycle Reading Null-Empty Lines Forever...
                            else
                            { // Internal Programming Error
                                logger.error("RECOGNIZED ALREADY CLOSED CHANNEL DUE PREVIOUS ERRORS?");
                                logger.error("TRYING RE-OPEN CHANNEL..");
                                logger.error("FORCEFULLY EXIT DUE UNABLE TO RE-OPEN CHANNEL!");
                                // A closed channel stops both loops; listen then returns false
                                // because open is still false at this point.
                                stop = true;
                                break;
                            }
                        }
                        logger.debug("DEVICE-TEXT \"{0}\"..", line);
                        // Every non-empty line is forwarded as a status-0 event before any pattern
                        // is checked.
                        this.onDeviceLog(line);


                        // CME Errors and Ignores
                        if (cmeIgnoreErrors.match(line, true))
                        {
                            // The count persists across attempts: with SkipErrors true and
                            // MaxCmeErrors 2, the third CME line stops listening.
                            cmeErrors++;
                            if (!SkipErrors || cmeErrors > MaxCmeErrors)
                            { // Implement Ignore Local CME Error(s)
                                logger.error("DETECTED SIM ERROR \"{0}\" !! EXITING !", line);
                                stop = true;
                                break;
                            }
                        }

                        // Each success and failure flag is latched: once set it is not tested
                        // again, so its event fires at most once per listen call.
                        if (!serverConnected)
                        {
                            serverConnected = serverConnectedSuccessSig.match(line, true);
                            if (serverConnected)
                            {
                                logger.info("DETECTED GPRS-OPEN-SUCCESS ON \"{0}\" TEXT.", line);

                                this.onDeviceServerConnected(true);
                            }
                        }
                        if (!serverConnectedFailure)
                        {
                            serverConnectedFailure = serverConnectedFailureSig.match(line, true);
                            if (serverConnectedFailure)
                            {
                                logger.info("DETECTED GPRS-OPEN-FAILURE ON \"{0}\" TEXT.", line);

                                this.onDeviceServerConnected(false);
                            }
                        }

                        // Device-configuration success is only looked for after a modem open
                        // result, success or failure, has been seen; the failure pattern is
                        // checked on every line.
                        if ((serverConnected || serverConnectedFailure) && !deviceConfiguratedSuccess)
                        {
                            deviceConfiguratedSuccess = deviceConfiguratedSuccessSig.match(line, true);
                            if (deviceConfiguratedSuccess)
                            {
                                logger.info("DETECTED DEVICE-CONFIGURATION-SUCCESS ON \"{0}\" TEXT.", line);

                                this.onDeviceConfigurationChange(true, false, true);
                            }
                        }
                        if (!deviceConfiguratedFailure)
                        {
                            deviceConfiguratedFailure = deviceConfiguratedFailureSig.match(line, true);
                            if (deviceConfiguratedFailure)
                            {
                                logger.info("DETECTED DEVICE-CONFIGURATION-FAILURE ON \"{0}\" TEXT.", line);

                                this.onDeviceConfigurationChange(true, false, false);
                            }
                        }

                        if (!samplerConfiguratedSuccess)
                        {
                            samplerConfiguratedSuccess = samplerConfiguratedSuccessSig.match(line, true);
                            if (samplerConfiguratedSuccess)
                            {
                                logger.info("DETECTED SAMPLER-CONFIGURATION-SUCCESS ON \"{0}\" TEXT.", line);

                                this.onDeviceConfigurationChange(false, true, true);
                            }
                        }
                        if (!samplerConfiguratedFailure)
                        {
                            samplerConfiguratedFailure = samplerConfiguratedFailureSig.match(line, true);
                            if (samplerConfiguratedFailure)
                            {
                                logger.info("DETECTED SAMPLER-CONFIGURATION-FAILURE ON \"{0}\" TEXT.", line);

                                this.onDeviceConfigurationChange(false, true, false);
                            }
                        }



                        // Server Disconnected
                        if (!serverDisconnected)
                        {
                            serverDisconnected = serverDisconnectedSig.match(line, true);
                            if (serverDisconnected)
                            {
                                logger.info("DETECTED GPRS-CLOSE-SUCCESS ON \"{0}\" TEXT.", line);
                                this.onDeviceServerDisconnected(true);
                            }
                        }


                        // A close-failure line also counts as a disconnect for the return value of
                        // listen.
                        if (!serverDisconnectedFailure)
                        {
                            serverDisconnectedFailure = serverDisconnectedFailureSig.match(line, true);
                            if (serverDisconnectedFailure)
                            {
                                logger.info("DETECTED GPRS-CLOSE-FAILURE \"{0}\" TEXT.", line);
                                this.onDeviceServerDisconnected(true);
                            }
                        }


                        // Checked after the disconnect patterns, so a close line must arrive
                        // before or together with the ready line for listen to return true.
                        if (!open)
                        {
                            open = deviceReady.match(line, true);
                            if (open)
                            {
                                logger.info("DETECTED DEVICE-READY ON \"{0}\" TEXT.", line);
                            }
                        }

                        // NOTE: Reset and Other Startup Conditions (The first produced by close of connection?)
                        if (!softReset)
                        {
                            // A soft reset ends this attempt only. softReset is cleared at the top
                            // of the outer loop, and the next attempt, if any, keeps reading.
                            softReset = softResetMatch.match(line, true);
                            if (softReset)
                            {
                                logger.error("MMMMMH.. SOFT-RESET TEXT \"{0}\" DETECTED!", line);
                                logger.error("THE FIRST SOFT-RESET CAN BE PRODUCED BY LEAK OF CONNECTION!");
                                break;
                            }
                        }
                        // GSM init failure and a missing SIM end every attempt with open false, so
                        // listen returns false.
                        if (gsmInitKoMatch.match(line, true))
                        {
                            logger.error("GSM-INIT-KO SOFT-RESET TEXT \"{0}\" DETECTED!", line);
                            open = false;
                            stop = true;
                            break; // forever listening cycle
                        }
                        if (gsmSimNotInsertedMatch.match(line, true))
                        {
                            logger.error("SIM-NOT-INSERTED TEXT \"{0}\" DETECTED!", line);
                            open = false;
                            stop = true;
                            break; // forever listening cycle
                        }
                        // NOTE: device readed text processed...
                    }
                }
                // Ready text ends listening at once, without using the remaining attempts.
                if (open)
                {
                    logger.info("DEVICE READY FOR MESSAGING.");
                    stop = true;
                    break;
                }
            }

            // True only when the ready line, a successful modem open and a close success or
            // failure were all seen. For example, ready plus open success with no close line gives
            // false.
            return (open &&
                    serverConnected && (serverDisconnected | serverDisconnectedFailure));
        }

        /// <summary>
        /// Status code 9 marks the modem open result.
        /// </summary>
        private void onDeviceServerConnected(bool success)
        {
            var eArgs = new DeviceConnectionEventArgs();
            eArgs.ConnectionStatus = 9;
            eArgs.Success = success;

            this.DeviceConnectionProgress?.Invoke(this, eArgs);
        }
        /// <summary>
        /// Status code 10 marks the modem close result.
        /// </summary>
        private void onDeviceServerDisconnected(bool success)
        {
            var eArgs = new DeviceConnectionEventArgs();
            eArgs.ConnectionStatus = 10;
            eArgs.Success = success;

            this.DeviceConnectionProgress?.Invoke(this, eArgs);
        }
        /// <summary>
        /// Has an empty body, so configuration results are only logged and raise no event.
        /// </summary>
        public void onDeviceConfigurationChange(bool device, bool sampler, bool success)
        {
        }
        /// <summary>
        /// InfoText carries the raw line, and Success is always true for these events.
        /// </summary>
        public void onDeviceLog(String text)
        {
            var eArgs = new DeviceConnectionEventArgs();
            eArgs.ConnectionStatus = 0;
            eArgs.Success = true;
            eArgs.InfoText = text;

            this.DeviceConnectionProgress?.Invoke(this, eArgs);
        }
    }
}
