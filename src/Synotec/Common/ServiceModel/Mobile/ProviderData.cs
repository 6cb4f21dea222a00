/*
 * Describes one provider to the mobile client: its identity, three URLs, a public key, logo and
 * letterhead flags, an ETag and the AddOnsJsv and MetaDataJsv strings.
 */
using ServiceStack;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Common.Utils;

namespace Synotec.Common.ServiceModel.Mobile
{
    public class ProviderData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string PrimaryUrl { get; set; }
        public string SecondaryUrl { get; set; }
        public string TertiaryUrl { get; set; }
        public string PublicKey {get; set;}
        public bool HasLogo { get; set; }
        public bool HasLetterhead { get; set; }
        public string ETag {get; set;}
        public string AddOnsJsv { get; set; }
        public string MetaDataJsv { get; set; }
        /// <summary>
        /// Nests the whole AppConfigData, so the app settings are sent along with the provider.
        /// </summary>
        public AppConfigData Config { get; set; }
    }
}
