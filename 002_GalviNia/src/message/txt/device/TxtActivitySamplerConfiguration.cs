/*
 * Holds sampler settings for an activity: activity, device and sampler ids, three integer
 * settings, a measure unit and a fractional scaling factor.
 */
using GalviNia.encode.annotation;

namespace GalviNia.message.txt.device
{
		public class TxtActivitySamplerConfiguration : TxtMessage
		{
						
			/// <summary>
			/// Fields are declared alphabetically, but Order runs activityID, deviceID, samplerID,
			/// enabled, onOffContinuos, intensiveSampler, measureUnit, scalingFactor from 1 to 8.
			/// </summary>
			[IEncoder(Order = 1)]
			private int? activityID;
			
			[IEncoder(Order = 2)]
			private int? deviceID;
			
			[IEncoder(Order = 4)]
			private int? enabled;
			
			[IEncoder(Order = 6)]
			private int? intensiveSampler;
			
			[IEncoder(Order = 7)]
			private int? measureUnit;
			
			[IEncoder(Order = 5)]
			private int? onOffContinuos;
			
			[IEncoder(Order = 3)]
			private int? samplerID;
			
			/// <summary>
			/// The only double field; the rest are nullable integers.
			/// </summary>
			[IEncoder(Order = 8)]
			private double? scalingFactor;
					
			public override int? OperationID {
				get {
					return ACTIVITY_SAMPLER_CONFIGURATION;	
				}
			}

			/// <summary>
			/// Unlike TxtWrapper, this class stores the activity id and returns it, rather than
			/// always returning null.
			/// </summary>
			public override int? ActivityID {
				get {
					return this.activityID;
				}

				set{
					this.activityID = value;
				}
			}
					
			
			public virtual int? DeviceID {
				get{ return deviceID; }

				set{
					this.deviceID = value;
				}
			}


			public virtual int? SamplerID {
				get{ return samplerID; }

				set{
					this.samplerID = value;
				}
			}

			public virtual int? MeasureUnit {
				get{ return measureUnit; }

				set{
					this.measureUnit = value;
				}
			}

			public virtual double? ScalingFactor {
				get{ return scalingFactor; }

				set{
					this.scalingFactor = value;
				}
			}


			public virtual int? Enabled {
				get{ return enabled; }

				set{
					this.enabled = value;
				}
			}

			public virtual int? OnOffContinuos {
				get{ return onOffContinuos; }

				set{
					this.onOffContinuos = value;
				}
			}
			
			public virtual int? IntensiveSampler {
				get{ return intensiveSampler; }

				set{
					this.intensiveSampler = value;
				}
			}
						
		}
	
}
