/*
 * A body-less exit message: OperationID is always the EXIT code, and ActivityID reads null and
 * ignores writes.
 */
using System;
namespace GalviNia.message.txt
{
	public class TxtExitMessage : TxtMessage
	{
		public override Nullable<int> OperationID
		{
			get
			{
				return new Nullable<int>(Message<TxtHeader, TxtMessage>.EXIT);
			}
		}

		public override Nullable<int> ActivityID
		{
			get
			{
				return default(Nullable<int>);
			}
			set
			{
			}
		}
	}
}
