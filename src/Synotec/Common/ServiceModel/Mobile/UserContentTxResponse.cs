/*
 * Holds the reply to a mobile user-content request: text fields ending in Jsv for metadata, config
 * and user groups, a provider update, the start screen, screen and document ids with new
 * definitions, translation text with its tag, app config, log settings and a notice for the user.
 */
using System;
using System.Collections.Generic;
using Synotec.Common;

namespace Synotec.Common.ServiceModel.Mobile
{
    public class UserContentTxResponse
    {
        public string MetaDataJsv { get; set; }

        public string ConfigJsv { get; set; }

        public string UserGroupsJsv { get; set; }

        public ProviderData ProviderUpdate { get; set; }

        public Guid StartScreenKey { get; set; }

        public List<Guid> ScreenIds { get; set; }

        public List<Guid> DocIds { get; set; }

        public List<ScreenData> NewScreens { get; set; }

        public List<DocDefinitionData> NewDocs { get; set; }

        public string NewTranslationJsv { get; set; }

        public string TranslationETag { get; set; }

        public AppConfigData AppConfig { get; set; }

        public DateTime LastUpdated { get; set; }

        public int LogLevel { get; set; }

        public string DumpRequest { get; set; }

        public string UserNotice { get; set; }

        public string UserNoticeUrl { get; set; }

        /// <summary>
        /// The fully qualified name pins this to the ServiceStack ServiceInterface type, which
        /// ServiceStack fills on failure by this property name.
        /// </summary>
        public ServiceStack.ServiceInterface.ServiceModel.ResponseStatus ResponseStatus { get; set; }

    }
}
