/*
 * Exposes a nullable flags bitmask together with a sampler value object.
 */
namespace GalviNia.message.common
{
	public interface IElrarexSamplerMonitor
	{
		int? FlagsBitmask { get; }

		IElrarexSamplerValue ElrarexSamplerValue { get; }
	}
}
