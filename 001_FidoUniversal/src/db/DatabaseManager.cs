/*
 * Provides a base for SQLite data access that lends connections from a shared pool and runs writes
 * and callbacks inside transactions. A semaphore with three slots caps how many connections are
 * out at once. retrieveConnection takes a slot and either reuses an idle pooled connection or asks
 * the subclass to create one. Every successful path hands the connection back with
 * releaseConnection, which re-pools it. Every failed path rolls back and calls rejectConnection,
 * which closes it. Both free the slot. It also filters installation lists against the current
 * user's tree permissions, and adds a listener that ignores progress reports.
 */
using GalviNia.logger;
using System;
using System.Collections.Generic;
using SQLite;
using System.Threading;
using System.Linq;
using FidoUniversal.domain;
using System.Linq.Expressions;
using FidoUniversal.webprotection.domain;
using FidoUniversal.core;

namespace FidoUniversal.db
{
    public abstract class DatabaseManager
    {
        /// <summary>
        /// Idle connections only; a connection in use is removed from this list until it is
        /// released, so the list never holds more than three.
        /// </summary>
        protected List<SQLiteConnection> POOL = new List<SQLiteConnection>();
        /// <summary>
        /// Three slots: a fourth concurrent caller of retrieveConnection blocks in Wait until some
        /// holder releases or rejects its connection.
        /// </summary>
        protected SemaphoreSlim SEMAPHORE = new SemaphoreSlim(3);

        /// <summary>
        /// Operation codes passed to modifyItem and switched on in modifyRawItem.
        /// </summary>
        protected const int INSERT = 0;
        protected const int UPDATE = 1;
        protected const int DELETE = 2;
        protected bool local;
        protected Logger logger;

        public DatabaseManager(string loggerName, bool local)
        {
            this.local = local;
            this.logger = new Logger(loggerName);
        }

        /// <summary>
        /// Blocks for a semaphore slot, then pops the first idle connection or creates a new one;
        /// the caller owns the slot until it calls releaseConnection or rejectConnection.
        /// </summary>
        protected SQLiteConnection retrieveConnection()
        {
            SQLiteConnection connection = null;
            SEMAPHORE.Wait();
            lock (POOL)
            {
                if (POOL.Count == 0)
                {
                    try
                    {
                        connection = createConnection();
                    }
                    catch
                    {
                        // Frees the slot before rethrowing, since the caller gets no connection to
                        // hand back and the slot would otherwise stay taken.
                        SEMAPHORE.Release();
                        throw;
                    }
                    
                } else
                {
                    connection = POOL[0];
                    POOL.Remove(connection);
                }
            }
            return connection;
        }

        /// <summary>
        /// Puts a healthy connection back for reuse; a null connection is not pooled, but the slot
        /// is still freed.
        /// </summary>
        protected void releaseConnection(SQLiteConnection connection)
        {
            lock(POOL)
            {
                if (connection != null)
                { 
                    POOL.Add(connection);
                }
            }
            SEMAPHORE.Release();
        }

        /// <summary>
        /// Closes instead of pooling, so a connection whose transaction failed is dropped; the next
        /// retrieveConnection with an empty pool creates a fresh one.
        /// </summary>
        protected void rejectConnection(SQLiteConnection connection)
        {
            if (connection != null)
            {
                connection.Close();
            }
            SEMAPHORE.Release();
        }
        
        protected abstract SQLiteConnection createConnection();

        /// <summary>
        /// Holds one slot while closing and emptying the idle pool; connections checked out at this
        /// moment are not in POOL and are not closed here.
        /// </summary>
        public void Dispose()
        {
            SEMAPHORE.Wait();
            lock (POOL)
            {
                if (POOL.Count > 0)
                {
                    foreach (SQLiteConnection connection in POOL)
                    {
                        connection.Close();
                    }
                    POOL.RemoveRange(0, POOL.Count);
                }
            }
            SEMAPHORE.Release();
        }

        protected abstract void init();

        /// <summary>
        /// Chooses update or insert from the first property marked [PrimaryKey]; the attribute
        /// instance is built only to get its Type. Only a null key value (an unset reference or
        /// nullable key), or a type with no such property, leads to insert. A value-type key such
        /// as int is boxed and never null, so it always leads to update.
        /// </summary>
        public bool storeItem(Object item)
        {
            bool result = false;
            PrimaryKeyAttribute pkKey = new PrimaryKeyAttribute();
            object value = item.GetType().GetProperties().FirstOrDefault(p => p.IsDefined(pkKey.GetType(), true))?.GetValue(item);
            if (value != null)
            {
                result = updateItem(item);
            } else
            {
                result = insertItem(item);
            }

            return result;
        }

        public bool insertItem(Object item)
        {
            return modifyItem(item, INSERT);
        }

        public bool updateItem(Object item)
        {
            return modifyItem(item, UPDATE);
        }

        public bool deleteItem(Object item)
        {
            return modifyItem(item, DELETE);
        }

        /// <summary>
        /// Runs one operation on a connection the caller already holds, with no transaction of its
        /// own. It returns true when the library reports at least one affected row. An unknown
        /// modifier touches nothing and returns false.
        /// </summary>
        protected bool modifyRawItem(SQLiteConnection connection, Object item, int modifier)
        {
            int modified = 0;
            switch (modifier)
            {
                case INSERT:
                    modified = connection.Insert(item);
                    break;

                case UPDATE:
                    modified = connection.Update(item);
                    break;

                case DELETE:
                    modified = connection.Delete(item);
                    break;
            }

            return modified > 0;
        }

        /// <summary>
        /// Same contract as modifyRawItem but chooses update or insert from a flag; transaction
        /// handling is left to the caller.
        /// </summary>
        protected bool storeRawItem(SQLiteConnection connection, Object item, bool update)
        {
            int stored = 0;
            if (update)
            {
                stored = connection.Update(item);
            } else
            {
                stored = connection.Insert(item);
            }

            return stored > 0;
        }

        /// <summary>
        /// Wraps one modifyRawItem call in its own transaction. Commit comes before
        /// releaseConnection so the pooled connection carries no open transaction. A commit with
        /// zero rows affected still returns false.
        /// </summary>
        bool modifyItem(Object item, int modifier)
        {
            SQLiteConnection connection = retrieveConnection();
            if (connection == null)
            {
                logger.error(String.Format("OBTAINED NULL CONNECTION MODIFYING ITEM {0}! MODIFIER: {1}", item, modifier), item, modifier);
                return false;
            }

            bool result = false;
            try
            {
                
                connection.BeginTransaction();
                result = modifyRawItem(connection, item, modifier);
                connection.Commit();
                releaseConnection(connection);
                                    
            } catch (Exception e)
            {
                // Any exception, from the operation or from Commit, rolls back and discards the
                // connection, and the method returns false.
                logger.error(String.Format("EXCEPTION WHILE MODIFYNG MODIFYING ITEM {0}! MODIFIER: {1}", item, modifier), item, modifier);
                logger.exception(e);
                connection.Rollback();
                rejectConnection(connection);
            }
       
            return result;
        }

        public abstract bool storeLogs(List<Log> listLogs);

        /// <summary>
        /// Runs a caller-supplied query with a pooled connection and returns its result, or null on
        /// any failure.
        /// </summary>
        public class DatabaseList<I>
        {
            private readonly Logger logger;
            private readonly DatabaseManager manager;

            /// <summary>
            /// Must be assigned before listItems is called; a null delegate throws inside the try,
            /// so listItems returns null and the connection is closed.
            /// </summary>
            public Func<I, SQLiteConnection, List<I>> list;

            public DatabaseList(Logger logger, DatabaseManager manager)
            {
                this.logger = logger;
                this.manager = manager;
            }

            public List<I> listItems(I filter)
            {
                SQLiteConnection connection = manager.retrieveConnection();
                if (connection == null)
                {
                    logger.error(String.Format("OBTAINED NULL CONNECTION RETRIEVING VERSIONS WITH FILTER {0}", filter), filter);
                    // Frees the slot taken by retrieveConnection; passing null only skips the
                    // Close.
                    manager.rejectConnection(connection);
                    return null;
                }

                List<I> items = null;
                try
                {
                    items = list(filter, connection);
                    manager.releaseConnection(connection);
                }
                catch (Exception e)
                {
                    logger.error(String.Format("EXCEPTION WHILE LISTING ITEMS WITH FILTER {0}", filter), filter);
                    logger.exception(e);
                    manager.rejectConnection(connection);
                }

                return items;
            }
        }

        /// <summary>
        /// Returns true only when the callback and the commit both succeed. res starts at default,
        /// for example 0 for int or null for a reference type. If Commit throws after the callback
        /// ran, res keeps the callback's value while the method returns false.
        /// </summary>
        public bool executeInTransaction<TResult>(Func<SQLiteConnection, TResult> doAction, out TResult res)
        {
            res = default(TResult);
            SQLiteConnection connection = retrieveConnection();
            if (connection == null)
            {
                logger.error(String.Format("OBTAINED NULL CONNECTION EXECUTING ACTION {0}!", doAction));
                rejectConnection(connection); 
                return false;
            }

            bool result = false;
            try
            {
                connection.BeginTransaction();
                res = doAction(connection);
                connection.Commit();
                result = true;
                releaseConnection(connection);
            }
            catch (Exception e)
            {
                logger.error(String.Format("EXCEPTION WHILE EXECUTING ACTION {0}!", doAction));
                logger.exception(e);
                connection.Rollback();
                rejectConnection(connection);
            }

            return result;
        }

        /// <summary>
        /// Returns the callback's own result. The transaction is committed even when the callback
        /// returns false, so only an exception rolls back its changes.
        /// </summary>
        public bool executeInTransaction(Func<SQLiteConnection, bool> doAction)
        {
            SQLiteConnection connection = retrieveConnection();
            if (connection == null)
            {
                logger.error(String.Format("OBTAINED NULL CONNECTION EXECUTING ACTION {0}!", doAction));
                rejectConnection(connection); 
                return false;
            }

            bool result = false;
            try
            {
                connection.BeginTransaction();
                result = doAction(connection);
                connection.Commit();
                releaseConnection(connection);
            }
            catch (Exception e)
            {
                logger.error(String.Format("EXCEPTION WHILE EXECUTING ACTION {0}!", doAction));
                logger.exception(e);
                connection.Rollback();
                rejectConnection(connection);
            }

            return result;
        }

        /// <summary>
        /// Filtering is done by the current user object, and the list is left unchanged when no
        /// user is set.
        /// </summary>
        public void removeSecurityTreeItemDenied<T1>(IList<T1> list) where T1 : ISecurityTreeItem
        {
            ApplicationUser CurrentApplicationUser = CoreContext.getInstance().CurrentApplicationUser;
            if (CurrentApplicationUser == null)
            {
                return;
            }
            CurrentApplicationUser.removeSecurityTreeItemDenied(list);
            return;
        }


        /// <summary>
        /// Removes installations the current user may not see, in place. The list is left untouched
        /// when it is empty, there is no current user or user object, or hasTreePermission returns
        /// false.
        /// </summary>
        public void removeDeniedInstallation(List<Installation> listInstallation)
        {
            if (!listInstallation.Any())
            {
                return;
            }
            ApplicationUser CurrentApplicationUser = CoreContext.getInstance().CurrentApplicationUser;
            if (CurrentApplicationUser == null)
            {
                return;
            }
            if (CurrentApplicationUser.user == null || !CurrentApplicationUser.user.hasTreePermission())
            {
                return;
            }
            List<TreePermission> ListTreePermission = CurrentApplicationUser.user.ListTreePermission;
            List<Installation> listInstallationVisible = new List<Installation>();
            // Walks backwards so RemoveAt(i) only shifts entries that were already checked.
            for (int i = listInstallation.Count - 1; i >= 0; i--)
            {
                Installation installation = listInstallation[i];
                bool found = false;
                bool denied = false;
                foreach (TreePermission treePermission in ListTreePermission)
                {   
                    // ItemTypeID chooses which installation ID is compared with ItemID: 1 zone, 10
                    // manager, 20 plant, 30 system, 40 point. Other values and permissions without
                    // a type are ignored.
                    if (treePermission.ItemTypeID.HasValue)
                    {
                        switch (treePermission.ItemTypeID.Value)
                        {
                            case 1:
                                if (installation.ZoneID.Value != treePermission.ItemID.Value)
                                {
                                    // This break only leaves the switch, so the scan moves on to
                                    // the next permission.
                                    break;
                                }
                                // RightTypeID 0 grants the matched item; any other value denies
                                // it.
                                if (treePermission.RightTypeID == 0)
                                {
                                    found = true;
                                }
                                else
                                {
                                    denied = true;
                                }
                                break;
                            case 10:
                                if (installation.ManagerID.Value != treePermission.ItemID.Value)
                                {
                                    break;
                                }
                                if (treePermission.RightTypeID == 0)
                                {
                                    found = true;
                                }
                                else
                                {
                                    denied = true;
                                }
                                break;
                            case 20:
                                if (installation.PlantID.Value != treePermission.ItemID.Value)
                                {
                                    break;
                                }
                                if (treePermission.RightTypeID == 0)
                                {
                                    found = true;
                                }
                                else
                                {
                                    denied = true;
                                }
                                break;
                            case 30:
                                if (installation.SystemID.Value != treePermission.ItemID.Value)
                                {
                                    break;
                                }
                                if (treePermission.RightTypeID == 0)
                                {
                                    found = true;
                                }
                                else
                                {
                                    denied = true;
                                }
                                break;
                            case 40:
                                if (installation.PointID.Value != treePermission.ItemID.Value)
                                {
                                    break;
                                }
                                if (treePermission.RightTypeID == 0)
                                {
                                    found = true;
                                }
                                else
                                {
                                    denied = true;
                                }
                                break;
                        }

                    }
                    // A matching deny ends the scan at once, so a later grant cannot override it.
                    if (denied)
                        break;
                    
                }
                // An installation is kept only with at least one matching grant and no deny met
                // before the scan ended. For example, with permissions zone 5 grant then plant 7
                // deny, an installation in zone 5 and plant 7 is removed. The same zone with plant
                // 8 is kept, and zone 6 with no other match is removed.
                if (denied || !found)
                {
                    listInstallation.RemoveAt(i);
                }
            }
        }

        
    }

    /// <summary>
    /// Progress listener that ignores every report, for callers that need an
    /// IDatabaseProgressListener but track no progress.
    /// </summary>
    public class FakeListener : IDatabaseProgressListener
    {
        public void OnProgress(int progress, int total, bool success)
        {
           
        }
    }
}
