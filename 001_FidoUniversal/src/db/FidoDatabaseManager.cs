/*
 * Opens the app's SQLite database, creates its six tables and their indexes, and offers filtered
 * reads plus two bulk writes. The constructor runs init right after the base constructor, so the
 * schema exists before any query. Each listX method gives DatabaseList a lambda that receives a
 * connection and runs a sqlite-net TableQuery in which a null filter field matches any row. The
 * getX methods build a filter, call the matching list method and return its first row or null.
 * Writes go through executeInTransaction from the base class.
 */
using FidoUniversal.domain;
using SQLite;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FidoUniversal.db
{
    public class FidoDatabaseManager : DatabaseManager
    {
        /// <summary>
        /// The base constructor runs first with the name and the local flag; init then builds the
        /// schema on a connection chosen by createConnection below.
        /// </summary>
        public FidoDatabaseManager(bool local = false) : base("FidoDatabaseManager", local)
        {
            init();
        }

        protected override SQLiteConnection createConnection()
        {

            // When not local, the connection comes from the platform implementation of
            // ISQLiteDatabase registered with the Xamarin.Forms DependencyService.
            if (!local)
            {
                return DependencyService.Get<ISQLiteDatabase>().GetMainConnection();

            }
            // The true argument is sqlite-net's storeDateTimeAsTicks, so DateTime columns are
            // stored as ticks and the ReleaseDate range checks in listFirmwares compare numbers.
            return new SQLiteConnection(@"C:\Mivavan\FidoMobile\FidoDB.db3", true);
        }

        protected override void init()
        {
            SQLiteConnection connection = retrieveConnection();
            // With no connection, init only logs and returns, leaving no tables created; later
            // queries will then fail rather than this constructor.
            if (connection == null)
            {
                logger.error("OBTAINED NULL CONNECTION INITIALIZING DATABASE");
                return;
            }
            try
            {
                // All table and index creation shares one transaction, so a failure part way
                // leaves none of it committed.
                connection.BeginTransaction();
                connection.CreateTable<AppConfiguration>();
                connection.CreateTable<Domain>();
                connection.CreateTable<MobileProvider>();
                connection.CreateTable<Firmware>();
                connection.CreateTable<Revision>();
                connection.CreateTable<Log>();

                // The true flag makes the index unique, so SQLite rejects a second domain with the
                // same DomainName.
                connection.CreateIndex("IDX_Domain_Name", "tblDomain", "DomainName", true);
                // Uniqueness covers the three columns together: one DomainID and ConfigurationKey
                // may hold several rows as long as their ConfigurationValue differs.
                connection.CreateIndex("IDX_App_Config", "tblAppConfiguration",
                                     new string[] { "DomainID", "ConfigurationKey", "ConfigurationValue" }, true);
                connection.CreateIndex("IDX_Firmware_Date", "tblFirmware", "ReleaseDate", false);
                connection.CreateIndex("IDX_Revision_ResourceName", "tblRevision", "ResourceName", true);
                connection.CreateIndex("IDX_Log_Date", "tblLog", "DateTime", false);

                connection.Commit();
                // The connection is handed back only on success; the catch block closes it
                // instead.
                releaseConnection(connection);
            }
            catch (Exception e)
            {
                logger.error("EXCEPTION WHILE INITIALIZING DATABASE");
                logger.exception(e);
                // Rollback undoes any tables or indexes made before the exception, then the
                // connection is closed rather than released.
                connection.Rollback();
                connection.Close();
            }
        } //EOM

        public List<AppConfiguration> listAppConfigurations(AppConfiguration filter)
        {
            return new DatabaseList<AppConfiguration>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    // Each null filter field disables its test; for example DomainID 3 with
                    // ConfigurationID and ConfigurationKey null returns every configuration of
                    // domain 3.
                    TableQuery<AppConfiguration> data_response = connection.Table<AppConfiguration>().Where(item =>
                        (filter.ConfigurationID == null || filter.ConfigurationID == item.ConfigurationID) &&
                        (filter.ConfigurationKey == null || filter.ConfigurationKey == item.ConfigurationKey) &&
                        (filter.DomainID == null || filter.DomainID == item.DomainID));

                    List<AppConfiguration> toRet = new List<AppConfiguration>();
                    if (data_response != null)
                    {
                        // AddRange enumerates the TableQuery, which is when the SQL actually runs
                        // against the connection.
                        toRet.AddRange(data_response);
                    }
                    return toRet;
                }
            }.listItems(filter);
        } //EOM

        public List<Domain> listDomains(Domain filter)
        {
            return new DatabaseList<Domain>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    // An all-null Domain filter returns every domain.
                    TableQuery<Domain> data_response = connection.Table<Domain>().Where(item =>
                        (filter.DomainID == null || filter.DomainID == item.DomainID) &&
                        (filter.DomainName == null || filter.DomainName == item.DomainName));

                    List<Domain> toRet = new List<Domain>();
                    if (data_response != null)
                    {
                        toRet.AddRange(data_response);
                    }
                    return toRet;
                }
            }.listItems(filter);
        } //List Domains


        public List<MobileProvider> listMobileProviders(MobileProvider filter)
        {
            return new DatabaseList<MobileProvider>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    // getMobileProvider never sets ProviderCountry, so lookups by ID or name match
                    // providers in any country.
                    TableQuery<MobileProvider> data_response = connection.Table<MobileProvider>().Where(item =>
                        (filter.ProviderID == null || filter.ProviderID == item.ProviderID) &&
                        (filter.ProviderName == null || filter.ProviderName == item.ProviderName) &&
                        (filter.ProviderCountry == null || filter.ProviderCountry == item.ProviderCountry)
                        );

                    List<MobileProvider> toRet = new List<MobileProvider>();
                    if (data_response != null)
                    {
                        toRet.AddRange(data_response);
                    }
                    return toRet;
                }
            }.listItems(filter);
        } //EOM


        public List<Firmware> listFirmwares(Firmware filter)
        {
            return new DatabaseList<Firmware>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    // A null ReleaseDate on the filter leaves the range open at the bottom; for
                    // example ReleaseDate 2 and FilterStopDateTime null keep every firmware
                    // released on or after that date.
                    DateTime lowerBound = localFilter.ReleaseDate ?? DateTime.MinValue;
                    // FilterStopDateTime acts as the inclusive upper end of the ReleaseDate range;
                    // null leaves it open.
                    DateTime upperBound = localFilter.FilterStopDateTime ?? DateTime.MaxValue;

                    // Both bounds are inclusive, so a firmware released exactly on either bound is
                    // kept.
                    TableQuery<Firmware> data_response = connection.Table<Firmware>().Where(item =>
                        (filter.FirmwareID == null || filter.FirmwareID == item.FirmwareID) &&
                        (lowerBound <= item.ReleaseDate && upperBound >= item.ReleaseDate) &&
                        (filter.DomainID == null || filter.DomainID == item.DomainID) &&
                        (filter.DeviceClass == null || filter.DeviceClass == item.DeviceClass)
                        );

                    List<Firmware> toRet = new List<Firmware>();
                    if (data_response != null)
                    {
                        toRet.AddRange(data_response);
                    }
                    return toRet;
                }
            }.listItems(filter);
        } //EOM

        public List<Revision> listRevisions(Revision filter)
        {
            return new DatabaseList<Revision>(logger, this)
            {
                list = (localFilter, connection) =>
                {
                    // ResourceName has a unique index, so a name filter yields at most one row.
                    TableQuery<Revision> data_response = connection.Table<Revision>().Where(item =>
                        (filter.RevisionID == null || filter.RevisionID == item.RevisionID) &&
                        (filter.ResourceName == null || filter.ResourceName == item.ResourceName)
                        );

                    List<Revision> toRet = new List<Revision>();
                    if (data_response != null)
                    {
                        toRet.AddRange(data_response);
                    }
                    return toRet;
                }
            }.listItems(filter);
        } //EOM

        public AppConfiguration getAppConfiguration(int? ConfigurationID)
        {
            return getAppConfiguration(ConfigurationID, null, null);
        }

        public AppConfiguration getAppConfiguration(int? DomainID, string ConfigurationKey)
        {
            return getAppConfiguration(null, DomainID, ConfigurationKey);
        }

        /// <summary>
        /// The two public overloads each fill only the fields they receive and leave the rest null,
        /// so the unset fields match anything.
        /// </summary>
        private AppConfiguration getAppConfiguration(int? ConfigurationID, int? DomainID, string ConfigurationKey)
        {
            AppConfiguration appConfiguration = new AppConfiguration
            {
                ConfigurationID = ConfigurationID,
                DomainID = DomainID,
                ConfigurationKey = ConfigurationKey
            };
            List<AppConfiguration> listResults = listAppConfigurations(appConfiguration);
            AppConfiguration toRet = null;
            // No ordering is applied, so when several rows match, the row returned depends on the
            // order SQLite yields them.
            if (listResults != null && listResults.Count > 0)
            {
                toRet = listResults[0];
            }
            return toRet;
        } //EOM

        public Domain getDomain(int? DomainID)
        {
            return getDomain(DomainID, null);
        }

        public Domain getDomain(String DomainName)
        {
            return getDomain(null, DomainName);
        }

        /// <summary>
        /// A null ID and a null name together match every domain, so the first stored domain is
        /// returned.
        /// </summary>
        private Domain getDomain(int? DomainID, String DomainName)
        {
            Domain Domain = new Domain
            {
                DomainID = DomainID,
                DomainName = DomainName
            };
            List<Domain> listResults = listDomains(Domain);
            Domain toRet = null;
            if (listResults != null && listResults.Count > 0)
            {
                toRet = listResults[0];
            }
            return toRet;
        } //EOM

        public MobileProvider getMobileProvider(int? ProviderID)
        {
            return getMobileProvider(ProviderID, null);
        }

        public MobileProvider getMobileProvider(String ProviderName)
        {
            return getMobileProvider(null, ProviderName);
        }

        private MobileProvider getMobileProvider(int? ProviderID, String ProviderName)
        {
            MobileProvider MobileProvider = new MobileProvider
            {
                ProviderID = ProviderID,
                ProviderName = ProviderName
            };
            List<MobileProvider> listResults = listMobileProviders(MobileProvider);
            MobileProvider toRet = null;
            if (listResults != null && listResults.Count > 0)
            {
                toRet = listResults[0];
            }
            return toRet;
        } //EOM

        /// <summary>
        /// Only FirmwareID is set; ReleaseDate and FilterStopDateTime stay null, so listFirmwares
        /// spans MinValue to MaxValue and dates never exclude a row.
        /// </summary>
        public Firmware getFirmware(int? FirmwareID)
        {
            Firmware Firmware = new Firmware
            {
                FirmwareID = FirmwareID
            };
            List<Firmware> listResults = listFirmwares(Firmware);
            Firmware toRet = null;
            if (listResults != null && listResults.Count > 0)
            {
                toRet = listResults[0];
            }
            return toRet;
        } //EOM

        public Revision getRevision(int? RevisionID)
        {
            return getRevision(RevisionID, null);

        }

        public Revision getRevision(String ResourceName)
        {

            return getRevision(null, ResourceName);
        }

        private Revision getRevision(int? RevisionID, String ResourceName)
        {
            Revision Revision = new Revision
            {
                RevisionID = RevisionID,
                ResourceName = ResourceName
            };
            List<Revision> listResults = listRevisions(Revision);
            Revision toRet = null;
            if (listResults != null && listResults.Count > 0)
            {
                toRet = listResults[0];
            }
            return toRet;
        } //EOM

        /// <summary>
        /// Returns whatever executeInTransaction reports; the lambda itself always answers true
        /// once DeleteAll returns.
        /// </summary>
        public bool deleteAllMobileProviders()
        {
            return executeInTransaction((connection) =>
            {
                connection.DeleteAll<MobileProvider>();
                return true;
            });
        }

        public override bool storeLogs(List<Log> listLogs)
        {

            return executeInTransaction((connection) =>
            {
                bool toRet = true;
                // A null or empty list inserts nothing and reports success.
                if (listLogs != null && listLogs.Count > 0)
                {
                    // The false argument stops InsertAll from opening its own transaction, so the
                    // inserts run inside the scope executeInTransaction provides.
                    int nInserted = connection.InsertAll(listLogs ,false);
                    // Success means every log was inserted; for example 5 logs with 4 inserted
                    // returns false.
                    toRet = listLogs.Count == nInserted;
                }
                return toRet;
            });

        }

    }
}
