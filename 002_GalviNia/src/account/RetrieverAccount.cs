/*
 * Account subclass that reports the retriever account type, value 32.
 */
namespace GalviNia.account
{
	public class RetrieverAccount : Account
	{
		public override int AccountType
		{
			get { return IAccountType.ACCOUNT_RETRIEVER; }
		}
	}
}
