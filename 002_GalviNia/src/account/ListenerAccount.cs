/*
 * Account subclass that reports the listener account type, value 8.
 */
namespace GalviNia.account
{
	public class ListenerAccount : Account
	{
		public override int AccountType
		{
			get { return IAccountType.ACCOUNT_LISTENER; }
		}
	}
}
