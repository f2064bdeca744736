/*
 * Line reader behind ChannelIO.takeln: runs the char search with no start marker up to '\n' and
 * strips the line ending.
 */
using System.IO;
using TorneLor.utility;
using GalviNia.logger;

namespace GalviNia.io
{
    internal class SearchlnCharTarget : SearchCharTarget
    {
        public SearchlnCharTarget(ChannelIO channel, Stream input)
            : base(channel, input)
        {
        }

        /// <summary>
        /// Strips one trailing '\n' and then one '\r', e.g. "OK\r\n" gives "OK" and "\r\n" gives an
        /// empty string; a timeout gives null. base.takeTarget is called so the blocking override
        /// below is not reached.
        /// </summary>
        public virtual string takeln(int timeout)
        {
            string resume = base.takeTarget(null, '\n', timeout);
            if ((resume != null) && (resume.Length > 0))
            {
                if ((resume.Length > 0) && (resume[resume.Length - 1] == '\n'))
                {
                    resume = resume.Substring(0, resume.Length - 1);
                }
                if ((resume.Length > 0) && (resume[resume.Length - 1] == '\r'))
                {
                    resume = resume.Substring(0, resume.Length - 1);
                }
            }
            return resume;
        }

        /// <summary>
        /// Refuses direct calls with arbitrary markers by reporting through Logger.throwException;
        /// null is returned only if that call does not throw.
        /// </summary>
        [System.Obsolete]
        public override string takeTarget(char? startTarget, char? endTarget, int timeout)
        {
            Logger.throwException(string.Format("UNABLE TO CALL TAKETARGET('{0}', '{1}', {2}), ", startTarget, endTarget, timeout) + "USE TAKELN(TIMEOUT) INSTEAD!", new object[] { startTarget, endTarget, timeout });
            return null;
        }
    }

}
