namespace GalviNia.message.id
{
	/// <summary>
	/// Instant-off modes of a device: the classic switch-off cycle or the customised one.
	/// </summary>
	public enum InstantOffType
	{
		CLASSIC = 0,
		CUSTOM = 1
	}
}
