using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Mobile.Models;
using Synotec.Mobile.Utils;

namespace Synotec.Mobile.ViewModels
{
    /// <summary>
    /// A stored provider and the documents its channel lists (its "DocKey" meta data values).
    /// </summary>
    public class ProviderViewModel
    {
        public const string DocKeyMetaData = "DocKey";

        public Provider Provider { get; private set; }

        public List<DocKeyItem> DocKeys { get; private set; }

        /// <summary>
        /// Null when no provider with this id is stored.
        /// </summary>
        public static ProviderViewModel GetByID(int providerId)
        {
            var provider = DbHelper.GetUsersConnection().Get<Provider>(providerId);
            if (provider == null)
                return null;
            Guid key;
            return new ProviderViewModel
            {
                Provider = provider,
                DocKeys = provider.MetaData.Where(m => m.Key == DocKeyMetaData && Guid.TryParse(m.Val, out key))
                    .Select(m => new DocKeyItem { DocKeyId = Guid.Parse(m.Val) }).ToList()
            };
        }
    }

    public class DocKeyItem
    {
        public Guid DocKeyId { get; set; }
    }
}
