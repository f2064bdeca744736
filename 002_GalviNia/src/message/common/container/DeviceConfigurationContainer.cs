/*
 * Holds the configuration of one cable: its number and a sorted map from partition scale to
 * PartitionScaleContainer, from which a full-scale value can be looked up.
 */
using GalviNia.message.id;
using TorneLor.utility;
using GalviNia.message.common.container;

namespace GalviNia.message.common.container
{

    public class DeviceConfigurationContainer
	{
		private int cable;
		private readonly SortedMap<int?, PartitionScaleContainer> PARTITION_FULLSCALES = new SortedMap<int?, PartitionScaleContainer>();

		public DeviceConfigurationContainer(int cable)
		{
			this.cable = cable;
		}

		/// <returns> the cable </returns>
		public virtual int Cable {
            get {
                return cable;
            }
            set {
                this.cable = value;
            }
        }

		public virtual void pushPartitionScale(PartitionScaleContainer partitionScale)
		{
			// Keyed by the container's own PartitionScale, so a given partition value has at most
			// one container.
			PARTITION_FULLSCALES[partitionScale.PartitionScale] = partitionScale;
		}

		public virtual PartitionScaleContainer getPartitionScale(int partitionScale)
		{
			return PARTITION_FULLSCALES[partitionScale];
		}

		public virtual int getFullScale(int partitionScale)
		{
			// Starts at -1 so that a failed lookup gives -1. For example, after pushing
			// PartitionScaleContainer(2, 500), getFullScale(2) returns 500, and a partition whose
			// lookup yields null returns -1.
			int? fullScale = -1;
			PartitionScaleContainer partitionContainer = PARTITION_FULLSCALES[partitionScale];
			if (partitionContainer != null)
			{
				fullScale = partitionContainer.Fullscale;
			}
			return (fullScale != null ? (int)fullScale : -1);
		}
	}

}
