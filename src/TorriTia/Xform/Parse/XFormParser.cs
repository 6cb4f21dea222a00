using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Synotec.Common;
using TorriTia.Core;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Services;
using TorriTia.Core.Services.Locale;
using TorriTia.Core.Util;
using TorriTia.Core.Util.Externalizable;
using TorriTia.Model.Trigger;
using TorriTia.Model.Xform;
using TorriTia.Xform.Util.XPath;
using TorriTia.Xform.Validation;

namespace TorriTia.Xform.Parse
{
    public partial class XFormParser
    {
        /// <summary>
        /// Namespace URI strings for the extension and HTML vocabularies used by the form.
        /// </summary>
        public static readonly string NSJAVAROSA;
        public static readonly string NSHTML;
        private static Dictionary<string, IElementHandler> topLevelHandlers;
        private static Dictionary<string, IElementHandler> groupLevelHandlers;
        private static Dictionary<String, Int32> typeMappings;
        private static PrototypeFactoryDeprecated prototypes;

        private static List<SubmissionParser> submissionParsers;
        private StreamReader formReader;
        private StreamReader instanceReader;
        private XDocument formDoc;
        private XDocument instanceDoc;
        private FormDef formDef;

        private bool reusingBinding;
        private bool validateDesign;
        private Dictionary<String, DataBinding> bindings;

        /// <summary>
        /// Bindings whose controls are re-resolved after parsing. Entries that cannot be resolved
        /// are removed in Parse.
        /// </summary>
        private List<DataBinding> replaceQuestionRefs;

        /// <summary>
        /// Tree references that Parse re-points into child instances once the form is built.
        /// </summary>
        private List<TreeReference> refs;
        private List<ItemsetBinding> itemsets;
        private List<TreeReference> actionTargets;
        private List<TreeReference> markedReferences;

        private XElement submissionElement;
        private string defaultLocaleString;
        private List<String> currentPath;
        private FormInstance mainInstance;

        private int defaultLocale;

        /// <summary>
        /// Any exception thrown during static setup is passed to Logger.Die rather than surfacing
        /// on first use of the type.
        /// </summary>
        static XFormParser() 
        {
            try {
                Init();
            } catch (Exception e)
            {
                Logger.Die("XFormParserStatic", e);
            }
        }

        private static void Init()
        {
            typeMappings = new Dictionary<string, int>();
            prototypes = new PrototypeFactoryDeprecated();

            // Only the IBM-style submission format is registered at startup.
            submissionParsers = new List<SubmissionParser> {new IbmSubmissionParser()};
        }

        private static void InitProcessingRules()
        {
        }

        private static void InitTypeMappings()
        {
        }

        private void RunChecks()
        {
        }

        /// <summary>
        /// The reader is parsed and disposed immediately, so it cannot be reused by the caller.
        /// Design validation stays off on this path.
        /// </summary>
        public XFormParser(StreamReader reader)
            : this(GetXMLXDocument(reader))
        {
        }

        /// <summary>
        /// When validateDesign is set, validation runs right away at the Required level. The lazily
        /// loaded path in Parse uses Recommended instead.
        /// </summary>
        public XFormParser(XDocument doc, bool validateDesign = false)
        {
            formDoc = doc;
            this.validateDesign = validateDesign;

            if (this.validateDesign)
            {
                var xfv = new XFormValidator();
                xfv.ValidateForm(doc, FormValidator.ValidationOptions.Required);
            }
        }

        /// <summary>
        /// Both readers are kept unread until Parse. The instance reader is optional; without it
        /// the form is checked for a missing instance.
        /// </summary>
        public XFormParser(StreamReader form, StreamReader instance)
        {
            formReader = form;
            instanceReader = instance;
        }

        public XFormParser(XDocument form, XDocument instance)
        {
            formDoc = form;
            instanceDoc = instance;
        }

        /// <summary>
        /// Order matters here. The document is parsed first. Then question references are fixed up,
        /// the orphan checks run, submission and model elements are processed, roots are reset and
        /// actions are wired. Saved answers are loaded last, so they see the final model.
        /// </summary>
        public virtual FormDef Parse(Dictionary<string, IDataSource> dataSources, bool runChecks)
        {
            if (formDoc == null)
            {
                if (formReader == null)
                {
                    throw new XFormParseException(
                        "Cannot parse the form, form def is not present, or was malformed");
                }

                formDoc = GetXMLXDocument(formReader);

                if (validateDesign)
                {
                    var xfv = new XFormValidator();
                    xfv.ValidateForm(formDoc, FormValidator.ValidationOptions.Recommended);
                }
            }

            if (runChecks)
            {
                // Do Checks
                RunChecks();
            }

            ParseDoc(formDoc);

            // The form gets a fresh instance before external data sources are attached. The
            // reference fixups below still resolve against mainInstance, not this new instance.
            formDef.SetInstance(new FormInstance());

            foreach (var ds in dataSources)
            {
                formDef.AddDataSourceInstance(ds.Key, ds.Value);
            }

            /* Fixup references */
            var toRemove = new List<DataBinding>();
            // A binding is dropped when its nodeset does not resolve in the main instance or no
            // control can be found for it. Each binding needs at least one entry in Controls.
            foreach (var b in replaceQuestionRefs)
            {
                var qRef = b.NodeSet.GetReference(mainInstance);
                // Removal is deferred to after the loop. Changing replaceQuestionRefs during the
                // foreach would throw InvalidOperationException.
                if (qRef == null)
                {
                    toRemove.Add(b);
                    continue;
                }

                // This falls back to the reference of the binding's first control when the nodeset
                // path finds no element. A found element that is not an IQuestionDef makes the
                // cast throw.
                var q = (IQuestionDef) formDef.FindElementByRef(qRef) ??
                        (IQuestionDef) GetFormElementRef(b.Controls[0] as QuestionDef);

                if (q == null)
                {
                    toRemove.Add(b);
                    continue;
                }

                // Only GroupDef and QuestionDef are expected here. Any other IQuestionDef
                // implementation throws InvalidCastException.
                b.Controls = q is GroupDef
                    ? ((GroupDef) q).GetRefLevelNoChildren()
                    : ((QuestionDef) q).GetRefLevelNoChildren();
                // Re-registers the binding now that it points at the resolved controls.
                AddBinding(b);
            }

            foreach (var b in toRemove)
            {
                replaceQuestionRefs.Remove(b);
            }

            // References that fall inside a child instance are re-pointed at that instance's
            // reference. All others are left as parsed.
            foreach (var r in refs)
            {
                var fd = formDef.GetChildInstanceRef(r);
                if (fd != null)
                {
                    r.SetReference(fd.Reference);
                }
            }

            // Throw the orphan check for all bindings that exist after the parsing is
            // complete and all controls are put in place.
            foreach (var b in replaceQuestionRefs)
            {
                // The check runs only for bindings that survived the fixup above, so dropped
                // bindings raise no orphan error.
                CheckForOrphan(b.Controls[0]);
            }

            foreach (var q in formDef.ParentObjectTree)
            {
                CheckForOrphan(q);
            }

            // Submission is parsed after all controls and bindings exist.
            ParseSubmission(submissionElement); // submission

            foreach (XElement el in formDoc.Root.Elements())
            {
                ProcessModelElement(el);
            }

            // Reset the form root reference, since we're  using a new root node.
            formDef.InstanceReference =
                new TreeReference {Level = TreeReference.LEVEL_INSTANCE_ROOT, Multiplicity = TreeReference.DEFAULT_MUTLIPLICITY, PathComponents = new List<string>()};
            // Both roots are replaced because the form now sits on the new instance set at the top
            // of this method.
            formDef.BaseReference = new TreeReference {Level = TreeReference.LEVEL_TITLE, Multiplicity = TreeReference.DEFAULT_MUTLIPLICITY, PathComponents = new List<string>()};

            // Find all binary 'selectone' choice providers
            SelectAnswerFilterUtility.FindQuickSelectChoiceProviders(formDef);

            // The root must have an XForms model child; otherwise Element returns null and
            // Elements() throws. The name test uses the full expanded name, so any element whose
            // local name ends in "action" matches, whatever its namespace.
            foreach (XElement e in formDoc.Root.Element("{http://www.w3.org/2002/xforms}model").Elements())
            {
                if (!e.Name.ToString().EndsWith("action"))
                {
                    continue;
                }

                // Each action element needs both "event" and "sourceRef" attributes. A missing one
                // gives a NullReferenceException on Value.
                var actionElement =
                    ParseActionSet(
                        formDef.EventNotifierResolver.getConditions(
                            XFormParserHelper.RefineLogsName(e.Attribute("event").Value), ActionController.DEFAULT_TYPE));

                if (actionElement != null)
                {
                    // The path is set twice for a set-value action. Its own TargetReference takes
                    // an XPathReference wrapping the same path expression.
                    actionElement.TargetReference = XPathReference.GetPathExpr(e.Attribute("sourceRef").Value);
                    if (actionElement is SetValueAction) {
                        ((SetValueAction) actionElement).TargetReference =
                            new XPathReference(XPathReference.GetPathExpr(e.Attribute("sourceRef").Value));
                    }

                    var handler = actionElement.DataActionHandler;
                    // A handler that reports failure stops the whole parse, carrying the handler's
                    // last error message.
                    if (handler != null && !handler.processAction(this, actionElement, formDoc.Root))
                    {
                        throw new XFormParseException(handler.LastError);
                    }
                }
            }

            // Load Instance Data

            if (instanceReader == null && instanceDoc == null)
            {
                CheckMissingInstance();
            }
            else
            {
                // An in-memory instance document wins over the instance reader when both are
                // present.
                LoadXmlInstance(formDef,
                                instanceDoc == null ? GetXMLXDocument(instanceReader) : instanceDoc);
            }

            return formDef;
        }

        /// <summary>
        /// The reader is always disposed, whether loading succeeds or fails. Load errors are
        /// wrapped and marked as a document-level problem because no node can be pointed to.
        /// </summary>
        public static XDocument GetXMLXDocument(StreamReader reader)
        {
            XDocument xmlDoc;
            using (reader)
            {
                try
                {
                    xmlDoc = XDocument.Load(reader);
                }
                catch (Exception ex)
                {
                    throw new XFormParseException(ex) {
                                                         ProblemNode =
                                                             XFormParseException
                                                             .INDETERMINATE_DOCUMENT_LEVEL_PROBLEM };
                }
                if (xmlDoc == null)
                {
                    throw new XFormParseException("Error reading XML file");
                }
            }
            return xmlDoc;
        }

        private void ParseForm(Dictionary<string, IDataSource> dataSources, bool runChecks)
        {
        }

        private void ParseElement(XElement e, object parent, Dictionary<String, IElementHandler> handlers)
        {
        }

        private void ParseTitle(XElement e)
        {
        }

        private void ParseMeta(XElement e)
        {
        }

        private void ParseModel(XElement e)
        {
        }

        private void ProcessModelElement(XElement e)
        {
        }

        private void ParseSection(XElement e)
        {
        }

        protected internal virtual QuestionDef ParseUpload(FormElementBase parent, XElement e, int controlUpload)
        {
            return null;
        }

        protected internal virtual QuestionDef ParseControl(FormElementBase parent, XElement e, int controlType)
        {
            return null;
        }

        private void ParseQuestionLabel(QuestionDef question, XElement e)
        {
        }

        private void ParseGroupLabel(GroupDef group, XElement e)
        {
        }

        /// <summary>
        /// Trimming happens before the "{empty}" markers are removed, so whitespace next to a
        /// marker survives. For example, " {empty} Name" becomes " Name" and "Name{empty} " becomes
        /// "Name".
        /// </summary>
        private string GetLabelText(XElement e)
        {
            string text = e.Value;
            return text == null ? null : text.Trim().Replace("{empty}", "");
        }

        private void ParseItext(XElement e)
        {
        }

        private string GetTextReference(XElement e)
        {
            return null;
        }

        private string ParseHint(QuestionDef question, XElement e)
        {
            return null;
        }

        private void ParseItem(QuestionDef question, XElement e)
        {
        }

        private void ParseItemset(QuestionDef question, XElement e, FormElementBase parent)
        {
        }

        private void ParseGroup(FormElementBase parent, XElement e, int groupType)
        {
        }

        private TreeReference GetFormElementRef(FormElementBase element)
        {
            return null;
        }

        private XPathReference GetAbsoluteRef(XPathReference reference, FormElementBase parent)
        {
            return null;
        }

        private static XPathReference GetAbsoluteRef(XPathReference reference, TreeReference parentRef)
        {
            return null;
        }

        private static void CheckForOrphan(FormElementBase element)
        {
        }

        private void ParseSubmission(XElement e)
        {
        }

        private void ParseTranslation(Localizer localizer, XElement e)
        {
        }

        private void ParseTextHandle(TableLocaleSource source, XElement e)
        {
        }

        private bool HasText(string textId, string locale)
        {
            return true;
        }

        private void VerifyTextMapping(string textId, string locale, bool required)
        {
        }

        private bool IsTextMapped(string textId, string locale)
        {
            return true;
        }

        protected internal virtual DataBinding ProcessStandardBindAttributes(List<string> usedAtts, XElement e)
        {
            return null;
        }

        protected internal virtual void ParseBind(XElement e)
        {
        }

        private static Condition BuildCondition(string xpath, string type, XPathReference contextRef)
        {
            return null;
        }

        private static Recalculate BuildCalculate(string xpath, XPathReference contextRef)
        {
            return null;
        }

        protected internal virtual void AddBinding(DataBinding binding)
        {
        }

        private void ParseInstance(XElement e, bool isMainInstance)
        {
        }

        private static void ApplyInstanceAttributes(XElement e, FormInstance instance)
        {
        }

        public static TreeElement BuildInstanceStructure(XElement node, TreeElement parent)
        {
            return null;
        }

        private List<TreeReference> GetRepeatableRefs()
        {
            return null;
        }

        private void ProcessRepeats(FormInstance instance, bool checkTemplates)
        {
        }

        private void VerifyBindings(FormInstance instance)
        {
        }

        private void VerifyActions(FormInstance instance)
        {
        }

        private static FormInstance CreateTemplateInstance(List<TreeReference> repeats, string name)
        {
            return null;
        }

        private static void CheckTemplates(FormInstance instance, FormInstance templates, List<TreeReference> repeats)
        {
        }

        private static void CheckTemplate(TreeElement node, TreeReference reference, FormInstance templates, List<TreeReference> repeats)
        {
        }

        private static void CheckHomogeneity(FormInstance instance, FormInstance templates)
        {
        }

        private static bool StructurallyEquivalent(TreeElement first, TreeElement second, bool strict)
        {
            return true;
        }

        private static void StripTemplates(FormInstance instance, List<TreeReference> repeats)
        {
        }

        private static void ClearTemplateFlags(TreeElement node)
        {
        }

        private static void ProcessTemplateNode(TreeElement node)
        {
        }

        private void VerifyControlBindings(FormInstance instance)
        {
        }

        private void VerifyRepeatMemberBindings(FormInstance instance)
        {
        }

        private static void CollectControlErrors(FormElementBase element, FormInstance instance, List<string> errors)
        {
        }

        private void VerifyRepeatChildren(FormElementBase element, FormInstance instance, GroupDef repeat)
        {
        }

        private void VerifyItemsets(FormInstance instance)
        {
        }

        private void ApplyInstanceProperties(FormInstance instance)
        {
        }

        private void ApplyBindings(FormInstance instance)
        {
        }

        private static void ValidateBindingType(DataBinding binding)
        {
        }

        private static void ApplyBinding(TreeElement node, DataBinding binding)
        {
        }

        private void InferDataTypes(FormInstance instance)
        {
        }

        private static void LoadInstanceData(XElement e, TreeElement node, FormDef f)
        {
        }

        public static QuestionDef GhettoGetQuestionDef(int dataType, FormDef f, TreeReference refvar)
        {
            return null;
        }

        private void CheckMissingInstance()
        {
        }

        /// <summary>
        /// Like GetXMLXDocument, this always disposes the reader. Load errors are wrapped here
        /// without a problem-node marker.
        /// </summary>
        public static void LoadXmlInstance(FormDef f, StreamReader xmlReader)
        {
            XDocument xmlDoc;
            using (xmlReader)
            {
                try
                {
                    xmlDoc = XDocument.Load(xmlReader);
                }
                catch (Exception ex)
                {
                    throw new XFormParseException(ex);
                }
                if (xmlDoc == null)
                {
                    throw new XFormParseException("Error reading XML file");
                }
            }
            LoadXmlInstance(f, xmlDoc);
        }

        public static void LoadXmlInstance(FormDef f, XDocument xmlInst)
        {
        }

        private static int GetDataType(string type)
        {
            return 0;
        }

        public static void AddModelPrototype(int type, TreeElement element)
        {
        }

        public static void AddDataType(String type, int dataType)
        {
        }

        public static void RegisterControlType(string type, int typeId)
        {
        }

        public static void RegisterHandler(string type, IElementHandler handler)
        {
        }

        public static FormInstance RestoreDataModel(byte[] data, Type restorableType)
        {
            // The stream wraps the caller's array and is not disposed here.
            var stream = new MemoryStream(data);
            return RestoreDataModel(stream, restorableType);
        }

        public static FormInstance RestoreDataModel(Stream input, Type restorableType)
        {
            return null;
        }

        /// <summary>
        /// Parse failures are rethrown as XFormParseException with the original exception as the
        /// inner one.
        /// </summary>
        public static FormInstance RestoreDataModel(string instanceXml, Type restorableType)
        {
            XDocument doc;
            using (TextReader sr = new StringReader(instanceXml))
            {
                try
                {
                    doc = XDocument.Load(sr);
                }
                catch (Exception e)
                {
                    throw new XFormParseException("Problem reading previously saved form document." +
                                                  XFormParseException.GetVagueLocationText(sr.ToString()), e);
                }
            }
            return RestoreDataModel(doc, restorableType);
        }

        public static FormInstance RestoreDataModel(XDocument doc, Type restorableType)
        {
            return null;
        }

        public static string GetVagueLocation(XElement e)
        {
            return null;
        }

        public static string GetVagueXElementPrintout(XElement e, int maxDepth)
        {
            return null;
        }

        private sealed class TitleHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class MetaHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class ModelHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class InputHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class SecretHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class SelectOneHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class SelectMultiHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class GroupHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class RepeatHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class GroupLabelHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class TriggerHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class BindHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        private sealed class UploadHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }

        /// <summary>
        /// One handler class serves many control kinds; the kind is fixed by the code passed at
        /// construction.
        /// </summary>
        private sealed class ControlHandler : IElementHandler
        {
            private readonly int controlType;

            public ControlHandler(int controlType)
            {
            }

            public void Handle(XFormParser parser, XElement e, object parent)
            {
            }
        }
    }
}
