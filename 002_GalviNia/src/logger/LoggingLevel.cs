using GalviNia.message.tcp;

namespace GalviNia.logger
{
	/// <summary>
	/// Logger source IDs by component, as ISource bits: the device side and the test tools.
	/// </summary>
	public enum LoggingLevel
	{
		DEVICE = ISource.SOURCE_DEVICE,
		TRACE = ISource.SOURCE_TEST
	}
}
