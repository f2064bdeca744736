/*
 * Sampler value fields: an unconfirmed event counter, a nullable value and a boolean counter flag.
 */
namespace GalviNia.message.common
{
	public interface IElrarexSamplerValue
	{
		int? UnconfirmedEventCounter { get; }

		int? ElrarexSamplerValue { get; }

		bool ElrarexSamplerCounterValue { get; }
	}
}
