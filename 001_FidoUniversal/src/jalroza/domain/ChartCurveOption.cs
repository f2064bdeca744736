namespace FidoUniversal.jalroza.domain
{
    /// <summary>
    /// Colour and curve id for one drawn curve of a series.
    /// </summary>
    public class ChartCurveOption
    {
        public string color { get; set; }
        public int curveID { get; set; }

        /// <summary>
        /// True when color names white: "white", "#fff" or "#ffffff", in any case.
        /// </summary>
        public bool isWhite()
        {
            if (color == null)
            {
                return false;
            }
            string text = color.Trim().ToLowerInvariant();
            return text == "white" || text == "#fff" || text == "#ffffff";
        }
    }
}
