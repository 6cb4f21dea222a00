/*
 * Runs the program through SingleAppInstanceManager, which sends later launches to the instance
 * already open.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Synotec.Win
{
    public static class AppnMain
    {
        [STAThread]
        public static void Main(string[] args)
        {
            //To check if App is already Open
            try
            {
                // Any exception escaping the run is swallowed, so the process ends without a
                // message.
                var single = new SingleAppInstanceManager();
                single.Run(args);
            }
            catch (Exception)
            {
            }
        }
    }
}
