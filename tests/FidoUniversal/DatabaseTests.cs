/*
 * Exercises the database managers, the configuration parser and the converters between schedule,
 * installation and review forms. The database tests start the shared app first, then work on a new
 * domain database or domain, so repeated runs do not collide. The action test stores the same
 * review action twice and reads it back, to show that a second store replaces the child rows
 * instead of adding to them. It then checks installation search and the soft deletion of measures
 * by status. The configuration and converter tests need no database and check parsing fallbacks,
 * truncation and round trips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FidoUniversal.core;
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.domain.Filters;
using FidoUniversal.jalroza.operation;
using FidoUniversal.utility;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.utility;
using Xunit;
using IOperationMask = FidoUniversal.webbabel.domain.mask.IOperationMask;

namespace Tests.FidoUniversal
{
	/// <summary>
	/// Every test class in the "App" collection runs one at a time under xUnit, since they all
	/// share the one started app and the HOME variable it sets.
	/// </summary>
	[Collection("App")]
	public class DatabaseTests
	{
		/// <summary>
		/// Gives "t" followed by the first 12 hex digits of a new GUID, 13 characters in all, so
		/// each call names a database no earlier run has used.
		/// </summary>
		private static string NewName() => "t" + Guid.NewGuid().ToString("N").Substring(0, 12);

		[Fact]
		public void DomainDatabaseStoresActionSearchesInstallationsAndSoftDeletesMeasures()
		{
			// Start comes before the manager is built because it points HOME at the temporary
			// storage the databases are created in.
			FidoApp.Start();
			var db = new DomainDatabaseManager(NewName());

			var action = new ReviewAction();
			action.Initialize();
			action.ActionMode = 1;
			action.Username = "anna";
			action.ReviewInstallation = new ReviewInstallation { PointID = 7, PointName = "PP-006" };
			action.DeviceConfiguration = new FidoDeviceConfiguration
			{
				DeviceID = 4242,
				ModemConfiguration = new FidoDeviceModemConfiguration { GsmPhone1 = "+39123" },
				ListSamplerConfigurations = new List<FidoSamplerConfiguration> { new FidoSamplerConfiguration { SamplerID = 1 }, new FidoSamplerConfiguration { SamplerID = 2 } },
			};
			action.listReviewMeasures = new List<ReviewMeasure> { new ReviewMeasure { SamplerID = 3 } };
			action.listReviewPhoto = new List<ReviewPhoto> { new ReviewPhoto { PhotoPath = "a.jpg", PhotoState = 0 } };
			Assert.True(db.storeAction(action));
			// The action is stored a second time after renaming the point and replacing sampler 1
			// with sampler 3. The read below expects samplers {2, 3}, one measure and one photo,
			// not {1, 2, 3} or duplicates.
			action.ReviewInstallation.PointName = "PP-007";
			action.DeviceConfiguration.ListSamplerConfigurations.RemoveAt(0);
			action.DeviceConfiguration.ListSamplerConfigurations.Add(new FidoSamplerConfiguration { SamplerID = 3 });
			Assert.True(db.storeAction(action));
			// ReviewActionID is filled in by the first storeAction, and the second store keeps the
			// same id.
			Assert.True(db.updateActionState(action.ReviewActionID.Value, 2));
			// With true, the read carries the installation, device configuration, measures and
			// photos. The false read at the end of this block shows the installation is then left
			// null.
			ReviewAction read = db.getAction(action.ReviewActionID.Value, true);
			Assert.Equal(("anna", 1, 2), (read.Username, read.ActionMode, read.ActionState));
			Assert.Equal("PP-007", read.ReviewInstallation.PointName);
			Assert.Equal(4242, read.DeviceConfiguration.DeviceID);
			Assert.Equal("+39123", read.DeviceConfiguration.ModemConfiguration.GsmPhone1);
			// SamplerID is nullable, hence int?[]. The ids are sorted because the order the rows
			// come back in is not asserted.
			Assert.Equal(new int?[] { 2, 3 }, read.DeviceConfiguration.ListSamplerConfigurations.Select(s => s.SamplerID).OrderBy(i => i));
			Assert.Equal(3, Assert.Single(read.listReviewMeasures).SamplerID);
			Assert.Equal("a.jpg", Assert.Single(read.listReviewPhoto).PhotoPath);
			// The filter action sets only the username, so the match is on that field alone.
			// Exactly one action is expected, because storing twice did not create a second
			// action.
			Assert.Single(db.listActions(new ReviewAction { Username = "anna" }, false));
			Assert.Null(db.getAction(action.ReviewActionID.Value, false).ReviewInstallation);

			// Four installations whose names differ in prefix, number and suffix, to check which
			// ones the "pp 10" search picks up.
			foreach (var (point, name) in new[] { (1, "PP-001-0850"), (2, "PP-010-0850"), (3, "PPC-012-0853"), (4, "PP-010-0900") })
			{
				Assert.True(db.storeInstallation(new Installation { PointID = point, PointName = name, ZoneID = 1, PlantID = 1 }));
			}
			// Storing point 2 again updates the existing row: the search still returns two names,
			// and the first one now has the address.
			Assert.True(db.storeInstallation(new Installation { PointID = 2, PointName = "PP-010-0850", Address = "via Roma" }));
			// The test expects the lower-case "pp 10" to match both PP-010 names and neither
			// PP-001-0850 nor PPC-012-0853. The results come back in the order shown.
			var found = db.searchInstallations(new FilterInstallation { SearchElementLike = ISearchElements.getLikeElement("pp 10"), OrderByPoint = true, MaxResults = 30 });
			Assert.Equal(new[] { "PP-010-0850", "PP-010-0900" }, found.Select(i => i.PointName));
			Assert.Equal("via Roma", found[0].Address);
			// With MaxResults 1, the same two matches are cut down to a single result.
			Assert.Single(db.searchInstallations(new FilterInstallation { SearchElementLike = ISearchElements.getLikeElement("PP 10"), OrderByPoint = true, MaxResults = 1 }));
			Assert.Equal("PPC-012-0853", db.getInstallationByPoint(3).PointName);

			var kept = new FidoMeasure { PointID = 7, FromDateTime = new DateTime(2024, 5, 1, 10, 0, 0) };
			var deleted = new FidoMeasure { PointID = 7, FromDateTime = new DateTime(2024, 5, 2, 10, 0, 0) };
			// insertItem fills in MeasureID on each object, which is why the ids can be compared
			// below.
			Assert.True(db.insertItem(kept) && db.insertItem(deleted));
			FidoMeasure toDelete = db.getFidoMeasure(deleted.MeasureID.Value);
			// A StatusID of -1 marks the measure as deleted without removing its row.
			toDelete.StatusID = -1;
			Assert.True(db.updateItem(toDelete));
			// Filtering on StatusID 0 hides the deleted measure. Reading it by id still works, and
			// filtering by PointID alone returns both measures.
			Assert.Equal(new[] { kept.MeasureID }, db.listFidoMeasures(new FidoMeasure { StatusID = 0 }).Select(m => m.MeasureID));
			Assert.Equal(-1, db.getFidoMeasure(deleted.MeasureID.Value).StatusID);
			Assert.Equal(2, db.listFidoMeasures(new FidoMeasure { PointID = 7 }).Count);
			db.Dispose();
		}

		[Fact]
		public void FidoDatabaseListsDomainsAndAppConfigurations()
		{
			// This test uses the main database, not a per-domain one, so only unique names and ids
			// keep runs apart.
			FidoApp.Start();
			var db = new FidoDatabaseManager();
			string name = NewName();
			// A random id from 100000 up keeps each run's domain id apart from earlier rows.
			int id = new Random().Next(100000, int.MaxValue);
			Assert.True(db.insertItem(new Domain { DomainID = id, DomainName = name, DisplayName = "Sales" }));
			// A second domain with the same name but a new id is refused, so domain names must be
			// unique.
			Assert.False(db.insertItem(new Domain { DomainID = id + 1, DomainName = name }));
			Assert.Equal("Sales", db.getDomain(name).DisplayName);
			// The cast selects the lookup by id rather than the one by name.
			Assert.Equal(name, db.getDomain((int?)id).DomainName);
			Assert.Null(db.getDomain(NewName()));

			Assert.True(db.insertItem(new AppConfiguration { DomainID = id, ConfigurationKey = "Device.CycleOn", ConfigurationValue = "12" }));
			Assert.True(db.insertItem(new AppConfiguration { DomainID = id, ConfigurationKey = "Application.LocalMode", ConfigurationValue = "yes" }));
			// This row belongs to id + 1, whose domain was never created. Its insert still
			// succeeds, and the list below must leave it out, giving 2.
			Assert.True(db.insertItem(new AppConfiguration { DomainID = id + 1, ConfigurationKey = "Device.CycleOn", ConfigurationValue = "99" }));
			Assert.Equal(2, db.listAppConfigurations(new AppConfiguration { DomainID = id }).Count);
			Assert.Equal("12", db.getAppConfiguration(id, "Device.CycleOn").ConfigurationValue);
			db.Dispose();
		}

		[Fact]
		public void LoggedUserRightsAndTreePermissionsDecideWhatTheUserGets()
		{
			CoreContext context = FidoApp.Start();
			// Right class 10001 is allowed and 10002 denied. The two tree permissions limit which
			// installations the logged user sees in the search below.
			Domain domain = FidoAppData.AddDomainUser(context,
				new List<UserRight> { new UserRight { RightClassID = 10001, RightTypeID = UserRight.ALLOW }, new UserRight { RightClassID = 10002, RightTypeID = UserRight.DENY } },
				new List<TreePermission> { new TreePermission { ItemTypeID = 1, ItemID = 5, RightTypeID = 0 }, new TreePermission { ItemTypeID = 20, ItemID = 7, RightTypeID = 1 } });
			Assert.True(context.doLogin(domain.DomainID.Value, "anna", "secret", false, "it"));
			try
			{
				Assert.True(context.hasUserRight(10001));
				Assert.False(context.hasUserRight(10002));
				// A right class with no entry in the user's list is not granted.
				Assert.False(context.hasUserRight(1003));
				// The (point, zone, plant) triples are (1, 5, 8), (2, 5, 7) and (3, 6, 8).
				foreach (var (point, zone, plant) in new[] { (1, 5, 8), (2, 5, 7), (3, 6, 8) })
				{
					Assert.True(context.domainDatabaseManager.storeInstallation(new Installation { PointID = point, PointName = "PP-" + point, ZoneID = zone, PlantID = plant }));
				}
				var found = context.domainDatabaseManager.searchInstallations(new FilterInstallation { SearchElementLike = ISearchElements.getLikeElement("PP"), OrderByPoint = true });
				// Only point 1 is expected back. Point 2 shares its zone 5 but has plant 7, and
				// point 3 shares plant 8 but has zone 6.
				Assert.Equal(new[] { "PP-1" }, found.Select(i => i.PointName));
			}
			finally
			{
				// Logging out in finally means the next test in the collection starts with no user
				// logged.
				context.doLogout();
			}
		}

		[Fact]
		public void ApplicationConfigurationPopulateGivesTypedValues()
		{
			var configuration = new ApplicationConfiguration();
			AppConfiguration Item(string key, string value) => new AppConfiguration { ConfigurationKey = key, ConfigurationValue = value };
			configuration.Populate(new List<AppConfiguration> {
				Item("Device.CycleOn", "12"), Item("Device.CycleOff", "x"), Item("Application.LocalMode", " Si "),
				Item("Application.ContextType", "P"), Item("Sync.Period", "90"), Item("Sync.Delay", "2h"), Item("Sync.Clock", "1.30"),
				Item("List", "a; b,c"), Item("Numbers", "1,x,3"), Item("Device.Frequency", "60hz include-ac-filter"),
			});
			Assert.Equal(12, configuration.GetIntegerValue("Device.CycleOn", 27));
			// "x" does not parse, so the default given in the call is returned.
			Assert.Equal(3, configuration.GetIntegerValue("Device.CycleOff", 3));
			// " Si " is read as true, so the value is trimmed and that word counts as yes.
			Assert.True(configuration.LocalMode);
			Assert.Equal("P", configuration.ContextMode);
			// No key sets this flag, and it reads false.
			Assert.False(configuration.OperatorMeasureManaging);
			// A bare number is read as seconds, "2h" as hours, and "1.30" as hours and minutes,
			// giving 1:30:00.
			Assert.Equal(TimeSpan.FromSeconds(90), configuration.GetTimeSpanValue("Sync.Period", null));
			Assert.Equal(TimeSpan.FromHours(2), configuration.GetTimeSpanValue("Sync.Delay", null));
			Assert.Equal(new TimeSpan(1, 30, 0), configuration.GetTimeSpanValue("Sync.Clock", null));
			// When the key is missing, the default text "30m" is parsed the same way, giving 30
			// minutes.
			Assert.Equal(TimeSpan.FromMinutes(30), configuration.GetTimeSpanValue("Missing", "30m"));
			// Items are split on both ';' and ',' and trimmed, so "a; b,c" gives three items.
			Assert.Equal(new[] { "a", "b", "c" }, configuration.GetStringArrayValue("List"));
			// Items that do not parse as integers, such as "x", are dropped rather than failing
			// the array.
			Assert.Equal(new[] { 1, 3 }, configuration.GetIntegerArrayValue("Numbers"));
			var device = new FidoDeviceConfiguration();
			configuration.FillDeviceConfiguration(device);
			// CycleOff is expected to be 3 even though its configured text "x" does not parse.
			Assert.Equal((12, 3), (device.CycleOn, device.CycleOff));
			Assert.Equal(GalviNia.message.mask.IFrequencyMask.FREQUENCY_60HZ, device.FrequencyMode);
			// The device mask expected from the full frequency text, extra word included, is 16.
			Assert.Equal(16, device.DeviceMask);

			// A second Populate replaces the first set: CycleOn falls back to its default and
			// ContextMode to "C".
			configuration.Populate(new List<AppConfiguration> { Item("Device.CycleOff", "5") });
			Assert.Equal(27, configuration.GetIntegerValue("Device.CycleOn", 27));
			Assert.Equal("C", configuration.ContextMode);
		}

		[Fact]
		public void ConvertersTurnScheduleAndInstallationIntoDeviceAndScreenForms()
		{
			// The schedule runs tomorrow from 10:00 to 11:30, so it is still in the future when
			// converted.
			var schedule = new ScheduleEvent
			{
				PointName = "P1", PointID = 7, Cable = 5, Ac = 1, Username = "a-very-long-operator-name", ScheduleIndex = 4,
				FromDateTime = DateTime.Now.AddDays(1).Date.AddHours(10), ToDateTime = DateTime.Now.AddDays(1).Date.AddHours(11).AddMinutes(30),
				MeasureType = 2, PageType = 2, SamplerMask = 1, State = BinMeasureCalendarEvent.STATE_SCHEDULED,
			};
			BinMeasureCalendarEvent binEvent = Assert.Single(schedule.getBinMeasureCalendarEvent());
			// The operator name is cut to its first 15 characters.
			Assert.Equal("a-very-long-ope", binEvent.Operator);
			Assert.Equal(schedule.FromDateTime, binEvent.Key.BeginDateTime);
			binEvent.Index = 4;
			binEvent.State = BinMeasureCalendarEvent.STATE_SCHEDULED;

			// The reverse conversion takes DeviceID 4242 from the device configuration, since the
			// calendar event does not hold it.
			ScheduleEvent back = Assert.Single(new List<BinMeasureCalendarEvent> { binEvent }.toListFidoScheduleEvents(
				new FilterSchedule(), new FidoDeviceConfiguration { DeviceID = 4242, DeviceClass = 3 }, new Logger("test")));
			Assert.Equal(("P1", 7, 5, 1, 4242), (back.PointName, back.PointID, back.Cable, back.Ac, back.DeviceID));
			Assert.Equal((schedule.FromDateTime, schedule.ToDateTime), (back.FromDateTime, back.ToDateTime));

			var simple = Assert.Single(new List<ScheduleEvent> { back }.toListSimpleScheduleEvent());
			// ID 4 comes from ScheduleIndex, status 1 from the scheduled state, and 10:00 to 11:30
			// gives a duration of 1 hour 30 minutes.
			Assert.Equal((4, "P1", 1, 1, 30), (simple.scheduleID, simple.pointName, simple.scheduleStatus, simple.scheduleDurationHour, simple.scheduleDurationMinute));
			ScheduleEvent fromScreen = FidoJSDomainConverter.toFidoScheduleEvent(simple);
			Assert.Equal((schedule.FromDateTime, schedule.ToDateTime), (fromScreen.FromDateTime, fromScreen.ToDateTime));

			var installation = new Installation { PointID = 7, PointName = "PP-007", SystemID = 3, SystemName = "Rete", Cable = null, ShuntMilliAmpere = 30000 };
			var point = FidoJSDomainConverter.toSimplePoint(installation);
			// A null Cable becomes cableID -1, and an unset shunt voltage becomes 0.
			Assert.Equal((7, "PP-007", 3, -1, 30000, 0), (point.pointID, point.pointName, point.systemID, point.cableID, point.shuntMilliAmpere, point.shuntMilliVoltage));
			var txt = Assert.Single(new List<Installation> { installation }.ToTxtInstallations());
			Assert.Equal(("PP-007", 7, "Rete"), (txt.Point, txt.PointID, txt.System));
			Assert.Equal("PP-007", FidoDomainConverter.ToFidoInstallation(txt).PointName);

			var reviewInstallation = new ReviewInstallation();
			reviewInstallation.PopulateInstallation(new Installation { PointID = 7, Latitude = 45.5, Longitude = 9.25 });
			// The operation mask sets the battery flag and a point-address change. The expected
			// review has BatteryChange true and FilterChange false.
			var review = FidoDomainConverter.getTxtActivityUserReview(new ReviewAction { ActionMode = 1, ReviewInstallation = reviewInstallation,
				OperationMask = IOperationMask.OPERATION_SCOPE_ISSUE_DEVICE_BATTERY | IOperationMask.CHANGE_POINT_ADDRESS }, false);
			Assert.Equal((45.5, 9.25, true, false), (review.Latitude, review.Longitude, review.BatteryChange, review.FilterChange));
		}
	}
}
