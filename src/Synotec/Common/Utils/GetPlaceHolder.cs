namespace Synotec.Common.Utils
{
    /// <summary>
    /// Gives the text that stands for a placeholder whose field has no answer: the field's data
    /// name, the attribute written after it, and a suffix to append.
    /// </summary>
    public delegate string GetPlaceHolder(string fieldName, string attribute, string suffix);
}
