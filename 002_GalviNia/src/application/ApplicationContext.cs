using GalviNia.service;

namespace GalviNia.application
{
	/// <summary>
	/// Context of an application that works as a client of the core: it reaches the core at the
	/// ServiceContext core hostname and port and listens on no port of its own.
	/// </summary>
	public class ApplicationContext : ServiceContext
	{
		public ApplicationContext(string name)
		{
			Name = name;
		}

		public virtual string Name { get; set; }

		public virtual int ServerPort
		{
			get { return -1; }
		}
	}
}
