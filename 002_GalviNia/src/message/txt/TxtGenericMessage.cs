/*
 * A body-less generic message: OperationID is always the GENERIC code, and ActivityID reads null
 * and ignores writes.
 */
using System;
namespace GalviNia.message.txt
{
	public class TxtGenericMessage : TxtMessage
	{
		public override Nullable<int> OperationID
		{
			get
			{
				return new Nullable<int>(Message<TxtHeader, TxtMessage>.GENERIC);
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
