using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Synotec.Common;
using Synotec.Mobile.UI;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Form.Api;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// The kind of text a question asks for.
    /// </summary>
    public enum FormAnswerFormat
    {
        Text, Email, Name, PhoneNumber, Url, IpAddress, Country, Password, Date, Individual, Integer, Decimal,
        Currency, QrCode, Barcode, NumbersList, EmailList, Guid, Image, Audio, RemindMe, DialNumber, SendMail, OpenUrl
    }

    /// <summary>
    /// The type of value a question's answer is stored as.
    /// </summary>
    public enum FormDataType
    {
        Text, Integer, Decimal, Boolean, Currency, Date, Image, Audio
    }

    /// <summary>
    /// How a scanned (barcode) question takes its value; Password hides it.
    /// </summary>
    public enum FormAnswerScanOption
    {
        Scan, Password
    }

    /// <summary>
    /// A question that takes a scanned code.
    /// </summary>
    public class BarcodeScanQuestionDef : FormEntryPrompt
    {
        public FormAnswerScanOption FormAnswerScanOption { get; set; }
    }

    /// <summary>
    /// The form's settings a widget reads: blue answer text, the entry's barcode and the user's culture.
    /// </summary>
    public class DisplayQuestionnaire
    {
        private readonly FormPR _form;

        public DisplayQuestionnaire(FormPR form)
        {
            _form = form;
        }

        public bool UseBlueText { get => false; }

        public string Barcode { get => ""; }

        public CultureInfo UserCulture { get => CultureInfo.CurrentCulture; }
    }

    /// <summary>
    /// A look given to a label: its size, weight and colour.
    /// </summary>
    public class VLabelStyle
    {
        public int FontSize { get; set; }
        public VFontStyle FontStyle { get; set; } = VFontStyle.Normal;
        public string FontColor { get; set; }

        public void Apply(VLabel label)
        {
            if (FontSize > 0)
                label.FontSize = FontSize;
            label.FontStyle = FontStyle;
            if (FontColor != null)
                label.FontColor = FontColor;
        }
    }

    /// <summary>
    /// The looks a label is added (Decorators.Add): each is applied as it is added.
    /// </summary>
    public class VLabelDecorators
    {
        private readonly VLabel _label;

        public VLabelDecorators(VLabel label)
        {
            _label = label;
        }

        public void Add(VLabelStyle style) => style?.Apply(_label);
    }

    /// <summary>
    /// The widgets' label looks: a question's prompt, a detail and an info line.
    /// </summary>
    public class WidgetTheme
    {
        public static readonly WidgetTheme Current = new WidgetTheme();

        public VLabelStyle GetPromptTextStyle() => new VLabelStyle { FontStyle = VFontStyle.Bold };

        public VLabelStyle GetDetailLabelStyle() => new VLabelStyle { FontSize = 12, FontColor = "#808080" };

        public VLabelStyle GetInfoLabelStyle() => new VLabelStyle { FontSize = 12, FontColor = "#1E5AA0" };
    }

    /// <summary>
    /// A question's text, format, type and answer as the widgets read them, and the label and text box
    /// members they set.
    /// </summary>
    public static class StringWidgetMembers
    {
        private static readonly ConditionalWeakTable<FormEntryPrompt, StrongBox<IAnswerData>> answers = new ConditionalWeakTable<FormEntryPrompt, StrongBox<IAnswerData>>();
        private static readonly ConditionalWeakTable<VTextBox, StrongBox<bool>> passwords = new ConditionalWeakTable<VTextBox, StrongBox<bool>>();

        /// <summary>
        /// The answer set on the question (the engine's when none), which goes to the engine: from
        /// then on the question reads the engine's answer.
        /// </summary>
        public static IAnswerData TakeAnswer(FormEntryPrompt p)
        {
            var answer = p.Answer as IAnswerData;
            answers.Remove(p);
            return answer;
        }

        public static string EmptyIfNull(this string s) => s ?? "";

        public static bool IsPresent<T>(this T? value) where T : struct => value.HasValue;

        /// <summary>
        /// An answer's value as text (an answer that is not engine data as it is).
        /// </summary>
        public static object SafeGetValue(this object value) => value is IAnswerData data ? data.GetDisplayText() : value?.ToString();

        /// <summary>
        /// A typed value as the engine's answer data.
        /// </summary>
        public static IAnswerData ToAnswerData(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case IAnswerData data:
                    return data;
                case int i:
                    return new IntegerData(i);
                case long l:
                    return new IntegerData(l);
                case decimal d:
                    return new DecimalData((double)d);
                case bool b:
                    return new StringData(b ? "true" : "false");
                default:
                    var s = value.ToString();
                    return s.Length == 0 ? null : new StringData(s);
            }
        }

        extension(FormEntryPrompt p)
        {
            public string DisplayName => p.QuestionText;

            public string Prompt => p.ConstraintText;

            public bool HasAnswer => p.AnswerValue != null;

            public bool IsEnabled => !p.IsReadOnly;

            public int Index => p.FormIndex?.LocalIndex ?? -1;

            /// <summary>
            /// The question's choices as text ("" when it has none).
            /// </summary>
            public string GetAnswerOptionsAsString()
            {
                var choices = (p.FormElement as QuestionDef)?.Choices;
                return choices == null ? "" : string.Join(", ", choices.Select(c => c.GetDisplayText()));
            }

            private string AppearanceText => (p.FormElement?.AppearanceAttr ?? "").ToLowerInvariant();

            /// <summary>
            /// The question's answer: the one the widget set (Answer = value) until it goes to the
            /// engine, else the engine's.
            /// </summary>
            public object Answer
            {
                get => answers.TryGetValue(p, out var box) ? box.Value : p.AnswerValue;
                set => answers.AddOrUpdate(p, new StrongBox<IAnswerData>(ToAnswerData(value)));
            }

            public FormDataType AnswerDataType
            {
                get
                {
                    switch (p.DataType)
                    {
                        case Constants.DATATYPE_INTEGER:
                        case Constants.DATATYPE_LONG:
                            return FormDataType.Integer;
                        case Constants.DATATYPE_DECIMAL:
                        case Constants.DATATYPE_DOUBLE:
                            return FormDataType.Decimal;
                        case Constants.DATATYPE_BOOLEAN:
                            return FormDataType.Boolean;
                        default:
                            return FormDataType.Text;
                    }
                }
            }

            public FormAnswerFormat AnswerFormat
            {
                get
                {
                    switch (p.AppearanceText)
                    {
                        case "email":
                            return FormAnswerFormat.Email;
                        case "phone":
                        case "intlphone":
                            return FormAnswerFormat.PhoneNumber;
                        case "url":
                            return FormAnswerFormat.Url;
                        case "password":
                            return FormAnswerFormat.Password;
                    }
                    switch (p.AnswerDataType)
                    {
                        case FormDataType.Integer:
                            return FormAnswerFormat.Integer;
                        case FormDataType.Decimal:
                            return FormAnswerFormat.Decimal;
                    }
                    return p.DataType == Constants.DATATYPE_BARCODE ? FormAnswerFormat.Barcode : FormAnswerFormat.Text;
                }
            }

            /// <summary>
            /// How a scanned question takes its value; none for other questions.
            /// </summary>
            public FormAnswerScanOption? BarcodeScanQuestion
            {
                get
                {
                    if (p.AppearanceText == "password")
                        return FormAnswerScanOption.Password;
                    return p.DataType == Constants.DATATYPE_BARCODE ? FormAnswerScanOption.Scan : (FormAnswerScanOption?)null;
                }
            }
        }

        extension(VInputFormat)
        {
            public static VInputFormat Email => VInputFormat.EmailAddress;
            public static VInputFormat Integer => VInputFormat.None;
            public static VInputFormat Decimal => VInputFormat.None;
            public static VInputFormat NumbersList => VInputFormat.None;
        }

        extension(VLabel label)
        {
            public bool IsVisible
            {
                get => label.Visible;
                set => label.Visible = value;
            }

            public VLabelDecorators Decorators => new VLabelDecorators(label);

            public VLabelDecorators TextDecorators => new VLabelDecorators(label);

            public RGB TextColor
            {
                set => label.FontColor = string.Format("#{0:X2}{1:X2}{2:X2}", value.R, value.G, value.B);
            }
        }

        extension(VTextBox box)
        {
            /// <summary>
            /// The kind of text typed: the box's input format for it.
            /// </summary>
            public FormAnswerFormat FormatType
            {
                set
                {
                    switch (value)
                    {
                        case FormAnswerFormat.Email:
                            box.InputFormat = VInputFormat.EmailAddress;
                            break;
                        case FormAnswerFormat.PhoneNumber:
                            box.InputFormat = VInputFormat.LocalPhone;
                            break;
                        case FormAnswerFormat.Url:
                            box.InputFormat = VInputFormat.WebAddress;
                            break;
                        case FormAnswerFormat.Currency:
                            box.InputFormat = VInputFormat.Currency;
                            break;
                        default:
                            box.InputFormat = VInputFormat.None;
                            break;
                    }
                }
            }

            /// <summary>
            /// The text typed is hidden.
            /// </summary>
            public bool IsPassword
            {
                get => passwords.TryGetValue(box, out var b) && b.Value;
                set => passwords.AddOrUpdate(box, new StrongBox<bool>(value));
            }
        }
    }
}
