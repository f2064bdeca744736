/*
 * Names the device file kinds as single-bit ints from BitMask.getIntBit, positions 1 to 22, so one
 * mask can select several files at once, for example to request or report them together. The
 * common resample tracks take eight positions in a row, 7 to 14, and the intensive resample tracks
 * take two, 15 and 16.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IFileMask
    {
        /// <summary>
        /// Positions 1 to 6 cover the system, identity, configuration, calibration and
        /// sampling-state files.
        /// </summary>
        public static readonly int FILE_SYSTEM = BitMask.getIntBit(1);
        public static readonly int FILE_IDENTITY = BitMask.getIntBit(2);
        public static readonly int FILE_DEVICE_CONFIGURATION = BitMask.getIntBit(3);
        public static readonly int FILE_SAMPLING_CONFIGURATION = BitMask.getIntBit(4);
        public static readonly int FILE_CALIBRATION = BitMask.getIntBit(5);
        public static readonly int FILE_SAMPLING_STATE = BitMask.getIntBit(6);
        /// <summary>
        /// Track n of the common resample files is at position 6+n. For example, track 3 is at
        /// position 9.
        /// </summary>
        public static readonly int FILE_COMMON_RESAMPLE_TRACK1 = BitMask.getIntBit(7);
        public static readonly int FILE_COMMON_RESAMPLE_TRACK2 = BitMask.getIntBit(8);
        public static readonly int FILE_COMMON_RESAMPLE_TRACK3 = BitMask.getIntBit(9);
        public static readonly int FILE_COMMON_RESAMPLE_TRACK4 = BitMask.getIntBit(10);
        public static readonly int FILE_COMMON_RESAMPLE_TRACK5 = BitMask.getIntBit(11);
        public static readonly int FILE_COMMON_RESAMPLE_TRACK6 = BitMask.getIntBit(12);
        public static readonly int FILE_COMMON_RESAMPLE_TRACK7 = BitMask.getIntBit(13);
        public static readonly int FILE_COMMON_RESAMPLE_TRACK8 = BitMask.getIntBit(14);
        /// <summary>
        /// Intensive resample track n is at position 14+n.
        /// </summary>
        public static readonly int FILE_INTENSIVE_RESAMPLE_TRACK1 = BitMask.getIntBit(15);
        public static readonly int FILE_INTENSIVE_RESAMPLE_TRACK2 = BitMask.getIntBit(16);
        /// <summary>
        /// Positions 17 to 22 hold the report track, firmware, common and intensive tracks,
        /// calendar and user track.
        /// </summary>
        public static readonly int FILE_REPORT_TRACK = BitMask.getIntBit(17);
        public static readonly int FILE_FIRMWARE = BitMask.getIntBit(18);
        public static readonly int FILE_COMMON_TRACK = BitMask.getIntBit(19);
        public static readonly int FILE_INTENSIVE_TRACK = BitMask.getIntBit(20);
        public static readonly int FILE_MEASURE_CALENDAR = BitMask.getIntBit(21);
        public static readonly int FILE_USER_TRACK = BitMask.getIntBit(22);
    }
}
