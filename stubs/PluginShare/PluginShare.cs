// Stand-in for the Plugin.Share and Plugin.ShareFile packages (the phone's share sheet; not
// served), with only the members this project calls. Sharing a file writes
// "SHARE FILE <path> [<title>]" as one line to standard error.
using System;
using Plugin.ShareFile.Abstractions;

namespace Plugin.Share.Abstractions
{
	public class ShareMessage
	{
		public string Title { get; set; }
		public string Text { get; set; }
		public string Url { get; set; }
	}
}

namespace Plugin.ShareFile.Abstractions
{
	public interface IShareFile
	{
		void ShareLocalFile(string localFilePath, string title = "", object view = null);
	}
}

namespace Plugin.ShareFile
{
	public static class CrossShareFile
	{
		public static IShareFile Current { get; } = new ConsoleShareFile();
	}

	internal class ConsoleShareFile : IShareFile
	{
		public void ShareLocalFile(string localFilePath, string title = "", object view = null)
		{
			Console.Error.WriteLine(String.IsNullOrEmpty(title) ? "SHARE FILE " + localFilePath : "SHARE FILE " + localFilePath + " " + title);
		}
	}
}
