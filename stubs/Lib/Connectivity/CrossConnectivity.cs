// Stand-in for Plugin.Connectivity (not served by any registry here): whether this machine has a network
// connection, as the program asks it. Not the plugin's own code.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        /// <summary>
        /// True while a network interface other than loopback is up.
        /// </summary>
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}
