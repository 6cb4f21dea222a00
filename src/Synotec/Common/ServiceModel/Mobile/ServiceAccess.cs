using System;

namespace Synotec.Common.ServiceModel.Mobile
{
    public static class ServiceAccess
    {
        internal const string TOKEN = "YOUR_SERVICE_TOKEN";
        public const string CMD_RetrieveEntry = "RETRIEVEENTRY:";
        public const string CMD_RetrieveAllInstanceXmls = "RETRIEVEALLINSTANCEXMLS";

        public static string MakeAccessKey(params string[] inputs)
        { 
            return null;
        }

        public static AccessKey ExtractAccessKey(string accessKey)
        {
            return null;
        }

        public static string MakeAccessKey(int providerId)
        {
            return null;
        }
    }

    public class AccessKey
    {
        public Guid DeviceId { get; set; }
        public int ProviderId { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// A double holds only one number, so 2.10 and 2.1 are the same value, and a three-part
        /// version such as 2.1.3 cannot be stored here.
        /// </summary>
        public double AppVersion { get; set; }
        public string AppCode { get; set; }
        public string Token { get; set; }
    }
}
