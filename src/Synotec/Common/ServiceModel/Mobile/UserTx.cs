/*
 * Carries a mobile user's account, device and app details, including current and new password
 * fields and metadata as JSV text.
 */
namespace Synotec.Common.ServiceModel.Mobile
{
    using System;
    using ServiceStack.ServiceHost;
    using ServiceStack.ServiceInterface.ServiceModel;

    /// <summary>
    /// Unlike the other request types, it has no Route attribute, so no URL is bound to it by
    /// attribute.
    /// </summary>
    public class UserTx
    {
        public string AccessKey { get; set; }

        public Guid DeviceId { get; set; }

        public int UserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string NewPassword { get; set; }

        public string UserExternalId { get; set; }

        public DeviceOS OS { get; set; }

        public string OSVersion { get; set; }

        public string Hardware { get; set; }

        public string AppVersion { get; set; }

        public DateTime LastPasswordChange { get; set; }

        public string MetaDataJsv { get; set; }
    }
}
