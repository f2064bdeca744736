/*
 * Accumulates traffic counters over a time window: bytes, messages, replies and failures in each
 * direction, plus channel and bridge exception counts. A new instance starts its window at the
 * current local time, sets the end to DateTime.MinValue, leaves the type unset and zeroes every
 * counter. incStatistics merges another instance of the same type into this one. It widens the
 * window to the earlier start and the later end, then adds each counter through the matching inc
 * method. Those inc methods skip a null amount, so they can also be called on their own.
 */
using System;
using GalviNia.logger;

namespace GalviNia.message.common
{
    public class BridgeStatistics
    {
        [encode.annotation.IEncoder(Order = 2)] private DateTime? endStatistics;
        [encode.annotation.IEncoder(Order = 9)] private int? byteRx;
        [encode.annotation.IEncoder(Order = 5)] private int? byteTx;
        [encode.annotation.IEncoder(Order = 13)] private int? channelExceptions;
        [encode.annotation.IEncoder(Order = 10)] private int? messageRx;
        [encode.annotation.IEncoder(Order = 12)] private int? messageRxFailure;
        [encode.annotation.IEncoder(Order = 11)] private int? messageRxReplies;
        [encode.annotation.IEncoder(Order = 6)] private int? messageTx;
        [encode.annotation.IEncoder(Order = 8)] private int? messageTxFailure;
        [encode.annotation.IEncoder(Order = 7)] private int? messageTxReplies;
        [encode.annotation.IEncoder(Order = 1)] private DateTime? startStatistics;
        [encode.annotation.IEncoder(Order = 3)] private int? statisticsMask;
        [encode.annotation.IEncoder(Order = 3)] private int? statisticsType;
        [encode.annotation.IEncoder(Order = 4)] private int? time;
        [encode.annotation.IEncoder(Order = 14)] private int? bridgeExceptions;

        /// <summary>
        /// Counters start at 0 rather than null, because lifted int? addition gives null if either
        /// side is null and the inc methods would then never recover a number.
        /// </summary>
        public BridgeStatistics()
        {
            // DateTime.Now is local time; decStartStatistics later keeps whichever start is
            // earliest.
            startStatistics = DateTime.Now;
            // default(DateTime) is DateTime.MinValue, not null, so incEndStatistics treats it as a
            // real end, and any end passed to it replaces it on the first merge.
            endStatistics = default(DateTime);
            // Left null on purpose: incStatistics refuses to merge until the type is set on both
            // instances.
            statisticsType = null;
            statisticsMask = 0;
            time = 0;
            byteTx = 0;
            messageTx = 0;
            messageTxReplies = 0;
            messageTxFailure = 0;
            byteRx = 0;
            messageRx = 0;
            messageRxReplies = 0;
            messageRxFailure = 0;
            channelExceptions = 0;
            bridgeExceptions = 0;
        }


        public virtual DateTime? StartStatistics
        {
            get { return startStatistics; }
            set { startStatistics = value; }
        }


        public virtual DateTime? EndStatistics
        {
            get { return endStatistics; }

            set { endStatistics = value; }
        }

        public virtual int? StatisticsType
        {
            get { return statisticsType; }

            set { statisticsType = value; }
        }


        public virtual int? Time
        {
            get { return time; }

            set { time = value; }
        }


        public virtual int? ByteTx
        {
            get { return byteTx; }

            set { byteTx = value; }
        }


        public virtual int? MessageTx
        {
            get { return messageTx; }

            set { messageTx = value; }
        }


        public virtual int? MessageTxReplies
        {
            get { return messageTxReplies; }

            set { messageTxReplies = value; }
        }


        public virtual int? MessageTxFailure
        {
            get { return messageTxFailure; }

            set { messageTxFailure = value; }
        }


        public virtual int? ByteRx
        {
            get { return byteRx; }

            set { byteRx = value; }
        }


        public virtual int? MessageRx
        {
            get { return messageRx; }

            set { messageRx = value; }
        }


        public virtual int? MessageRxReplies
        {
            get { return messageRxReplies; }

            set { messageRxReplies = value; }
        }


        public virtual int? MessageRxFailure
        {
            get { return messageRxFailure; }

            set { messageRxFailure = value; }
        }


        public virtual int? ChannelExceptions
        {
            get { return channelExceptions; }

            set { channelExceptions = value; }
        }


        public virtual int? BridgeExceptions
        {
            get { return bridgeExceptions; }

            set { bridgeExceptions = value; }
        }


        public virtual int? StatisticsMask
        {
            get { return statisticsMask; }

            set { statisticsMask = value; }
        }

        /// <summary>
        /// Merges another instance of the same type into this one. Both type checks run before any
        /// field changes, so the window and counters are only touched after the types have been
        /// compared.
        /// </summary>
        public virtual void incStatistics(BridgeStatistics statistics)
        {
            // Either side having no type triggers the LoggingException call.
            if (null == statisticsType || null == statistics.StatisticsType)
            {
                LoggingException.throwException("CANNOT COMPARE STATISTICS WITH UNKNOW TYPE!");
            }

            // Equals compares the int values, so types 3 and 3 pass and types 3 and 4 reach the
            // LoggingException call.
            if (true != statisticsType.Equals(statistics.StatisticsType))
            {
                LoggingException.throwException("CANNOT COMPARE STATISTICS WITH DIFFERENT TYPE!");
            }
            // Value requires the argument's start and end to be non-null; a null here throws
            // InvalidOperationException. Instances built by the constructor always have both set.
            decStartStatistics(statistics.StartStatistics.Value);
            incEndStatistics(statistics.EndStatistics.Value);
            // Each counter is added separately; a null counter in the argument leaves the matching
            // counter here unchanged.
            incTime(statistics.Time);
            incByteRx(statistics.ByteRx);
            incMessageRx(statistics.MessageRx);
            incMessageRxReplies(statistics.MessageRxReplies);
            incMessageRxFailure(statistics.MessageRxFailure);
            incByteTx(statistics.ByteTx);
            incMessageTx(statistics.MessageTx);
            incMessageTxReplies(statistics.MessageTxReplies);
            incMessageTxFailure(statistics.MessageTxFailure);
            incChannelExceptions(statistics.ChannelExceptions);
            incBridgeExceptions(statistics.BridgeExceptions);
        }

        /// <summary>
        /// Keeps the earlier of the two starts. If this start is 10:00 and the argument is 09:30,
        /// CompareTo is positive and 09:30 is stored; an argument of 10:30 leaves 10:00. A null
        /// current start is always replaced.
        /// </summary>
        public virtual void decStartStatistics(DateTime startStatistics)
        {
            if (null == this.startStatistics || 0 < this.startStatistics.Value.CompareTo(startStatistics))
            {
                this.startStatistics = startStatistics;
            }
        }

        /// <summary>
        /// Keeps the later of the two ends. If this end is 10:00 and the argument is 11:00,
        /// CompareTo is negative and 11:00 is stored. The constructor's MinValue end is replaced by
        /// any real end.
        /// </summary>
        public virtual void incEndStatistics(DateTime endStatistics)
        {
            if (null == this.endStatistics || 0 > this.endStatistics.Value.CompareTo(endStatistics))
            {
                this.endStatistics = endStatistics;
            }
        }

        /// <summary>
        /// Adds to the running total and returns early on a null amount. If this.time is null, the
        /// lifted addition keeps it null. For example, a time of 5 plus 3 gives 8.
        /// </summary>
        public virtual void incTime(int? time)
        {
            if (null == time)
                return;

            this.time = this.time + time;
        }


        /// <summary>
        /// Same pattern as incTime; each counter below is also summed by incStatistics, so a change
        /// to one method changes both direct counting and merging.
        /// </summary>
        public virtual void incByteTx(int? byteTx)
        {
            if (null == byteTx)
                return;

            this.byteTx = this.byteTx + byteTx;
        }

        public virtual void incMessageTx(int? messageTx)
        {
            if (null == messageTx)
                return;

            this.messageTx = this.messageTx + messageTx;
        }

        public virtual void incMessageTxReplies(int? messageTxReplies)
        {
            if (null == messageTxReplies)
                return;

            this.messageTxReplies = this.messageTxReplies + messageTxReplies;
        }

        public virtual void incMessageTxFailure(int? messageTxFailure)
        {
            if (null == messageTxFailure)
                return;

            this.messageTxFailure = this.messageTxFailure + messageTxFailure;
        }

        public virtual void incByteRx(int? byteRx)
        {
            if (null == byteRx)
                return;

            this.byteRx = this.byteRx + byteRx;
        }

        public virtual void incMessageRx(int? messageRx)
        {
            if (null == messageRx)
                return;

            this.messageRx = this.messageRx + messageRx;
        }

        public virtual void incMessageRxReplies(int? messageRxReplies)
        {
            if (null == messageRxReplies)
                return;

            this.messageRxReplies = this.messageRxReplies + messageRxReplies;
        }

        public virtual void incMessageRxFailure(int? messageRxFailure)
        {
            if (null == messageRxFailure)
                return;

            this.messageRxFailure = this.messageRxFailure + messageRxFailure;
        }

        /// <summary>
        /// Channel exceptions and bridge exceptions are kept as separate totals, and incStatistics
        /// sums each on its own.
        /// </summary>
        public virtual void incChannelExceptions(int? channelExceptions)
        {
            if (null == channelExceptions)
                return;

            this.channelExceptions = this.channelExceptions + channelExceptions;
        }

        public virtual void incBridgeExceptions(int? bridgeExceptions)
        {
            if (null == bridgeExceptions)
                return;

            this.bridgeExceptions = this.bridgeExceptions + bridgeExceptions;
        }
    }
}
