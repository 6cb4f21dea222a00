using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Workers;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// Starts the stand-in server (stubs/Server, built beside the tests) on 127.0.0.1 at a free
    /// port with a fresh data folder.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process _process;
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;

        public StandInServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            var dll = Path.Combine(AppContext.BaseDirectory, "StandInServer.dll");
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} --data \"{DataFolder}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    ServiceClient.Send(ServiceClient.ReqType.Get, Url + "/mobile/v2/loginmethod", null);
                    break;
                }
                catch (WebException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Opens the program's settings in the current data folder and points its server URL here.
        /// </summary>
        public void Use()
        {
            AppConfig.Initialise();
            AppConfig.Settings.ApiServiceUrl = Url;
        }

        /// <summary>
        /// The sign-in page's request (LoginPR.LoginStep2): the device of the user stored for
        /// these credentials, else a new one, and the access key held.
        /// </summary>
        public static LoginTxResponse Login(string email, string password, out Exception error)
        {
            var device = AppUser.GetUsersInOrderOfLastSync(email, password).FirstOrDefault()?.DeviceIdPlain ?? Guid.NewGuid();
            return LoginPR.CallService<LoginTxResponse>(new LoginTx { Email = email, Password = password, DeviceId = device, AccessKey = AppSettings.AuthenticationGUID }, out error);
        }

        /// <summary>
        /// Signs in as a seeded user the way the sign-in page does: its request, and the answer
        /// stored as the signed-in user with the access key it hands out (LoginPR.StoreUser).
        /// </summary>
        public void SignIn(string email = "alex@example.com", string password = "field-pass")
        {
            LoginPR.StoreUser(Login(email, password, out _), password);
        }

        public void Dispose()
        {
            try { _process.Kill(); _process.WaitForExit(5000); } catch (InvalidOperationException) { }
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Server", DisableParallelization = true)]
    public class ServerCollection : ICollectionFixture<StandInServer>
    {
    }
}
