// Stand-in for AutomaLibrary.Controls.HybridWebView (a private library's web view that runs a
// page from the app's assets and bridges it to native code; not served). It shows nothing: it is
// the seam a host drives instead of a browser. The page's calls into native code reach the
// callbacks registered with RegisterCallback through InvokeCallback; native calls into the page
// (CallJsFunction) are raised as the static event JsFunctionCalled. LoadFromContent records the
// page and raises LoadFinished on the main thread, as a finished page load would.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AutomaLibrary.Controls
{
	public class HybridWebView : View
	{
		private readonly Dictionary<string, Action<string>> callbacks = new Dictionary<string, Action<string>>();

		/// <summary>The web view created last; the app has one.</summary>
		public static HybridWebView Current { get; private set; }

		/// <summary>Raised for every CallJsFunction with the function name and its arguments.</summary>
		public static event Action<string, object[]> JsFunctionCalled;

		public event EventHandler LoadFinished;

		/// <summary>The content name given to the last LoadFromContent (e.g. "www/index.html").</summary>
		public string ContentName { get; private set; }

		public HybridWebView()
		{
			Current = this;
		}

		public void RegisterCallback(string name, Action<string> action)
		{
			lock (callbacks)
			{
				callbacks[name] = action;
			}
		}

		/// <summary>Hands data (a JSON string) to the callback registered as name, on the caller's
		/// thread, as the page's bridge thread would; false when no such callback is registered.</summary>
		public bool InvokeCallback(string name, string data)
		{
			Action<string> action;
			lock (callbacks)
			{
				if (!callbacks.TryGetValue(name, out action))
				{
					return false;
				}
			}
			action(data);
			return true;
		}

		public void CallJsFunction(string funcName, params object[] parameters)
		{
			JsFunctionCalled?.Invoke(funcName, parameters ?? new object[0]);
		}

		public void LoadFromContent(string contentFullName)
		{
			ContentName = contentFullName;
			Device.BeginInvokeOnMainThread(() => LoadFinished?.Invoke(this, EventArgs.Empty));
		}
	}
}
