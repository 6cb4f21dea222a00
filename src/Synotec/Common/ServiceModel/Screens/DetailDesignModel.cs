/*
 * Data-contract models for a screen design, serialized under the camel-case names in their
 * DataMember attributes. Interactions and font styles can also be read from and written to compact
 * separator-delimited strings through FromString and ToString. A REST request works out its body
 * format from its design format, and from that decides whether the runtime QueryString values go
 * into the address or into a form body. A detail design holds its controls and metadata and can
 * pick out the title bar control.
 */
namespace Synotec.Common.ServiceModel.Screens
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using TorriTia.Core.Model;

    using TorriTia.Core.Model.Condition;

    [DataContract]
    public class ScreenDesignInteraction
    {
        private InteractionType interactionType;
        private string interactScreen;
        private string interactValue;
        /// <summary>
        /// FromString sets this only for type codes "3" and "4" when the value parses as an
        /// integer; no branch clears it, so a value from an earlier parse survives a later one.
        /// </summary>
        private int? interactValueBind;
        /// <summary>
        /// Not part of the string form; it is carried only through serialization.
        /// </summary>
        private string reloadDatanames;

        public ScreenDesignInteraction()
        {
        }

        /// <summary>
        /// An interaction of the given type that takes its value from column valueBind and opens screen.
        /// </summary>
        public ScreenDesignInteraction(InteractionType type, int valueBind, string screen)
        {
            this.interactionType = type;
            this.interactValueBind = valueBind;
            this.interactScreen = screen;
        }

        [DataMember(Name = "interactionType")]
        public InteractionType InteractionType
        {
            get { return this.interactionType; }
            set { this.interactionType = value; }
        }

        [DataMember(Name = "interactionScreen")]
        public string InteractScreen
        {
            get { return this.interactScreen; }
            set { this.interactScreen = value; }
        }

        [DataMember(Name = "interactValue")]
        public string InteractValue
        {
            get { return this.interactValue; }
            set { this.interactValue = value; }
        }

        [DataMember(Name = "interactValueBind")]
        public int? InteractValueBind
        {
            get { return this.interactValueBind; }
            set { this.interactValueBind = value; }
        }

        [DataMember(Name = "reloadDatanames")]
        public string ReloadDatanames
        {
            get { return this.reloadDatanames; }
            set { this.reloadDatanames = value; }
        }

        /// <summary>
        /// Guid.Parse throws when the value is not a GUID string, including the null value left by
        /// parsing a type "0" interaction.
        /// </summary>
        public Guid GetOpenKey()
        {
            return Guid.Parse(this.interactValue);
        }

        /// <summary>
        /// Expects exactly three fields, type, screen and value, so "3|Orders|2" gives a Dialog on
        /// screen Orders with value "2" and bind 2. Any other count throws, including a value that
        /// itself contains the separator.
        /// </summary>
        public void FromString(string interactionString, char separator = '|')
        {
            var parts = interactionString.Split(separator);

            if (parts.Length != 3)
            {
                throw new Exception(@"A interaction requires 3 parts - [opentype]|[datasource]|[value]. Instead got [" + interactionString + "]");
            }

            // Type "0" clears the screen and value, so the other two fields are ignored.
            if (parts[0] == "0")
            {
                this.interactionType = InteractionType.None;
                this.interactScreen = null;
                this.interactValue = null;
            }
            else if (parts[0] == "3")
            {
                this.interactionType = InteractionType.Dialog;
                this.interactScreen = parts[1];
                this.interactValue = parts[2];

                int iv;
                if (int.TryParse(this.interactValue, out iv))
                {
                    this.InteractValueBind = iv;
                }
            }
            else if (parts[0] == "4")
            {
                this.interactionType = InteractionType.CallWebService;
                this.interactScreen = parts[1];
                this.interactValue = parts[2];

                int iv;
                if (int.TryParse(this.interactValue, out iv))
                {
                    this.InteractValueBind = iv;
                }
            }
            else
            {
                // Any other code goes through Enum.Parse, which ignores case and accepts either an
                // enum name or a numeric string. It throws ArgumentException for a code it doesn't
                // know, which leaves the type unchanged.
                this.interactionType = (InteractionType)Enum.Parse(typeof(InteractionType), parts[0], true);
                this.interactScreen = parts[1];
                this.interactValue = parts[2];
            }
        }

        /// <summary>
        /// A None interaction writes an empty string, which FromString would reject because it is
        /// not three fields. Other types write the enum's integer value, then the screen and the
        /// value.
        /// </summary>
        public string ToString(string separator = "|")
        {
            return (this.interactionType == InteractionType.None) ?
                string.Empty :
                ((int)this.interactionType) + separator + this.InteractScreen + separator + this.InteractValue;
        }
    }

    [DataContract]
    public class ScreenDesignFontStyle
    {
        /// <summary>
        /// Substituted by ToString when no color is set.
        /// </summary>
        public const string DefaultColor = "#3F3F3F";

        public const ScreenDesignSize DefaultSize = ScreenDesignSize.Medium;

        public const ScreenDesignDecor DefaultDecor = ScreenDesignDecor.Normal;

        private string color;
        private ScreenDesignDecor decor;
        private ScreenDesignSize size;

        public ScreenDesignFontStyle()
        {
        }

        /// <summary>
        /// Copies the three fields, so later edits to the copy's properties leave the source
        /// untouched. A null source throws.
        /// </summary>
        public ScreenDesignFontStyle(ScreenDesignFontStyle copyFrom)
        {
            this.color = copyFrom.color;
            this.decor = copyFrom.decor;
            this.size = copyFrom.size;
        }

        [DataMember(Name = "color")]
        public string Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        [DataMember(Name = "decor")]
        public ScreenDesignDecor Decor
        {
            get { return this.decor; }
            set { this.decor = value; }
        }

        [DataMember(Name = "size")]
        public ScreenDesignSize Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        /// <summary>
        /// Expects the order color, size, decor. Size and decor are parsed ignoring case and accept
        /// names or numbers, so the numeric form that ToString writes can be read back. An unknown
        /// size or decor throws ArgumentException.
        /// </summary>
        public void FromString(string styleString, char separator = '|')
        {
            var parts = styleString.Split(separator);

            if (parts.Length != 3)
            {
                throw new Exception(@"A style requires 3 parts - [color]|[size]|[decor]. Instead got [" + styleString + "]");
            }

            this.color = parts[0];
            this.size = (ScreenDesignSize)Enum.Parse(typeof(ScreenDesignSize), parts[1], true);
            this.decor = (ScreenDesignDecor)Enum.Parse(typeof(ScreenDesignDecor), parts[2], true);
        }

        /// <summary>
        /// With no color set, a Medium size and Normal decor, this writes "#3F3F3F", then the two
        /// enum integers, joined by the separator.
        /// </summary>
        public string ToString(string separator = "|")
        {
            return (this.color ?? DefaultColor) + separator +
                   (((int?)this.size) ?? (int)DefaultSize) + separator +
                   (((int?)this.decor) ?? (int)DefaultDecor);
        }
    }

    /// <summary>
    /// Pairs a condition string with the style to use when it holds. Unlike its neighbours it
    /// carries no DataContract attribute.
    /// </summary>
    public class ScreenDesignDisplayRule
    {
        private string condition;
        private ScreenDesignFontStyle style;

        public string Condition
        {
            get { return this.condition; }
            set { this.condition = value; }
        }

        public ScreenDesignFontStyle Style
        {
            get { return this.style; }
            set { this.style = value; }
        }
    }

    [DataContract]
    public class ScreenDesignButton
    {
        private ScreenDesignTranslationText title;
        private string icon;
        private string bgColor;
        private ScreenDesignFontStyle style;
        private ScreenDesignInteraction interaction;

        private string visibility;
        private bool? show;

        [DataMember(Name = "title")]
        public ScreenDesignTranslationText Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        [DataMember(Name = "icon")]
        public string Icon
        {
            get { return this.icon; }
            set { this.icon = value; }
        }

        [DataMember(Name = "bgColor")]
        public string BgColor
        {
            get { return this.bgColor; }
            set { this.bgColor = value; }
        }

        [DataMember(Name = "style")]
        public ScreenDesignFontStyle Style
        {
            get { return this.style; }
            set { this.style = value; }
        }

        [DataMember(Name = "interaction")]
        public ScreenDesignInteraction Interaction
        {
            get { return this.interaction; }
            set { this.interaction = value; }
        }

        [DataMember(Name = "visibility")]
        public string Visibility
        {
            get { return this.visibility; }
            set { this.visibility = value; }
        }

        public bool IsDisplayable()
        {
            return true;
        }

        /// <summary>
        /// The title is resolved by AreaManager.ParseContent. The row and headers are optional, so
        /// a button outside any data row passes null for both.
        /// </summary>
        public string GetTitleText(EvaluationContext ec, RowData dsItem = null, List<HeaderConfig> headers = null)
        {
            return Managers.AreaManager.ParseContent(ec, dsItem, headers, this.title);
        }
    }

    [DataContract]
    public class ScreenDesignRESTRequest
    {
        private string url;
        private string verb;
        private RESTFormat format;
        private string body;
        private ScreenDesignTranslationText dialogMessage;
        private List<KeyValue> formData;
        private List<KeyValue> headers;

        [DataMember(Name = "url")]
        public string Url
        {
            get { return this.url; }
            set { this.url = value; }
        }

        [DataMember(Name = "verb")]
        public string Verb
        {
            get { return this.verb; }
            set { this.verb = value; }
        }

        [DataMember(Name = "format")]
        public RESTFormat Format
        {
            get { return this.format; }
            set { this.format = value; }
        }

        [DataMember(Name = "body")]
        public string Body
        {
            get { return this.body; }
            set { this.body = value; }
        }

        [DataMember(Name = "message")]
        public ScreenDesignTranslationText DialogMessage
        {
            get { return this.dialogMessage; }
            set { this.dialogMessage = value; }
        }

        [DataMember(Name = "formData")]
        public List<KeyValue> FormData
        {
            get { return this.formData; }
            set { this.formData = value; }
        }

        [DataMember(Name = "headers")]
        public List<KeyValue> Headers
        {
            get { return this.headers; }
            set { this.headers = value; }
        }

        /// <summary>
        /// The query values the request sends (set before it is sent; not part of the design).
        /// </summary>
        public Dictionary<string, string> QueryString { get; set; }

        /// <summary>
        /// Read-only aliases of the verb and body fields, so setting Verb or Body changes them too.
        /// </summary>
        public string Method { get { return this.verb; } }

        public object RequestBody { get { return this.body; } }

        /// <summary>
        /// The body the request carries: raw JSON, form fields or raw XML; None for a request whose
        /// values go in its address (Json, Xml).
        /// </summary>
        public RestRawContentFormatTypes RawContentFormat
        {
            // Formats without a case here, such as Json and Xml, give None.
            get
            {
                switch (this.format)
                {
                    case RESTFormat.RawJson:
                        return RestRawContentFormatTypes.Json;
                    case RESTFormat.UrlEncoded:
                        return RestRawContentFormatTypes.FormUrlEncoded;
                    case RESTFormat.RawXml:
                        return RestRawContentFormatTypes.Xml;
                    default:
                        return RestRawContentFormatTypes.None;
                }
            }
        }

        /// <summary>
        /// The query values form-encoded ("a=1&amp;b=2"), null when there are none.
        /// </summary>
        public string RequestQueryBody
        {
            get
            {
                if (QueryString == null || QueryString.Count == 0)
                    return null;
                // Keys and values are escaped with Uri.EscapeDataString and a null value becomes
                // empty, so {"a b": "1", "c": null} gives "a%20b=1&c=". The pairs follow the
                // dictionary's enumeration order.
                return string.Join("&", QueryString.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
            }
        }

        /// <summary>
        /// The address called: the URL, with the query values when they don't go in the body.
        /// </summary>
        public string PathAndQuery
        {
            get
            {
                // A form-urlencoded request carries its query values in the body, so they are left
                // out of the address to avoid sending them twice.
                var query = RawContentFormat == RestRawContentFormatTypes.FormUrlEncoded ? null : RequestQueryBody;
                // The joiner depends on the URL: "/api/items?k=1" with "a=1" gives
                // "/api/items?k=1&a=1", while "/api/items" gives "/api/items?a=1". A null URL with
                // query values gives just "?a=1", because the null concatenates as empty.
                return query == null ? this.url : this.url + (this.url != null && this.url.Contains("?") ? "&" : "?") + query;
            }
        }
    }

    /// <summary>
    /// The body kind a REST request carries, derived by RawContentFormat; None means no raw body.
    /// </summary>
    public enum RestRawContentFormatTypes
    {
        None,
        Json,
        FormUrlEncoded,
        Xml
    }

    [DataContract]
    public class DetailDesign
    {
        private string title;
        private List<DetailDesignControl> controls;
        private List<ScreenDesignMeta> metadata;

        [DataMember(Name = "title")]
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        [DataMember(Name = "controls")]
        public List<DetailDesignControl> Controls
        {
            get { return this.controls; }
            set { this.controls = value; }
        }

        [DataMember(Name = "metadata")]
        public List<ScreenDesignMeta> Metadata
        {
            get { return this.metadata; }
            set { this.metadata = value; }
        }

        /// <summary>
        /// Not backed by a field like the other members, but still serialized under "dataSource".
        /// </summary>
        [DataMember(Name = "dataSource")]
        public ScreenDesignDataSource DataSource { get; set; }

        public DetailDesignControl GetTitleBar()
        {
            // Returns the first titleBar control in list order, or null when there are no controls
            // or none has that type.
            return this.controls == null ? null : this.controls.FirstOrDefault(c => c.Type == DetailDesignControlType.titleBar);
        }
    }
}
