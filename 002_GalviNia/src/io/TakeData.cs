/*
 * Reads a single byte through the SearchTarget machinery, so it gets the same fastTakeBuffer
 * priority, claiming and timeout handling. With a null start marker, 'a' becomes the current
 * target; since isTarget matches every byte, the first byte ends the take.
 */
using System;
using TorneLor.utility;
using GalviNia.logger;
namespace GalviNia.io
{
	internal class TakeData : SearchTarget<char?, string>
	{
		public TakeData(ChannelIO channel, System.IO.Stream input) : base(channel, input)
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
			return true;
		}

		/// <summary>
		/// Turns the one-char result back into its code, 0..255 for bytes collected by
		/// StringContainer; a null or empty result gives -1.
		/// </summary>
		public virtual int getData(int timeout)
		{
		    var result = -1;

			string data = base.takeTarget(null, 'a', timeout);
		    if (data != null && data.Length == 1)
		    {
		        result = char.ConvertToUtf32(data, 0);
		    }

		    return result;
		}

		protected internal override DataContainer<string> initContainer(DataContainer<string> container, char? target)
		{
			if (container == null)
			{
				return new StringContainer();
			}

			container.clear(target.ToString());
			return container;
		}

		/// <summary>
		/// Refuses direct calls so that every use goes through getData and its null start marker.
		/// </summary>
		[Obsolete]
		public override string takeTarget(char? startTarget, char? endTarget, int timeout)
		{
			Logger.throwException(string.Format("UNABLE TO CALL TAKETARGET('{0}', '{1}', {2}), USE GETDATA(TIMEOUT) INSTEAD!", startTarget, endTarget, timeout), new object[] {startTarget, endTarget, timeout});
			return null;
		}

		protected internal override string toResultString(string result)
		{
			return result;
		}
	}
}
