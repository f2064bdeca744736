/*
 * Extends the chart settings with sampling, title and subtitle text, point-note title choices,
 * mode and paging codes, and an image-signature switch that the constructor turns off. Its helpers
 * read the inherited channel ID and the nullable time mode.
 */
using System;

namespace FidoUniversal.jalroza.domain
{
    public class LongChartOption: ChartOption
    {
        public static int CHART_TIME_MODE_STANDARD = 0;
        public static int CHART_TIME_MODE_REAL = 1;

        public static int CHART_MODE_MULTI_MEASURE = 0;
        public static int CHART_MODE_SINGLE_MEASURE = 1;
        public static int CHART_MODE_POINT_MEASURE = 2;

        /// <summary>
        /// PAGE_TIME_ALL is -1, which keeps it apart from the unit codes 0 to 3.
        /// </summary>
        public static int PAGE_TIME_ALL = -1;
        public static int PAGE_TIME_SECOND = 0;
        public static int PAGE_TIME_MINUTE = 1;
        public static int PAGE_TIME_HOUR = 2;
        public static int PAGE_TIME_DAY = 3;

        public int sampleNumber { get; set; }
        public Boolean minAvgMaxSqm { get; set; }
        public Boolean ensureTitleText { get; set; }
        public String titleText { get; set; }
        public Boolean ensureSubTitleText { get; set; }
        public String subTitleText { get; set; }
        public Boolean pointNote1AsTitle { get; set; }
        public Boolean pointNote1AsSubTitle { get; set; }
        public Boolean pointNote2AsTitle { get; set; }
        public Boolean pointNote2AsSubTitle { get; set; }
        public bool ensureFixLoading { get; set; }
        public bool ensureRegAsMin { get; set; }
        public bool invertSign { get; set; }
        public int chartModeID { get; set; }
        public int? pageTimeID { get; set; }
        public int? pageValueID { get; set; }
        public int? chartTimeModeID { get; set; }
        public bool includeImageSignature { get; set; }

        public LongChartOption()
        {
            includeImageSignature = false;
        }

        /// <summary>
        /// Channel 0 counts as both channels, so it makes this check and isDA2 true together;
        /// channel 1 satisfies only this one.
        /// </summary>
        public bool isDA1()
        {
            return this.channelID == 1 || this.channelID == 0;
        }

        public bool isDA2()
        {
            return this.channelID == 2 || this.channelID == 0;
        }

        /// <summary>
        /// A null chartTimeModeID compares unequal to 1, so an unset mode counts as not real time.
        /// </summary>
        public bool isTimeRealMode()
        {
            int? chartTimeModeID = this.chartTimeModeID;

            return chartTimeModeID == CHART_TIME_MODE_REAL;
        }
    }
}
