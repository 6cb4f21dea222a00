using System;
using System.Linq;
using TorriTia.Core.Model.Instance;
using TorriTia.Form.Api;

namespace TorriTia.Core.Model.DataTypes
{
    /// <summary>
    /// Where a file question's file may come from.
    /// </summary>
    [Flags]
    public enum DataSourceType
    {
        None = 0,
        Folder = 1,
        Camera = 2
    }

    /// <summary>
    /// What a file question (upload control) accepts, read from its properties: the sources
    /// (an image may come from the camera), the file types (its media type, comma separated) and,
    /// for a recording, its length limits ("min-length"/"max-length", seconds; 0 when unset).
    /// </summary>
    public class BinaryReference
    {
        public BinaryReference(FormEntryPrompt prompt)
        {
            var mediaType = prompt?.FormElement?.GetProperty("mediatype") ?? "";
            BinaryFileTypes = mediaType.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToArray();
            SourceType = DataSourceType.Folder | (mediaType.StartsWith("image") ? DataSourceType.Camera : DataSourceType.None);
            int length;
            MinLength = int.TryParse(prompt?.FormElement?.GetProperty("min-length"), out length) ? length : 0;
            MaxLength = int.TryParse(prompt?.FormElement?.GetProperty("max-length"), out length) ? length : 0;
        }

        public DataSourceType SourceType { get; set; }
        public string[] BinaryFileTypes { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
    }

    /// <summary>
    /// A file picked or captured for a question (at Reference), at FilePath.
    /// </summary>
    public class AbstractSourceData
    {
        public TreeReference Reference { get; set; }
        public string FilePath { get; set; }
    }
}
