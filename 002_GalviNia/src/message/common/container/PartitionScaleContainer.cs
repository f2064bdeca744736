/*
 * Pairs a partition scale value with its full-scale value. DeviceConfigurationContainer stores the
 * pair under its partition scale, so changing PartitionScale after the pair is pushed does not
 * move the entry.
 */
using TorneLor.utility;

namespace GalviNia.message.common.container
{

    public class PartitionScaleContainer
	{
		private int fullscale;
		private int partitionScale;

		public PartitionScaleContainer(int partitionScale, int fullscale)
		{
			this.partitionScale = partitionScale;
			this.fullscale = fullscale;
		}


		/// <returns> the partitionScale </returns>
		public virtual int PartitionScale
		{
			get
			{
				return partitionScale;
			}
			set
			{
				this.partitionScale = value;
			}
		}

		/// <returns> the fullscale </returns>
		public virtual int Fullscale
		{
			get
			{
				return fullscale;
			}
			set
			{
				this.fullscale = value;
			}
		}
	}

}
