// Stand-in for the Xam.Plugin.Media package (the phone's camera; not served), with only the
// members this project calls. The camera is always there; taking a photo writes a blank 8x8 white
// JPEG to the app's external Pictures folder (Application.Context.GetExternalFilesDir("Pictures")),
// in the sub-folder and under the name asked for ("IMG_yyyyMMdd_HHmmss.jpg" when none), with
// "_1", "_2", ... added before the extension when that name is taken.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
	public class StoreCameraMediaOptions
	{
		public string Directory { get; set; }
		public string Name { get; set; }
	}

	public class MediaFile
	{
		public MediaFile(string path)
		{
			Path = path;
		}

		public string Path { get; }
	}

	public interface IMedia
	{
		Task<bool> Initialize();
		bool IsCameraAvailable { get; }
		bool IsTakePhotoSupported { get; }
		Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
	}
}

namespace Plugin.Media
{
	public static class CrossMedia
	{
		public static IMedia Current { get; } = new BlankCamera();
	}

	internal class BlankCamera : IMedia
	{
		private static readonly byte[] BLANK_JPEG = Convert.FromBase64String(
			"/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAgGBgcGBQgHBwcJCQgKDBQNDAsLDBkSEw8UHRofHh0aHBwgJC4nICIsIxwcKDcpLDAxNDQ0Hyc5PTgyPC4zNDL/" +
			"wAALCAAIAAgBAREA/8QAFAABAAAAAAAAAAAAAAAAAAAAB//EABQQAQAAAAAAAAAAAAAAAAAAAAD/2gAIAQEAAD8Af3//2Q==");

		public Task<bool> Initialize()
		{
			return Task.FromResult(true);
		}

		public bool IsCameraAvailable => true;

		public bool IsTakePhotoSupported => true;

		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
		{
			return Task.Run(() =>
			{
				string folder = Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).AbsolutePath;
				if (!String.IsNullOrEmpty(options?.Directory))
				{
					folder = System.IO.Path.Combine(folder, options.Directory);
				}
				System.IO.Directory.CreateDirectory(folder);
				string name = String.IsNullOrEmpty(options?.Name) ? String.Format("IMG_{0:yyyyMMdd_HHmmss}.jpg", DateTime.Now) : options.Name;
				string path = uniquePath(folder, name);
				File.WriteAllBytes(path, BLANK_JPEG);
				return new MediaFile(path);
			});
		}

		private static string uniquePath(string folder, string name)
		{
			string path = System.IO.Path.Combine(folder, name);
			string stem = System.IO.Path.GetFileNameWithoutExtension(name);
			string extension = System.IO.Path.GetExtension(name);
			for (int i = 1; File.Exists(path); i++)
			{
				path = System.IO.Path.Combine(folder, stem + "_" + i + extension);
			}
			return path;
		}
	}
}
