using System.Collections.Generic;

namespace FidoUniversal.webbabel.domain.id
{
	/// <summary>
	/// Summary description for ISamplerID.
	/// </summary>
	public sealed class ISamplerID //contains sampler line (IO identifier)
	{
		public const int SAMPLER_1 = 1;
		public const int SAMPLER_2 = 2;
		public const int SAMPLER_3 = 3;
		public const int SAMPLER_4 = 4;
		public const int SAMPLER_5 = 5;
		public const int SAMPLER_6 = 6;
		public const int SAMPLER_7 = 7;
		public const int SAMPLER_8 = 8;
		public static readonly int[] SAMPLERS = { SAMPLER_1, SAMPLER_2, SAMPLER_3, SAMPLER_4, SAMPLER_5, SAMPLER_6, SAMPLER_7, SAMPLER_8 };
		public static readonly List<int?> 
			LIST_SAMPLERS = new List<int?>( new int?[] { SAMPLER_1, SAMPLER_2, SAMPLER_3, SAMPLER_4, SAMPLER_5, SAMPLER_6, SAMPLER_7, SAMPLER_8 } );
		
		/// <summary>
		/// Even IDs are AC and odd ones DC, e.g. 4 is AC and 3 is DC; null is not AC, so isDC(null)
		/// is true.
		/// </summary>
		public static bool isAC( int? samplerID )
		{
			return ( samplerID != null && ( samplerID % 2 ) == 0 );
		}
		
		public static bool isDC( int? samplerID ) 
		{
			return !isAC( samplerID );
		}
	}
}
