/*
 * Identifies a device by class, class mask and customization, turns that triple into a string key,
 * and keeps one DeviceConfigurationContainer per cable in a sorted map. pushConfiguration builds a
 * fresh configuration for a cable and fills it with the given partition scales.
 */
using TorneLor.utility;
using GalviNia.message.common.container;

namespace GalviNia.message.common.container
{

    public class DeviceContainer
	{
		private int? deviceClass;
		private int? deviceClassMask;
		private int? deviceCustomization;
		private readonly SortedMap<int?, DeviceConfigurationContainer> CONFIGURATIONS = new SortedMap<int?, DeviceConfigurationContainer>();

		public DeviceContainer(int? deviceClass, int? deviceClassMask, int? deviceCustomization)
		{
			this.deviceClass = deviceClass;
			this.deviceClassMask = deviceClassMask;
			this.deviceCustomization = deviceCustomization;
		}

		/// <returns> the deviceClass </returns>
		public virtual int? DeviceClass
		{
			get
			{
				return deviceClass;
			}
			set
			{
			    this.deviceClass = value;
			}
		}

		/// <returns> the deviceClassMask </returns>
		public virtual int? DeviceClassMask
		{
			get
			{
				return deviceClassMask;
			}
			set
			{
			    this.deviceClassMask = value;
			}
		}

		/// <returns> the deviceCustomization </returns>
		public virtual int? DeviceCustomization
		{
			get
			{
				return deviceCustomization;
			}
			set
			{
			    this.deviceCustomization = value;
			}
		}

		public virtual string DeviceKey
		{
			get
			{
				AStringBuilder key = new AStringBuilder();
				// The three values are joined by a fixed separator: class 1, mask 4 and
				// customization 0 give 1__!!__4__!!__0. Changing any value through a setter after
				// the container is stored changes the key it would produce.
				key.Append(deviceClass).Append("__!!__").Append(deviceClassMask).Append("__!!__").Append(deviceCustomization);
				return key.ToString();

			}
		}

		public virtual void pushConfiguration(int cable, params PartitionScaleContainer[] partitionScales)
		{
			DeviceConfigurationContainer configuration = new DeviceConfigurationContainer(cable);
			// The fresh configuration takes the cable's slot, so scales pushed earlier for that
			// cable are not merged in. It is stored before the loop, but the loop fills the same
			// object, so the scales still show up.
			CONFIGURATIONS[cable] = configuration;
			// A null or empty scale array leaves the cable with an empty configuration.
			if (partitionScales != null && partitionScales.Length > 0)
			{
				for (int i = 0; i < partitionScales.Length; i++)
				{
					PartitionScaleContainer partitionScale = partitionScales[i];
					configuration.pushPartitionScale(partitionScale);
				}
			}
		}

	}

}
