using ServiceStack.Text;

namespace Synotec.Common
{
    /// <summary>
    /// The JSV text the program keeps lists and settings in.
    /// </summary>
    public static class ServiceStackCommon
    {
        public static string Serialize<T>(T value)
        {
            return TypeSerializer.SerializeToString(value);
        }

        public static T Deserialize<T>(string text)
        {
            return TypeSerializer.DeserializeFromString<T>(text);
        }
    }
}
