namespace Synotec.Mobile.Abstraction {
    public abstract class UploadServiceBase {

        /// <summary>
        /// Public entry point; subclasses implement the upload in OnRun.
        /// </summary>
        public void Run() {
            OnRun();
        }

        protected abstract void OnRun();

    }
}
