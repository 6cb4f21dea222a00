/*
 * Defines the PUT /mobile/v2/appsettings request, which sends an access key and a translations
 * tag, and its response: translations as JSV text with an ETag, feature flags, map tile settings,
 * a default realm and a settings hash.
 */
namespace Synotec.Common.ServiceModel.Mobile
{
    using ServiceStack.ServiceHost;
    using ServiceStack.ServiceInterface.ServiceModel;

    [Route("/mobile/v2/appsettings", "PUT")]
    public class AppSettingsTx
    {
        public string AccessKey { get; set; }

        public string TranslationsTag { get; set; }
    }

    public class AppSettingsTxResponse
    {
        public string NewTranslationJsv { get; set; }

        public string TranslationETag { get; set; }

        public bool DemoEnabled { get; set; }

        public bool ForgotPasswordEnabled { get; set; }

        public string MapTileProvider { get; set; }

        public string MapTileUrl { get; set; }

        public string MapTileAttribution { get; set; }

        public bool UsePin { get; set; }

        public string DefaultRealm { get; set; }

        /// <summary>
        /// Hash of the settings; a change tells the program to clear its stored data on login.
        /// </summary>
        public string HashCode { get; set; }

        /// <summary>
        /// ServiceStack fills this with error details when the call throws.
        /// </summary>
        public ResponseStatus ResponseStatus { get; set; }
    }
}
