namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Where a widget's picture set by the form comes from: a path or an address held by the
    /// question (its "dynamic-image" property).
    /// </summary>
    public class DynamicSourceRequest
    {
        public DynamicSourceRequest(string source)
        {
            Source = source;
        }

        public string Source { get; private set; }

        /// <summary>
        /// What the source gave when last fetched (a path or an address).
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// The request is no longer used.
        /// </summary>
        public void Release()
        {
            Source = null;
        }
    }
}
