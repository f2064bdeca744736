// Stand-in for the PCLStorage package (not served): a working replacement over System.IO with
// only the members this project calls. Local storage is the folder of the user running the
// program ($HOME), as an Android app's files folder would be.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
	/// <summary>
	/// Maps the PCLStorage interfaces straight onto System.IO: FileSystem.Current gives folder and
	/// file objects that hold only a path and touch the disk at each call. Every async member does
	/// its work at once and returns an already finished task, ignoring the cancellation token,
	/// which PCLStorage checks before working.
	/// </summary>
	public enum FileAccess { Read, ReadAndWrite }
	public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }
	public enum NameCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists }
	public enum ExistenceCheckResult { NotFound, FileExists, FolderExists }

	public static class PortablePath
	{
		public static char DirectorySeparatorChar => Path.DirectorySeparatorChar;

		public static string Combine(params string[] paths) => Path.Combine(paths);
	}

	public interface IFile
	{
		string Name { get; }
		string Path { get; }
		Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default(CancellationToken));
		Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));
		Task RenameAsync(string newName, NameCollisionOption collisionOption = NameCollisionOption.FailIfExists, CancellationToken cancellationToken = default(CancellationToken));
		Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default(CancellationToken));
	}

	public interface IFolder
	{
		string Name { get; }
		string Path { get; }
		Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken));
		Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken));
		Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default(CancellationToken));
		Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken));
		Task<IFolder> GetFolderAsync(string name, CancellationToken cancellationToken = default(CancellationToken));
		Task<IList<IFolder>> GetFoldersAsync(CancellationToken cancellationToken = default(CancellationToken));
		Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default(CancellationToken));
		Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));
	}

	public interface IFileSystem
	{
		IFolder LocalStorage { get; }
		Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken));
		Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken));
	}

	public static class FileSystem
	{
		public static IFileSystem Current { get; } = new LocalFileSystem();
	}

	internal class LocalFileSystem : IFileSystem
	{
		public IFolder LocalStorage => new LocalFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal));

		public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken))
			=> Task.FromResult<IFile>(File.Exists(path) ? new LocalFile(path) : null);

		public Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken))
			=> Task.FromResult<IFolder>(Directory.Exists(path) ? new LocalFolder(path) : null);
	}

	internal class LocalFile : IFile
	{
		public LocalFile(string path) { Path = path; }

		public string Name => System.IO.Path.GetFileName(Path);
		public string Path { get; private set; }

		public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (fileAccess == FileAccess.Read)
				return Task.FromResult<Stream>(File.Open(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
			return Task.FromResult<Stream>(File.Open(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete));
		}

		public Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			if (!File.Exists(Path)) throw new FileNotFoundException(Path);
			File.Delete(Path);
			return Task.CompletedTask;
		}

		public Task RenameAsync(string newName, NameCollisionOption collisionOption = NameCollisionOption.FailIfExists, CancellationToken cancellationToken = default(CancellationToken))
			=> MoveAsync(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), newName), collisionOption, cancellationToken);

		public Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Any option other than FailIfExists deletes the existing target, so
			// GenerateUniqueName replaces it here; PCLStorage instead moves the file to a free
			// "name (2)" style name. RenameAsync passes its option through to this same path.
			if (File.Exists(newPath))
			{
				if (collisionOption == NameCollisionOption.FailIfExists) throw new IOException("File already exists: " + newPath);
				File.Delete(newPath);
			}
			File.Move(Path, newPath);
			Path = newPath;
			return Task.CompletedTask;
		}
	}

	internal class LocalFolder : IFolder
	{
		public LocalFolder(string path) { Path = path; }

		public string Name => System.IO.Path.GetFileName(Path.TrimEnd(System.IO.Path.DirectorySeparatorChar));
		public string Path { get; }

		private string Child(string name) => System.IO.Path.Combine(Path, name);

		public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken))
		{
			string path = Child(desiredName);
			if (File.Exists(path))
			{
				if (option == CreationCollisionOption.FailIfExists) throw new IOException("File already exists: " + path);
				if (option == CreationCollisionOption.OpenIfExists) return Task.FromResult<IFile>(new LocalFile(path));
				if (option == CreationCollisionOption.GenerateUniqueName)
				{
					string name = System.IO.Path.GetFileNameWithoutExtension(desiredName), ext = System.IO.Path.GetExtension(desiredName);
					for (int i = 2; File.Exists(path); i++) path = Child(name + " (" + i + ")" + ext);
				}
			}
			Directory.CreateDirectory(Path);
			File.Create(path).Dispose();
			return Task.FromResult<IFile>(new LocalFile(path));
		}

		public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			string path = Child(name);
			if (!File.Exists(path)) throw new FileNotFoundException(path);
			return Task.FromResult<IFile>(new LocalFile(path));
		}

		public Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default(CancellationToken))
			=> Task.FromResult<IList<IFile>>(Directory.GetFiles(Path).Select(f => (IFile)new LocalFile(f)).ToList());

		public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken))
		{
			string path = Child(desiredName);
			// An existing folder with GenerateUniqueName (or OpenIfExists) is simply reused here,
			// since CreateDirectory leaves it as it is; PCLStorage makes a new folder under a
			// "name (2)" style name for GenerateUniqueName.
			if (Directory.Exists(path))
			{
				if (option == CreationCollisionOption.FailIfExists) throw new IOException("Folder already exists: " + path);
				if (option == CreationCollisionOption.ReplaceExisting) Directory.Delete(path, true);
			}
			Directory.CreateDirectory(path);
			return Task.FromResult<IFolder>(new LocalFolder(path));
		}

		public Task<IFolder> GetFolderAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			string path = Child(name);
			if (!Directory.Exists(path)) throw new DirectoryNotFoundException(path);
			return Task.FromResult<IFolder>(new LocalFolder(path));
		}

		public Task<IList<IFolder>> GetFoldersAsync(CancellationToken cancellationToken = default(CancellationToken))
			=> Task.FromResult<IList<IFolder>>(Directory.GetDirectories(Path).Select(f => (IFolder)new LocalFolder(f)).ToList());

		public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			string path = Child(name);
			return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists
				: Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
		}

		public Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			if (!Directory.Exists(Path)) throw new DirectoryNotFoundException(Path);
			Directory.Delete(Path, true);
			return Task.CompletedTask;
		}
	}
}
