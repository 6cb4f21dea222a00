/*
 * Declares the request and response messages for the mobile v2 login, login-method lookup,
 * password-reset and user-content endpoints. ServiceStack Route attributes bind each request type
 * to its URL path and HTTP verbs. All four request types carry an AccessKey, and the three login
 * requests also carry a RequestCount. The types are plain property bags with no behaviour. LoginTx
 * is both a request and, nested as User, part of its own response, so one field set describes the
 * user in both directions.
 */
using System;
using System.Collections.Generic;
using ServiceStack.DataAnnotations;
using ServiceStack.ServiceHost;
using ServiceStack.ServiceInterface.ServiceModel;

namespace Synotec.Common.ServiceModel.Mobile
{
    #region Login

    /// <summary>
    /// One DTO answers both GET and PUT on this path. ServiceStack pairs it with LoginTxResponse
    /// through the Response name suffix.
    /// </summary>
    [Route("/mobile/v2/login", "GET,PUT")]
    public class LoginTx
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

        public string ConfigJsv { get; set; }

        public string MetaDataJsv { get; set; }

        public int SelectedProviderId { get; set; }

        public bool IsDemo { get; set; }

        public string OidcSession { get; set; }

        public int RequestCount { get; set; }

        /// <summary>
        /// Until when the access key the service answers stays valid.
        /// </summary>
        public DateTime ValidTo { get; set; }
    }

    public class LoginTxResponse
    {
        /// <summary>
        /// This reuses the request type, so a client reads the user back in the same shape it sent.
        /// </summary>
        public LoginTx User { get; set; }
        public ProviderData Provider { get; set; }
        public List<ProviderData> Providers { get; set; }

        /// <summary>
        /// Set when the login is refused: a content key for the text shown to the user.
        /// </summary>
        public string FailReason { get; set; }
        public string Realm { get; set; }

        /// <summary>
        /// ServiceStack fills ResponseStatus with error details when the service throws, so clients
        /// can read failures from the body.
        /// </summary>
        public ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/mobile/v2/loginmethod", "GET")]
    public class LoginMethodTx
    {
        public string AccessKey { get; set; }

        public string Email { get; set; }

        public int RequestCount { get; set; }

        /// <summary>
        /// Being nullable, this lets a request leave the flag unset, which is distinct from an
        /// explicit false.
        /// </summary>
        public bool? IsWeb { get; set; }

        public int SelectedProviderId { get; set; }

        /// <summary>
        /// Where an external (OIDC) login returns to.
        /// </summary>
        public string CallbackUrl { get; set; }
    }

    public class LoginMethodTxResponse
    {
        public LoginAuthMethod Method { get; set; }
        public OidcConfig OidcConfig { get; set; }
        public string Host { get; set; }
        public string FailReason { get; set; }
        public AuthType AuthType { get; set; }
        public List<ProviderData> Providers { get; set; }
    }

    [Route("/mobile/v2/loginreset", "PUT")]
    public class LoginResetTx
    {
        public string AccessKey { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Being nullable, an absent provider is distinct from provider id 0.
        /// </summary>
        public int? ProviderId { get; set; }

        public int RequestCount { get; set; }

        public bool? IsWeb { get; set; }
    }

    public class LoginResetTxResponse
    {
        /// <summary>
        /// The initializer sets this to true, so a response built without touching it reports
        /// success. Only an explicit false signals failure.
        /// </summary>
        public bool Success { get; set; } = true;
        public string Message { get; set; }
    }
    #endregion

    #region UserContent

    [Route("/mobile/v2/usercontent", "POST")]
    public class UserContentTx
    {
        public string AccessKey { get; set; }

        public DateTime LastUpdated { get; set; }

        public string ProviderTag { get; set; }

        public string TranslationsTag { get; set; }

        public string PnsId { get; set; }

        public string AppVersion { get; set; }

        public List<EntityTag> ScreenTags { get; set; }

        public List<EntityTag> DocTags { get; set; }

        public GeoPosition Location { get; set; }
    }
    #endregion
}
