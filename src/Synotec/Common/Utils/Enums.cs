namespace Synotec.Common.Utils
{
    /// <summary>
    /// ThisDollar is last; an unset value reads as This.
    /// </summary>
    public enum FormulaPlaceholderType
    {
        This,
        Target,
        ThisDollar
    }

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
