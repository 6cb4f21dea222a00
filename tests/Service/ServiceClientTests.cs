/*
 * Tests ServiceClient against the server fixture, and checks that an access key made by
 * ServiceAccess reads back into the same values.
 */
using System;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Workers;
using Xunit;

namespace Tests.Service
{
    [Collection("Server")]
    public class ServiceClientTests
    {
        private readonly StandInServer _server;

        public ServiceClientTests(StandInServer server)
        {
            _server = server;
        }

        [Fact]
        public void PutOnlyRoute_IsCalledWithTheVerbItsRouteGives()
        {
            // The request is asked as a Post. The test expects it to succeed, with a message that
            // names the given email.
            var reset = ServiceClient.Send<LoginResetTxResponse>(ServiceClient.ReqType.Post, _server.Url + "/mobile/v2/loginreset", new LoginResetTx { Email = "alex@example.com" });

            Assert.True(reset.Success);
            Assert.Equal("A password reset has been sent to alex@example.com", reset.Message);
        }

        [Fact]
        public void AccessKey_RoundTrips()
        {
            var device = Guid.NewGuid();
            // Every part goes in as a string, and reading the key back yields typed values: "4"
            // becomes 4 and "2.5" becomes 2.5.
            var key = ServiceAccess.ExtractAccessKey(ServiceAccess.MakeAccessKey(device.ToString(), "4", "7", "2.5", "app"));

            Assert.Equal(device, key.DeviceId);
            Assert.Equal(4, key.ProviderId);
            Assert.Equal(7, key.UserId);
            Assert.Equal(2.5, key.AppVersion);
            Assert.Equal("app", key.AppCode);
            // Text that is not a key gives null rather than throwing.
            Assert.Null(ServiceAccess.ExtractAccessKey("not a key"));
        }
    }
}
