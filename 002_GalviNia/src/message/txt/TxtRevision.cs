/*
 * Carries one product revision record: product ID and name, description, date, checksum, revision
 * number, revision text and its charset, each tagged with an IEncoder Order. OperationID is fixed
 * to REVISION and ActivityID is always null.
 */
using System;
using GalviNia.encode.annotation;

namespace GalviNia.message.txt
{
    public class TxtRevision : TxtMessage
    {
        [IEncoder(Order = 1)]
        private int? productID;

        [IEncoder(Order = 2)]
        private string productName;

        [IEncoder(Order = 3)]
        private string description;

        [IEncoder(Order = 4)]
        private DateTime? revisionDate;

        /// <summary>
        /// Stored as given; this class has no emptiness check for it.
        /// </summary>
        [IEncoder(Order = 5)]
        private string checksum;

        [IEncoder(Order = 6)]
        private int? revision;

        /// <summary>
        /// Declared before revisionText but tagged Order 8 against revisionText's 7, so by Order it
        /// comes after the text.
        /// </summary>
        [IEncoder(Order = 8)]
        private string charset;

        [IEncoder(Order = 7)]
        private string revisionText;


        public override int? OperationID
        {
            get { return REVISION; }
        }

        /// <summary>
        /// The getter yields null and the setter discards its value, so no activity applies to a
        /// revision.
        /// </summary>
        public override int? ActivityID
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        virtual public string Checksum
        {
            get { return this.checksum; }
            set { checksum = value; }
        }

        virtual public string Description
        {
            get { return this.description; }
            set { description = value; }
        }

        virtual public int? ProductID
        {
            get { return this.productID; }
            set { productID = value; }
        }

        virtual public string ProductName
        {
            get { return this.productName; }
            set { productName = value; }
        }

        virtual public int? Revision
        {
            get { return this.revision; }
            set { revision = value; }
        }

        virtual public DateTime? RevisionDate
        {
            get { return this.revisionDate; }
            set { revisionDate = value; }
        }

        virtual public string RevisionText
        {
            get { return this.revisionText; }
            set { revisionText = value; }
        }

        virtual public string Charset
        {
            get { return this.charset; }
            set { charset = value; }
        }

        /// <summary>
        /// True whenever a date is set; no other field is consulted.
        /// </summary>
        virtual public bool hasRevisonDate()
        {
            return revisionDate != null;
        }
    }
}
