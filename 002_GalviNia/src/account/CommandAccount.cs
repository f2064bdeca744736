/*
 * Account subclass that reports the command account type, value 1.
 */
namespace GalviNia.account
{
	public class CommandAccount : Account
	{
		public override int AccountType
		{
			get { return IAccountType.ACCOUNT_COMMAND; }
		}
	}
}
