/*
 * Runs as a show operation that fills message.data with database-test flags and then tries a
 * server synchronization. The sync path opens an Ethernet connection, wraps it in a bridge, and
 * synchronizes users before installations. Installations are skipped when the user step fails. A
 * separate routine probes concurrent use of one domain's SQLite connections. It counts
 * Installation rows, inserts a row inside a transaction a background task holds open for five
 * seconds, and checks the counts that other tasks read during and after that window.
 */
using System;

using Xamarin.Forms;
using System.Collections.Generic;

using FidoUniversal.core.operation.show;
using FidoUniversal.core.operation.synchronization.server;
using FidoUniversal.domain;
using GalviNia.io.ethernet;
using GalviNia.logger;
using System.Threading.Tasks;
using SQLite;
using FidoUniversal.db;
using FidoUniversal.ui;

namespace FidoUniversal.core.operation.test
{
	public class DatabaseTest : ShowOperation
	{
		/// <summary>
		/// Domain name passed to GetDomainConnection for every connection the concurrency routine
		/// opens, so all of its tasks work on the same database.
		/// </summary>
		private const string TEST_DOMAIN = "MIVAVAN";

		public DatabaseTest(CoreContext context, ViewDescriptor descriptor) : base(context,descriptor,false) {			
		}
	
		protected override bool doExecute ()
		{
			bool [] testDatabases = new bool[2];
			message.data = new { AsynchronousConcurrent = testDatabases [0], SynchronousConcurrent = testDatabases [1] };
			testSync ();
			return true;
		}

		/// <summary>
		/// result[0] is true when a read taken while the insert is still uncommitted sees the old
		/// count. result[1] is true when a read taken after the commit sees one more row. The fixed
		/// delays set the order: the writer starts, the first reader runs about 1 s later, the
		/// writer commits at about 5 s, and the second reader runs after 7 more seconds.
		/// </summary>
		private bool[] TestPoolMultiThread ()
		{
			bool [] result = new bool[2];
			SQLiteConnection c1 = DependencyService.Get<ISQLiteDatabase> ().GetDomainConnection (TEST_DOMAIN);
			// Creating the table inside a committed transaction makes sure the table exists before
			// any background task queries or inserts into it.
			c1.BeginTransaction ();

			c1.CreateTable<Installation> (CreateFlags.None);
			TableQuery<Installation> t = c1.Table<Installation> ();
			// Baseline row count; a null query is counted as zero, so on a fresh table size is 0
			// and the later checks expect 0 and then 1.
			int size = t == null ? 0 : t.Count ();
			c1.Commit ();
			Task.Run (() => {
				Installation installation = new Installation();
				installation.Address = "Via Lazio";
				installation.Cable = 2;
				installation.DeviceID = 20345;
				installation.Latitude = 12.3456;
				installation.Longitude = 45.678;
				installation.ManagerID = 1;
				installation.ManagerName = "MANAGER";
				installation.Place = "Roma";
				installation.PlantID = 1;
				installation.PlantName = "PLANT";
				installation.PointClassID = 560;
				installation.PointControlID = 3;
				installation.PointID = 1;
				installation.PointKindID = 1;
				installation.PointName = "PP-001-0851";
				installation.PointTypeID = 1;
				installation.Province = "LA";
				installation.RefreshDateTime = DateTime.MinValue;
				installation.SearchElements = "";
				installation.Shunt2MilliAmpere = 15000;
				installation.Shunt2MilliVoltage = 60;
				installation.Shunt3MilliAmpere = 25000;
				installation.Shunt3MilliVoltage = 70;
				installation.ShuntMilliAmpere = 30000;
				installation.ShuntMilliVoltage = 60;
				installation.SystemID = 1;
				installation.SystemName = "SYSTEM";
				installation.UpdateDateTime = DateTime.MinValue;
				installation.ZoneID = 1;
				installation.ZoneName = "ZONE";
				installation.ListInstallationRanges = new List<InstallationRange>();
				InstallationRange range = new InstallationRange();
				range.AuthorityDownRange = -3.5;
				range.AuthorityUpRange = -0.85;
				range.DeviceDownRange = -3.5;
				range.DeviceUpRange = -0.85;
				range.MeasureUnit = 1;
				installation.ListInstallationRanges.Add(range);
				range = new InstallationRange();
				range.AuthorityDownRange = 0;
				range.AuthorityUpRange = 10;
				range.DeviceDownRange = 0;
				range.DeviceUpRange = 10;
				range.MeasureUnit = 2;
				installation.ListInstallationRanges.Add(range);
				// The writer opens its own connection rather than reusing c1, so its open
				// transaction is separate from the readers' connections.
				SQLiteConnection c2 = DependencyService.Get<ISQLiteDatabase> ().GetDomainConnection (TEST_DOMAIN);
				c2.BeginTransaction ();
				c2.Insert (installation);
				// Holding the transaction open for 5 s keeps the insert uncommitted while the
				// first reader, started about 1 s in, runs its count.
				Task.Delay(5000).Wait();
				c2.Commit ();
			});
			// This pause lets the writer task begin its transaction before the first reader
			// starts.
			Task.Delay (1000).Wait ();
			Task.Run (() => {
				TableQuery<Installation> t1 = DependencyService.Get<ISQLiteDatabase> ().GetDomainConnection (TEST_DOMAIN).Table<Installation>();
				result [0] = t1 != null && t1.Count () == size;
			});
			// 7 s is longer than the writer's 5 s hold, so the commit has happened before the
			// second reader counts.
			Task.Delay(7000).Wait();
			Task.Run (() => {
				TableQuery<Installation> t1 = DependencyService.Get<ISQLiteDatabase> ().GetDomainConnection (TEST_DOMAIN).Table<Installation>();
				// Only this reader is waited on, so the method returns after the final count has
				// been written into result[1].
				result [1] = t1 != null && t1.Count () == size + 1;
			}).Wait ();
			return result;
		}

		/// <summary>
		/// Always returns true. The outcomes of the user and installation synchronizations stay in
		/// locals and do not change the return value.
		/// </summary>
		protected bool testSync() {			
			EthernetBridge bridge = connect ();
			if (bridge != null) {
				bool syncEnabled = true;
				SyncUsers syncUsers = new SyncUsers (context, bridge, null);
				bool usersSynchronized = syncEnabled && syncUsers.execute ();
				SyncInstallations syncInstallations = new SyncInstallations (context, bridge, null);
				bool installationsSynchronized;
				// Installation sync runs only when user sync succeeded; otherwise it is recorded
				// as failed without being executed.
				if (usersSynchronized)
					installationsSynchronized = syncInstallations.execute ();
				else
					installationsSynchronized = false;
			}
			return true;
		}

		/// <summary>
		/// Returns null when the connection attempt with a 5000 timeout fails, which makes testSync
		/// skip both synchronizations.
		/// </summary>
		private EthernetBridge connect() {
			EthernetIO ethernetIO = new EthernetIO (new Logger ("ActivitySyncronization"));
			if (ethernetIO.connect ("203.0.113.10:40003", 5000))
				return new EthernetBridge (ethernetIO);
			return null;
		}
	}
}
