namespace TorriTia.Form.Api
{
    /// <summary>
    /// Names of the design properties a form element can carry for its label and hint.
    /// </summary>
    public static class QuestionDesignProperty
    {
        public const string LabelFontSize = "labelFontSize";
        public const string LabelFormatColor = "labelFormatColor";
        public const string HintFontSize = "hintFontSize";
        public const string HintFormatColor = "hintFormatColor";
    }
}
