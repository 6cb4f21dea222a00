using Synotec.Mobile.Utils;

namespace Synotec.Mobile.Data
{
    /// <summary>
    /// The current provider's local LiteDB store.
    /// </summary>
    public static class AppDB
    {
        public static SerializedLiteDatabase conn => DbHelper.GetConnection();
    }
}
