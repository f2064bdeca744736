/*
 * Accepts log file names of the form class_date whose date, parsed by FileSystem.parseDateFile,
 * lies in an inclusive range and whose class part the optional matcher accepts.
 */
namespace GalviNia.io
{
	using System;
	using TorneLor.matcher;
	using PCLStorage;

	public class LogFilenameFilter
	{
		private readonly System.DateTime fromDate;
		private readonly ArrayStringMatcher matcher;
		private readonly System.DateTime toDate;

		public LogFilenameFilter(System.DateTime fromDate, System.DateTime toDate, ArrayStringMatcher matcher)
		{
			this.fromDate = fromDate;
			this.toDate = toDate;
			this.matcher = matcher;
		}

		public virtual bool accept(IFile dir, string name)
		{

			bool accepted = false;
			// The last underscore splits the name, so "a_b_x" gives class "a_b"; names without one
			// are rejected.
			int underscore = name.LastIndexOf("_", StringComparison.Ordinal);
			if (underscore > -1)
			{
				// The class part ends just before the underscore.
				string class_ = name.Substring(0, underscore);
				System.DateTime date = FileSystem.parseDateFile(name.Substring(underscore + 1));

				if (date >= fromDate && date <= toDate)
				{
					accepted = matcher == null || matcher.match(class_, true);
				}
			}

			return accepted;
		}
	}
}
