/*
 * Cycle states: disabled 0, on 1, off 2.
 */
namespace GalviNia.message.id
{
	public static class ICycleState
	{
		public const int CYCLE_STATE_DISABLED = 0;

		public const int CYCLE_STATE_ON = 1;

		public const int CYCLE_STATE_OFF = 2;
	}
}
