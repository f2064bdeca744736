/*
 * Logger account type holding nullable category and source masks; the masks are the only
 * encoder-marked fields here, given orders 1 and 2.
 */
namespace GalviNia.account
{
	using GalviNia.encode.annotation;

	public class LoggerAccount : Account
	{
		[IEncoder(Order = 1)] private int? categoryMask;

		[IEncoder(Order = 2)] private int? sourceMask;

		public override int AccountType
		{
			get { return IAccountType.ACCOUNT_LOGGER; }
		}

		public virtual int? CategoryMask
		{
			get { return categoryMask; }
			set { categoryMask = value; }
		}

		public virtual int? SourceMask
		{
			get { return sourceMask; }
			set { sourceMask = value; }
		}
	}
}
