/*
 * Default feature switches for the application, answered by virtual properties and methods that
 * subclasses can override. Most Show* flags and the sampler-type queries derive from
 * AVAILABLE_SAMPLER_TYPES, which initializeAvailableSamplerTypes fills with 1 through 6 during
 * construction; the remaining flags return fixed constants. listShownExtraPanels turns the four
 * useExtra* checks into a list of panel indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLor.utility;

namespace FidoUniversal.customization
{
    public class FidoCustomization : ApplicationCustomization
    {
        /// <summary>
        /// Holds nullable ints, so int arguments are converted to int? before Contains; entries are
        /// added during construction and never removed in this class.
        /// </summary>
        internal readonly ISet<int?> AVAILABLE_SAMPLER_TYPES = new HashSet<int?>();

        public FidoCustomization() : base()
        {
            initializeAvailableSamplerTypes();
        }

        /// <summary>
        /// Runs from this constructor, so an override executes before any subclass constructor body
        /// and cannot rely on fields assigned there.
        /// </summary>
        protected internal virtual void initializeAvailableSamplerTypes()
        {
            AVAILABLE_SAMPLER_TYPES.Add(4);
            AVAILABLE_SAMPLER_TYPES.Add(5);
            AVAILABLE_SAMPLER_TYPES.Add(3);
            AVAILABLE_SAMPLER_TYPES.Add(1);
            AVAILABLE_SAMPLER_TYPES.Add(2);
            AVAILABLE_SAMPLER_TYPES.Add(6);
                
        }
        
        
        public virtual bool ElrarexGolemConfigurable
        {
            get
            {
                return false;
            }
        }

        public virtual bool ElrarexCorrectorConfigurable
        {
            get
            {
                return false;
            }
        }

        public virtual bool CounterConfigurable
        {
            get
            {
                return true;
            }
        }

        public virtual int DigitalsCount
        {
            get
            {
                return 8;
            }
        }

        public virtual bool GetSamplerCalibration
        {
            get
            {
                return true;
            }
        }

        public virtual bool UseConsole
        {
            get
            {
                return false;
            }
        }


        public virtual bool UseConsoleOnSensor
        {
            get
            {
                return false;
            }
        }

        public virtual bool OnlyAnalogMagnifier
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True with the default set because 4 is present; 10 is never added here.
        /// </summary>
        public virtual bool ShowSensor
        {
            get
            {
                return AVAILABLE_SAMPLER_TYPES.Contains(4) || AVAILABLE_SAMPLER_TYPES.Contains(10);
            }
        }

        /// <summary>
        /// True with the default set because of 5; 11 and 12 are not added here.
        /// </summary>
        public virtual bool ShowTransmitter
        {
            get
            {
                return AVAILABLE_SAMPLER_TYPES.Contains(5) || AVAILABLE_SAMPLER_TYPES.Contains(12) || AVAILABLE_SAMPLER_TYPES.Contains(11);
            }
        }

        public virtual bool ShowTemperature
        {
            get
            {
                return AVAILABLE_SAMPLER_TYPES.Contains(3);
            }
        }

        public virtual bool ShowDigital
        {
            get
            {
                return AVAILABLE_SAMPLER_TYPES.Contains(1) || AVAILABLE_SAMPLER_TYPES.Contains(2);
            }
        }

        public virtual bool ExtraVerify
        {
            get
            {
                return true;
            }
        }

        public virtual bool ExtraConfigure
        {
            get
            {
                return true;
            }
        }

        public virtual bool ShowExtra
        {
            get
            {
                return AVAILABLE_SAMPLER_TYPES.Contains(6);
            }
        }


        public virtual bool CorrectorSamplersVerify
        {
            get
            {
                return false;
            }
        }

        public virtual bool CorrectorSamplersConfigure
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// False by default, since 13 is only in the set if an override adds it.
        /// </summary>
        public virtual bool ShowCorrectorSamplers
        {
            get
            {
                return AVAILABLE_SAMPLER_TYPES.Contains(13);
            }
        }


        public virtual bool ShowHistoryDownloadView
        {
            get
            {
                return false;
            }
        }

        public virtual bool CheckScadaAddressRange
        {
            get
            {
                return false;
            }
        }

        public virtual bool HideOperatorLabels
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// In this class the four useExtra* methods are read only by listShownExtraPanels, which
        /// maps each one to a fixed panel index.
        /// </summary>
        public virtual bool useExtraBattery()
        {
            return true;
        }


        public virtual bool useExtraCsq()
        {
            return true;
        }


        public virtual bool useExtraDbm()
        {
            return false;
        }

        public virtual bool useExtraExternalBattery()
        {
            return true;
        }

        public virtual bool OnlyOneAnalogSampler
        {
            get
            {
                return false;
            }
        }

        public virtual bool ImportExportFeature
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Plain membership test; any value outside 1 to 6 gives false with the default set.
        /// </summary>
        public virtual bool isAvailableSamplerType(int samplerType)
        {
            return AVAILABLE_SAMPLER_TYPES.Contains(samplerType);
        }

        /// <summary>
        /// Keeps the arguments' order and any repeats, and a null or empty argument list yields an
        /// empty list, never null. Example: (6, 9, 1, 6) gives [6, 1, 6].
        /// </summary>
        public virtual IList<int?> filterAvailableSamplerTypes(params int[] samplerTypes)
        {
            IList<int?> list = new List<int?>();
            if (samplerTypes != null && samplerTypes.Length > 0)
            {
                for (int n = 0; n < samplerTypes.Length; n++)
                {
                    if (AVAILABLE_SAMPLER_TYPES.Contains(samplerTypes[n]))
                    {
                        list.Add(samplerTypes[n]);
                    }
                }
            }



            return list;
        }

        /// <summary>
        /// Adds index 0 to 3 for each useExtra* method that returns true, in that order; with the
        /// defaults the result is {0, 1, 3}, because useExtraDbm returns false.
        /// </summary>
        public virtual int?[] listShownExtraPanels()
        {
            List<int?> lst = new List<int?>();
            if (useExtraBattery())
            {
                lst.Add(0);
            }

            if (useExtraCsq())
            {
                lst.Add(1);
            }

            if (useExtraDbm())
            {
                lst.Add(2);
            }

            if (useExtraExternalBattery())
            {
                lst.Add(3);
            }

            return lst.ToArray();
        }
    }
}
