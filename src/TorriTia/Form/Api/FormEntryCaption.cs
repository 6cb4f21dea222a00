/*
 * Builds the captions and display settings for one form element, such as a question, group or
 * repeat, that sits at a given FormIndex in a FormDef. Text is looked up through the form's
 * LocalTextProcessor under the element's text id plus suffixes, and then localized. When no
 * localized text exists, it falls back to the element's label, prefixed with the index. Repeat
 * captions, button labels and hints try suffixed keys like "[@rep='2']" before the plain key, and
 * fill templates against the bound instance node. A question widget is attached by Register, which
 * also adds this object as a state listener on the element, and is detached by Unregister.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Synotec.Common.ServiceModel.Screens;

using TorriTia.Core;
using TorriTia.Core.Api;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Util;
using TorriTia.Core.Util.Xpath;
using TorriTia.Xpath;
using TorriTia.Xpath.Expr;
using TorriTia.Formmanager.View;
using TorriTia.Core;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Util.Externalizable;
using TorriTia.Core.Util.Xpath;
using TorriTia.Xform;
using TorriTia.Xpath;
using TorriTia.Xpath.Expr;
using TorriTia.Xpath.Parser;
using TorriTia.Xform.Parse;
using TorriTia.Core.Services.Locale;
using TorriTia.Formmanager;


namespace TorriTia.Form.Api
{
    public partial class FormEntryCaption : IFormElementStateListener
    {
        /// <summary>
        /// Form definition that supplies text lookup, the main instance and template filling;
        /// nearly every member reads it, so it must be set before use.
        /// </summary>
        protected FormDef form;
        /// <summary>
        /// Position of the element in the form; its Reference drives repeat and multiplicity
        /// checks, and it is only set by the two-argument constructor.
        /// </summary>
        protected FormIndex index;
        /// <summary>
        /// The form element being captioned, looked up from the form by the index, or set directly
        /// through SetElement.
        /// </summary>
        protected FormElementBase element;

        /// <summary>
        /// Widget attached by Register and cleared by Unregister; it is null while nothing is
        /// registered.
        /// </summary>
        protected internal IQuestionWidget viewWidget;

        #region Constants
        /// <summary>
        /// Appearance values matched against a question's or group's AppearanceAttr when
        /// QuestionText chooses a text id.
        /// </summary>
        protected const string TextFormLong = "long";
        protected const string TextFormShort = "short";
        protected const string TextFormAudio = "audio";
        protected const string TextFormImage = "image";
        protected const string TextFormVideo = "video";
        protected const string TextFormBigImage = "big-image";

        /// <summary>
        /// Key suffixes appended to a text id to look up related localized strings.
        /// </summary>
        protected const string HintSuffix = ":hint";
        protected const string PlaceholderSuffix = ":pholder";
	    protected const string MediaFileSuffix = ":mfile";
        protected const string BtnTextSuffix = ":btntext";
        #endregion

        /// <summary>
        /// Leaves form, index and element unset, so SetForm and SetElement must run before any text
        /// member is read; members that read the index still need one.
        /// </summary>
        public FormEntryCaption()
        {
        }

        /// <summary>
        /// Resolves the element once from the form at construction, so a later SetForm does not
        /// re-resolve it.
        /// </summary>
        public FormEntryCaption(FormDef form, FormIndex index)
        {
            this.form = form;
            this.index = index;
            this.element = form.GetChild(index);
        }

        public void SetForm(FormDef f)
        {
            this.form = f;
        }

        public void SetElement(FormElementBase e)
        {
            this.element = e;
        }

        /// <summary>
        /// The setter stores into this field, but the getter reads the element's TextID, so a value
        /// set here is not what TextID returns.
        /// </summary>
        private string textId;
        public virtual String TextID
        {
            get
            {
                return element.TextID;
            }
            set
            {
                this.textId = value;
            }
        }

        /// <summary>
        /// Question text with any trigger div removed. When the element has a constraint that
        /// evaluates false, the constraint message is prefixed in brackets; for example, message
        /// "Too large" and text "Age" give "[Too large]Age".
        /// </summary>
        public virtual String LongText
        {
            get
            {
                String rawText = GetRawQuestionText(element.TextID);
                // Strips everything from an opening div with id "trigger" through the last closing
                // div on the line; the greedy pattern makes one match span as far as it can.
                string baseString = Regex.Replace(rawText, "<div id=\\\"trigger\"(.)*</div>", "");
                if (element.Constraint != null)
                {
                    // The constraint is evaluated against this element's position in the data, so
                    // repeated questions are tested per instance.
                    var metaData = new DataCaptureMetaData(form, this.index);
                    var condTest = new ConditionEvaluate(element.Constraint.Expression, metaData);
                    if (condTest.EvaluateConstraint())
                    {
                        return baseString;
                    }

                    return "[" + element.Constraint.Message + "]" + baseString;

                }

                return baseString;
            }
        }

        /// <summary>
        /// Localized text for a text id. If the lookup gives null or an empty string, it uses
        /// "[index] label" instead, and it throws an XFormParseException when the label is also
        /// blank, so it never returns null.
        /// </summary>
        protected String GetRawQuestionText(String textID)
        {
            DisplayableData mQuestionText = form.LocalTextProcessor.getText(textID);
            string qText = null;
            if (mQuestionText != null)
            {
                // Localizes using the root and id of the stored displayable text, not the text id
                // passed in.
                qText = this.Localizer.getLocalizedText(mQuestionText.Root, mQuestionText.Id);
            }
            if (qText == null || qText.CompareTo("") == 0)
            {
                if (element.Label == null || element.Label.Trim().CompareTo("") == 0)
                {
                    throw new XFormParseException(Localization.Get("notify.prompt.text.empty.default", "[" + index + "]")
                            , element.FormElement, index);
                }
                return "[" + index + "] " + element.Label;
            }
            return qText;
        }

        /// <summary>
        /// Main caption text. Groups add the key ":label" and big-image questions add ":big-image";
        /// with short appearance, a ":label:short" variant is preferred when it exists. A keyed
        /// text then replaces the base text when present, and the trigger div is stripped last.
        /// </summary>
        public virtual String QuestionText
        {
            get
            {
                string key = null;
                // Only groups and big-image questions get a key; other elements keep just the base
                // text.
                if (element is GroupDef)
                {
                    key = ":label";
                }
                else if ((element is TorriTia.Core.Model.Question) && ((TorriTia.Core.Model.Question)element).AppearanceAttr != null && ((TorriTia.Core.Model.Question)element).AppearanceAttr.Equals(TextFormBigImage))
                {
                    key = ":big-image";
                }
                string textform;

                var question = element as Question;
                if (question != null)
                {
                    textform = question.AppearanceAttr;
                }
                else
                {
                    var group = element as GroupDef;
                    textform = group != null ? group.AppearanceAttr : null;
                }

                // Without a text id, the element's form-element ID serves as one.
                string textID = element.TextID;
                if (textID == null)
                {
                    textID = element.FormElement.ID.ToString(); // question/group text id

                }
                /*
                 * short form may be formatted differently than the standard/long text, so check for alternate text id
                 */
                if (textform != null)
                {

                    String txtId2;

                    // Only the short form changes the text id; the other listed forms leave the
                    // base id as it is.
                    switch (textform)
                    {
                        case TextFormImage:
                            break;
                        case TextFormBigImage:
                            break;
                        case TextFormAudio:
                            break;
                        case TextFormVideo:
                            break;
                        case TextFormLong:
                            break;
                        case TextFormShort:
                            // For example, text id "q1" is tried as "q1:label:short" and used only
                            // if the processor holds text for it.
                            txtId2 = textID + ":label:short";
                            if (form.LocalTextProcessor.getText(txtId2) != null)
                            {
                                textID = txtId2;
                            }
                            break;
                    }
                }
                string basetxt = GetQuestionText(textID);
                if (key != null)
                {
                    // The key gets the node's multiplicity appended when it is above zero; for
                    // example, a group at multiplicity 2 looks up "q1:label2".
                    TreeElement node = form.MainInstance.ResolveReference(element.Bind);
                    if (node.Multiplicity > 0)
                    {
                        key += node.Multiplicity;
                    }
                    // When no text exists for the keyed id, the id string itself is used, and the
                    // comparison below then keeps the base text.
                    String textk = form.LocalTextProcessor.getText(textID + key) != null ? this.GetQuestionText(textID + key) : textID + key;
                    if (textk.CompareTo(textID + key) != 0)
                    {
                        basetxt = textk;
                    }
                }
                // Same trigger-div removal as LongText, applied after any keyed substitution.
                return Regex.Replace(basetxt, "<div id=\\\"trigger\"(.)*</div>", "");
            }
        }

        /**
  * Get the question text from the form defn
  * 
  * @return A string with the formatted question if it exists, "[error]" otherwise
  */
        public String GetQuestionText(String textID, TreeReference refvar = null)
        {
            string txt;
            //get the raw text
            String rawText = this.GetRawQuestionText(textID);

            // Without a reference, the raw text is returned unfilled; with one, the form fills its
            // template placeholders relative to that reference.
            txt = refvar == null ? rawText : form.fillTemplateString(rawText, refvar);

            return txt;
        }

        /// <summary>
        /// Repeat text for a group under its text id plus typeKey, filled against the group's bound
        /// node and this index. It returns null when no text exists or the text is only spaces, and
        /// it throws for anything but a group.
        /// </summary>
        public virtual string GetRepeatText(String typeKey)
        {
            if (element is GroupDef)
            {
                GroupDef group = (GroupDef)element;

                string repeatText = form.LocalTextProcessor.getText(group.TextID + typeKey) != null ? this.GetRawQuestionText(group.TextID + typeKey) : null;
                // TrimEnd trims only spaces here, so text made only of tabs or newlines is not
                // treated as blank.
                if (repeatText == null || repeatText.TrimEnd(' ').Length == 0)
                {
                    return null;
                }

                TreeElement node = form.MainInstance.ResolveReference(group.Bind);

                // Filling against the group's own node reference lets placeholders resolve inside
                // that repeat.
                return form.fillTemplateString(repeatText, node.GetRef(), index);
            }


            throw new NotSupportedException("can't query repeat count of non group element");
        }

        /// <summary>
        /// For groups, counts the nodes that a generic path of the group's ChildID expands to in
        /// the instance template. Questions give -1 and the form itself gives 0; any other element
        /// type throws.
        /// </summary>
        public virtual int NumRepetitions
        {
            get
            {
                if (element is Question)
                {
                    return -1;
                }
                if (element is GroupDef)
                {
                    GroupDef group = (GroupDef)element;
                    InstanceBase instance = form.MainInstance;
                    // A fresh reference with one generic step, so expansion matches every instance
                    // of that child name rather than one position.
                    TreeReference repeatRef = new TreeReference();
                    repeatRef.InstanceName = instance.InstanceName;
                    repeatRef.AddGenericStep(group.ChildID);

                    Vector<TreeReference> repeats = form.MainInstance.Template.ExpandReference(repeatRef);
                    int repetitions = repeats.Count;
                    return repetitions;
                }
                if (element is FormDef)
                {
                    return 0;
                }


                throw new Exception("Unexpected FormIndex reference type: "
                        + element.GetType());
            }
        }

        /// <summary>
        /// Button text for a repeat under ":btntext" plus a type suffix. Groups whose template node
        /// has a child multiplicity other than 1 use "-template" at the template position and
        /// "-completed" elsewhere, and other groups use no suffix. Questions use "-template",
        /// "-new" or "-existing" depending on position and newrep.
        /// </summary>
        public virtual String GetRepetitionText(bool newrep)
        {
            string typeKey;
            if (element is GroupDef)
            {
                if (form.MainInstance.Template.ResolveReference(index.Reference).ChildMultiplicity != 1)
                {
                    typeKey = ((index.Reference.LastAssociatedMult == TreeReference.INDEX_TEMPLATE) ? "-template" : "-completed");
                }
                else
                {
                    typeKey = "";
                }
            }
            else if (element is Question)
            {
                if (index.Reference.LastAssociatedMult == TreeReference.INDEX_TEMPLATE)
                {
                    typeKey = "-template";
                }
                else
                {
                    typeKey = newrep ? "-new" : "-existing";
                }
            }
            else
            {
                throw new XFormParseException("Unexpected reference type" + index.Reference.GetType() + " for reference " + index.Reference);
            }
            // The final lookup goes through GetRepeatText, which returns null when no such text is
            // defined.
            return GetRepeatText(BtnTextSuffix + typeKey);
        }

        private string GetMkTxt(string key, FormIndex idx, bool textOnly)
        {
            string txt = null;

            if (element is GroupDef)
            {
                TreeElement node = form.MainInstance.ResolveReference(idx.Reference);
                // Negative multiplicities, such as a template position, skip the repeat-level
                // lookups.
                if (node.Repeatable && node.Multiplicity >= 0) // avoid the extra logic for indexed repeats
                {
                    // first try for repeat-level markup
                    txt = GetRepeatText(key + "[@rep='" + node.GroupMultiplicity + "']" + (node.Repeatable ? "[@rep-count='" + node.GetChildMultiplicity(0) + "']" : ""));

                    if (txt == null && textOnly)
                    {
                        // A template instance has no numbered repeat text, so it returns null here
                        // rather than trying the broader forms.
                        if (node.GroupMultiplicity == TreeReference.INDEX_TEMPLATE)
                        {
                            // give up now because we won't find a repeat-level match
                            return null;
                        }
                        // backwards compatibility; try for repeat-set-level markup
                        txt = GetRepeatText(key + "[@rep='*']");
                    }
                }
                // try general node markup
                if (txt == null && textOnly)
                {
                    // GetQuestionText never returns null, so once this runs the result is the text
                    // or the "[index] label" fallback.
                    txt = this.GetQuestionText(TextID + key);
                }

            }
            else if (element is Question)
            {
                TreeElement node = form.MainInstance.ResolveReference(idx.Reference);
                if (node.Repeatable && node.Multiplicity >= 0) // avoid the extra logic for indexed repeats
                {
                    //try for children of the specific repeat
                    // loses the distinction between rep-group and rep-set
                    txt = GetRepeatText(key + "[@rep='*']" + (node.Repeatable ? "[@rep-count='" + node.GetChildMultiplicity(0) + "']" : ""));
                }
                // didn't find a rep/output tag combination for this question, so use the default language tag instead
                if (txt == null)
                {
                    // Questions always reach a fallback through the plain text id plus key.
                    txt = this.GetQuestionText(TextID + key);
                }
            }
            return txt;
        }

        public virtual List<String> RepetitionsText
        {
            get
            {
                List<String> retVal = new List<String>();
                if ((element is GroupDef))
                {
                    GroupDef group = (GroupDef)element;

                    // NumRepetitions is recomputed on each loop check, expanding the template
                    // reference every time.
                    for (int i = 0; i < this.NumRepetitions; i++)
                    {
                        retVal.Add(form.fillTemplateString(GetRawQuestionText(group.TextID + "[@rep='" + i + "']"), form.MainInstance.ResolveReference(group.Bind).GetRef(), index));
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Header, button and delete-header texts for a group's repeat controls, or null for other
        /// elements. Each is looked up with textOnly false, so only repeat-level text is found, and
        /// a text may be null.
        /// </summary>
        public virtual RepeatOptions RepeatOpts
        {
            get
            {
                if ((element is GroupDef))
                {
                    RepeatOptions ro = new RepeatOptions(this);
                    ro.header = GetMkTxt(":header", this.index, false);
                    ro.add = GetMkTxt(":add-button", this.index, false);
                    ro.delete = GetMkTxt(":delete-button", this.index, false);
                    // An empty delete label is turned into null, so callers can treat null as "no
                    // delete text".
                    if (ro.delete != null && ro.delete.CompareTo("") == 0)
                    {
                        ro.delete = null;
                    }
                    ro.done = GetMkTxt(":done-button", this.index, false);
                    ro.delete_header = GetMkTxt(":delete-header", this.index, false); // was only available for per-item1, but may well be possible for per-set too
                    return ro;
                }
                return null;
            }
        }

        public virtual String AppearanceHint
        {
            get
            {
                if (form.MainInstance.Template.ResolveReference(index.Reference).ChildMultiplicity != 1)
                {
                    // a textless group/repeat is data only, no appearance

                    String txt = null;

                    int mult = index.Reference.LastAssociatedMult;

                    if (mult == TreeReference.INDEX_TEMPLATE)
                    {
                        txt = GetQuestionText(TextID + ":template");
                    }
                    else
                    {
                        // The lookup is checked first because GetQuestionText never returns null,
                        // and this lets the plain text id act as the default.
                        if (mult >= 0 && form.LocalTextProcessor.getText(TextID + "[@rep='" + mult + "']") != null)
                        {
                            txt = GetQuestionText(TextID + "[@rep='" + mult + "']");
                        }

                        if (txt == null)
                        {
                            txt = GetQuestionText(TextID);
                        }
                    }

                    if (txt == null || txt.Trim().CompareTo("") == 0)
                    {
                        return null;
                    }
                    return txt;
                }
                return null;
            }
        }
        #region declare UI vars

        // DEFAULTS:
        protected bool IsAction
        {
            get
            {
                return true;
            }
        }

        public bool IsGalleryWidget
        {
            get
            {
                return true;
            }
        }

        public int GalleryMediaIdx
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Font style for the label. The size property is parsed as an integer and cast to the size
        /// enum, so an unparseable value keeps the default size; the color goes through
        /// GetColorHexFromAttribute with no default.
        /// </summary>
        public ScreenDesignFontStyle LabelStyle
        {
            get
            {
                var style = new ScreenDesignFontStyle();

                var sizeStr = element.GetProperty(QuestionDesignProperty.LabelFontSize);
                var sizeOfLabel = 0;
                var isValid = int.TryParse(sizeStr, out sizeOfLabel);
                if (isValid)
                {
                    style.Size = (ScreenDesignSize)sizeOfLabel;
                }

                style.Color = GetColorHexFromAttribute(QuestionDesignProperty.LabelFormatColor, null);

                return style;
            }
        }

        /// <summary>
        /// Same steps as LabelStyle, reading the hint size and hint color properties.
        /// </summary>
        public ScreenDesignFontStyle HintStyle
        {
            get
            {
                var style = new ScreenDesignFontStyle();

                var sizeStr = element.GetProperty(QuestionDesignProperty.HintFontSize);
                var sizeOfHint = 0;
                var isValid = int.TryParse(sizeStr, out sizeOfHint);
                if (isValid)
                {
                    style.Size = (ScreenDesignSize)sizeOfHint;
                }

                style.Color = GetColorHexFromAttribute(QuestionDesignProperty.HintFormatColor, null);

                return style;
            }
        }

        public List<ScreenDesignFontStyle> BtnStyles
        {
            get
            {
                return null;
            }
        }

        public ScreenDesignFieldLayout Layout
        {
            get
            {
                return default(ScreenDesignFieldLayout);
            }
        }

        public bool LayoutHorizontal(bool isTablet)
        {
            return true;
        }

        /// <summary>
        /// Normalizes a color property to the "#rrggbb" form, or returns the given default when the
        /// property is blank. A missing "#" is added, and a short form has each digit doubled; for
        /// example, "f0a" becomes "#f0a" and then "#ff00aa".
        /// </summary>
        public string GetColorHexFromAttribute(string attrName, string defaultColorHex)
        {
            var colorHex = element.GetProperty(attrName);

            if (!string.IsNullOrWhiteSpace(colorHex))
            {
                if (colorHex[0] != '#')
                {
                    // add # sign
                    colorHex = "#" + colorHex;
                }
                // The expansion reads three digits after the "#", so input shorter than four
                // characters, with the "#", cannot be expanded here.
                if (colorHex.Length < 7)
                {
                    // color is abreviated
                    colorHex = "#" + colorHex[1] + colorHex[1] + colorHex[2] + colorHex[2] + colorHex[3] + colorHex[3];
                }

                return colorHex;
            }
            return defaultColorHex;
        }
        public string BgColor
        {
            get
            {
                return null;
            }
        }

        public List<String> BtnColors
        {
            get
            {
                return null;
            }
        }

        public List<ScreenDesignInteraction> Interactions
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region used in Android default UI

        /// <summary>
        /// Base version returns null; this virtual hook is meant to be overridden.
        /// </summary>
        protected internal virtual String SubstituteStringArgs(string templateStr)
        {
            return null;
        }
        #endregion

        #region Question or Group
        public virtual int Multiplicity
        {
            get
            {
                return 0;
            }
        }

        /**
         * If the element is a group or a question...
         * @return - the xform element for this question.
         */
        public virtual FormElementBase FormElement
        {
            get
            {
                return element;
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// Name of the data node: it resolves this index's node in the main instance and returns
        /// the last step name of its nodeset bind.
        /// </summary>
        public string DataName
        {
            get
            {
                TreeElement node = form.MainInstance.ResolveReference(index.Reference);

                return node.GetBind("nodeset").Root;
            }
        }

        public virtual bool HasRepeats
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True when the index has no reference, that is, when the position is not tied to a data
        /// node.
        /// </summary>
        public virtual bool IsPage
        {
            get
            {
                return index.Reference == null;
            }
        }

        public virtual ValidationMode ValidationMode
        {
            get
            {
                return default(ValidationMode);
            }
        }

        /**
         * If the element is a question or group, @return - information as to where this question resides within the form.
         */
        public virtual FormIndex FormIndex
        {
            get
            {
                return index;
            }
        }
        #endregion
        #region Platform

        /// <summary>
        /// Uses the process-wide localizer; it is virtual so that a subclass can supply its own.
        /// </summary>
        protected virtual Localizer Localizer
        {
            get
            {
                return Localization.getGlobalLocalizerAdvanced();
            }
        }
        #endregion

        #region Binding

        #region IFormElementStateListener methods

        /// <summary>
        /// Stores the widget before subscribing, so a state-change callback already has the widget
        /// set. Calling it twice adds this listener again.
        /// </summary>
        public virtual void Register(IQuestionWidget viewWidget)
        {
            this.viewWidget = viewWidget;
            element.AddFormElementStateListener(this);
        }

        /// <summary>
        /// Unsubscribes before clearing the widget, so no callback arrives after the widget is
        /// gone.
        /// </summary>
        public virtual void Unregister()
        {
            element.RemoveFormElementStateListener(this);
            viewWidget = null;
        }

        /// <summary>
        /// Both change handlers do nothing here; subclasses override them to push changes to the
        /// widget.
        /// </summary>
        public virtual void FormElementStateChanged(FormElementBase question,
            FormElementStateChange changeFlag)
        {
        }

        public virtual void FormElementStateChanged(TreeElement question,
                FormElementStateChange changeFlag)
        {
        }
        #endregion
        #endregion

        /// <summary>
        /// Holds the repeat control texts filled in by RepeatOpts; any field may be null when no
        /// matching text exists.
        /// </summary>
        public class RepeatOptions
        {
            public string header;
            public string add;
            public string delete;
            public string done;
            public string delete_header;

            private readonly FormEntryCaption enclosingInstance;

            internal RepeatOptions(FormEntryCaption enclosing)
            {
                this.enclosingInstance = enclosing;
            }
        }
    }
}
