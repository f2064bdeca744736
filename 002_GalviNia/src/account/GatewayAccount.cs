/*
 * Gateway account that derives a contact mode and a sort rank from the inherited ScopeMask,
 * reading it as one value among 1, 2, 4 and 8.
 */
namespace GalviNia.account
{
	using GalviNia.message.id;

	public class GatewayAccount : Account
	{
		public override int AccountType
		{
			get { return IAccountType.ACCOUNT_GATEWAY; }
		}

		public virtual int? ContactMode
		{
			get
			{
				int? mode = null;

				int? scopeMask = ScopeMask;

				// Any other mask, such as 0 or 3, leaves the mode null; for example, a mask of 4
				// gives ZIGBEE.
				if (scopeMask != null)
					switch ((int) scopeMask)
					{
						case 1:
							mode = IContactMode.GPRS;
							break;
						case 2:
							mode = IContactMode.GSM;
							break;
						case 4:
							mode = IContactMode.ZIGBEE;
							break;
						case 8:
							mode = IContactMode.COM;
							break;
					}

				return mode;
			}
		}

		public virtual int? Order
		{
			get
			{
				// Unmatched masks rank last at int.MaxValue, so ascending order puts scope 4
				// first, then 8, 1 and 2; the result is never null.
				int order = int.MaxValue;

				if (ScopeMask != null)
				{
					var scopeMask = ScopeMask;

					if (scopeMask != null)
						switch ((int) scopeMask)
						{
							case 4:
								order = 0;
								break;
							case 8:
								order = 1;
								break;
							case 1:
								order = 2;
								break;
							case 2:
								order = 3;
								break;
						}
				}

				return order;
			}
		}
	}
}
