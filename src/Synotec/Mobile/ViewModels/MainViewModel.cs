/*
 * One shared instance exposes the document and form tables. Each property builds a new LiteTable
 * on the connection that DbHelper.GetConnection answers at that read.
 */
using Synotec.Mobile.Models;
using Synotec.Mobile.Utils;

namespace Synotec.Mobile.ViewModels
{
    /// <summary>
    /// The current provider's stored documents and forms.
    /// </summary>
    public class MainViewModel
    {
        private static readonly MainViewModel _instance = new MainViewModel();

        public static MainViewModel GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Nothing is cached, so hold the returned table only as long as that connection should be
        /// used.
        /// </summary>
        public LiteTable<DocDefinition> CD_DocDefinition => new LiteTable<DocDefinition>(DbHelper.GetConnection());

        public LiteTable<FormScreen> CD_FormDefinition => new LiteTable<FormScreen>(DbHelper.GetConnection());
    }
}
