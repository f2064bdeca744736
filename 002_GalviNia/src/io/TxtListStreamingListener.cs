/*
 * Collects streamed messages into a list. It accepts every message and takes no action when
 * notified of an error.
 */
using System.Collections.Generic;

namespace GalviNia.io
{
    public class TxtListStreamingListener<M> : IStreamingListener<M>
    {
        private readonly IList<M> list;

        public TxtListStreamingListener()
        {
            list = new List<M>();
        }

        public virtual IList<M> List => list;

        public virtual bool onMessageStreaming(M message)
        {
            list.Add(message);
            // Returning true means takeStreaming never counts a rejection when this listener is
            // used.
            return true;
        }

        /// <summary>
        /// Items received before an error stay in List.
        /// </summary>
        public virtual void onError()
        {
        }
    }
}
