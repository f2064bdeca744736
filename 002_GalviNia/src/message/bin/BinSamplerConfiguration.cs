using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.utility;
using System.Collections.Generic;

namespace GalviNia.message.bin
{



	/// <summary>
	/// Defines a SamplerConfiguration about every sampler.
	/// 
	/// It can be initialized with @link{blow()} in order to fill SamplerConfiguration for all of the @link{ISampler}
	/// 
	/// </summary>
	[IVariableEncoder(Name = "configuration")]
	public class BinSamplerConfiguration : BinMessage
	{

		/// <summary>
		/// Inside sampler configuration there are several mask levels, this defines at which level each part
		/// of the mask is placed.
		/// 
		/// E.g. MaskOf = samplerMask((mask, bit 0) (sampler, bit 1>))
		/// E.g. MaskOf = configuration(samplerMask(configurationMask(mask, bit 0) (sampler, bit 1)))
		/// 
		/// samplerMask = 4.  binary= 00000100. it enables the third sampler
		/// configurationMask = 85.  binary 01010101. it enables sampling (1<<0) and logging (1<<2)
		/// 
		/// Sampler configuration will be evaluated only for the third sampler even if there are
		/// other configurations with other samplers.
		/// </summary>
		[IEncoderP(Order = 1, MaskOf = "page.listMeasureHeaders", Bits = 8, JniDependentBits = true, DeviceType = IDeviceType.INT8_TYPE)]
		[IEncoder16(Order = 1, MaskOf = "page.listMeasureHeaders", Bits = 16, JniDependentBits = true, DeviceType = IDeviceType.UINT_TYPE)]
		[IEncoder(Order = 1, MaskOf = "listSamplerConfigurations", Bits = 16, JniDependentBits = true, DeviceType = IDeviceType.INT8_TYPE)]
		private int? samplerMask = null;

		/// <summary>
		/// Holds the per-entry configuration mask that drives which parts of each
		/// SamplerConfiguration get encoded.
		/// </summary>
		[IEncoder(Order = 2, MaskOf = "listSamplerConfigurations[]", DeviceType = IDeviceType.LONGLONG_TYPE)]
		private long? configurationMask = null;

		/// <summary>
		/// Entries are keyed by sampler id and kept sorted, so the encoder walks samplers in
		/// ascending order.
		/// </summary>
		[IEncoder(Order = 3)]
		[IMapEncoder(Mask = "samplerMask", ValueMask = "configuration.configurationMask", Value = typeof(SamplerConfiguration))]
		private SortedMap<int?, SamplerConfiguration> listSamplerConfigurations = null;

		public virtual SortedMap<int?, SamplerConfiguration> ListSamplerConfigurations
		{
			get
			{
				return listSamplerConfigurations;
			}
			set
			{
				this.listSamplerConfigurations = value;
			}
		}



		/// <summary>
		/// Empty constructor required here!
		/// </summary>
		public BinSamplerConfiguration() : base()
		{
		}

		public override int? OperationID
		{
			get
			{
				return BinMessage.SAMPLER_CONFIGURATION;
			}
		}

		public virtual int? SamplerMask
		{
			get
			{
				return samplerMask;
			}
			set
			{
				this.samplerMask = value;
			}
		}



		public virtual long? ConfigurationMask
		{
			get
			{
				return configurationMask;
			}
			set
			{
				this.configurationMask = value;
			}
		}



		/// <summary>
		/// Default fill covers samplers 1 to 8 only.
		/// </summary>
		public override void blow()
		{
			blow(false);
		}



		/// <summary>
		/// Fills only the given sampler ids; the map is created on first use and existing entries
		/// are kept for the blow utilities to handle.
		/// </summary>
		public virtual void blowSamplers(params int?[] samplers)
		{
			if (listSamplerConfigurations == null)
			{
				listSamplerConfigurations = new SortedMap<int?, SamplerConfiguration>();
			}

			IList<int?> listSamplers = new List<int?>(samplers);

			ClassUtility.blow(this);
			ClassUtility.blowMap(listSamplerConfigurations, listSamplers, typeof(SamplerConfiguration));
		}

		public virtual void blow(bool fiveChannels)
		{
			if (listSamplerConfigurations == null)
			{
				listSamplerConfigurations = new SortedMap<int?, SamplerConfiguration>();
			}

			IList<int?> listSamplers = new List<int?>()
		{
			ISampler.SAMPLER_1,
			ISampler.SAMPLER_2,
			ISampler.SAMPLER_3,
			ISampler.SAMPLER_4,
			ISampler.SAMPLER_5,
			ISampler.SAMPLER_6,
			ISampler.SAMPLER_7,
			ISampler.SAMPLER_8
		};

			// The five-channel layout adds samplers 9 and 10 to the default eight.
			if (fiveChannels)
			{
				listSamplers.Add(ISampler.SAMPLER_9);
				listSamplers.Add(ISampler.SAMPLER_10);
			}

			ClassUtility.blow(this);
			ClassUtility.blowMap(listSamplerConfigurations, listSamplers, typeof(SamplerConfiguration));
		}

		/// <summary>
		/// Clears every flag set but keeps the entries, so the samplers stay in the message as
		/// disabled.
		/// </summary>
		public virtual void disableSamplers()
		{
			if (this.listSamplerConfigurations == null || this.listSamplerConfigurations.Count == 0)
			{
				return;
			}

			foreach (SamplerConfiguration p in this.listSamplerConfigurations.Values)
			{
				p.Flags = 0;
				p.ResampleFlags = 0;
				p.IntensiveFlags = 0;
			}
		}

		public virtual void pushSampler(int? sampler, SamplerConfiguration value)
		{
			if (listSamplerConfigurations == null)
			{
				listSamplerConfigurations = new SortedMap<int?, SamplerConfiguration>();
			}

			// Removing before setting replaces any earlier entry for the same sampler.
			listSamplerConfigurations.Remove(sampler);
			listSamplerConfigurations[sampler] = value;
		}

		public virtual bool hasSamplers()
		{
			return this.listSamplerConfigurations != null && this.listSamplerConfigurations.Count > 0;
		}

	}

}
