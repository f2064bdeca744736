/*
 * Serves one domain's SQLite database through connections from the base DatabaseManager. Init
 * builds the schema in one transaction. List methods hand a query lambda to DatabaseList, together
 * with a filter whose null fields match anything. Every write runs inside executeInTransaction.
 * Each single-item getter calls the matching list method and takes the first result. Rows are
 * saved through storeRawRow, which tries an update and falls back to an insert. Users, actions and
 * device configurations store most of their child lists by deleting the old rows and inserting the
 * carried ones again under the parent's ID.
 */
using FidoUniversal.domain;
using FidoUniversal.domain.Filters;
using FidoUniversal.jalroza.operation;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLor.utility;
using Xamarin.Forms;

namespace FidoUniversal.db
{
    /// <summary>
    /// Store of one data domain: users with their rights and tree permissions, installations,
    /// review actions with their installation, device configuration, measures and photos, fido
    /// measures, schedule events and logs. Every table and index is created in the constructor.
    /// </summary>
    public class DomainDatabaseManager : DatabaseManager
    {
        /// <summary>
        /// Chooses which database the platform service opens, or which local file is used, and
        /// appears in the log messages of init.
        /// </summary>
        private readonly string domainName;

        /// <summary>
        /// Init runs here, so the tables and indexes exist before any list or store method is
        /// called.
        /// </summary>
        public DomainDatabaseManager(string domainName, bool local = false) : base("DomainDatabaseManager", local)
        {
            this.domainName = domainName;
            init();
        }

        protected override SQLiteConnection createConnection()
        {
            if (!local)
            {
                // On a device, the platform implementation of ISQLiteDatabase, found through
                // DependencyService, opens the connection for this domain.
                return DependencyService.Get<ISQLiteDatabase>().GetDomainConnection(domainName);
            }
            // In local mode the connection opens a database file named after the domain in a fixed
            // folder.
            return new SQLiteConnection(@"C:\Mivavan\FidoMobile\" + domainName + ".db3", true);
        }

        protected override void init()
        {
            // The connection goes back to the base class through releaseConnection after a commit,
            // and through rejectConnection after a failure.
            SQLiteConnection connection = retrieveConnection();
            if (connection == null)
            {
                logger.error(String.Format("OBTAINED NULL CONNECTION INITIALIZING DOMAIN DATABASE {0}", domainName));
                rejectConnection(connection);
                return;
            }
            try
            {
                // Tables and indexes are created in one transaction. A failure in any step rolls
                // back what was made before it.
                connection.BeginTransaction();
                connection.CreateTable<FidoUser>();
                connection.CreateTable<UserRight>();
                connection.CreateTable<TreePermission>();
                connection.CreateTable<Installation>();
                connection.CreateTable<ReviewAction>();
                connection.CreateTable<ReviewInstallation>();
                connection.CreateTable<ReviewMeasure>();
                connection.CreateTable<ReviewPhoto>();
                connection.CreateTable<FidoDeviceConfiguration>();
                connection.CreateTable<FidoDeviceModemConfiguration>();
                connection.CreateTable<FidoSamplerConfiguration>();
                connection.CreateTable<FidoMeasure>();
                connection.CreateTable<ScheduleEvent>();
                connection.CreateTable<Log>();

                // Users are matched by name on login and on every user sync.
                connection.CreateIndex("IDX_User_Username", "tblUser", "Username", true);
                // Each of these indexes covers a column that the list, select or delete queries
                // below filter on, such as UserID for rights and permissions, or PointID for
                // installations.
                connection.CreateIndex("IDX_UserRight_User", "tblUserRight", "UserID", false);
                connection.CreateIndex("IDX_TreePermission_User", "tblTreePermission", "UserID", false);
                connection.CreateIndex("IDX_Installation_Point", "tblInstallation", "PointID", false);
                connection.CreateIndex("IDX_Installation_Device", "tblInstallation", "DeviceID", false);
                connection.CreateIndex("IDX_Installation_System", "tblInstallation", "SystemID", false);
                // The two-column index matches listActions when it filters by mode and state
                // together.
                connection.CreateIndex("IDX_ReviewAction_Mode", "tblReviewAction",
                                     new string[] { "ActionMode", "ActionState" }, false);
                connection.CreateIndex("IDX_ReviewInstallation_Action", "tblReviewInstallation", "ReviewActionID", false);
                connection.CreateIndex("IDX_ReviewMeasure_Action", "tblReviewMeasure", "ReviewActionID", false);
                connection.CreateIndex("IDX_ReviewPhoto_Action", "tblReviewPhoto", "ReviewActionID", false);
                connection.CreateIndex("IDX_ReviewPhoto_State", "tblReviewPhoto", "PhotoState", false);
                connection.CreateIndex("IDX_DeviceConfiguration_Action", "tblFidoDeviceConfiguration", "ReviewActionID", false);
                connection.CreateIndex("IDX_SamplerConfiguration_Device", "tblFidoSamplerConfiguration", "ReviewDeviceConfigurationID", false);
                connection.CreateIndex("IDX_FidoMeasure_State", "tblFidoMeasure", "State", false);
                connection.CreateIndex("IDX_FidoMeasure_Status", "tblFidoMeasure", "StatusID", false);
                // Device and schedule index are indexed together. A device's events are kept by
                // index.
                connection.CreateIndex("IDX_ScheduleEvents_Device", "tblScheduleEvents",
                                     new string[] { "DeviceID", "ScheduleIndex" }, false);
                connection.CreateIndex("IDX_Log_Date", "tblLog", "DateTime", false);

                connection.Commit();
                releaseConnection(connection);
            }
            catch (Exception e)
            {
                logger.error(String.Format("EXCEPTION WHILE INITIALIZING DOMAIN DATABASE {0}", domainName));
                logger.exception(e);
                // On an exception, the work is rolled back and the connection goes to
                // rejectConnection instead of releaseConnection.
                connection.Rollback();
                rejectConnection(connection);
            }
        } //EOM

        #region Users

        /// <summary>
        /// A null filter, like a filter with every field null, lists all users. Each user comes
        /// with its rights and tree permissions.
        /// </summary>
        public List<FidoUser> listUsers(FidoUser filter)
        {
            // A null filter becomes an empty user. Its null fields make every condition below
            // true, so all users are listed.
            FidoUser userFilter = filter ?? new FidoUser();
            return new DatabaseList<FidoUser>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    // Each clause is true when its filter field is null. Setting only Username
                    // therefore matches by name alone.
                    TableQuery<FidoUser> data_response = connection.Table<FidoUser>().Where(item =>
                        (userFilter.UserID == null || userFilter.UserID == item.UserID) &&
                        (userFilter.Username == null || userFilter.Username == item.Username));

                    List<FidoUser> toRet = new List<FidoUser>();
                    if (data_response != null)
                    {
                        toRet.AddRange(data_response);
                    }
                    // Rights and permissions are read on the same connection, inside the same list
                    // call, so each returned user comes complete.
                    foreach (FidoUser user in toRet)
                    {
                        loadUserPermissions(connection, user);
                    }
                    return toRet;
                }
            }.listItems(userFilter);
        } //EOM

        /// <summary>
        /// Null for a null name or an unknown user.
        /// </summary>
        public FidoUser getUser(string username)
        {
            if (username == null)
            {
                return null;
            }
            // The unique index on Username allows at most one match, so the first result is the
            // only one.
            List<FidoUser> listResults = listUsers(new FidoUser { Username = username });
            FidoUser toRet = null;
            if (listResults != null && listResults.Count > 0)
            {
                toRet = listResults[0];
            }
            return toRet;
        } //EOM

        /// <summary>
        /// Makes the stored users match mapNewUsers in one transaction: every user of listOldUsers
        /// whose name is not a key of the map is deleted with its rights and permissions, and every
        /// user of the map is updated when a user with its name is stored, inserted otherwise, and
        /// gets exactly the rights and permissions it carries. Users left out of listOldUsers are
        /// never deleted. The listener gets one step per stored user, and a last unsuccessful step
        /// when the transaction fails.
        /// </summary>
        public bool storeListUsers(IMap<string, FidoUser> mapNewUsers, IList<FidoUser> listOldUsers, IDatabaseProgressListener listener)
        {
            // Total counts every map entry, null values included, because each entry gets a
            // progress step.
            int total = mapNewUsers != null ? mapNewUsers.Count : 0;
            int position = 0;
            bool success = executeInTransaction((connection) =>
            {
                if (listOldUsers != null)
                {
                    foreach (FidoUser oldUser in listOldUsers)
                    {
                        // An old user needs its name, to test it against the map, and its ID, to
                        // delete its rows. Old users that lack either are left stored.
                        if (oldUser != null && oldUser.Username != null && oldUser.UserID != null
                            && (mapNewUsers == null || !mapNewUsers.ContainsKey(oldUser.Username)))
                        {
                            // Rights and permissions are deleted before the user row, both by the
                            // same UserID.
                            deleteUserPermissions(connection, oldUser.UserID);
                            connection.Delete<FidoUser>(oldUser.UserID);
                        }
                    }
                }
                if (mapNewUsers != null)
                {
                    foreach (FidoUser newUser in mapNewUsers.Values)
                    {
                        if (newUser != null)
                        {
                            // Null entries are skipped but still counted, so the steps still reach
                            // total.
                            storeUser(connection, newUser);
                        }
                        if (listener != null)
                        {
                            // Position is raised before the call, so the first step reports 1 of
                            // total and the last reports total of total.
                            listener.OnProgress(++position, total, true);
                        }
                    }
                }
                return true;
            });
            if (!success && listener != null)
            {
                // Reports the position reached. If storing the third of five users fails, the
                // listener got steps 1 and 2 and now gets (2, 5, false). Steps reported before the
                // failure are not taken back.
                listener.OnProgress(position, total, false);
            }
            return success;
        } //EOM

        private void storeUser(SQLiteConnection connection, FidoUser user)
        {
            string username = user.Username;
            // The ID comes from the stored row with the same name, not from the incoming object. A
            // user whose incoming ID differs still updates the local row, and an unknown name is
            // inserted.
            FidoUser storedUser = connection.Table<FidoUser>().Where(item => item.Username == username).FirstOrDefault();
            user.UserID = storedUser != null ? storedUser.UserID : null;
            storeRawRow(connection, user, user.UserID != null);

            int? userID = user.UserID;
            // Old rights and permissions are removed first, so afterwards the stored set equals
            // the carried lists. A user with null lists ends up with none.
            deleteUserPermissions(connection, userID);
            if (user.ListRights != null)
            {
                foreach (UserRight right in user.ListRights)
                {
                    // The right's ID is cleared so it is inserted as a new row under this user. An
                    // old key is never reused.
                    right.UserRightID = null;
                    right.UserID = userID;
                    connection.Insert(right);
                }
            }
            if (user.ListPermissions != null)
            {
                foreach (TreePermission permission in user.ListPermissions)
                {
                    // The permission's ID is cleared for the same reason, and it is tied to the
                    // current UserID.
                    permission.PermissionID = null;
                    permission.UserID = userID;
                    connection.Insert(permission);
                }
            }
        }

        private void loadUserPermissions(SQLiteConnection connection, FidoUser user)
        {
            int? userID = user.UserID;
            // Both lists are replaced by the stored rows. A user with no rows gets empty lists,
            // not null.
            user.ListRights = connection.Table<UserRight>().Where(item => item.UserID == userID).ToList();
            user.ListPermissions = connection.Table<TreePermission>().Where(item => item.UserID == userID).ToList();
        }

        private void deleteUserPermissions(SQLiteConnection connection, int? userID)
        {
            connection.Table<UserRight>().Delete(item => item.UserID == userID);
            connection.Table<TreePermission>().Delete(item => item.UserID == userID);
        }

        #endregion

        #region Installations

        /// <summary>
        /// Each null field of the filter means any value, so an empty installation lists them all.
        /// Tree permissions are not applied here.
        /// </summary>
        public List<Installation> listInstallations(Installation filter)
        {
            // A null filter becomes an empty installation, so each clause is true and every row is
            // listed.
            Installation installationFilter = filter ?? new Installation();
            return new DatabaseList<Installation>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    TableQuery<Installation> data_response = connection.Table<Installation>().Where(item =>
                        (installationFilter.InstallationID == null || installationFilter.InstallationID == item.InstallationID) &&
                        (installationFilter.ZoneID == null || installationFilter.ZoneID == item.ZoneID) &&
                        (installationFilter.ManagerID == null || installationFilter.ManagerID == item.ManagerID) &&
                        (installationFilter.PlantID == null || installationFilter.PlantID == item.PlantID) &&
                        (installationFilter.SystemID == null || installationFilter.SystemID == item.SystemID) &&
                        (installationFilter.PointID == null || installationFilter.PointID == item.PointID) &&
                        (installationFilter.DeviceID == null || installationFilter.DeviceID == item.DeviceID));

                    List<Installation> toRet = new List<Installation>();
                    if (data_response != null)
                    {
                        toRet.AddRange(data_response);
                    }
                    return toRet;
                }
            }.listItems(installationFilter);
        } //EOM

        /// <summary>
        /// Null for a null point or when no installation has that point.
        /// </summary>
        public Installation getInstallationByPoint(int? PointID)
        {
            if (PointID == null)
            {
                return null;
            }
            // Several installations may share a point, and the first result is taken.
            // storeInstallation reuses the stored row of a point when no ID is given, which keeps
            // one row per point for writes that go through it.
            List<Installation> listResults = listInstallations(new Installation { PointID = PointID });
            Installation toRet = null;
            if (listResults != null && listResults.Count > 0)
            {
                toRet = listResults[0];
            }
            return toRet;
        } //EOM

        /// <summary>
        /// Point search for the user: the installations the filter selects, without those the
        /// signed-in user's tree permissions deny, cut to MaxResults when it is set. Null when the
        /// search fails.
        /// </summary>
        public List<Installation> searchInstallations(FilterInstallation filter)
        {
            List<Installation> toRet;
            // The selection runs inside a transaction. When that fails, toRet stays null and the
            // filtering below is skipped.
            executeInTransaction((connection) => selectInstallations(connection, filter), out toRet);
            if (toRet != null)
            {
                // Denied rows are removed before the cap, so MaxResults counts only rows the user
                // may see. With MaxResults 10 and 15 rows left, RemoveRange(10, 5) keeps the first
                // 10.
                removeDeniedInstallation(toRet);
                if (filter.MaxResults != null && toRet.Count > filter.MaxResults.Value)
                {
                    toRet.RemoveRange(filter.MaxResults.Value, toRet.Count - filter.MaxResults.Value);
                }
            }
            return toRet;
        } //EOM

        /// <summary>
        /// Inserts the installation, or updates it when it has an ID or when an installation with
        /// the same point is stored. A missing search key is composed from the point name.
        /// </summary>
        public bool storeInstallation(Installation installation)
        {
            if (installation == null)
            {
                return false;
            }
            return executeInTransaction((connection) =>
            {
                // The search key is composed only when it is empty. A key already set is kept even
                // if PointName changed since.
                if (String.IsNullOrEmpty(installation.SearchElements))
                {
                    installation.SearchElements = ISearchElements.composeSearchElements(installation.PointName);
                }
                // Without an ID, a stored row with the same point is reused. Saving twice with a
                // new object updates that row instead of adding a second one.
                if (installation.InstallationID == null && installation.PointID != null)
                {
                    int? pointID = installation.PointID;
                    Installation storedInstallation = connection.Table<Installation>().Where(item => item.PointID == pointID).FirstOrDefault();
                    if (storedInstallation != null)
                    {
                        installation.InstallationID = storedInstallation.InstallationID;
                    }
                }
                return storeRawRow(connection, installation, installation.InstallationID != null);
            });
        } //EOM

        /// <summary>
        /// Deletes every installation the filter selects and gives how many were deleted, 0 when
        /// the delete fails.
        /// </summary>
        public int deleteInstallationByFilter(FilterInstallation filter)
        {
            int deleted;
            // Uses the same selection as searchInstallations, but with no tree permission check
            // and no MaxResults cap.
            executeInTransaction((connection) =>
            {
                int count = 0;
                foreach (Installation installation in selectInstallations(connection, filter))
                {
                    // Delete returns the number of rows removed, and count adds these up over the
                    // selected installations.
                    count += connection.Delete(installation);
                }
                return count;
            }, out deleted);
            return deleted;
        } //EOM

        /// <summary>
        /// Only the highest level the filter sets (zone, manager, plant, system, point) restricts
        /// the rows, as FilterInstallation ranks them. NotInList holds IDs of the level just below
        /// it (zones when no level is set) and keeps out the rows that have one of them; e.g. zone
        /// 3 with NotInList {1, 2} selects the rows of zone 3 whose manager is neither 1 nor 2.
        /// DeviceID and SearchElementLike (a LIKE pattern on SearchElements) restrict as well, and
        /// OrderByPoint sorts by point name.
        /// </summary>
        private List<Installation> selectInstallations(SQLiteConnection connection, FilterInstallation filter)
        {
            // Conditions and arguments grow in step, so each ? placeholder gets its value in
            // order. The values are bound as parameters, not joined into the SQL text.
            List<string> conditions = new List<string>();
            List<object> arguments = new List<object>();
            // The else-if chain keeps only the first set level. A filter with both ZoneSet and
            // PlantSet restricts by ZoneID alone.
            if (filter.ZoneSet)
            {
                conditions.Add("ZoneID = ?");
                arguments.Add(filter.ZoneID);
            }
            else if (filter.ManagerSet)
            {
                conditions.Add("ManagerID = ?");
                arguments.Add(filter.ManagerID);
            }
            else if (filter.PlantSet)
            {
                conditions.Add("PlantID = ?");
                arguments.Add(filter.PlantID);
            }
            else if (filter.SystemSet)
            {
                conditions.Add("SystemID = ?");
                arguments.Add(filter.SystemID);
            }
            else if (filter.PointSet)
            {
                conditions.Add("PointID = ?");
                arguments.Add(filter.PointID);
            }
            // DeviceID and the LIKE pattern are joined to the level condition with AND.
            if (filter.DeviceID != null)
            {
                conditions.Add("DeviceID = ?");
                arguments.Add(filter.DeviceID);
            }
            if (filter.SearchElementLike != null)
            {
                conditions.Add("SearchElements LIKE ?");
                arguments.Add(filter.SearchElementLike);
            }

            // For example, zone 3 with device 7 gives SELECT * FROM tblInstallation WHERE ZoneID =
            // ? AND DeviceID = ?, with arguments 3 and 7.
            string query = "SELECT * FROM tblInstallation";
            if (conditions.Count > 0)
            {
                query += " WHERE " + String.Join(" AND ", conditions);
            }
            if (filter.OrderByPoint)
            {
                query += " ORDER BY PointName";
            }

            List<Installation> toRet = connection.Query<Installation>(query, arguments.ToArray());
            if (filter.NotInListSet)
            {
                // NotInList is applied in memory, after the query, to the ID one level below the
                // set level.
                toRet.RemoveAll(item => filter.NotInList.Contains(lowerLevelID(filter, item)));
            }
            return toRet;
        }

        /// <summary>
        /// The checks run in the order NetSet, ZoneSet, ManagerSet, PlantSet. When none of these is
        /// set the point ID is compared, so with SystemSet, NotInList holds point IDs.
        /// </summary>
        private static int? lowerLevelID(FilterInstallation filter, Installation installation)
        {
            if (filter.NetSet)
            {
                return installation.ZoneID;
            }
            if (filter.ZoneSet)
            {
                return installation.ManagerID;
            }
            if (filter.ManagerSet)
            {
                return installation.PlantID;
            }
            if (filter.PlantSet)
            {
                return installation.SystemID;
            }
            return installation.PointID;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Each null field of the filter means any value. With full set, every action comes with
        /// its review installation, device configuration (modem settings and sampler list
        /// included), review measures and photos.
        /// </summary>
        public List<ReviewAction> listActions(ReviewAction filter, bool full)
        {
            // A null filter becomes an empty action, so every action is listed.
            ReviewAction actionFilter = filter ?? new ReviewAction();
            return new DatabaseList<ReviewAction>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    TableQuery<ReviewAction> data_response = connection.Table<ReviewAction>().Where(item =>
                        (actionFilter.ReviewActionID == null || actionFilter.ReviewActionID == item.ReviewActionID) &&
                        (actionFilter.UserID == null || actionFilter.UserID == item.UserID) &&
                        (actionFilter.Username == null || actionFilter.Username == item.Username) &&
                        (actionFilter.ActionMode == null || actionFilter.ActionMode == item.ActionMode) &&
                        (actionFilter.ActionState == null || actionFilter.ActionState == item.ActionState));

                    List<ReviewAction> toRet = new List<ReviewAction>();
                    if (data_response != null)
                    {
                        toRet.AddRange(data_response);
                    }
                    // Full loading adds several queries per action: installation, configuration,
                    // modem, samplers, measures and photos.
                    if (full)
                    {
                        foreach (ReviewAction action in toRet)
                        {
                            loadActionDetails(connection, action);
                        }
                    }
                    return toRet;
                }
            }.listItems(actionFilter);
        } //EOM

        public ReviewAction getAction(int ReviewActionID, bool full)
        {
            // The int ID becomes the filter's ReviewActionID, so only that action can match.
            List<ReviewAction> listResults = listActions(new ReviewAction { ReviewActionID = ReviewActionID }, full);
            ReviewAction toRet = null;
            if (listResults != null && listResults.Count > 0)
            {
                toRet = listResults[0];
            }
            return toRet;
        } //EOM

        /// <summary>
        /// Stores the action and what it holds in one transaction, giving each new row its ID. The
        /// sampler list and the review measures, when present, replace those stored before; photos
        /// present are stored one by one and none is removed. A device configuration without a
        /// device is not stored.
        /// </summary>
        public bool storeAction(ReviewAction action)
        {
            if (action == null)
            {
                return false;
            }
            return executeInTransaction((connection) =>
            {
                // The action is stored first. On insert it receives its ID, which the child rows
                // below need.
                bool toRet = storeRawRow(connection, action, action.ReviewActionID != null);
                int? actionID = action.ReviewActionID;

                ReviewInstallation reviewInstallation = action.ReviewInstallation;
                if (reviewInstallation != null)
                {
                    reviewInstallation.ReviewActionID = actionID;
                    // With &= a failed store makes the result false, but the remaining rows are
                    // still written.
                    toRet &= storeRawRow(connection, reviewInstallation, reviewInstallation.ReviewInstallationID != null);
                }

                FidoDeviceConfiguration deviceConfiguration = action.DeviceConfiguration;
                // A configuration with a null DeviceID is skipped entirely, together with its
                // modem settings and samplers.
                if (deviceConfiguration != null && deviceConfiguration.DeviceID != null)
                {
                    deviceConfiguration.ReviewActionID = actionID;
                    // The configuration ID is read after the store, so a newly inserted
                    // configuration gives its new ID to the modem and sampler rows.
                    toRet &= storeRawRow(connection, deviceConfiguration, deviceConfiguration.ReviewDeviceConfigurationID != null);
                    int? configurationID = deviceConfiguration.ReviewDeviceConfigurationID;
                    if (deviceConfiguration.ModemConfiguration != null)
                    {
                        deviceConfiguration.ModemConfiguration.ReviewDeviceConfigurationID = configurationID;
                        // The modem settings are written with InsertOrReplace, not through
                        // storeRawRow, and their result does not affect toRet.
                        connection.InsertOrReplace(deviceConfiguration.ModemConfiguration);
                    }
                    if (deviceConfiguration.ListSamplerConfigurations != null)
                    {
                        // This configuration's samplers are deleted and the carried ones inserted
                        // as new rows. An empty list clears them, and a null list leaves the
                        // stored samplers untouched.
                        connection.Table<FidoSamplerConfiguration>().Delete(item => item.ReviewDeviceConfigurationID == configurationID);
                        foreach (FidoSamplerConfiguration samplerConfiguration in deviceConfiguration.ListSamplerConfigurations)
                        {
                            samplerConfiguration.ReviewSamplerConfigurationID = null;
                            samplerConfiguration.ReviewDeviceConfigurationID = configurationID;
                            connection.Insert(samplerConfiguration);
                        }
                    }
                }

                if (action.listReviewMeasures != null)
                {
                    // The review measures are replaced in the same way: a null list keeps the
                    // stored ones, and an empty list removes them.
                    connection.Table<ReviewMeasure>().Delete(item => item.ReviewActionID == actionID);
                    foreach (ReviewMeasure reviewMeasure in action.listReviewMeasures)
                    {
                        reviewMeasure.ReviewMeasureID = null;
                        reviewMeasure.ReviewActionID = actionID;
                        connection.Insert(reviewMeasure);
                    }
                }

                // Photos are saved one by one, updated or inserted. A photo missing from the list
                // stays stored.
                if (action.listReviewPhoto != null)
                {
                    foreach (ReviewPhoto reviewPhoto in action.listReviewPhoto)
                    {
                        reviewPhoto.ReviewActionID = actionID;
                        toRet &= storeRawRow(connection, reviewPhoto, reviewPhoto.ReviewPhotoID != null);
                    }
                }
                return toRet;
            });
        } //EOM

        /// <summary>
        /// Sets only the state column; false when no action has that ID.
        /// </summary>
        public bool updateActionState(int ReviewActionID, int ActionState)
        {
            // Execute returns how many rows changed. An unknown ID changes none, so the result is
            // false.
            return executeInTransaction((connection) =>
                connection.Execute("UPDATE tblReviewAction SET ActionState = ? WHERE ReviewActionID = ?", ActionState, ReviewActionID) > 0);
        } //EOM

        private void loadActionDetails(SQLiteConnection connection, ReviewAction action)
        {
            int? actionID = action.ReviewActionID;
            // Only the first review installation and configuration of the action are loaded.
            action.ReviewInstallation = connection.Table<ReviewInstallation>().Where(item => item.ReviewActionID == actionID).FirstOrDefault();

            FidoDeviceConfiguration deviceConfiguration = connection.Table<FidoDeviceConfiguration>().Where(item => item.ReviewActionID == actionID).FirstOrDefault();
            if (deviceConfiguration != null)
            {
                int? configurationID = deviceConfiguration.ReviewDeviceConfigurationID;
                FidoDeviceModemConfiguration modemConfiguration = connection.Table<FidoDeviceModemConfiguration>().Where(item => item.ReviewDeviceConfigurationID == configurationID).FirstOrDefault();
                if (modemConfiguration != null)
                {
                    // When no modem row exists, the configuration's ModemConfiguration is left as
                    // the object already has it.
                    deviceConfiguration.ModemConfiguration = modemConfiguration;
                }
                // An empty list stays null, so the sampler view builds the cable defaults as for a
                // configuration never stored.
                List<FidoSamplerConfiguration> listSamplers = connection.Table<FidoSamplerConfiguration>().Where(item => item.ReviewDeviceConfigurationID == configurationID).ToList();
                if (listSamplers.Count > 0)
                {
                    deviceConfiguration.ListSamplerConfigurations = listSamplers;
                }
            }
            // The action's DeviceConfiguration is assigned even when it is null.
            action.DeviceConfiguration = deviceConfiguration;

            // Measures and photos come back as empty lists, not null, when the action has none.
            action.listReviewMeasures = connection.Table<ReviewMeasure>().Where(item => item.ReviewActionID == actionID).ToList();
            action.listReviewPhoto = connection.Table<ReviewPhoto>().Where(item => item.ReviewActionID == actionID).ToList();
        }

        #endregion

        #region Photos, measures and schedule events

        public List<ReviewPhoto> listReviewPhoto(ReviewPhoto filter)
        {
            // Each null field of the filter means any value. Setting only PhotoState lists the
            // photos in that state across all actions.
            ReviewPhoto photoFilter = filter ?? new ReviewPhoto();
            return new DatabaseList<ReviewPhoto>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    TableQuery<ReviewPhoto> data_response = connection.Table<ReviewPhoto>().Where(item =>
                        (photoFilter.ReviewPhotoID == null || photoFilter.ReviewPhotoID == item.ReviewPhotoID) &&
                        (photoFilter.ReviewActionID == null || photoFilter.ReviewActionID == item.ReviewActionID) &&
                        (photoFilter.PhotoState == null || photoFilter.PhotoState == item.PhotoState));

                    List<ReviewPhoto> toRet = new List<ReviewPhoto>();
                    if (data_response != null)
                    {
                        toRet.AddRange(data_response);
                    }
                    return toRet;
                }
            }.listItems(photoFilter);
        } //EOM

        /// <summary>
        /// Each null field of the filter means any value. A measure is deleted by setting its
        /// StatusID to -1, and one never given a StatusID counts as 0, so StatusID 0 selects the
        /// measures not deleted. A new FidoMeasure starts with State 0, which then also restricts.
        /// </summary>
        public List<FidoMeasure> listFidoMeasures(FidoMeasure filter)
        {
            // State is set to null because a new FidoMeasure starts with State 0, which would
            // otherwise hide measures in every other state.
            FidoMeasure measureFilter = filter ?? new FidoMeasure { State = null };
            return new DatabaseList<FidoMeasure>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    // With StatusID 0 the filter matches rows whose StatusID is 0 or null, and
                    // leaves out those at -1.
                    TableQuery<FidoMeasure> data_response = connection.Table<FidoMeasure>().Where(item =>
                        (measureFilter.MeasureID == null || measureFilter.MeasureID == item.MeasureID) &&
                        (measureFilter.ScheduleEventID == null || measureFilter.ScheduleEventID == item.ScheduleEventID) &&
                        (measureFilter.PointID == null || measureFilter.PointID == item.PointID) &&
                        (measureFilter.DeviceID == null || measureFilter.DeviceID == item.DeviceID) &&
                        (measureFilter.MeasureTypeID == null || measureFilter.MeasureTypeID == item.MeasureTypeID) &&
                        (measureFilter.State == null || measureFilter.State == item.State) &&
                        (measureFilter.StatusID == null || measureFilter.StatusID == item.StatusID ||
                            (measureFilter.StatusID == 0 && item.StatusID == null)));

                    List<FidoMeasure> toRet = new List<FidoMeasure>();
                    if (data_response != null)
                    {
                        toRet.AddRange(data_response);
                    }
                    return toRet;
                }
            }.listItems(measureFilter);
        } //EOM

        /// <summary>
        /// Finds the measure whatever its State or StatusID; null when it does not exist.
        /// </summary>
        public FidoMeasure getFidoMeasure(int MeasureID)
        {
            // State is cleared and StatusID stays null, so neither restricts the search.
            List<FidoMeasure> listResults = listFidoMeasures(new FidoMeasure { MeasureID = MeasureID, State = null });
            FidoMeasure toRet = null;
            if (listResults != null && listResults.Count > 0)
            {
                toRet = listResults[0];
            }
            return toRet;
        } //EOM

        public List<ScheduleEvent> listScheduleEvents(ScheduleEvent filter)
        {
            // A null filter becomes an empty event, so all events are listed.
            ScheduleEvent eventFilter = filter ?? new ScheduleEvent();
            return new DatabaseList<ScheduleEvent>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    // The two dates are compared for equality, not as a range. Setting
                    // FromDateTime matches only events that start at exactly that moment.
                    TableQuery<ScheduleEvent> data_response = connection.Table<ScheduleEvent>().Where(item =>
                        (eventFilter.ScheduleEventID == null || eventFilter.ScheduleEventID == item.ScheduleEventID) &&
                        (eventFilter.DeviceID == null || eventFilter.DeviceID == item.DeviceID) &&
                        (eventFilter.PointID == null || eventFilter.PointID == item.PointID) &&
                        (eventFilter.ScheduleIndex == null || eventFilter.ScheduleIndex == item.ScheduleIndex) &&
                        (eventFilter.PageType == null || eventFilter.PageType == item.PageType) &&
                        (eventFilter.FromDateTime == null || eventFilter.FromDateTime == item.FromDateTime) &&
                        (eventFilter.ToDateTime == null || eventFilter.ToDateTime == item.ToDateTime));

                    List<ScheduleEvent> toRet = new List<ScheduleEvent>();
                    if (data_response != null)
                    {
                        toRet.AddRange(data_response);
                    }
                    return toRet;
                }
            }.listItems(eventFilter);
        } //EOM

        #endregion

        public override bool storeLogs(List<Log> listLogs)
        {
            // A null or empty list inserts nothing and counts as success.
            return executeInTransaction((connection) =>
            {
                bool toRet = true;
                if (listLogs != null && listLogs.Count > 0)
                {
                    // The last argument false keeps InsertAll from opening its own transaction
                    // inside the one executeInTransaction already runs. Success requires every log
                    // to be inserted.
                    int nInserted = connection.InsertAll(listLogs, false);
                    toRet = listLogs.Count == nInserted;
                }
                return toRet;
            });
        }

        /// <summary>
        /// Updates the row when asked and it exists, inserts it otherwise; an insert gives the item
        /// a new ID, so a stale ID left by a rolled back transaction is replaced.
        /// </summary>
        private bool storeRawRow(SQLiteConnection connection, object item, bool update)
        {
            // When update is asked and fails, for example because the row no longer exists, the
            // item is inserted instead. When update is false, the item is inserted directly.
            return (update && storeRawItem(connection, item, true)) || storeRawItem(connection, item, false);
        }
    }
}
