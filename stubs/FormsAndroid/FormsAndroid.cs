// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android, which needs
// Mono.Android), with only what the Android head calls: Forms.Init and FormsAppCompatActivity. It
// is headless: pages are never drawn. Forms.Init gives Xamarin.Forms a headless IPlatformServices
// (work for the main thread runs on the Android main looper's thread; timers post there; the
// theme is light; the platform is Android) and registers, with DependencyService, the system
// styles and a store for Application.Properties kept in the app's isolated storage
// (<files>/.config/.isolated-storage/PropertyStore.forms, <files> being
// Application.Context.FilesDir). LoadApplication makes the application current, starts it and
// sends Appearing to its main page, as a phone showing it would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
			Device.PlatformServices = new HeadlessPlatformServices();
			Device.Info = new HeadlessDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResourcesProvider>();
			DependencyService.Register<IDeserializer, HeadlessDeserializer>();
			IsInitialized = true;
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		protected void LoadApplication(Application application)
		{
			if (application == null)
			{
				throw new ArgumentNullException(nameof(application));
			}
			Application.Current = application;
			application.SendStart();
			application.MainPage?.SendAppearing();
		}
	}

	internal class HeadlessPlatformServices : IPlatformServices
	{
		private static readonly HttpClient http = new HttpClient();

		private readonly global::Android.OS.Handler mainHandler = new global::Android.OS.Handler(global::Android.OS.Looper.MainLooper);

		public bool IsInvokeRequired => global::Android.OS.Looper.MyLooper() != global::Android.OS.Looper.MainLooper;

		/// <summary>
		/// This stub always reports Light, whereas Xamarin.Forms on Android reads the system's
		/// night mode.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public string RuntimePlatform => Device.Android;

		public void BeginInvokeOnMainThread(Action action)
		{
			mainHandler.Post(action);
		}

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			mainHandler.PostDelayed(() =>
			{
				if (callback())
				{
					StartTimer(interval, callback);
				}
			}, (long)interval.TotalMilliseconds);
		}

		public Ticker CreateTicker()
		{
			return new HeadlessTicker(mainHandler);
		}

		public Assembly[] GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		public string GetHash(string input)
		{
			return GetMD5Hash(input);
		}

		public string GetMD5Hash(string input)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
				return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
			}
		}

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro:
					return useOldSizes ? 9 : 10;
				case NamedSize.Small:
					return useOldSizes ? 12 : 14;
				case NamedSize.Medium:
					return useOldSizes ? 14 : 17;
				case NamedSize.Large:
					return useOldSizes ? 18 : 22;
				case NamedSize.Body:
				case NamedSize.Subtitle:
					return 16;
				case NamedSize.Caption:
					return 12;
				case NamedSize.Title:
					return 24;
				case NamedSize.Header:
					return 96;
				default:
					return 14;
			}
		}

		public Color GetNamedColor(string name)
		{
			return Color.Default;
		}

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			HttpResponseMessage response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
		}

		public IIsolatedStorageFile GetUserStoreForApplication()
		{
			return new HeadlessIsolatedStorageFile();
		}

		public void OpenUriAction(Uri uri)
		{
			// This stub only logs the URI, whereas Xamarin.Forms on Android starts an activity to
			// view it.
			Console.Error.WriteLine("OPEN URI " + uri);
		}

		public void QuitApplication()
		{
			Console.Error.WriteLine("QUIT APPLICATION");
		}

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			// This stub always gives a zero size, whereas Xamarin.Forms on Android measures the
			// view through its native renderer.
			return new SizeRequest(Size.Zero);
		}
	}

	/// <summary>Animation ticks every 16 ms on the main thread while enabled.</summary>
	internal class HeadlessTicker : Ticker
	{
		private readonly global::Android.OS.Handler mainHandler;
		private Timer timer;

		public HeadlessTicker(global::Android.OS.Handler mainHandler)
		{
			this.mainHandler = mainHandler;
		}

		protected override void EnableTimer()
		{
			timer = new Timer(_ => mainHandler.Post(() => SendSignals()), null, 16, 16);
		}

		protected override void DisableTimer()
		{
			timer?.Dispose();
			timer = null;
		}
	}

	/// <summary>A 1080x1920 phone screen at 3 pixels per unit, held upright.</summary>
	internal class HeadlessDeviceInfo : DeviceInfo
	{
		public HeadlessDeviceInfo()
		{
			CurrentOrientation = DeviceOrientation.Portrait;
		}

		/// <summary>
		/// These screen values are fixed in this stub, whereas on Android they come from the real
		/// display's metrics.
		/// </summary>
		public override Size PixelScreenSize => new Size(1080, 1920);

		public override Size ScaledScreenSize => new Size(360, 640);

		public override double ScalingFactor => 3;
	}

	/// <summary>The device styles (Device.Styles) as label font sizes.</summary>
	internal class HeadlessSystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			var resources = new ResourceDictionary();
			resources[Device.Styles.TitleStyleKey] = labelStyle(24);
			resources[Device.Styles.SubtitleStyleKey] = labelStyle(16);
			resources[Device.Styles.BodyStyleKey] = labelStyle(16);
			resources[Device.Styles.CaptionStyleKey] = labelStyle(12);
			resources[Device.Styles.ListItemTextStyleKey] = labelStyle(16);
			resources[Device.Styles.ListItemDetailTextStyleKey] = labelStyle(14);
			return resources;
		}

		private static Style labelStyle(double fontSize)
		{
			var style = new Style(typeof(Label));
			style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
			return style;
		}
	}

	/// <summary>Application.Properties kept as PropertyStore.forms in the isolated storage.</summary>
	internal class HeadlessDeserializer : IDeserializer
	{
		private const string PROPERTY_STORE = "PropertyStore.forms";

		public async Task<IDictionary<string, object>> DeserializePropertiesAsync()
		{
			var store = new HeadlessIsolatedStorageFile();
			if (!await store.GetFileExistsAsync(PROPERTY_STORE).ConfigureAwait(false))
			{
				return null;
			}
			using (Stream stream = await store.OpenFileAsync(PROPERTY_STORE, FileMode.Open, FileAccess.Read).ConfigureAwait(false))
			{
				if (stream.Length == 0)
				{
					return null;
				}
				return (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
			}
		}

		public async Task SerializePropertiesAsync(IDictionary<string, object> properties)
		{
			var store = new HeadlessIsolatedStorageFile();
			string temporary = PROPERTY_STORE + ".tmp";
			using (Stream stream = await store.OpenFileAsync(temporary, FileMode.Create, FileAccess.Write).ConfigureAwait(false))
			{
				new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
			}
			store.replace(temporary, PROPERTY_STORE);
		}
	}

	/// <summary>The app's isolated storage: the folder .config/.isolated-storage under the app's
	/// internal files folder.</summary>
	internal class HeadlessIsolatedStorageFile : IIsolatedStorageFile
	{
		private readonly string root = Path.Combine(global::Android.App.Application.Context.FilesDir.AbsolutePath, ".config", ".isolated-storage");

		private string full(string path)
		{
			Directory.CreateDirectory(root);
			return Path.Combine(root, path.TrimStart('/'));
		}

		public Task CreateDirectoryAsync(string path)
		{
			Directory.CreateDirectory(full(path));
			return Task.FromResult(true);
		}

		public Task<bool> GetDirectoryExistsAsync(string path)
		{
			return Task.FromResult(Directory.Exists(full(path)));
		}

		public Task<bool> GetFileExistsAsync(string path)
		{
			return Task.FromResult(File.Exists(full(path)));
		}

		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
		{
			return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(full(path))));
		}

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
		{
			return Task.FromResult<Stream>(new FileStream(full(path), mode, access));
		}

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
		{
			return Task.FromResult<Stream>(new FileStream(full(path), mode, access, share));
		}

		internal void replace(string source, string destination)
		{
			if (File.Exists(full(destination)))
			{
				File.Delete(full(destination));
			}
			File.Move(full(source), full(destination));
		}
	}
}
