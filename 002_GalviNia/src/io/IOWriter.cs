/*
 * Writes a put text to the channel's OutputStream through the OutputPackedStream base and feeds
 * the channel's statistics: text length counts as bytes sent, and each exception counts once.
 */
using System;
using GalviNia.utility;

namespace GalviNia.io
{
    internal class IOWriter : OutputPackedStream
	{
		private readonly ChannelIO channel;

		public IOWriter(ChannelIO channel, string text, bool codePoint) : base(channel.OutputStream, text, false, codePoint)
		{
			this.channel = channel;
		}

		protected internal void write(string text)
		{
			base.write(text);
            if (channel.Statistics != null)
			{
                channel.Statistics.incByteTx(text == null ? (int?)0 : text.Length);
			}
		}

		/// <summary>
		/// Only an IOException also closes the channel, which releases and empties fastTakeBuffer.
		/// </summary>
		protected internal override void except(System.Exception ex)
		{
            if (channel.Statistics != null)
			{
                channel.Statistics.incChannelExceptions(1);
			}
			if (ex is System.IO.IOException)
			{
				channel.close();
			}
		}
	}
}
