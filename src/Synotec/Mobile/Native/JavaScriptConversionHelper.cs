using Newtonsoft.Json;

namespace Synotec.Mobile.Native
{
    /// <summary>
    /// JSON text of the objects sent to the native side and the recorder.
    /// </summary>
    public static class JavaScriptConversionHelper
    {
        public static string SerialiseObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
