namespace GalviNia.logger
{
	/// <summary>
	/// Log entry holding a raw text dump. It never takes format parameters, so the dump is printed
	/// and forwarded verbatim even when it holds braces.
	/// </summary>
	public class DumpEntry : LoggerEntry
	{
		public override object[] Parameters
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
	}
}
