/*
 * Drives the layer that takes the page's calls. Operations are looked up by name, run through the
 * jsCall callback, and answered through notifyCallback. The view manager's forward, back and
 * revert moves are checked on their own. The action flow is driven by the operation modes that the
 * Page helpers send: 4 for the main view, 5 to start an action, 1 for next, 2 for back and 6 for
 * an extra view. Tests that log in log out in finally, so the shared app is left with no user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FidoUniversal.core;
using FidoUniversal.core.operation;
using FidoUniversal.core.operation.message;
using FidoUniversal.domain;
using FidoUniversal.jsLayer;
using FidoUniversal.ui;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.FidoUniversal.Page;

namespace Tests.FidoUniversal
{
	[Collection("App")]
	public class OperationTests
	{
		[Fact]
		public void OperationUtilBuildsMessageOperationsByName()
		{
			CoreContext context = FidoApp.Start();
			var message = new Message { operationName = "SearchPoints" };
			var operation = Assert.IsType<SearchPoints>(OperationUtil.getMessageOperation(message, context));
			Assert.Same(message, operation.OperationMessage);
			// A name that matches no class gives null rather than throwing.
			Assert.Null(OperationUtil.getMessageOperation(new Message { operationName = "NoSuchOperation" }, context));
			// The name of the generic base class also gives null, so only concrete operations are
			// built.
			Assert.Null(OperationUtil.getMessageOperation(new Message { operationName = "MessageOperation`1" }, context));
		}

		[Fact]
		public void MessageOperationReadsJsonDataAndAnswersThroughNotifyCallback()
		{
			CoreContext context = FidoApp.Start();
			Domain domain = FidoAppData.AddDomainUser(context);
			using var calls = new JsCalls();
			try
			{
				Message failed = Call(context, calls, "LoginUser", new { domainID = domain.DomainID, username = "anna", password = "wrong" });
				Assert.False(failed.success);
				Assert.False(context.isUserLogged());
				// Null data makes the operation throw. The error comes back as an answer with
				// ERROR_EXCEPTION instead of escaping the callback.
				Message thrown = Call(context, calls, "LoginUser", null);
				Assert.Equal((false, BaseOperation.ERROR_EXCEPTION), (thrown.success, thrown.error));

				Message done = Call(context, calls, "LoginUser", new { domainID = domain.DomainID, username = "anna", password = "secret", language = "it" });
				Assert.True(done.success);
				Assert.Equal("anna", context.getUserInfo().Username);
				Assert.Equal("Sales", context.getCurrentDomainName());

				// The domain database is exported by its domain name, not its display name.
				string export = System.IO.Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Android/data/FidoUniversal.Droid/files/Fido/FidoDB_Export.db3");
				// An old export file is deleted first, so the check below can only read the file
				// this call writes.
				if (System.IO.File.Exists(export)) System.IO.File.Delete(export);
				Assert.True(Call(context, calls, "ExportDatabase", new { mainDatabase = false }).success);
				using var exported = new SQLite.SQLiteConnection(export);
				Assert.Equal("anna", exported.ExecuteScalar<string>("select Username from tblUser"));
			}
			finally
			{
				context.doLogout();
			}
		}

		[Fact]
		public void ViewManagerMovesThroughAnActionsViews()
		{
			var views = new ViewManager();
			views.init();
			// An action number the manager does not know is refused and leaves the views
			// unchanged.
			Assert.False(views.onActionStart(999));
			Assert.True(views.onActionStart(1));
			Assert.Equal("tlc-installation-config", views.getCurrentView().RootUrl);
			Assert.Equal("tlc-installation-secondary", views.getNextView().RootUrl);
			Assert.Equal("tlc-modem-config", views.getNextView().RootUrl);
			// The revert undoes the last move, from the modem view back to the secondary
			// installation view.
			views.revertChangeView();
			Assert.Equal("tlc-installation-secondary", views.getCurrentView().RootUrl);
			Assert.Equal("tlc-installation-config", views.getPrevView().RootUrl);
			Assert.Null(views.getPrevView());
			views.revertChangeView();
			Assert.Equal("tlc-installation-config", views.getCurrentView().RootUrl);

			Assert.Equal("app-config", views.getViewByKey("app-config").RootUrl);
			Assert.Equal("app-config", views.getCurrentView().RootUrl);
			// After a jump to an extra view, next goes back to the action's current view, not
			// further.
			Assert.Equal("tlc-installation-config", views.getNextView().RootUrl);
			views.getViewByKey("device-connect");
			// A revert after a jump also goes back to the action's view, and next then carries on
			// in the action.
			views.revertChangeView();
			Assert.Equal("tlc-installation-config", views.getCurrentView().RootUrl);
			Assert.Equal("tlc-installation-secondary", views.getNextView().RootUrl);

			// Started from an extra view, an action shows its own views and "next" stays in it.
			views.getViewByKey("main");
			Assert.True(views.onActionStart(1));
			Assert.Equal("tlc-installation-config", views.getCurrentView().RootUrl);
			Assert.Equal("tlc-installation-secondary", views.getNextView().RootUrl);
		}

		[Fact]
		public void StoreAppConfigurationChangesTheLanguageAlsoWithNoUserLogged()
		{
			CoreContext context = FidoApp.Start();
			context.doLogout();
			using var calls = new JsCalls();
			// The other language is chosen, so the change is visible whichever one was current.
			string language = context.CurrentLanguage == "it" ? "en" : "it";
			Assert.True(Call(context, calls, "StoreAppConfiguration", new { language, listAppConfigurations = new object[0] }).success);
			Assert.Equal(language, context.CurrentLanguage);
		}

		[Fact]
		public void OnOperationStartsStepsOpensAndAbortsActions()
		{
			CoreContext context = FidoApp.Start();
			Domain domain = FidoAppData.AddDomainUser(context);
			context.selectDomain(domain);
			using var calls = new JsCalls();
			string View(int mode, object data) => Page.View(context, calls, mode, data).routeUrl;

			Assert.Equal("main", View(4, null));
			// Action 5 lists the measures to sync; with none its first view is skipped.
			Assert.Equal("server-synchronization", View(5, 5));
			Assert.Equal("main", View(4, null));
			// Going back to main leaves the action stored with state 2.
			Assert.Equal(2, context.domainDatabaseManager.listActions(new ReviewAction { ActionMode = 5 }, false).Single().ActionState);

			var measure = new FidoMeasure { PointID = 7, PointName = "PP-007", FromDateTime = new DateTime(2024, 5, 1, 10, 0, 0) };
			Assert.True(context.domainDatabaseManager.insertItem(measure));
			// With one measure stored, the list view is now shown, so the send is followed by a
			// wait for that route.
			Send(context, 5, 5);
			Message list = calls.Next("notifyChangeView", m => m.routeUrl == "op-list-measure");
			Assert.Equal(measure.MeasureID, (int)JObject.FromObject(list.data)["listMeasures"].Single()["measureID"]);
			// Mode 1 with the selected measure moves on, and the selection becomes the action's
			// measures to sync.
			Assert.Equal("server-synchronization", View(1, new[] { new { measureID = measure.MeasureID, measureSelected = true } }));
			Assert.Equal(measure.MeasureID, context.currentAction.ListMeasuresToSync.Single().MeasureID);
			Assert.Equal("op-list-measure", View(2, null));
			Assert.Equal("app-config", View(6, "app-config"));
			// Sending the same extra view again, followed by a back, still returns to the action's
			// list view.
			Send(context, 6, "app-config");
			Assert.Equal("op-list-measure", View(2, null));
			// Mode 4 with "login" goes to the login view and ends the user's session.
			Assert.Equal("login", View(4, "login"));
			Assert.False(context.isUserLogged());
		}
	}
}
