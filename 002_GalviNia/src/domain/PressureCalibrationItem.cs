/*
 * Holds one pressure calibration entry: sampler, input, ofc and fsc values. It derives validity
 * and calibration state from those values.
 */
namespace GalviNia.domain
{
	public class PressureCalibrationItem
	{

		private int? samplerID;
		private int? samplerInput;
		private int? ofc;
		private int? fsc;

		public virtual int? Fsc
		{
			get
			{
				return fsc;
			}
			set
			{
				this.fsc = value;
			}
		}


		public virtual int? Ofc
		{
			get
			{
				return ofc;
			}
			set
			{
				this.ofc = value;
			}
		}


		public virtual int? SamplerID
		{
			get
			{
				return samplerID;
			}
			set
			{
				this.samplerID = value;
			}
		}


		public virtual int? SamplerInput
		{
			get
			{
				return samplerInput;
			}
			set
			{
				this.samplerInput = value;
			}
		}
		


		public virtual bool Valid
		{
			get
			{
				// Needs all four values set and an input below 4. No lower bound is checked, so -1
				// passes here but fails ValidSamplerInput.
				return samplerID != null && samplerInput != null && samplerInput < 4 && ofc != null && fsc != null;
			}
		}

		public virtual bool ValidSamplerInput
		{
			get
			{
				return samplerInput != null && samplerInput > -1 && samplerInput < 4;
			}
		}

		public virtual bool Calibrated
		{
			get
			{
				// A null value compares unequal to 0, so unset values count as calibrated.
				return fsc != 0 && ofc != 0;
			}
		}
	}
}
