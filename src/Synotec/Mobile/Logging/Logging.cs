namespace Synotec.Mobile.Logging
{
    /// <summary>
    /// What a user did on a form widget, as the activity log names it.
    /// </summary>
    public enum ActivityType
    {
        BarcodeScan,
        BarcodeScanSuccessful,
        OptionSelected,
        GpsTapped,
        GpsCoordinatesRetrieved,
        LocateTapped,
        WidgetLoaded
    }

    /// <summary>
    /// The activity log: each activity goes to the program's logger with its detail.
    /// </summary>
    public class Logging
    {
        public static readonly Logging Instance = new Logging();

        public void LogActivity(ActivityType activity, object detail = null)
        {
            AppConfig.Logger?.Debug(activity + ": " + detail, "Activity");
        }
    }
}
