/*
 * Builds and parses pipe-delimited access keys: MakeAccessKey joins its inputs and appends TOKEN
 * as the last segment, and ExtractAccessKey splits such a string into an AccessKey, returning null
 * unless the first three segments parse as a GUID and two integers.
 */
using System;

namespace Synotec.Common.ServiceModel.Mobile
{
    public static class ServiceAccess
    {
        internal const string TOKEN = "YOUR_SERVICE_TOKEN";
        public const string CMD_RetrieveEntry = "RETRIEVEENTRY:";
        public const string CMD_RetrieveAllInstanceXmls = "RETRIEVEALLINSTANCEXMLS";

        /// <summary>
        /// Inputs in the order DeviceId, ProviderId, UserId, AppVersion, AppCode, joined by '|' and
        /// closed by the token.
        /// </summary>
        public static string MakeAccessKey(params string[] inputs)
        { 
            return string.Join("|", inputs) + "|" + TOKEN;
        }

        public static AccessKey ExtractAccessKey(string accessKey)
        {
            var parts = (accessKey ?? "").Split('|');
            // Null input is treated as an empty string, giving one part and a null result instead
            // of an exception.
            if (parts.Length < 3 || !Guid.TryParse(parts[0], out var deviceId) || !int.TryParse(parts[1], out var providerId) || !int.TryParse(parts[2], out var userId))
                return null;
            // appVersion stays 0 when the segment is absent or unparsable; for a six-part key
            // (five inputs plus token), parts[3] is the version, parts[4] the code and parts[5]
            // the token.
            double.TryParse(parts.Length > 4 ? parts[3] : null, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var appVersion);
            return new AccessKey
            {
                DeviceId = deviceId,
                ProviderId = providerId,
                UserId = userId,
                AppVersion = appVersion,
                AppCode = parts.Length > 5 ? parts[4] : null,
                Token = parts.Length > 3 ? parts[parts.Length - 1] : null
            };
        }

        public static string MakeAccessKey(int providerId)
        {
            return MakeAccessKey(Guid.Empty.ToString(), providerId.ToString(System.Globalization.CultureInfo.InvariantCulture), "0");
        }
    }

    public class AccessKey
    {
        public Guid DeviceId { get; set; }
        public int ProviderId { get; set; }
        public int UserId { get; set; }
        public double AppVersion { get; set; }
        public string AppCode { get; set; }
        public string Token { get; set; }
    }
}
