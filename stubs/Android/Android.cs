// Stand-in for the Android and Java types of Xamarin.Android (Mono.Android; not to be had off a
// phone) that the Android head calls, with only those members and the ones the stand-in platform
// needs. Android's folders are mapped under the home folder of the user running the program
// ($HOME): the app's internal files folder is .NET's Personal folder, which is $HOME/Documents
// (made before the first activity is, as .NET finds no Personal folder until it exists); external
// storage is $HOME, so a public folder such as Documents is $HOME/Documents and the app's external
// files folder is $HOME/Android/data/<package>/files/<type>. The package is the namespace of the
// [Activity(MainLauncher = true)] activity (the entry assembly's name until the assembly that
// declares it is loaded). The main thread is one thread that runs, in order, what is posted to
// Looper.MainLooper through a Handler.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Android.Content
{
	public class Context
	{
		public virtual string PackageName => Android.App.Application.Context.PackageName;

		public virtual Java.IO.File FilesDir => Android.App.Application.Context.FilesDir;

		/// <summary>$HOME/Android/data/&lt;package&gt;/files[/type], made if missing.</summary>
		public virtual Java.IO.File GetExternalFilesDir(string type)
		{
			var files = new Java.IO.File(new Java.IO.File(new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory, "Android/data"), PackageName), "files");
			var directory = String.IsNullOrEmpty(type) ? files : new Java.IO.File(files, type);
			directory.Mkdirs();
			return directory;
		}
	}
}

namespace Android.App
{
	public class Application : Android.Content.Context
	{
		private static readonly Application context = new Application();

		private string packageName;

		public static Android.Content.Context Context => context;

		public override string PackageName
		{
			get
			{
				if (packageName == null)
				{
					packageName = launcherNamespace();
				}
				return packageName ?? Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
			}
		}

		public override Java.IO.File FilesDir
		{
			get
			{
				string personal = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				if (personal.Length == 0)
				{
					personal = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Documents");
					System.IO.Directory.CreateDirectory(personal);
				}
				return new Java.IO.File(personal);
			}
		}

		private static string launcherNamespace()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic || !assembly.GetReferencedAssemblies().Any(a => a.Name == typeof(Activity).Assembly.GetName().Name))
				{
					continue;
				}
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				Type launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
				if (launcher != null)
				{
					return launcher.Namespace;
				}
			}
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
	}

	public class Activity : Android.Content.Context
	{
		public Activity()
		{
			FilesDir.Mkdirs();
		}

		protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
		{
		}

		internal void performCreate(Android.OS.Bundle savedInstanceState)
		{
			OnCreate(savedInstanceState);
		}
	}

	/// <summary>What the system uses to drive an activity's lifecycle.</summary>
	public class Instrumentation
	{
		public virtual void CallActivityOnCreate(Activity activity, Android.OS.Bundle icicle)
		{
			activity.performCreate(icicle);
		}
	}
}

namespace Android.OS
{
	/// <summary>Saved instance state; a started activity gets none.</summary>
	public sealed class Bundle
	{
	}

	public static class Environment
	{
		public static readonly string DirectoryDocuments = "Documents";

		public static readonly string DirectoryPictures = "Pictures";

		public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			return new Java.IO.File(ExternalStorageDirectory, type);
		}
	}

	/// <summary>A thread's message loop. The main looper's thread is started on first use.</summary>
	public sealed class Looper
	{
		private static readonly Lazy<Looper> mainLooper = new Lazy<Looper>(() => new Looper("main"));

		[ThreadStatic]
		private static Looper current;

		private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

		public Thread Thread { get; }

		private Looper(string name)
		{
			Thread = new Thread(loop) { Name = name, IsBackground = true };
			Thread.Start();
		}

		public static Looper MainLooper => mainLooper.Value;

		public static Looper MyLooper()
		{
			return current;
		}

		internal void enqueue(Action action)
		{
			queue.Add(action);
		}

		private void loop()
		{
			current = this;
			foreach (Action action in queue.GetConsumingEnumerable())
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("UNCAUGHT ON " + Thread.Name + ": " + e);
				}
			}
		}
	}

	public class Handler
	{
		private readonly Looper looper;

		public Handler(Looper looper)
		{
			this.looper = looper;
		}

		public bool Post(Action action)
		{
			looper.enqueue(action);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			if (delayMillis <= 0)
			{
				return Post(action);
			}
			Timer timer = null;
			timer = new Timer(_ =>
			{
				timer.Dispose();
				looper.enqueue(action);
			});
			timer.Change(delayMillis, Timeout.Infinite);
			return true;
		}
	}
}

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		/// <summary>On a phone this rewrites the resource ids of library assemblies into the app's
		/// Resource class; no library here carries Android resources, so the ids stay as compiled.</summary>
		public static void UpdateIdValues()
		{
		}
	}
}

namespace Java.IO
{
	/// <summary>A path on this machine's file system, with Java's File semantics.</summary>
	public class File
	{
		private readonly string path;

		public File(string pathname)
		{
			path = pathname;
		}

		public File(File parent, string child)
		{
			path = parent.AbsolutePath + "/" + child.Trim('/');
		}

		public string AbsolutePath
		{
			get
			{
				string full = System.IO.Path.GetFullPath(path);
				return full.Length > 1 ? full.TrimEnd('/') : full;
			}
		}

		public bool Exists()
		{
			return System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
		}

		/// <summary>Deletes the file or empty folder; false when it is missing or cannot go.</summary>
		public bool Delete()
		{
			try
			{
				if (System.IO.File.Exists(AbsolutePath))
				{
					System.IO.File.Delete(AbsolutePath);
					return true;
				}
				if (System.IO.Directory.Exists(AbsolutePath))
				{
					System.IO.Directory.Delete(AbsolutePath, false);
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>Makes the folder and its missing parents; false when it already existed or
		/// could not be made.</summary>
		public bool Mkdirs()
		{
			if (Exists())
			{
				return false;
			}
			try
			{
				System.IO.Directory.CreateDirectory(AbsolutePath);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override string ToString()
		{
			return path;
		}
	}
}
