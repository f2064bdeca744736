/*
 * Names the classic and custom instant-off types; isCustomIoff treats null as not custom.
 */
namespace FidoUniversal.webbabel.domain.id
{
	/// <summary>
	/// Summary description for IInstantOffTypeID.
	/// </summary>
	public sealed class IInstantOffTypeID
	{
		public const int IOFF_CLASSIC = 0;
		public const int IOFF_CUSTOM = 1;
		
		public static bool isCustomIoff( int? type )
		{
			return type==null? false: ( (int)type == IOFF_CUSTOM ); 
		}
	}
}
