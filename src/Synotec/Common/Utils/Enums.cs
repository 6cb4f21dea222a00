/*
 * Picks a measurement system, Metric by default, and the quote style to escape.
 */
namespace Synotec.Common.Utils
{
    public enum MeasurementType
    {
        Metric,
        Imperial
    }

    public enum StringEscapeType
    {
        DoubleQuote,
        SingleQuote
    }
}
