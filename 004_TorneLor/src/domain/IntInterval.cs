namespace TorneLor.domain
{
	/// <summary>
	/// Closed interval of integers, from min to max both included.
	/// </summary>
	public class IntInterval
	{
		private readonly int? min;
		private readonly int? max;

		public IntInterval(int? min, int? max)
		{
			this.min = min;
			this.max = max;
		}

		public virtual int? Min { get { return min; } }

		public virtual int? Max { get { return max; } }
	}
}
