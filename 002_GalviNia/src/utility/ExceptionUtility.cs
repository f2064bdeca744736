using System;
using System.Diagnostics;
using TorneLor.matcher;

namespace GalviNia.utility
{
	/// <summary>
	/// Tests on an exception and on the chain of its inner exceptions: type, message patterns and
	/// the classes in the stack traces. Patterns use '*' and '?' and ignore case.
	/// </summary>
	public static class ExceptionUtility
	{
		public static bool isExceptionInstance(Exception ex, Type exceptionClass)
		{
			for (Exception cause = ex; cause != null; cause = cause.InnerException)
			{
				if (exceptionClass.IsInstanceOfType(cause))
				{
					return true;
				}
			}
			return false;
		}

		public static bool matchErrors(Exception ex, string[] patterns)
		{
			ArrayStringMatcher matcher = new ArrayStringMatcher(patterns);
			for (Exception cause = ex; cause != null; cause = cause.InnerException)
			{
				if (cause.Message != null && matcher.match(cause.Message, true))
				{
					return true;
				}
			}
			return false;
		}

		public static bool matchStackTraceClasses(Exception ex, string[] patterns)
		{
			ArrayStringMatcher matcher = new ArrayStringMatcher(patterns);
			for (Exception cause = ex; cause != null; cause = cause.InnerException)
			{
				StackFrame[] frames = new StackTrace(cause, false).GetFrames();
				if (frames == null)
				{
					continue;
				}
				foreach (StackFrame frame in frames)
				{
					Type declaring = frame.GetMethod() == null ? null : frame.GetMethod().DeclaringType;
					if (declaring != null && matcher.match(declaring.FullName, true))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
