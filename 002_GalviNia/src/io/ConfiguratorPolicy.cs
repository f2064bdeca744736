/*
 * Loads numbered Case and Configuration sections from a properties file and turns the first
 * section that matches a device into binary device or sampler configuration messages. execute
 * rereads both lists from the file and swaps each one in under its own lock. The lookup methods
 * copy a list under that same lock and search the copy, so a reload does not disturb a search
 * already in progress. Device configuration is built from the matching case first and then handed
 * to the matching configuration, whose result is returned. Each case reads its keys from patterns
 * such as Case%s.Sampler%s.Resample, with sampler keys read using the sampler number as an extra
 * argument.
 */
using System;
using System.Collections.Generic;
using GalviNia.account;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.utility;
using TorneLor.utility;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.io
{
	/// <summary>
	/// The Class ConfiguratorPolicy.
	/// </summary>
	public class ConfiguratorPolicy:FilePropertiesExt
	{
		/// <summary>
		/// Default ADC limit for inputs marked ac or dc: 2 to the 23rd, 8388608. The unflagged
		/// branch of putSamplerDcAc replaces it with a limit from getShuntLimit.
		/// </summary>
		private static readonly int MAX_LIMIT = (int) Math.Pow(2, 23);

		/// <summary>
		/// The list cases.
		/// </summary>
		private readonly IList<ConfiguratorCase> listCases;
		/// <summary>
		/// Configurations in file order; execute replaces this list as a whole, and lookups only
		/// read it through a copy taken under its lock.
		/// </summary>
		private readonly IList<ConfiguratorConfiguration> listConfigurations;

		/// <summary>
		/// Instantiates a new configurator policy.
		/// </summary>
		/// <param name="input">the input.</param>
		/// <exception cref="Exception">if can not open input file.</exception>
		public ConfiguratorPolicy(FileIO input):base(input, true)
		{
			// Both lists start empty, so every lookup returns null until execute has run.
			listCases = new List<ConfiguratorCase>();
			listConfigurations = new List<ConfiguratorConfiguration>();
		}

		/// <summary>
		/// Returns the shared case key pattern with its %s placeholder still unfilled.
		/// </summary>
		protected internal string KeyDeviceID
		{
			get { return ConfiguratorCase.KeyDeviceId; }
		}

		public override bool execute()
		{
			// Base processing runs before the case scan, and its result is returned unchanged
			// however many cases are found.
			bool r = base.execute();

			IList<ConfiguratorCase> mListCases = new List<ConfiguratorCase>();

			// Cases are numbered from 1 and the scan stops at the first missing number, so with
			// Case1, Case2 and Case4 present only the first two are loaded.
			int n = 1;
			bool stop = false;
			while (!stop)
			{
				ConfiguratorCase c = new ConfiguratorCase(this, n, this);
				if (!c.exist())
				{
					stop = true;
				}
				else
				{
					mListCases.Add(c);
					n++;
				}
			}

			// The new list is built outside the lock and swapped in under it, so a concurrent
			// lookup copies either the complete old list or the complete new one.
			lock (listCases)
			{
				listCases.Clear();
				((List<ConfiguratorCase>)listCases).AddRange(mListCases);
			}

			IList<ConfiguratorConfiguration> mListConfigurations = new List<ConfiguratorConfiguration>();

			// Configurations follow the same consecutive numbering rule as cases.
			n = 1;
			stop = false;
			while (!stop)
			{
				var c = new ConfiguratorConfiguration(n, this);
				if (!c.exist())
				{
					stop = true;
				}
				else
				{
					mListConfigurations.Add(c);
					n++;
				}
			}

			lock (listConfigurations)
			{
				listConfigurations.Clear();
				((List<ConfiguratorConfiguration>)listConfigurations).AddRange(mListConfigurations);
			}

			return r;
		}

		/// <summary>
		/// Gets the sampler configuration.
		/// </summary>
		/// <param name="device">the device.</param>
		/// <param name="logger">the logger.</param>
		/// <param name="thisConfiguration">the this configuration.</param>
		/// <returns>the sampler configuration.</returns>
		public virtual BinSamplerConfiguration getSamplerConfiguration(DeviceAccount device, Logger logger, BinSamplerConfiguration thisConfiguration)
		{
			// Returns null when no case matches, or when the matching case yields no sampler
			// changes.
			ConfiguratorCase c = getConfiguratorCase(device);
			BinSamplerConfiguration r = null;
			if (c != null)
			{
				r = c.getSamplerConfiguration(logger, thisConfiguration);
			}

			return r;
		}

		/// <summary>
		/// Gets the device configuration.
		/// </summary>
		/// <param name="device">the device.</param>
		/// <param name="logger">the logger.</param>
		/// <param name="thisConfiguration">the this configuration.</param>
		/// <returns>the device configuration.</returns>
		public virtual BinDeviceConfiguration getDeviceConfiguration(DeviceAccount device, Logger logger, 
			BinDeviceConfiguration thisConfiguration)
		{
			ConfiguratorCase c = getConfiguratorCase(device);


			BinDeviceConfiguration r = null;
			if (c != null)
			{
				r = c.getDeviceConfiguration(logger, thisConfiguration);
			}

			// The case result, possibly null, is passed to the matching configuration, and
			// whatever that returns replaces it; with no matching configuration the case result
			// stands.
			var cfg = getConfiguratorConfiguration(device);
			if (cfg != null)
			{
				r = cfg.getDeviceConfiguration(logger, thisConfiguration, r);				
			}


			return r;
		}

		/// <summary>
		/// Gets the configurator case.
		/// </summary>
		/// <param name="device">the device.</param>
		/// <returns>the configurator case.</returns>
		private ConfiguratorCase getConfiguratorCase(DeviceAccount device)
		{
			// Copying under the lock keeps the match loop outside it, so slow match calls do not
			// block execute.
			List<ConfiguratorCase> mListCases = new List<ConfiguratorCase>();
			lock (listCases)
			{
				mListCases.AddRange(listCases);
			}

			ConfiguratorCase r = null;
			// The first match wins, so the lowest-numbered matching case takes precedence.
			foreach (ConfiguratorCase c in mListCases)
			{
				if (c.match(device))
				{
					r = c;
					break;
				}
			}

			return r;
		}

		/// <summary>
		/// Uses the same copy-then-search lookup as getConfiguratorCase, over the configuration
		/// list, so the first matching configuration wins.
		/// </summary>
		private ConfiguratorConfiguration getConfiguratorConfiguration(DeviceAccount device)
		{
			List<ConfiguratorConfiguration> mListConfigurations = new List<ConfiguratorConfiguration>();
			lock (listConfigurations)
			{
				mListConfigurations.AddRange(listConfigurations);
			}

			ConfiguratorConfiguration r = null;
			foreach (ConfiguratorConfiguration c in mListConfigurations)
			{
				if (c.match(device))
				{
					r = c;
					break;
				}
			}

			return r;
		}

		/// <summary>
		/// The Class ConfiguratorCase.
		/// </summary>
		private class ConfiguratorCase : CaseTemplate
		{
			public const string KEY_DEVICE_ACTIVATION = "Case%s.Device.Activation";

			internal const string KEY_DEVICE_SAMPLING = "Case%s.Device.Sampling";

			internal const string KEY_DEVICE_CYCLE_ONOFF = "Case%s.Device.CycleOnOff";

			internal const string KEY_DEVICE_CYCLE_TIME = "Case%s.Device.CycleTime";

			internal const string KEY_SAMPLER_RESAMPLE = "Case%s.Sampler%s.Resample";
			internal const string KEY_SAMPLER_INTENSIVE = "Case%s.Sampler%s.Intensive";
			public static string KeyDeviceId { get; } = "Case%s.ListDeviceID";

			private readonly ConfiguratorPolicy outerInstance;
			/// <summary>
			/// Instantiates a new configurator case.
			/// </summary>
			/// <param name="key">the key.</param>
			/// <param name="properties">the properties.</param>
			internal ConfiguratorCase(ConfiguratorPolicy outerInstance, int? key,FilePropertiesExt properties):base(key, properties)
			{
				this.outerInstance = outerInstance;
			}

			public override string KeyDeviceID { get; }

			/// <summary>
			/// Collects every setting found in this case's keys into one DeviceConfiguration and
			/// wraps it only if at least one was set. Otherwise, or after any exception, it returns
			/// null, so a partly parsed case is never returned.
			/// </summary>
			public virtual BinDeviceConfiguration getDeviceConfiguration(Logger logger, BinDeviceConfiguration thisConfiguration)
			{
				DeviceConfiguration d = new DeviceConfiguration();

				bool change = false;
				string value = null;
				try
				{
					/*Activation variables:*/
					/*Modo Operativo (connected/always)*/
					value = this.getStringKey(KEY_DEVICE_ACTIVATION);
					int? seconds;
					int x;

					if (value != null && value.Length > 0)
					{
						// Lowercasing makes the keyword checks case-insensitive; always-on and
						// alwayson both count as always because they contain that word.
						value = value.ToLower();
						bool battery = value.Contains("battery");
						bool always = value.Contains("connected");
						if (!always)
						{
							always = value.Contains("always");
						}

						bool registered = value.Contains("registred");
						if (!registered)
						{
							registered = value.Contains("registered");
						}

						// The longer forms are stripped before always, so no -on fragment is left
						// behind, and only the frequency text remains for getSeconds.
						value = value.Replace("battery", "");
						value = value.Replace("always-on", "");
						value = value.Replace("alwayson", "");
						value = value.Replace("always", "");
						value = value.Replace("connected", "");
						value = value.Replace("registred", "");
						value = value.Replace("registered", "");
						value = value.Replace(" ", "");

						// Later checks overwrite earlier ones, so registered (2) beats always (3),
						// which beats battery (1); "battery registered" gives mode 2.
						int? mode = null;
						if (battery)
						{
							mode = 1;
							logger.info("SETTING OPERATIVE-MODE AS BATTERY");
						}

						if (always)
						{
							mode = 3;
							logger.info("SETTING OPERATIVE-MODE AS ALWAYS-CONNECTED");
						}

						if (registered)
						{
							mode = 2;
							logger.info("SETTING OPERATIVE-MODE AS ALWAYS-REGISTRED");
						}

						if (mode != null)
						{
							d.OperativeMode = mode;
							change = true;
						}

						//Frecuencia Activacion a plataforma
						seconds = getSeconds(value, 0, 0);
						x = seconds.Value;
						if (x > 0)
						{
							logger.info($"SETTING ACTIVATION FREQUENCY AS {x} SECONDS", x);

							d.ActivationFrequency = x;
							d.ActivationShortRetryCount = 2;
							d.ActivationShortRetryDelay = 5;
							d.ActivationLongRetryCount = 1;
							d.ActivationLongRetryDelay = 3600;
							d.ActivationTimeout = 3600;
							change = true;
						}
					}

					/*Samplers:*/
					value = this.getStringKey(KEY_DEVICE_SAMPLING);
					if (value != null && value.Length > 0)
					{
						int? cm = null;
						int? im = null;
						// A missing current configuration leaves both current modes null before
						// the increments are applied.
						if (thisConfiguration == null || thisConfiguration.Configuration == null)
						{
							logger.error("NO CURRENT DEVICE CONFIGURATION FOUND, ASSUMING NULL PARAMETERS..");
						}
						else
						{
							cm = thisConfiguration.Configuration.CommonSamplingMode;
							im = thisConfiguration.Configuration.IntensiveSamplingMode;
						}

						if (cm == null)
						{
							logger.error("CURRENT COMMON-SAMPLING MODE UNDEFINED, ASSUMING 0 AS VALUE.");
						}

						if (im == null)
						{
							logger.error("CURRENT INTENSIVE-SAMPLING MODE UNDEFINED, ASSUMING 0 AS VALUE.");
						}


						// The same text is read twice, with index 0 for the common mode and -1 for
						// the intensive mode; each mode changes only when getIncrementValue
						// returns a value for it.
						IncrementValue i = this.getIncrementValue(value, 0, logger);
						if (i != null)
						{
							cm = i.execute(cm);
							var max = 255;
							// Results wrap around the range 1..255: 256 becomes 1 and 0 becomes
							// 255. A null result fails both comparisons and is stored as is.
							if (cm > max)
							{
								cm = 1;
							}
							else if (cm < 1)
							{
								cm = 255;
							}

							logger.info($"SETTING COMMON-SAMPLING-MODE AS {cm} SAMPLERS USING {i} AS VALUE", cm, i);
							d.CommonSamplingMode = cm;
							change = true;
						}

						i = this.getIncrementValue(value, -1, logger);
						if (i != null)
						{
							im = i.execute(im);

							// Intensive mode wraps within 1..25 in the same way: 26 becomes 1 and
							// 0 becomes 25.
							var max = 25;
							if (im > max)
							{
								im = 1;
							}
							else if (im < 1)
							{
								im = 25;
							}

							logger.info($"SETTING INTENSIVE-SAMPLING-MODE AS {im} SAMPLERS USING {i} AS VALUE", im, i);
							d.IntensiveSamplingMode = im;
							change = true;
						}
					}

					/*CycleOn-CycleOff:*/
					value = this.getStringKey(KEY_DEVICE_CYCLE_ONOFF);
					if (value != null && value.Length > 0)
					{
						// Parts 0 and 1 of the text give the on and off times; both must be zero
						// or more, otherwise neither is set.
						var onSeconds = this.getSeconds(value, 0, -1);
						int on = onSeconds.Value;
						var offSeconds = this.getSeconds(value, 1, -1);
						int off = offSeconds.Value;
						if (on >= 0 && off >= 0)
						{
							logger.info($"SETTING CYCLE-ON {on} SECONDS AND CYCLE-OFF {off} SECONDS", on, off);
							d.CycleOn = on;
							d.CycleOff = off;
							change = true;
						}
					}

					/*CycleTime-CycleLength:*/
					value = this.getStringKey(KEY_DEVICE_CYCLE_TIME);
					if (value != null && value.Length > 0)
					{
						// The date and a length in seconds come from the same text; the cycle is
						// set only when a date parses and the length is zero or more.
						DateTime? time = this.getDateTime(value);
						var lenSeconds = this.getSeconds(value, -1, 0);
						var len = lenSeconds.Value;
						if (time != null && len >= 0)
						{
							logger.info($"SETTING CYCLE ON {time} OF {len} SECONDS", time, len);
							// DateUtility.toTime and toDate derive the cycle time and the
							// recurrence start from the one parsed value; the recurrence uses
							// interval 1 and recurrence 0.
							DateTime t = DateUtility.toTime((DateTime) time);
							time = DateUtility.toDate((DateTime) time);

							var repeat = new RecurrentDate();
							repeat.Date = time;
							repeat.Interval = 1;
							repeat.Recurrence = 0;

							d.CycleTime = t;
							d.CycleRepeat = repeat;
							d.CycleLength = len;
							change = true;
						}
					}
				}
				catch(Exception ex)
				{
					// Any exception discards every setting gathered so far by clearing change, so
					// the method returns null.
					logger.exception(ex);
					logger.error($"ERRORS GETTING DEVICE CONFIGURATION ON CASE {Key}", Key);
					change = false;
				}

				BinDeviceConfiguration r = null;
				if (change)
				{
					r = new BinDeviceConfiguration();
					r.Configuration = d;
				}

				return r;
			}

			/// <summary>
			/// Each call returns a new object with zero flags, report mask -1 and both range
			/// lengths 1, passed through ClassUtility.blow; the DC and AC samplers therefore never
			/// share an instance.
			/// </summary>
			public virtual SamplerConfiguration newSamplerConfiguration()
			{
				var tmp = new SamplerConfiguration
                {
                    AuthorityDownRange = 0,
                    AuthorityUpRange = 0,
                    ReportMask = -1,
                    Flags = 0,
                    ResampleFlags = 0,
                    IntensiveFlags = 0,
                    Offset = 0,
                    DownRangeLength = 1,
                    UpRangeLength = 1
                };


                ClassUtility.blow(tmp);
				return tmp;
			}

			public virtual void updateSamplerResample(bool active, SamplerConfiguration sampler, DateTime date, int duration)
			{
				// Nothing is set for an inactive channel or for a duration of zero or less, so the
				// defaults from newSamplerConfiguration remain.
				if (!active || duration <= 0)
				{
					return;
				}

				// The date is handled the same way as for the device cycle; resample also sets its
				// flags, mask, record length, type and source to 1.
				DateTime time = DateUtility.toTime(date);
				date = DateUtility.toDate(date);

				RecurrentDate rec = new RecurrentDate();
				rec.Date = date;
				rec.Interval = 1;
				rec.Recurrence = 0;
				sampler.ResampleFlags = 1;
				sampler.ResampleRepeat = rec;
				sampler.ResampleTime = time;
				sampler.ResampleLength = duration;
				sampler.ResampleMask = 1;
				sampler.ResampleRecLength = 1;
				sampler.ResampleType = 1;
				sampler.ResampleSource = 1;
			}

			/// <summary>
			/// Mirrors updateSamplerResample for the intensive fields, which have no mask, record
			/// length, type or source to set.
			/// </summary>
			public virtual void updateSamplerIntensive(bool active, SamplerConfiguration sampler, DateTime date, int duration)
			{
				if (!active || duration <= 0)
				{
					return;
				}

				DateTime time = DateUtility.toTime(date);
				date = DateUtility.toDate(date);

				RecurrentDate rec = new RecurrentDate();
				rec.Date = date;
				rec.Interval = 1;
				rec.Recurrence = 0;
				sampler.IntensiveFlags = 1;
				sampler.IntensiveRepeat = rec;
				sampler.IntensiveTime = time;
				sampler.IntensiveLength = duration;
			}

			/// <summary>
			/// Sampler inputs 1 to 4 each contribute a DC and an AC entry keyed by mask. The result
			/// is null when nothing was added or when an exception was thrown.
			/// </summary>
			public BinSamplerConfiguration getSamplerConfiguration(Logger logger, BinSamplerConfiguration thisConfiguration)
			{
				BinSamplerConfiguration r = new BinSamplerConfiguration();

				SortedMap<int?, SamplerConfiguration> list = new SortedMap<int?, SamplerConfiguration>();

				bool change = false;
				try
				{
					/*Analógicos:*/
					putSamplerDcAc(logger, 1, list);
					putSamplerDcAc(logger, 2, list);
					putSamplerDcAc(logger, 3, list);
					putSamplerDcAc(logger, 4, list);

					// Each successful putSamplerDcAc call adds two entries, so change is true as
					// soon as any input produced a configuration.
					change = list.Count > 0;

					r.ListSamplerConfigurations = list;
					r.blow();
				}
				catch(Exception ex)
				{
					logger.exception(ex);
					logger.error($"ERRORS GETTING SAMPLERS CONFIGURATION ON CASE {Key}", Key);
					r = null;
				}
				finally
				{
					// Because this runs in finally, it also nulls the result when the exception
					// came before change was set.
					if (!change)
					{
						logger.info("NO SAMPLER CONFIGURATIONS UPDATE FOUND.");
						r = null;
					}
				}

				return r;
			}

			/// <summary>
			/// Converts the physical range to ADC counts, using the limit and the full scale
			/// derived from scale; an inactive channel keeps its defaults.
			/// </summary>
			public virtual void updateSamplerAdc(bool active, SamplerConfiguration sampler, int input, double scale, int limit, double down, double up)
			{
				if (!active)
				{
					return;
				}

				int fullScale = SamplerUtility.getFullScale(scale);
				int adc = 0;

				sampler.Flags = 1;
				sampler.SamplerInputID = input;
				sampler.FullScale = fullScale;
				sampler.Limit = limit;
				sampler.ReportMask = -1;

				// The bounds are ordered first, so down 5 and up 2 become 2 and 5 before
				// conversion.
				if (down > up)
				{
					double tmp = down;
					down = up;

					up = tmp;
				}

				adc = SamplerUtility.getAdcValue(limit, 0, fullScale, down);
				sampler.DeviceDownRange = adc;

				adc = SamplerUtility.getAdcValue(limit, 0, fullScale, up);
				sampler.DeviceUpRange = adc;
			}

			/// <summary>
			/// Reads sampler n's Input key and stores a DC and an AC configuration for it. It
			/// returns false without touching output when the key is empty or parsing fails.
			/// </summary>
			public virtual bool putSamplerDcAc(Logger logger, int n, SortedMap<int?, SamplerConfiguration> output)
			{
				string value = getStringKey("Case%s.Sampler%s.Input", n);
				if (value == null || value.Length == 0)
				{
					logger.debug($"IGNORING SAMPLER {n} DUE NO INPUT DEFINED.", n);
					return false;
				}


				bool r = false;
                int? k1, k2;
				try
				{
					var sampler = newSamplerConfiguration();
					var samplerR = newSamplerConfiguration();


					if (value != null && value.Length > 0)
					{
						// The flags are matched only in lowercase and removed before getPipeTexts
						// splits the remaining text into fields.
						bool ac = value.Contains("ac");
						bool dc = value.Contains("dc");

						value = value.Replace("ac", "");
						value = value.Replace("dc", "");


						string[] values = getPipeTexts(value);


						int d = 1;
						
						double downM = 0;
						double upM = 0;
						double downA = 0;
						double upA = 0;

						string shuntList = null;
						int shunt = 1;

						double scale = 0;
						int limit = MAX_LIMIT;


						// With a flag, field 0 is the shunt value: 50 gives input 2 and scale 50,
						// 100 gives input 3 and scale 100, and anything else gives input 1 and
						// scale 20.
						if (ac || dc)
						{
							double shuntValue = getIntValue(values, 0, 0);
							shunt = 1;
							if (shuntValue == 50)
							{
								shunt = 2;
							}
							else if (shuntValue == 100)
							{
								shunt = 3;
							}
							else
							{
								shuntValue = 20;
							}

							scale = shuntValue;
						}
						else
						{
							// Without a flag the sampler is DC on input 0. Field 0, with sc
							// removed, is the band; field 1 gives the scale and, times 1000, the
							// value for getShuntLimit. Negative values fall back to 20 and 60.
							dc = true;
							ac = false;
                            shunt = 0;

							var band = values[0].ToLower().Replace("sc", "");
							var r1 = getMilliValue(band);

                            var r2 = getMilliValues(values[1], 0);
							if (r2 < 0)
							{
								r2 = 20;
							}
							
							var r3 = (int)(getMilliValues(values[1], 1) * 1000);
							if (r3 < 0)
							{
								r3 = 60;
							}

							shuntList = StringUtility.format($"> SHUNT SCALE {r2} AMP {r3} MILLIVOLT", r2, r3);

							scale = r2;
							limit = SamplerUtility.getShuntLimit(r3, (int) r1);
							// d now points past field 1, so the range fields start one position
							// later than in the flagged layout.
							d++;
						}

						// Range fields follow in DC, AC order: with both flags, field 1 is DC and
						// field 2 is AC. A missing field throws and is caught below.
						if (dc)
						{
							downM = getMilliValues(values[d], 0);
							upM = getMilliValues(values[d], 1);
							d++;
						}

						if (ac)
						{
							downA = getMilliValues(values[d], 0);
							upA = getMilliValues(values[d], 1);
						}

						if (ac || dc)
						{
							AStringBuilder sb = new AStringBuilder();
							if (dc)
							{
								sb.Append("DC");
							}

							if (ac)
							{
								if (sb.Length != 0)
								{
									sb.Append("/");
								}

								sb.Append("AC");
							}

							logger.info($"ENABLING SAMPLER {n} ON {sb} MODE", n, sb);

							if (shuntList != null)
							{
								logger.info(shuntList);
							}

							logger.info($"> SETTING INPUT AS {ISamplerInput.getText(shunt)}, " + $"SCALE {scale}, $LIMIT {limit}", ISamplerInput.getText(shunt), scale, limit);
							if (dc)
							{
								logger.info($"> SETTING DC DEVICE RANGE BETWEEN {downM} AND {upM}", downM, upM);
							}

							if (ac)
							{
								logger.info($"> SETTING AC DEVICE RANGE BETWEEN {downA} AND {upA}", downA, upA);
							}
						}
						else
						{
							logger.info("DISABLING SAMPLER%d", n);
						}

						// Disabled channels keep their defaults but are still stored below.
						updateSamplerAdc(dc, sampler, shunt, scale, limit, downM, upM);
						updateSamplerAdc(ac, samplerR, shunt, scale, limit, downA, upA);



						// Resample and intensive each read a date and a duration from one key and
						// apply them to both channels; each channel is still gated by its own flag
						// and by the duration.
						value = getStringKey(KEY_SAMPLER_RESAMPLE, n);
						DateTime? date = getDateTime(value);
						int? seconds = getSeconds(value, -1, 0);
						var dur = seconds.Value;
						logger.info($"> SETTING RESAMPLE ON {date} OF {dur} SECONDS", date, dur);

						// Resample is left unset when no date was parsed.
						if (date != null)
						{
							updateSamplerResample(dc, sampler, (DateTime) date, dur);
							updateSamplerResample(ac, samplerR, (DateTime) date, dur);
						}


						value = getStringKey(KEY_SAMPLER_INTENSIVE, n);
						DateTime? dateInt = getDateTime(value);
						seconds = getSeconds(value, -1, 0);
						int durInt = seconds.Value;
						logger.info($"> SETTING INTENSIVE ON {dateInt} OF {durInt} SECONDS", dateInt, durInt);

						if (dateInt != null)
						{
							updateSamplerIntensive(dc, sampler, (DateTime) dateInt, durInt);
							updateSamplerIntensive(ac, samplerR, (DateTime) dateInt, durInt);
						}
					}

					// n becomes 2n-1, so sampler 1 fills masks 1 and 2, and sampler 4 fills masks
					// 7 and 8: DC takes the odd slot and AC the even one.
					n += (n - 1);
					k1 = SamplerUtility.getMaskBySampler(n);
					output[k1] = sampler;

					k2 = SamplerUtility.getMaskBySampler(n + 1);
					output[k2] = samplerR;

					r = true;
				}
				catch(Exception ex)
				{
					// A parse error leaves output unchanged, because both entries are stored only
					// after parsing completes.
					logger.exception(ex);
					logger.error($"ERRORS GETTING AC/DC SAMPLER CONFIGURATIONS ON CASE {Key}", Key);
					r = false;
				}

				return r;
			}
		}
	}
}
