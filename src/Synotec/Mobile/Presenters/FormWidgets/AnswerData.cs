using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Instance;
using TorriTia.Form.Api;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// A widget's answer as text (Value) or as a file name (BinaryValue), with the question it
    /// answers, the data-source column it fills (ColumnIndex) and the column the interaction
    /// reads (Mod). The engine takes it as any other answer: its text is what the instance holds.
    /// </summary>
    public class AnswerData : IAnswerData
    {
        public int ColumnIndex { get; set; } = -1;
        public FormEntryPrompt Element { get; set; }
        public int Mod { get; set; } = -1;
        public string Value { get; set; }
        public string BinaryValue { get => Value; set => Value = value; }

        object IAnswerData.Value
        {
            get => Value;
            set => Value = value?.ToString();
        }

        public IAnswerData Clone()
        {
            var copy = (AnswerData)MemberwiseClone();
            return copy;
        }

        public object UnPack() => Value;

        public string GetDisplayText() => Value;

        public UncastData Uncast() => new UncastData(Value);

        public IAnswerData Cast(UncastData data)
        {
            var copy = (AnswerData)Clone();
            copy.Value = data.GetString();
            return copy;
        }

        public static implicit operator AnswerData(string value) => value == null ? null : new AnswerData { Value = value };

        public static implicit operator string(AnswerData answer) => answer?.Value;
    }

    /// <summary>A date answer: yyyy-MM-dd.</summary>
    public class DateAnswerData : AnswerData { }

    /// <summary>A time answer: HH:mm:ss.</summary>
    public class TimeAnswerData : AnswerData { }

    /// <summary>A date and time answer: yyyy-MM-dd'T'HH:mm:ss.</summary>
    public class DateTimeAnswerData : AnswerData { }

    /// <summary>The chosen value of a choice question.</summary>
    public class SelectOneAnswerData : AnswerData { }

    /// <summary>A value captured through another screen (a position, a scan).</summary>
    public class BinaryVAnswerData : AnswerData { }

    /// <summary>
    /// A file answer: the file's name in the entry's folder, for the instance node at Reference.
    /// </summary>
    public class FileData : AnswerData
    {
        public FileData(TreeReference reference)
        {
            Reference = reference;
        }

        public TreeReference Reference { get; private set; }

        /// <summary>The file's name.</summary>
        public string File { get => Value; }
    }
}
