using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using AutomaLibrary.Controls;
using FidoUniversal.core;
using FidoUniversal.jsLayer;
using Xunit;

namespace Tests.FidoUniversal
{
	/// <summary>The app started as Android starts it (MainActivity), once per process, on a temporary
	/// home folder kept until the process ends.</summary>
	public static class FidoApp
	{
		private static readonly object gate = new object();
		private static string home;

		/// <summary>Points HOME (the app's storage) at the temporary home and gives the started app's
		/// context.</summary>
		public static CoreContext Start()
		{
			lock (gate)
			{
				if (home == null)
				{
					home = Path.Combine(Path.GetTempPath(), "fido-app-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(Path.Combine(home, "Documents"));
					AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(home, true); } catch (IOException) { } };
				}
				Environment.SetEnvironmentVariable("HOME", home);
				if (Xamarin.Forms.Application.Current == null || CoreContext.getInstance().viewController == null)
				{
					using var calls = new JsCalls();
					var created = new TaskCompletionSource<bool>();
					new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
					{
						try
						{
							var activity = new global::FidoUniversal.Droid.MainActivity();
							new Android.App.Instrumentation().CallActivityOnCreate(activity, new Android.OS.Bundle());
							created.SetResult(true);
						}
						catch (Exception e) { created.SetException(e); }
					});
					Assert.True(created.Task.Wait(TimeSpan.FromSeconds(30)));
					calls.Next("notifyChangeView", m => true);
				}
				return CoreContext.getInstance();
			}
		}
	}

	/// <summary>What the app calls in the page (HybridWebView.JsFunctionCalled) from its creation on.</summary>
	public sealed class JsCalls : IDisposable
	{
		private readonly BlockingCollection<(string name, Message message)> calls = new BlockingCollection<(string, Message)>();

		public JsCalls() { HybridWebView.JsFunctionCalled += onCall; }

		private void onCall(string name, object[] args)
		{
			if (args.Length == 1 && args[0] is Message message) calls.Add((name, message));
		}

		/// <summary>The next call of the function whose message matches, within 20 s.</summary>
		public Message Next(string function, Func<Message, bool> match)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(20);
			while (calls.TryTake(out var call, end - DateTime.UtcNow > TimeSpan.Zero ? end - DateTime.UtcNow : TimeSpan.Zero))
			{
				if (call.name == function && match(call.message)) return call.message;
			}
			throw new TimeoutException("no " + function);
		}

		public void Dispose() { HybridWebView.JsFunctionCalled -= onCall; }
	}
}

namespace Tests.FidoUniversal
{
	/// <summary>The page's side: the messages it hands to the started app's jsCall callback, and the
	/// app's answers to them.</summary>
	public static class Page
	{
		private static int requestId = 1000;

		/// <summary>Hands the message to the page's jsCall callback, as the page does; gives its request id.</summary>
		public static int Send(CoreContext context, int mode, object data, string operationName = null)
		{
			int id = System.Threading.Interlocked.Increment(ref requestId);
			string json = Newtonsoft.Json.JsonConvert.SerializeObject(new { operationMode = mode, operationName, requestId = id, data });
			Assert.True(context.viewController.WebView.InvokeCallback("jsCall", json));
			return id;
		}

		/// <summary>Runs the operation (mode 3) and gives its notifyCallback answer.</summary>
		public static Message Call(CoreContext context, JsCalls calls, string operationName, object data)
		{
			int id = Send(context, 3, data, operationName);
			return calls.Next("notifyCallback", m => m.requestId == id);
		}

		/// <summary>The connections this machine holds open to the port, as their client.</summary>
		public static int Established(int port)
		{
			return System.Linq.Enumerable.Count(System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
				c => c.RemoteEndPoint.Port == port && c.State == System.Net.NetworkInformation.TcpState.Established);
		}

		/// <summary>Sends a move of the given mode and gives the view shown next, past the progress view.</summary>
		public static Message View(CoreContext context, JsCalls calls, int mode, object data)
		{
			Send(context, mode, data);
			return calls.Next("notifyChangeView", m => m.routeUrl != "loading-progress");
		}
	}

	public static class FidoAppData
	{
		/// <summary>Stores, in the started app's databases, a new domain holding one user "anna" with
		/// password "secret" and the given rights and tree permissions; gives the domain.</summary>
		public static global::FidoUniversal.domain.Domain AddDomainUser(CoreContext context,
			System.Collections.Generic.List<global::FidoUniversal.domain.UserRight> rights = null,
			System.Collections.Generic.List<global::FidoUniversal.domain.TreePermission> permissions = null)
		{
			var domain = new global::FidoUniversal.domain.Domain { DomainID = new Random().Next(100000, int.MaxValue), DomainName = "d" + Guid.NewGuid().ToString("N").Substring(0, 12), DisplayName = "Sales" };
			Assert.True(context.mainDatabaseManager.insertItem(domain));
			var user = new global::FidoUniversal.domain.FidoUser
			{
				Username = "anna", Name = "Anna", ListRights = rights, ListPermissions = permissions,
				Password = global::FidoUniversal.webprotection.domain.LoginUser.getMd5(new global::FidoUniversal.webprotection.domain.LoginUser { Domain = domain.DomainName, Username = "anna", Password = "secret" }),
			};
			var users = new GalviNia.utility.HashMap<string, global::FidoUniversal.domain.FidoUser>();
			users["anna"] = user;
			var db = new global::FidoUniversal.db.DomainDatabaseManager(domain.DomainName);
			Assert.True(db.storeListUsers(users, null, null));
			db.Dispose();
			return domain;
		}
	}
}
