// Plays Android for the app: starts the [Activity(MainLauncher = true)] activity of the Android
// head on the main looper, as Android starts an app, and bridges the web view to the console.
// Each line read from standard input is one JSON Message handed to the page's "jsCall" callback;
// each CallJsFunction is written to standard output as one JSON line
// {"function": name, "argument": the argument (an array when there are several)}. Standard
// output carries only those lines; the app's log and the stand-ins write to standard error.
// When standard input ends, the program ends as soon as the page has had nothing for two seconds
// (what was typed last may still be answering).
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using AutomaLibrary.Controls;
using Newtonsoft.Json;

namespace Launcher
{
	public static class Program
	{
		/// <summary>The Android head's assembly, the app's package.</summary>
		private const string APP_ASSEMBLY = "FidoUniversalDroid";

		private const int QUIET_MILLISECONDS = 2000;

		public static void Main()
		{
			var output = new object();
			long lastCall = Environment.TickCount64;
			HybridWebView.JsFunctionCalled += (name, arguments) =>
			{
				lock (output)
				{
					Console.Out.WriteLine(Line(name, arguments));
					Console.Out.Flush();
				}
				Interlocked.Exchange(ref lastCall, Environment.TickCount64);
			};
			HybridWebView webView = Start();
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				try
				{
					if (line.Trim().Length > 0 && !webView.InvokeCallback("jsCall", line))
					{
						Console.Error.WriteLine("NO jsCall CALLBACK");
					}
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("jsCall FAILED ON " + line + ": " + e);
				}
			}
			Interlocked.Exchange(ref lastCall, Environment.TickCount64);
			while (Environment.TickCount64 - Interlocked.Read(ref lastCall) < QUIET_MILLISECONDS)
			{
				Thread.Sleep(100);
			}
		}

		/// <summary>One CallJsFunction as a JSON line.</summary>
		private static string Line(string name, object[] arguments)
		{
			return JsonConvert.SerializeObject(new { function = name, argument = arguments.Length == 1 ? arguments[0] : arguments });
		}

		/// <summary>Starts the MainLauncher activity on the main looper and waits until its web
		/// view has loaded its page (a user types only into a loaded page), at most a minute; gives the
		/// web view.</summary>
		public static HybridWebView Start()
		{
			Type activityType = Assembly.Load(APP_ASSEMBLY).GetTypes()
				.Single(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
			var loaded = new ManualResetEventSlim();
			Exception fault = null;
			HybridWebView webView = null;
			new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
			{
				try
				{
					var activity = (Android.App.Activity)Activator.CreateInstance(activityType);
					new Android.App.Instrumentation().CallActivityOnCreate(activity, null);
					webView = HybridWebView.Current;
					webView.LoadFinished += (s, e) => loaded.Set();
				}
				catch (Exception e)
				{
					fault = e;
					loaded.Set();
				}
			});
			if (!loaded.Wait(TimeSpan.FromMinutes(1)))
			{
				throw new TimeoutException("The page of " + activityType.FullName + " did not load");
			}
			if (fault != null)
			{
				throw new InvalidOperationException("The activity " + activityType.FullName + " did not start", fault);
			}
			return webView;
		}
	}
}
