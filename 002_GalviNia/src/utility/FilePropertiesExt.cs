using GalviNia.io;
using TorneLor.propertie;

namespace GalviNia.utility
{
	/// <summary>
	/// Properties file of GalviNia, read from a resource path or from a file of the GalviNia file
	/// system.
	/// </summary>
	public class FilePropertiesExt : FileProperties
	{
		public FilePropertiesExt(string resource, bool autoChange) : base(resource, autoChange)
		{
		}

		public FilePropertiesExt(FileIO input, bool autoChange) : base(input == null ? null : input.Fullname, autoChange)
		{
		}
	}
}
