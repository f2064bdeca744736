namespace FidoUniversal.jalroza.domain
{
    /// <summary>
    /// Colour and curve id for one drawn curve of a series.
    /// </summary>
    public class ChartCurveOption
    {
        public string color { get; set; }
        public int curveID { get; set; }
    }
}
