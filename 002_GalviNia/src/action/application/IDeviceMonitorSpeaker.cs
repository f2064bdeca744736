/*
 * Read and write access to a monitored device's birth data and its device and sampler
 * configurations, with an open flag and close.
 */
namespace GalviNia.action.application
{
	using GalviNia.message.bin;

	public interface IDeviceMonitorSpeaker
	{
		BinBirth Birth { get; }

		BinDeviceConfiguration DeviceConfiguration { get; }

		BinSamplerConfiguration SamplerConfiguration { get; }

		bool Open { get; }

		BinDeviceConfiguration putDeviceConfiguration(BinDeviceConfiguration configuration);

		BinSamplerConfiguration putSamplerConfiguration(BinSamplerConfiguration configuration);

		bool close();
	}
}
