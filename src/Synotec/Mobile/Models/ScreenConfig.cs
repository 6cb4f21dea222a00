namespace Synotec.Mobile.Models
{
    /// <summary>
    /// Settings every screen type carries (the screen's BaseConfigJsv).
    /// </summary>
    public class ScreenConfig
    {
        /// <summary>
        /// 1 or more keeps the rows of the screen's data source in memory between loads.
        /// </summary>
        public int MemoryConsumptionLevel { get; set; }
    }
}
