using Synotec.Mobile.Extensions;
using Synotec.Common.ServiceModel;

namespace Synotec.Mobile.Abstraction {
    public abstract class DownloadServiceBase {

        /// <summary>
        /// Public entry point; subclasses implement the download in OnRun.
        /// </summary>
        public void Run() {
            OnRun();
        }

        protected abstract void OnRun();

    }
}
