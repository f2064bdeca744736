/*
 * Holds one sampler's settings in two forms: human values such as ranges and shunt rating on this
 * object, and ADC values inside a SamplerConfiguration message. humanAdc converts the human ranges
 * to ADC values and writes full scale, limit and ranges into the configuration, and adcHuman reads
 * them back and refills the human fields. Both pick a scale from the configuration's
 * SamplerInputID, treat bronze shunt units specially and sort each range pair low to high. In
 * humanAdc the MilliMagnifier option bit and ScalingFactor also change the full scale.
 */
using System;
using GalviNia.utility;
using TorneLor.utility;

namespace FidoUniversal.webbabel.domain
{
	/// <summary>
	/// Summary description for SamplerItem.
	/// </summary>
	public class SamplerItem
	{
        /// <summary>
        /// Single-bit flags for optionMask; bit 4 drives MilliMagnifier.
        /// </summary>
        public const int OPTION_MASK_DUMMY1 = 1;
        public const int OPTION_MASK_DUMMY2 = 2;
        public const int OPTION_DUMMY_MAGNIFY_MILLI = 4;

        private DeviceItem device;
        
        private int? deviceID;
		private int? samplerID;
        private GalviNia.message.common.SamplerConfiguration configuration;
        
        /// <summary>
        /// Shunt rating in millivolts and amperes, used only for bronze shunt measure units;
        /// adcHuman sets both to null for other units.
        /// </summary>
        private double? shuntMillivolt, shuntAmpere;
        private double? deviceUpRange, deviceDownRange;
        private double? authorityUpRange, authorityDownRange;
        private int? optionMask;
        private double? deadBand;
        private DateTime lastModifiedDateTime;
        private int? alarmFlag;
        private double? scalingFactor;
        private int? alarmMaxTimeOutLevel;        

        /// <summary>
        /// Starts with no option bits set and a configuration whose two RecurrentDate members
        /// already exist.
        /// </summary>
        public SamplerItem()
		{
			optionMask = 0;
			configuration = new GalviNia.message.common.SamplerConfiguration();
			configuration.IntensiveRepeat = new GalviNia.message.RecurrentDate();
			configuration.ResampleRepeat = new GalviNia.message.RecurrentDate();
		}

        /// <summary>
        /// Falls back to unit 1 when there is no configuration or it carries no measure unit.
        /// </summary>
        public virtual int MeasureUnit
		{                        
			get
			{
				int? measureUnitID = new int?( 1 );
				if( configuration != null )
					measureUnitID = configuration.MeasureUnit;
				if( measureUnitID == null )
					measureUnitID = new int?( 1 );
				return (measureUnitID).Value;
			}
		}
        
        /// <summary>
        /// True only when the configuration has IntensiveFlags greater than 0; a missing
        /// configuration or flag gives false.
        /// </summary>
        public virtual bool hasIOff()
        {
            if( this.Configuration != null )
            {
                int? iOffMask = Configuration.IntensiveFlags;
                if( iOffMask != null )
                {
                    iOffMask = Configuration.IntensiveFlags;
                    return iOffMask > 0;
                }
            }
            return false;
        }
        
		/// <summary>
		/// Writes FullScale, Limit, ReportMask and the four ADC ranges into the configuration;
		/// partitionScale0 is the scale for input 0. Nothing is written when there is no
		/// configuration, for units 82 and 84, or for a bronze shunt unit missing either shunt
		/// value.
		/// </summary>
		public virtual void humanAdc( bool differentRanges, double partitionScale0 )
		{
			if( configuration == null )
				return;

			int measureUnit = this.MeasureUnit;
			if( measureUnit == 82
					|| measureUnit == 84 )
				return;

			// SamplerInputID must be set, since reading Value of an empty nullable throws
			// InvalidOperationException.
			int samplerInput = configuration.SamplerInputID.Value;

			double scale = 0d;
			int limit = SamplerUtility.MAX_LIMIT;
			// Inputs 3, 2 and 1 give scales 100, 50 and 20, input 0 takes partitionScale0, and 254
			// uses scale 1 with limit 1000; any other input keeps scale 0 and
			// SamplerUtility.MAX_LIMIT.
			switch( samplerInput ) 
			{
				case 3: scale = 100; break;
				case 2: scale = 50; break;
				case 1: scale = 20; break;
				case 0: scale = partitionScale0; break;
				case 254: scale = 1; limit = 1000; break;
			}

			// This first full scale only feeds getShuntLimit below; it is computed again
			// afterwards from the final scale.
			int fullScale = SamplerUtility.getFullScale( scale );
			if( GalviNia.message.id.IMeasureUnit.isBronzeShuntUnit( measureUnit ) )
			{
				if( shuntAmpere == null || shuntMillivolt == null )
					return;
				// A negative current becomes 20 and a negative voltage 60, so ShuntAmpere -1 with
				// ShuntMillivolt 50 gives scale 20 and a limit from getShuntLimit with 50.
				double shuntCurrent = ( shuntAmpere != null ? shuntAmpere.Value : 0 );
				if( shuntCurrent < 0 )
					shuntCurrent = 20;
				double shuntVoltage = ( shuntMillivolt != null ? shuntMillivolt.Value : 0 );
				if( shuntVoltage < 0 )
					shuntVoltage = 60;
				scale = shuntCurrent;
				// The cast drops the fraction, so 59.9 mV is passed as 59.
				limit = SamplerUtility.getShuntLimit( (int)shuntVoltage, fullScale );
			}

			fullScale = SamplerUtility.getFullScale( scale );
            // Applied before the scaling factor, which then acts on the already multiplied value.
            if (this.MilliMagnifier)
            {
                fullScale *= 1000;// pressure units milli unit: *1000
            }

            // A null, zero or negative factor leaves the full scale unchanged.
            if (this.scalingFactor != null && this.scalingFactor.Value > 0)
            {
                fullScale = SamplerUtility.getScaledFullscale(fullScale, this.scalingFactor.Value);
            }

			configuration.FullScale = fullScale;	
			configuration.Limit = limit;
			// -1 has every bit set.
			configuration.ReportMask = -1;

			double downRange = ( deviceDownRange != null ? deviceDownRange.Value : 0 );
			double upRange = ( deviceUpRange != null ? deviceUpRange.Value : 0 );
			// Swaps a reversed pair so the down range is never above the up range, e.g. down 5 and
			// up -2 become -2 and 5.
			if( downRange > upRange )
			{	double temp = downRange;
				downRange = upRange;
				upRange = temp;
			}

			int adc = 0;
			adc = SamplerUtility.getAdcValue( limit, 0 , fullScale, downRange );
			configuration.DeviceDownRange = adc;
			// Authority ranges start as copies of the device ranges and are replaced only when
			// differentRanges is true.
			configuration.AuthorityDownRange = adc;
			adc = SamplerUtility.getAdcValue( limit, 0 , fullScale, upRange );
			configuration.DeviceUpRange = adc;
			configuration.AuthorityUpRange = adc;

			if( differentRanges )
			{				
				// Missing authority values count as 0, as missing device values do above.
				downRange = ( authorityDownRange != null ? authorityDownRange.Value : 0 );
				upRange = ( authorityUpRange != null ? authorityUpRange.Value : 0 );
				if( downRange > upRange )
				{	double temp = downRange;
					downRange = upRange;
					upRange = temp;
				}
				adc = SamplerUtility.getAdcValue( limit, 0 , fullScale, downRange );
				configuration.AuthorityDownRange = adc;
				adc = SamplerUtility.getAdcValue( limit, 0 , fullScale, upRange );
				configuration.AuthorityUpRange = adc;
			}
		}

		/// <summary>
		/// Reverses humanAdc: reads FullScale, Limit and the ADC ranges from the configuration and
		/// sets the shunt and range fields here. Unlike humanAdc it converts every measure unit,
		/// and a missing FullScale or Limit is read as 0.
		/// </summary>
		public virtual void adcHuman( bool differentRanges, double partitionScale0 )
		{
			if( configuration == null )
				return;

			int measureUnit = this.MeasureUnit;
			int fullScale = ( configuration.FullScale != null ? configuration.FullScale.Value : 0 );		
			int samplerInput = configuration.SamplerInputID.Value;

			int scale = 0;
			switch( samplerInput ) 
			{
				// These scales are humanAdc's times 1000; input 0 is truncated, so partitionScale0
				// 0.25 gives 250, and any other input leaves 0.
				case 3: scale = 100000; break;
				case 2: scale = 50000; break;
				case 1: scale = 20000; break;
				case 254: scale = 1000; break;
                case 0: scale = (int)(partitionScale0 * 1000); break;
			}

			int limit = ( configuration.Limit != null ? configuration.Limit.Value : 0 );

			if( GalviNia.message.id.IMeasureUnit.isBronzeShuntUnit( measureUnit ) )
			{
				// The ampere rating is recovered from the full scale and the millivolts from limit
				// and scale.
				double scaleBronzeShunt = SamplerUtility.getScale( fullScale );
				int millivoltShunt = SamplerUtility.getShuntVoltage( limit, scale );
				shuntAmpere = scaleBronzeShunt;
				shuntMillivolt = millivoltShunt;
			}
			else
			{
				shuntAmpere = null;
				shuntMillivolt = null;
			}
			// Ranges are sorted low to high before conversion, and authority ranges copy the
			// device ranges unless differentRanges is set.
			double downRange = ( configuration.DeviceDownRange != null ? configuration.DeviceDownRange.Value : 0 );
			double upRange = ( configuration.DeviceUpRange != null ? configuration.DeviceUpRange.Value : 0 );
			if( downRange > upRange )
			{	double temp = downRange;
				downRange = upRange;
				upRange = temp;
			}

			double human = 0;
			human = SamplerUtility.getHumanValue( limit, 0 , fullScale, downRange, false );
			deviceDownRange = human;
			authorityDownRange = human;
			human = SamplerUtility.getHumanValue( limit, 0 , fullScale, upRange, false );
			deviceUpRange = human;
			authorityUpRange = human;

			if( differentRanges )
			{
				downRange = ( configuration.AuthorityDownRange != null ? configuration.AuthorityDownRange.Value : 0 );
				upRange = ( configuration.AuthorityUpRange != null ? configuration.AuthorityUpRange.Value : 0 );
				if( downRange > upRange )
				{	double temp = downRange;
					downRange = upRange;
					upRange = temp;
				}
				human = SamplerUtility.getHumanValue( limit, 0 , fullScale, downRange, false );
				authorityDownRange = human;
				human = SamplerUtility.getHumanValue( limit, 0 , fullScale, upRange, false );
				authorityUpRange = human;
			}
		}

		public virtual int? DeviceID 
		{
			get { return this.deviceID; }
			set { this.deviceID = value; }
		}
		
		public virtual int? PointID
		{
			get
			{
				// Null when there is no configuration.
				int? pointID = null;
				if( configuration != null )
					pointID = configuration.PointID;
				return pointID;
			}
		}

        public virtual bool MilliMagnifier
        {
            get { return this.isOptionBitSet(SamplerItem.OPTION_DUMMY_MAGNIFY_MILLI); }
            set { this.setOptionBitSet(SamplerItem.OPTION_DUMMY_MAGNIFY_MILLI, value); }
        }

		public virtual int? SamplerID 
		{
			get
			{
				return this.samplerID;
			}

			set 
			{ 
				this.samplerID = value;
			}
		}
        
        /// <summary>
        /// A null mask means no bit is set.
        /// </summary>
        public virtual bool isOptionBitSet( int mask )
        {
            if( optionMask == null )
                return false;
            return BitMaskUtility.isAlmostOneBitSet( mask, (int)optionMask );
        }

        /// <summary>
        /// A null mask is treated as 0 before the bit is changed.
        /// </summary>
        public virtual void setOptionBitSet( int mask, bool set )
        {
            if( optionMask == null )
                optionMask = 0;
            optionMask = BitMaskUtility.setBitSet( mask, (int)optionMask, set );
        }
        
		public virtual GalviNia.message.common.SamplerConfiguration Configuration 
		{
			get {
				return this.configuration;
			}

			set { 
				this.configuration = value;
			}
		}

		public virtual DeviceItem Device 
		{ 
			get 
			{
				return this.device;
			}
			set
			{
				this.device = value;
			}
		}

		public virtual double? ShuntMillivolt 
		{
			get 
			{
				return shuntMillivolt;
			}
			set 
			{
				this.shuntMillivolt = value;
			}
		}
		
		public virtual double? ShuntAmpere 
		{
			get 
			{
				return shuntAmpere;
			}
			set 
			{
				this.shuntAmpere = value;
			}
		}
		
		public virtual double? DeviceUpRange 
		{
			get 
			{
				return deviceUpRange;
			}
			set 
			{
				this.deviceUpRange = value;
			}
		}
		
		public virtual double? DeviceDownRange 
		{
			get 
			{
				return deviceDownRange;
			}
			set 
			{
				this.deviceDownRange = value;
			}
		}

		public virtual int? OptionMask 
		{
			get
			{
				return this.optionMask;
			}
			set 
			{ 
				this.optionMask = value;
			}
		}

		/// <summary>
		/// Makes sure a configuration exists, then clears it; the range and shunt fields on this
		/// object keep their values.
		/// </summary>
		public virtual void clear()
		{
			if( configuration == null )
				configuration = new GalviNia.message.common.SamplerConfiguration();
			configuration.clear();
		}
		
		public virtual double? AuthorityUpRange 
		{
			get 
			{
				return authorityUpRange;
			}
			set 
			{
				this.authorityUpRange = value;
			}
		}
		
		public virtual double? AuthorityDownRange 
		{
			get 
			{
				return authorityDownRange;
			}
			set 
			{
				this.authorityDownRange = value;
			}
		}
		
		public virtual double? DeadBand 
		{
			get 
			{
				return deadBand;
			}
			set 
			{
				this.deadBand = value;
			}
		}
		
		public virtual DateTime LastModifiedDateTime 
		{
			get 
			{
				return lastModifiedDateTime;
			}
			set 
			{
				this.lastModifiedDateTime = value;
			}
		}

		public virtual int? AlarmFlag 
		{
			get 
			{
				return this.alarmFlag;
			}
			set { this.alarmFlag = value; }
		}
		
		public virtual double? ScalingFactor 
		{
			get 
			{
				return scalingFactor;
			}
			set 
			{
				this.scalingFactor = value;
			}
		}
        
		public virtual int? AlarmMaxTimeOutLevel 
		{
			get 
			{
				return this.alarmMaxTimeOutLevel;
			}
			set
			{
				this.alarmMaxTimeOutLevel = value;
			}
		}


    }
}
