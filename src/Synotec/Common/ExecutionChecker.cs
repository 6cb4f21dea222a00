namespace Synotec.Common
{
    /// <summary>
    /// Program-wide flag that the program is shutting down; long-running work (the camera scan
    /// timer) checks it and stops. The shell window sets it when it really closes.
    /// </summary>
    public static class ExecutionChecker
    {
        private static volatile bool isAborting;

        public static bool IsAborting
        {
            get { return isAborting; }
            set { isAborting = value; }
        }
    }
}
