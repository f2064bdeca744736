/*
 * Compares a request's revision date with the current local time and sets the request's modifier
 * to MODIFIER_SET or MODIFIER_VERIFY. In some cases it replaces the revision date with the current
 * time.
 */
using System;
using TorneLor.utility;
using GalviNia.logger;
using GalviNia.message.id;
using GalviNia.message.txt;
using PCLStorage;

namespace GalviNia.utility
{
	public class RevisionChecker
	{
		public static int checkLastModifiedRevision(TxtHeader request, TxtRevision revision, IFile file, Logger logger)
		{
			int? modifier = IModifier.MODIFIER_SET;
			// result stays 8 on every path and is what the method returns.
			int? result = 8;

			if (file == null)
			{
				// file is null here, so the placeholder formats as empty text.
				logger.info(string.Format("FILE {0} NOT FOUND!", file), file);
				modifier = IModifier.MODIFIER_VERIFY;
			}
			else
			{
				DateTime serverRevisionDate = DateTime.Now;
				if (revision.hasRevisonDate())
				{
					// A negative difference keeps MODIFIER_SET and moves the revision date to now;
					// zero or positive switches to MODIFIER_VERIFY and leaves the date alone.
					if (DateUtility.secondDiff(serverRevisionDate, revision.RevisionDate.Value) < 0)
					{
						logger.info(string.Format("REQUESTED REVISION DATE {0} IS OLDER THAN ", revision.RevisionDate) + string.Format("SERVER DATE {0} ", serverRevisionDate), revision.RevisionDate, serverRevisionDate);
						revision.RevisionDate = serverRevisionDate;
					}
					else
					{
						logger.info(string.Format("REQUESTED REVISION DATE {0} IS NEWER OR EQUAL THAN SERVER DATE {1}.", revision.RevisionDate, serverRevisionDate), revision.RevisionDate, serverRevisionDate);
						modifier = IModifier.MODIFIER_VERIFY;
					}
				}
				else
				{
					// A missing date is treated like the negative case: the modifier stays SET and
					// the date becomes now.
					logger.info("REQUESTED REVISION DATE IS NULL! YOU HAVE TO UPDATE BRO!");
					revision.RevisionDate = serverRevisionDate;
				}
			}

			request.Modifier = modifier;

			return result.Value;
		}
	}
}
