/*
 * Holds an account's host, port, scope and status settings as plain properties over private
 * fields, plus helper checks, with identity based only on the account ID. Subclasses must supply
 * AccountType, and the constructor starts Status at 0. Equals first requires the same runtime type
 * and then compares hash codes. Because the hash comes from accountID alone, two accounts of one
 * type with the same ID are equal whatever their host, port or scope.
 */
using System;

namespace FidoUniversal.domain
{
    public abstract class Account
    {
        public Account()
        {
            status = 0;
        }

        public abstract int AccountType { get; }
        public virtual int AccountID
        {
            get { return accountID; }
            set { accountID = value; }
        }

        public virtual string Hostname
        {
            get { return hostname; }
            set { hostname = value; }
        }

        public virtual int Port
        {
            get { return port; }
            set { port = value; }
        }

        public virtual int ScopeMask
        {
            get { return scopeMask; }
            set { scopeMask = value; }
        }

        public virtual int Status
        {
            get { return status; }
            set { status = value; }
        }

        public virtual DateTime LastUpdate
        {
            get { return lastUpdate; }
            set { lastUpdate = value; }
        }

        /// <summary>
        /// True when any bit of mask is also set in scopeMask, not only when all are; e.g.
        /// scopeMask 0b0110 and mask 0b0011 share 0b0010, which is nonzero, so the result is true.
        /// </summary>
        public virtual bool hasScopeMask(int mask)
        {
            return (scopeMask & mask) != 0;
        }

        /// <summary>
        /// A null argument gives false; otherwise the stored int is compared by value, so a fresh
        /// account answers true to hasStatus(0).
        /// </summary>
        public virtual bool hasStatus(int? status)
        {
            if (status == null || this.status == null) return false;
            return this.status.Equals(status);
        }

        public virtual bool hasAccountID()
        {
            // Zero and negative IDs both count as absent, so a new account with the default ID 0
            // reports false.
            if (accountID == null || accountID <= 0) return false;
            return true;
        }

        public virtual bool hasPort()
        {
            // As with the ID, a port of 0 or below counts as not set.
            if (port == null || port <= 0) return false;
            return true;
        }

        //equals and hashcode-----------------------------------------------------
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (this.GetType() != obj.GetType())
                return false;

            Account item = (Account)obj;

            // For the same runtime type this is an ID comparison, since the hash is a fixed offset
            // plus the int ID.
            return (this.GetHashCode() == item.GetHashCode());
        }

        public override int GetHashCode()
        {
            int hash = 7;
            // Starting from 7 the result is 203 plus the ID, e.g. ID 5 gives 208.
            hash = 29 * hash + accountID.GetHashCode();
            return hash;
        }

        #region -- private attributes ----

        private int accountID;
        private String hostname;
        private DateTime lastUpdate;
        private int port;
        private int scopeMask;
        private int status;

        #endregion
    }
}
