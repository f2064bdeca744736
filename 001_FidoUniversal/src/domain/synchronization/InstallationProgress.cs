/*
 * Counts the outcomes of an installation synchronization run, starting from the moment the object
 * is created. Callers raise each counter through its inc method and read the totals through
 * read-only properties. Only RequestInstallations can also be assigned directly.
 */
using System;

namespace FidoUniversal.domain.synchronization
{

    public class InstallationProgress
    {
        /// <summary>
        /// Local time taken once in the constructor; it never changes afterwards.
        /// </summary>
        private DateTime startDateTime;
        private int removeInstallations = 0;
        private int successStoreInstallations = 0;
        private int failureStoreInstallations = 0;
        private int checksumMatching = 0;
        private int verifyInstallations = 0;
        private int successInstallations = 0;
        private int streamingInstallations = 0;
        private int requestInstallations = 0;

        public InstallationProgress()
        {
            startDateTime = DateTime.Now;
        }

        public virtual DateTime StartDateTime
        {
            get { return startDateTime; }
        }

        public virtual int RemoveInstallations
        {
            get { return removeInstallations; }
        }

        public virtual int SuccessStoreInstallations
        {
            get { return successStoreInstallations; }
        }

        public virtual int FailureStoreInstallations
        {
            get { return failureStoreInstallations; }
        }

        public virtual int ChecksumMatching
        {
            get { return checksumMatching; }
        }

        public virtual int VerifyInstallations
        {
            get { return verifyInstallations; }
        }

        public virtual int SuccessInstallations
        {
            get { return successInstallations; }
        }

        public virtual int StreamingInstallations
        {
            get { return streamingInstallations; }
        }

        /// <summary>
        /// Unlike the other counters it can be overwritten, so a caller can reset or preset it,
        /// after which incRequestInstallations adds one per call.
        /// </summary>
        public virtual int RequestInstallations
        {
            get { return requestInstallations; }
            set { this.requestInstallations = value; }
        }


        public virtual void incChecksumMatching()
        {
            checksumMatching++;
        }

        public virtual void incFailureStoreInstallations()
        {
            failureStoreInstallations++;
        }

        /// <summary>
        /// Adds the given count instead of one, so a bulk removal of 5 raises the total by 5; a
        /// negative count lowers it.
        /// </summary>
        public virtual void incRemoveInstallations(int result)
        {
            removeInstallations += result;
        }

        public virtual void incRequestInstallations()
        {
            requestInstallations++;
        }

        public virtual void incStreamingInstallations()
        {
            streamingInstallations++;
        }

        public virtual void incSuccessInstallations()
        {
            successInstallations++;
        }

        public virtual void incSuccessStoreInstallations()
        {
            successStoreInstallations++;
        }

        public virtual void incVerifyInstallations()
        {
            verifyInstallations++;
        }

        /// <summary>
        /// Sum of stored successes and failures, so 3 successes and 1 failure give 4; the other
        /// counters are not included.
        /// </summary>
        public virtual int TotalStoreInstallations
        {
            get { return SuccessStoreInstallations + FailureStoreInstallations; }
        }
    }
}
