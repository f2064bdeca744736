using GalviNia.encode.annotation;

namespace GalviNia.message.common{
    /// <summary>
    /// Unlike the other headers, this one declares no encoder attributes on its members.
    /// </summary>
    public class TrackHeaderCommonPressure : TrackHeader{

		/// <summary>
		/// Gets the SamplerMask property.
		/// </summary>
        public override int? SamplerMask { get; set; }

		/// <summary>
		/// Gets the SamplingInterval property.
		/// </summary>
        public virtual int? SamplingInterval { get; set; }

        /// <summary>
        /// Always returns TRACK_PRESSURE_COMMON, which is 6.
        /// </summary>
        public override int? TrackID {
			get {
                return TRACK_PRESSURE_COMMON;
			}
		}
	}

}
