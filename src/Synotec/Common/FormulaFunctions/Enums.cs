/*
 * Option enums for the formula functions. Frequency and VdbSwitch set explicit values; the others
 * count from 0.
 */
namespace Synotec.Common.FormulaFunctions
{
    public enum AccrIntCalcMethod
    {
        FromFirstToSettlement,
        FromIssueToSettlement
    }

    public enum DayCountBasis
    {
        UsPsa30_360,
        ActualActual,
        Actual360,
        Actual365,
        Europ30_360
    }

    public enum Frequency
    {
        /// <summary>
        /// Values are 1, 2 and 4, so default(Frequency) is 0, which names no member.
        /// </summary>
        Annual = 1,
        SemiAnnual = 2,
        Quarterly = 4
    }

    public enum PaymentDue
    {
        EndOfPeriod,
        BeginningOfPeriod
    }

    public enum VdbSwitch
    {
        /// <summary>
        /// DontSwitch is 1 and Switch is 0, so the default value is SwitchToStraightLine.
        /// </summary>
        DontSwitchToStraightLine = 1,
        SwitchToStraightLine = 0
    }
}
