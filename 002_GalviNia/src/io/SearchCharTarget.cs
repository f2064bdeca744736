/*
 * Single-character marker search for takeTarget(char?, char?, int). Each byte is compared with the
 * marker's code and collected as a char in a StringContainer, so results include both markers.
 */
using TorneLor.utility;

namespace GalviNia.io
{
	using System.IO;
	using GalviNia.logger;

	internal class SearchCharTarget : SearchTarget<char?, string>
	{
		public SearchCharTarget(ChannelIO channel, Stream input) : base(channel, input)
		{
		}

		protected internal override void startLooping(char? target)
		{
		}

		protected internal override void endLooping(DataContainer<string> buffer)
		{
		}

		protected internal override void changeTarget(char? target)
		{
		}

		protected internal override bool isTarget(DataContainer<string> buffer, int data, char? target)
		{
			return (data == target.Value);
		}

		/// <summary>
		/// Reseeds the buffer with the start char; a null start char gives an empty string through
		/// Nullable ToString.
		/// </summary>
		protected internal override DataContainer<string> initContainer(DataContainer<string> container, char? target)
		{
			if (container == null)
			{
				return new StringContainer();
			}

			container.clear(target.ToString());
			return container;
		}

		protected internal override string toResultString(string result)
		{
			return result;
		}
	}
}
