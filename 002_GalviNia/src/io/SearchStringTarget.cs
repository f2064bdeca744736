/*
 * Multi-character marker search. After each byte the whole collected text is checked for the
 * current marker, and a restart reseeds the buffer with the start marker string.
 */
using TorneLor.utility;

namespace GalviNia.io
{
	using System.IO;
	using GalviNia.logger;

	internal class SearchStringTarget : SearchTarget<string, string>
	{
		private int targetSize;

		public SearchStringTarget(ChannelIO channel, Stream input) : base(channel, input)
		{
		}

		protected internal override void startLooping(string target)
		{
			this.targetSize = target.Length;
		}

		protected internal override void endLooping(DataContainer<string> buffer)
		{
		}

		protected internal override void changeTarget(string target)
		{
			this.targetSize = target.Length;
		}

		/// <summary>
		/// Matches only when the first occurrence of target sits exactly at the end of the buffer.
		/// For example, buffer "AB&lt;END" with target "END" gives IndexOf 3, which equals 6 - 3,
		/// so it matches.
		/// </summary>
		protected internal override bool isTarget(DataContainer<string> buffer, int data, string target)
		{
			int currentIndex = buffer.Length - target.Length;

			int index = buffer.ToString().IndexOf(target);
			return (index != -1) && (index == currentIndex);
		}

		protected internal override DataContainer<string> initContainer(DataContainer<string> container, string target)
		{
			if (container == null)
			{
				return new StringContainer();
			}

			container.clear(target);
			return container;
		}

		protected internal override string toResultString(string result)
		{
			return result;
		}
	}
}
