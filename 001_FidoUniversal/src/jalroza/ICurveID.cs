/*
 * Sixteen integer constants numbered 0 through 15 without gaps; being const, they can serve as
 * switch labels and are compiled into callers.
 */
namespace FidoUniversal.jalroza
{
    public class ICurveID
    {
        public const int MIN = 0;
        public const int AVG = 1;
        public const int MAX = 2;
        public const int SQM = 3;
        public const int MODE = 4;
        public const int LOT_MAX = 5;
        public const int LOT_MIN = 6;
        public const int CLOT_MAX = 7;
        public const int CLOT_MIN = 8;
        public const int MEAN_DDP_ON = 9;
        public const int MEAN_DDP_OFF = 10;
        public const int POWER_SUPPLIED_CURRENT = 11;
        public const int RELATIVE_RESISTANCE = 12;
        public const int INSULATION_RESISTANCE = 13;
        public const int CURRENT_DENSITY = 14;
        /// <summary>
        /// STATUS_REPORT is the highest value, so a new identifier would take 16.
        /// </summary>
        public const int STATUS_REPORT = 15;
    }
}
