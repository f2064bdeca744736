/*
 * Abstract base for track headers: each subclass returns one of the TRACK_ constants as its fixed
 * TrackID and stores a sampler mask.
 */
using GalviNia.encode.annotation;

namespace GalviNia.message.common{
	
	
    public abstract class TrackHeader
    {
	
		
        public const int TRACK_COMMON = 1;
        public const int TRACK_INTENSIVE = 2;
        public const int TRACK_RESAMPLE = 3;
        public const int TRACK_REPORT = 4;
        public const int TRACK_PRESSURE_COMMON = 6;
        public const int TRACK_RESAMPLED_INTENSIVE = 7;
		
		
		
		public abstract int? TrackID{ get; }
		
		
		public abstract int? SamplerMask{ get; set; }


	}
}
