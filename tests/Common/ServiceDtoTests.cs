using System;
using ServiceStack;
using Synotec.Common.ServiceModel.Mobile;
using Xunit;

namespace Tests.Common
{
    public class ServiceDtoTests
    {
        [Fact]
        public void ServiceAnswer_ReadsBackThroughServiceStackText_WithItsErrorStatus()
        {
            var json = "{\"User\":{\"AccessKey\":\"k1\",\"ValidTo\":\"2030-01-02T00:00:00Z\"},\"Realm\":\"north\","
                     + "\"FailReason\":\"Login.Locked\",\"ResponseStatus\":{\"ErrorCode\":\"Locked\",\"Message\":\"Account locked\"}}";
            var resp = json.FromJson<LoginTxResponse>();

            Assert.Equal("k1", resp.User.AccessKey);
            Assert.Equal(new DateTime(2030, 1, 2), resp.User.ValidTo.ToUniversalTime().Date);
            Assert.Equal("Locked", resp.ResponseStatus.ErrorCode);

            var again = resp.ToJson().FromJson<LoginTxResponse>();
            Assert.Equal("Account locked", again.ResponseStatus.Message);
            Assert.Equal("north", again.Realm);
        }
    }
}
