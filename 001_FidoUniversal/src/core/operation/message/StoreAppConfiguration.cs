/*
 * Applies settings from the configuration screen. Language and log verbosity are applied for every
 * user. For a super user, the changed app configuration rows are also saved one by one and, if
 * every save succeeds, loaded into the running configuration.
 */
using System;
using System.Collections.Generic;
using FidoUniversal.utility;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using TorneLor.utility;

namespace FidoUniversal.core.operation.message
{
    public class StoreAppConfiguration : MessageOperation<JSConfiguration>
    {
        public StoreAppConfiguration(CoreContext context, FidoUniversal.jsLayer.Message message)
            : base(context, message)
        {
        }

        protected override bool doExecute(JSConfiguration configuration)
		{
			bool success = true;

			//Manage language
			manageLanguage(configuration);

			//Manage log verbosity
			manageLogVerbosity(configuration);

			// Users who are not super users get only the language and log changes, and the
			// operation always succeeds for them.
			if (context.isSuperUser())
			{
				bool hasChanged = false;

				
				DateTime now = DateTime.Now;

				List<AppConfiguration> listAppConfiguration = configuration.listAppConfigurations;

				int total = listAppConfiguration.Count;
				int count = 0;

				// Rows are saved in order. A failed update stops the loop, leaves the earlier rows
				// saved and skips Populate.
				foreach (AppConfiguration ac in listAppConfiguration)
				{
					if (ac.Changed)
					{
						hasChanged = true;
						ac.LastModifiedDatetime = now;
						success = context.mainDatabaseManager.updateItem(ac);
						if (!success)
						{
							break;
						}
						else
						{
							// Changed is cleared only after a successful update, so a row that
							// failed stays marked as changed.
							ac.Changed = false;
						}
					}

					// Progress counts every row, changed or not.
					setProgress(++count, total);
				}

				this.listener.onProgress(0, 0, "Store Configuration", 0);

				if (success && hasChanged)
				{
					context.configuration.Populate(listAppConfiguration);
				}
			}

			return success;
		}

		private void manageLogVerbosity(JSConfiguration configuration)
		{
			// An active log with a level below 1 is switched off rather than given a default
			// level.
			if (configuration.logActive && configuration.logLevel < 1)
			{
				Logger.error("LOG LEVEL NOT DEFINED");
				configuration.logActive = false;
			}

			Logger.info("CONFIGURING LOG LEVEL ACTIVE {0}, LEVEL {1}", 
							configuration.logActive, configuration.logLevel);

			int logLevel = 0;
			if (configuration.logActive)
			{

				// The cases fall through: level 1 sets flags 2, 4, 8 and 16, level 3 sets only 8
				// and 16, and level 4 sets only 16. Any level above 4 leaves the mask at 0 while
				// logging stays active.
				switch (configuration.logLevel)
				{
					case 1: //DEBUG
						logLevel = BitMaskUtility.setBitSet(2, logLevel, true);
						goto case 2;
					case 2: //INFO
						logLevel = BitMaskUtility.setBitSet(4, logLevel, true);
						goto case 3;
					case 3: //WARN
						logLevel = BitMaskUtility.setBitSet(8, logLevel, true);
						goto case 4;
					case 4: //ERROR
						logLevel = BitMaskUtility.setBitSet(16, logLevel, true);
						break;
				}
			}

			context.configureLogLevel(configuration.logActive, logLevel);
		}

		private void manageLanguage(JSConfiguration configuration)
		{
			// A null or empty language keeps the current one.
			if(configuration.language == null || configuration.language.Length == 0)
			{
				return;
			}

			context.CurrentLanguage = configuration.language;
		}

		private void setProgress(int progress, int total)
        {
			// Integer percent: for example, 3 of 4 rows gives 300 / 4 = 75. It is called only
			// inside the loop, so an empty list never divides by zero.
			this.listener.onProgress(1, 1, "Store Configuration", (progress * 100 / total));
        }
    }
}
