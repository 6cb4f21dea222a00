/*
 * Turns an XForms XML document into a FormDef. Name-keyed handler tables send the head's title,
 * meta and model (instances, binds, translations, submission) and the body's controls to Parse*
 * methods, which fill this parser's per-parse collections. ParseForm then builds the main instance
 * tree from the data element and the controls, gives each repeat a template, checks that controls
 * and binds match real nodes, applies bind properties and infers types. Parse continues by
 * rebinding binds to the elements found, adding the submission profile, preloads, model actions
 * and finally any saved instance. The static tables are built once and can be extended at runtime,
 * while instance fields hold one parse's state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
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
using TorriTia.Core.Model.Data;
using TorriTia.Xpath;
using TorriTia.Xpath.Expr;
using TorriTia.Xpath.Parser;
using TorriTia.Xform.Validation;

namespace TorriTia.Xform.Parse
{
    public partial class XFormParser
    {
        /// <summary>
        /// Namespace of the jr: attributes read here: the template mark on repeat nodes, preload,
        /// preloadParams and the namespaced constraintMsg.
        /// </summary>
        public static readonly string NSJAVAROSA = "http://openrosa.org/javarosa";
        public static readonly string NSHTML = "http://www.w3.org/1999/xhtml";
        /// <summary>
        /// Handlers for head children and for the model, keyed by local name only; ParseForm passes
        /// each child of head, and a model placed directly under the root, through this table.
        /// </summary>
        private static Dictionary<string, IElementHandler> topLevelHandlers;
        /// <summary>
        /// Handlers for body controls, keyed by local name. The table is static, so
        /// RegisterControlType and RegisterHandler change it for every parser created afterwards,
        /// not just one.
        /// </summary>
        private static Dictionary<string, IElementHandler> groupLevelHandlers;
        /// <summary>
        /// Maps xsd type names, without their prefix, to data type codes; GetDataType reads it and
        /// AddDataType extends or overrides it for all parsers.
        /// </summary>
        private static Dictionary<String, Int32> typeMappings;
        private static PrototypeFactoryDeprecated prototypes;

        /// <summary>
        /// Tried in list order by ParseSubmission; the first one whose MatchesCustomMethod accepts
        /// the method builds the submission profile.
        /// </summary>
        private static List<SubmissionParser> submissionParsers;
        /// <summary>
        /// Read only when formDoc is null: Parse loads the form from it and disposes it in
        /// GetXMLXDocument.
        /// </summary>
        private StreamReader formReader;
        /// <summary>
        /// Read at the end of Parse only when instanceDoc is null; a supplied instanceDoc takes
        /// priority over it.
        /// </summary>
        private StreamReader instanceReader;
        private XDocument formDoc;
        private XDocument instanceDoc;
        /// <summary>
        /// The form being built; ParseForm creates a new one on each call, so every Parse returns a
        /// separate FormDef.
        /// </summary>
        private FormDef formDef;

        private bool reusingBinding;
        /// <summary>
        /// When true, the XDocument constructor validates with Required options at once, and Parse
        /// validates a form it reads from formReader with Recommended options.
        /// </summary>
        private bool validateDesign;
        /// <summary>
        /// Binds keyed by id, or by their nodeset reference text when they have no id; a second
        /// bind with the same key replaces the first here.
        /// </summary>
        private Dictionary<String, DataBinding> bindings;

        /// <summary>
        /// Every bind from the model, each holding a placeholder control until Parse swaps in the
        /// form element found at its nodeset; unlike bindings this list keeps binds that share a
        /// key.
        /// </summary>
        private List<DataBinding> replaceQuestionRefs;

        /// <summary>
        /// Each reference here is pointed, in Parse, at the reference of the child instance the
        /// form returns for it.
        /// </summary>
        private List<TreeReference> refs;
        /// <summary>
        /// Itemsets collected while the body is read; their choices can only be read in
        /// VerifyItemsets, after the secondary instances and data sources are added.
        /// </summary>
        private List<ItemsetBinding> itemsets;
        /// <summary>
        /// Targets that VerifyActions requires to match at least one node of the main instance.
        /// </summary>
        private List<TreeReference> actionTargets;
        private List<TreeReference> markedReferences;

        /// <summary>
        /// The last submission element seen in the model, kept until Parse has finished the form;
        /// null when the model has none, which leaves the profile unset.
        /// </summary>
        private XElement submissionElement;
        private string defaultLocaleString;
        private List<String> currentPath;
        /// <summary>
        /// The main instance built by ParseForm; Parse resolves each bind's nodeset against it when
        /// rebinding.
        /// </summary>
        private FormInstance mainInstance;

        private int defaultLocale;

        /// <summary>
        /// Runs once before the type is first used; an exception while building the tables is
        /// caught and passed to Logger.Die together with the tag naming this initializer.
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
            // typeMappings must exist before InitTypeMappings writes into it; InitProcessingRules
            // creates its own dictionaries.
            typeMappings = new Dictionary<string, int>();
            prototypes = new PrototypeFactoryDeprecated();

            submissionParsers = new List<SubmissionParser> {new IbmSubmissionParser()};

            InitTypeMappings();
            InitProcessingRules();
        }

        /// <summary>
        /// The handlers for the elements under the html root and the head (title, model) and for
        /// the controls in the body and in groups.
        /// </summary>
        private static void InitProcessingRules()
        {
            // Only these three names are handled at the top level; any other head child finds no
            // handler and ParseElement passes it over.
            topLevelHandlers = new Dictionary<string, IElementHandler>
            {
                {"title", new TitleHandler()},
                {"meta", new MetaHandler()},
                {"model", new ModelHandler()}
            };
            // textarea and range share the generic ControlHandler carrying their control type
            // code; the other names have a handler class each, which decides the ParseControl or
            // ParseGroup call.
            groupLevelHandlers = new Dictionary<string, IElementHandler>
            {
                {"input", new InputHandler()},
                {"secret", new SecretHandler()},
                {"select1", new SelectOneHandler()},
                {"select", new SelectMultiHandler()},
                {"group", new GroupHandler()},
                {"repeat", new RepeatHandler()},
                {"trigger", new TriggerHandler()},
                {"upload", new UploadHandler()},
                {"textarea", new ControlHandler(Constants.CONTROL_TEXTAREA)},
                {"range", new ControlHandler(Constants.CONTROL_RANGE)}
            };
        }

        private static void InitTypeMappings()
        {
            // Names are matched with the dictionary's default ordinal, case-sensitive comparison,
            // so "dateTime" is known but "datetime" is not and would come back as unsupported.
            typeMappings["string"] = Constants.DATATYPE_TEXT;
            typeMappings["int"] = Constants.DATATYPE_INTEGER;
            // Several xsd names share one code: int and integer here, and decimal, double and
            // float below all map to the decimal type.
            typeMappings["integer"] = Constants.DATATYPE_INTEGER;
            typeMappings["long"] = Constants.DATATYPE_LONG;
            typeMappings["decimal"] = Constants.DATATYPE_DECIMAL;
            typeMappings["double"] = Constants.DATATYPE_DECIMAL;
            typeMappings["float"] = Constants.DATATYPE_DECIMAL;
            typeMappings["date"] = Constants.DATATYPE_DATE;
            typeMappings["time"] = Constants.DATATYPE_TIME;
            typeMappings["dateTime"] = Constants.DATATYPE_DATE_TIME;
            typeMappings["boolean"] = Constants.DATATYPE_BOOLEAN;
            typeMappings["select1"] = Constants.DATATYPE_CHOICE;
            typeMappings["select"] = Constants.DATATYPE_CHOICE_LIST;
            typeMappings["geopoint"] = Constants.DATATYPE_GEOPOINT;
            typeMappings["barcode"] = Constants.DATATYPE_BARCODE;
            typeMappings["binary"] = Constants.DATATYPE_BINARY;
        }

        /// <summary>
        /// The checks asked for before parsing: the design must have a model with an instance.
        /// </summary>
        private void RunChecks()
        {
            // The same Required check the validating XDocument constructor runs; what a failed
            // check does is decided by XFormValidator.
            new XFormValidator().ValidateForm(formDoc, FormValidator.ValidationOptions.Required);
        }

        /// <summary>
        /// Reads the whole stream into a document (GetXMLXDocument disposes the reader) and
        /// continues as the document constructor, with design validation left off.
        /// </summary>
        public XFormParser(StreamReader reader)
            : this(GetXMLXDocument(reader))
        {
        }

        /// <summary>
        /// With validateDesign true the design is checked here, before Parse is ever called,
        /// against the Required rules.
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
        /// Neither reader is read here; Parse loads the form first and the saved instance last,
        /// after the form is fully built.
        /// </summary>
        public XFormParser(StreamReader form, StreamReader instance)
        {
            formReader = form;
            instanceReader = instance;
        }

        /// <summary>
        /// The instance document is loaded into the form at the end of Parse, so its values replace
        /// defaults and preloads.
        /// </summary>
        public XFormParser(XDocument form, XDocument instance)
        {
            formDoc = form;
            instanceDoc = instance;
        }

        /// <summary>
        /// Runs the steps in a fixed order: load and check the document, ParseForm, rebind the
        /// model's binds to the real form elements, resolve collected references, check for
        /// orphans, read the submission, fill preloads, run model actions, then load any saved
        /// instance. Each step needs what the one before built; for example rebinding needs
        /// mainInstance and the controls placed by ParseForm, and loading saved data last lets it
        /// overwrite preloaded values.
        /// </summary>
        public virtual FormDef Parse(Dictionary<string, IDataSource> dataSources, bool runChecks)
        {
            // A document given to a constructor is used as is; otherwise it is read from
            // formReader here and kept, so a second Parse call does not read the disposed reader
            // again.
            if (formDoc == null)
            {
                if (formReader == null)
                {
                    // Neither a document nor a reader was supplied, so nothing can be parsed.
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

            // The Required checks run before ParseForm, so a design without a model or instance
            // can be rejected before any tree is built.
            if (runChecks)
            {
                // Do Checks
                RunChecks();
            }

            ParseForm(dataSources, runChecks);

            formDef.SetInstance(new FormInstance());

            foreach (var ds in dataSources)
            {
                formDef.AddDataSourceInstance(ds.Key, ds.Value);
            }

            /* Fixup references */
            var toRemove = new List<DataBinding>();
            // For each model bind: a nodeset that resolves to no node in the main instance drops
            // the bind; otherwise the form element at that reference is looked up, falling back to
            // the element at the reference of the bind's first control. A bind whose element is
            // still not found is dropped as well.
            foreach (var b in replaceQuestionRefs)
            {
                var qRef = b.NodeSet.GetReference(mainInstance);
                if (qRef == null)
                {
                    toRemove.Add(b);
                    continue;
                }

                var q = (IQuestionDef) formDef.FindElementByRef(qRef) ??
                        (IQuestionDef) formDef.FindElementByRef(GetFormElementRef(b.Controls[0] as QuestionDef));

                if (q == null)
                {
                    toRemove.Add(b);
                    continue;
                }

                // A group and a question each supply their own control list at their reference
                // level, and that list replaces the placeholder control set in ParseBind.
                b.Controls = q is GroupDef
                    ? ((GroupDef) q).GetRefLevelNoChildren()
                    : ((QuestionDef) q).GetRefLevelNoChildren();
                // AddBinding stores the bind again under the same key, so the entry in bindings
                // becomes this updated bind, and it is handed to the form again.
                AddBinding(b);
            }

            // Dropped binds are removed after the loop because a List cannot be changed while
            // foreach walks over it.
            foreach (var b in toRemove)
            {
                replaceQuestionRefs.Remove(b);
            }

            // References with a matching child instance take that instance's reference; those
            // without a match keep their value.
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
                // After rebinding, each remaining bind's first control must have a parent in the
                // tree, or CheckForOrphan stops the parse naming its reference.
                CheckForOrphan(b.Controls[0]);
            }

            // The same parent check for every element of the form's own object tree; the FormDef
            // itself is exempt.
            foreach (var q in formDef.ParentObjectTree)
            {
                CheckForOrphan(q);
            }

            // Runs once the form is complete so the profile lands on the final FormDef; with no
            // submission element nothing is set.
            ParseSubmission(submissionElement); // submission

            // Every root child is offered; ProcessModelElement only acts for a model or an element
            // holding one. Because it skips nodes that already have a value, a second matching
            // element writes nothing more.
            foreach (XElement el in formDoc.Root.Elements())
            {
                ProcessModelElement(el);
            }

            // Reset the form root reference, since we're  using a new root node.
            formDef.InstanceReference =
                new TreeReference {Level = TreeReference.LEVEL_INSTANCE_ROOT, Multiplicity = TreeReference.DEFAULT_MULTIPLICITY, PathComponents = new List<string>()};
            formDef.BaseReference = new TreeReference {Level = TreeReference.LEVEL_TITLE, Multiplicity = TreeReference.DEFAULT_MULTIPLICITY, PathComponents = new List<string>()};

            // Find all binary 'selectone' choice providers
            SelectAnswerFilterUtility.FindQuickSelectChoiceProviders(formDef);

            // The XForms model is found under the root or inside h:head. The name test uses the
            // full expanded name, so any element whose local name ends in "action" matches,
            // whatever its namespace.
            foreach (XElement e in formDoc.Root.Descendants("{http://www.w3.org/2002/xforms}model").First().Elements())
            {
                // An XName in a namespace prints as "{ns}local", so this tests the end of the
                // local name. Each matching element must carry both event and sourceRef, since
                // their Value is read without a null check.
                if (!e.Name.ToString().EndsWith("action"))
                {
                    continue;
                }

                // The event name is passed through XFormParserHelper.RefineLogsName and, with the
                // default action type, used to get conditions from the form's event resolver;
                // ParseActionSet builds an action from them or returns null, which skips the
                // element.
                var actionElement =
                    ParseActionSet(
                        formDef.EventNotifierResolver.getConditions(
                            XFormParserHelper.RefineLogsName(e.Attribute("event").Value), ActionController.DEFAULT_TYPE));

                if (actionElement != null)
                {
                    // The sourceRef path becomes the action's target; a set-value action also gets
                    // it wrapped as an XPathReference in its own TargetReference.
                    actionElement.TargetReference = XPathReference.GetPathExpr(e.Attribute("sourceRef").Value);
                    if (actionElement is SetValueAction) {
                        ((SetValueAction) actionElement).TargetReference =
                            new XPathReference(XPathReference.GetPathExpr(e.Attribute("sourceRef").Value));
                    }

                    var handler = actionElement.DataActionHandler;
                    // An action without a data handler is kept as is; a handler that returns false
                    // stops the parse with its LastError as the message.
                    if (handler != null && !handler.processAction(this, actionElement, formDoc.Root))
                    {
                        throw new XFormParseException(handler.LastError);
                    }
                }
            }

            // Load Instance Data

            if (instanceReader == null && instanceDoc == null)
            {
                // With no saved instance, the form must still have a main instance whose root
                // holds at least one node.
                CheckMissingInstance();
            }
            else
            {
                // A supplied instance document is used before the reader; otherwise the reader is
                // loaded and disposed here.
                LoadXmlInstance(formDef,
                                instanceDoc == null ? GetXMLXDocument(instanceReader) : instanceDoc);
            }

            return formDef;
        }

        /// <summary>
        /// The reader is disposed whether or not loading succeeds; any load error is rethrown as an
        /// XFormParseException marked as a problem at document level, with no specific node.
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

        /// <summary>
        /// Reads the head (title and model: instances, binds, texts) and then the body's
        /// controls, and builds the main instance with a form element for each bound node.
        /// </summary>
        private void ParseForm(Dictionary<string, IDataSource> dataSources, bool runChecks)
        {
            // Every per-parse collection is recreated here, so a repeated parse starts from empty
            // binds, itemsets and controls instead of adding to the earlier ones.
            formDef = new FormDef();
            bindings = new Dictionary<string, DataBinding>();
            replaceQuestionRefs = new List<DataBinding>();
            refs = new List<TreeReference>();
            itemsets = new List<ItemsetBinding>();
            actionTargets = new List<TreeReference>();
            markedReferences = new List<TreeReference>();
            currentPath = new List<string>();
            controls = new Dictionary<string, FormElementBase>();
            instanceXml = null;

            XElement root = formDoc.Root;
            // Head children and a model directly under the root both reach the top-level handlers,
            // so either placement works. The body is parsed only after this, so translations are
            // loaded when control labels check their text ids.
            foreach (XElement e in root.Elements())
            {
                if (e.Name.LocalName == "head")
                {
                    foreach (XElement h in e.Elements())
                    {
                        ParseElement(h, formDef, topLevelHandlers);
                    }
                }
                else if (e.Name.LocalName == "model")
                {
                    ParseElement(e, formDef, topLevelHandlers);
                }
            }

            // Only the first element named body is read; a form with no body still builds an
            // instance with no controls.
            XElement body = root.Elements().FirstOrDefault(x => x.Name.LocalName == "body");
            if (body != null)
            {
                ParseSection(body);
            }

            // instanceXml is set by ParseInstance when the model supplies a main instance; without
            // one the parse stops before any tree is built.
            if (instanceXml == null)
            {
                throw new XFormParseException("The form has no instance", root);
            }

            // BuildNode ties each control to its node in the data tree. The steps below depend on
            // that order: templates must exist before repeat members are checked against them, and
            // binds are applied before InferDataTypes, which only fills types still unset.
            TreeElement top = new FormElementBase();
            BuildNode(instanceXml, top, controls);
            mainInstance = new FormInstance(top) { Name = instanceXml.Name.LocalName };
            ApplyInstanceAttributes(instanceXml, mainInstance);
            ProcessRepeats(mainInstance, true);
            VerifyControlBindings(mainInstance);
            VerifyRepeatMemberBindings(mainInstance);
            VerifyBindings(mainInstance);
            ApplyBindings(mainInstance);
            InferDataTypes(mainInstance);
            formDef.SetMainInstance(mainInstance);

            // Each control still held in controls after BuildNode must have been given a parent in
            // the tree, or the parse stops naming its reference or name.
            foreach (FormElementBase unused in controls.Values)
            {
                CheckForOrphan(unused);
            }
            // Each secondary instance's first child element is its root; an empty instance gets a
            // placeholder root element named root. Its id attribute names the instance for both
            // its instance name and its name.
            foreach (XElement secondary in secondaryInstances)
            {
                TreeElement sroot = new TreeElement();
                BuildInstanceStructure(secondary.Elements().FirstOrDefault() ?? new XElement("root"), sroot);
                string id = (string)secondary.Attribute("id");
                formDef.AddSecondaryInstance(id, new FormInstance(sroot) { InstanceName = id, Name = id });
            }
            // the data sources are there for the itemsets and calculations that read them
            foreach (var ds in dataSources)
            {
                formDef.AddDataSourceInstance(ds.Key, ds.Value);
            }
            // Itemsets are read only now because their nodesets are evaluated against the
            // secondary and data-source instances added just above; action targets are then
            // checked against the main instance and the form recomputed last.
            VerifyItemsets(mainInstance);
            VerifyActions(mainInstance);
            formDef.Recompute();
        }

        /// <summary>
        /// Hands the element to the handler registered for its name; unknown elements are passed
        /// over.
        /// </summary>
        private void ParseElement(XElement e, object parent, Dictionary<String, IElementHandler> handlers)
        {
            IElementHandler handler;
            // Lookup is by local name, so the element's namespace plays no part; a name with no
            // handler is passed over silently.
            if (handlers.TryGetValue(e.Name.LocalName, out handler))
            {
                handler.Handle(this, e, parent);
            }
        }

        private void ParseTitle(XElement e)
        {
            // The trimmed label text is used both as the title and as the form's name.
            string title = GetLabelText(e);
            formDef.Title = title;
            formDef.Name = title;
        }

        /// <summary>
        /// A meta element's attributes become the form's design properties.
        /// </summary>
        private void ParseMeta(XElement e)
        {
            foreach (XAttribute a in e.Attributes())
            {
                // Only the attribute's local name is kept, so a namespace prefix on a meta
                // attribute is dropped from the property name.
                formDef.SetProperty(a.Name.LocalName, a.Value);
            }
        }

        private void ParseModel(XElement e)
        {
            foreach (XElement child in e.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "instance":
                        // The first instance without an id becomes the main one, and only while
                        // none has been read; every other instance, including a second one with no
                        // id, goes to the secondary list.
                        ParseInstance(child, instanceXml == null && child.Attribute("id") == null);
                        break;
                    case "bind":
                        ParseBind(child);
                        break;
                    case "itext":
                        ParseItext(child);
                        break;
                    case "submission":
                        // A later submission element replaces an earlier one, so only the last is
                        // parsed.
                        submissionElement = child;
                        break;
                }
            }
        }

        /// <summary>
        /// Fills the preloaded values the model's binds ask for (a new instance id, the start
        /// time, today's date) into nodes that are still empty.
        /// </summary>
        private void ProcessModelElement(XElement e)
        {
            // The element is either the model itself or, like head, an element holding one; for
            // anything else, such as body, the method returns at once.
            XElement model = e.Name.LocalName == "model" ? e : e.Elements().FirstOrDefault(x => x.Name.LocalName == "model");
            if (model == null)
            {
                return;
            }
            foreach (DataBinding b in bindings.Values)
            {
                if (b.Preload == null)
                {
                    continue;
                }
                // A bind's generic reference expands to one reference per matching node, for
                // example one per repeat instance, and each gets its own preload.
                foreach (TreeReference r in formDef.MainInstance.ExpandReference(b.GenericRef))
                {
                    TreeElement node = formDef.MainInstance.ResolveReference(r);
                    // Only existing nodes still without a value are filled, so a default from the
                    // instance, or a fill from an earlier call, is kept.
                    if (node == null || node.GetValue() != null)
                    {
                        continue;
                    }
                    string v = null;
                    // Three pairs are recognised: uid with any params, timestamp with start, and
                    // date with today; any other pair, such as timestamp with end, leaves the node
                    // empty here.
                    if (b.Preload == "uid")
                    {
                        // The Guid prints in its default hyphenated form of 36 characters, so the
                        // value is 41 characters long including the prefix.
                        v = "uuid:" + Guid.NewGuid();
                    }
                    else if (b.Preload == "timestamp" && b.PreloadParams == "start")
                    {
                        // Local clock time to the second in a 24-hour format, with no time zone
                        // offset; the invariant culture keeps the digits and separators
                        // independent of the machine's settings.
                        v = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                    else if (b.Preload == "date" && b.PreloadParams == "today")
                    {
                        // Today's local date with a four-digit year, written in the invariant
                        // culture.
                        v = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                    if (v != null)
                    {
                        node.SetValue(new StringData(v));
                    }
                }
            }
        }

        /// <summary>
        /// Direct body children get the form itself as parent, so their relative references are
        /// anchored at the root.
        /// </summary>
        private void ParseSection(XElement e)
        {
            foreach (XElement child in e.Elements())
            {
                ParseElement(child, formDef, groupLevelHandlers);
            }
        }

        protected internal virtual QuestionDef ParseUpload(FormElementBase parent, XElement e, int controlUpload)
        {
            // An upload is an ordinary control plus its mediatype property, which is null when the
            // attribute is absent.
            QuestionDef q = ParseControl(parent, e, controlUpload);
            q.SetProperty("mediatype", (string)e.Attribute("mediatype"));
            return q;
        }

        /// <summary>
        /// A question control: its reference (absolute, or relative to the group it is in), label,
        /// hint, appearance and choices. The question stands for the node at its reference.
        /// </summary>
        protected internal virtual QuestionDef ParseControl(FormElementBase parent, XElement e, int controlType)
        {
            // A control needs ref or bind; when both are present ref wins. A ref is anchored at
            // the parent's reference, while a bind id is resolved by BindRef. For example an input
            // ref="age" inside a group bound to /data/person gets /data/person/age, and its name
            // becomes age.
            Question question = new Question();
            question.ControlType = controlType;
            string refAttr = (string)e.Attribute("ref") ?? (string)e.Attribute("bind");
            if (refAttr == null)
            {
                throw new XFormParseException("A control has no ref", e);
            }
            XPathReference dataRef = (string)e.Attribute("ref") != null
                ? GetAbsoluteRef(new XPathReference(XPathReference.GetPathExpr(refAttr)), parent)
                : BindRef(refAttr, e);
            question.Bind = dataRef.TreeRef;
            question.AppearanceAttr = (string)e.Attribute("appearance");
            question.Name = dataRef.TreeRef.GetNameLast();

            foreach (XElement child in e.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "label":
                        ParseQuestionLabel(question, child);
                        break;
                    case "hint":
                        question.HintText = ParseHint(question, child);
                        break;
                    case "item":
                        ParseItem(question, child);
                        break;
                    case "itemset":
                        ParseItemset(question, child, parent);
                        break;
                }
            }
            // Controls are registered by their reference text; a second control with the same
            // reference replaces the first, which then has no entry to be placed from.
            controls[dataRef.TreeRef.ToString()] = question;
            return question;
        }

        private void ParseQuestionLabel(QuestionDef question, XElement e)
        {
            // A jr:itext label must be translated in every language read so far, so translations
            // have to be parsed before the body; a plain label is kept as template text instead.
            string textRef = GetTextReference(e);
            if (textRef != null)
            {
                question.TextID = textRef;
                VerifyTextMapping(textRef, null, true);
            }
            else
            {
                question.Label = GetTemplateText(e);
            }
        }

        private void ParseGroupLabel(GroupDef group, XElement e)
        {
            string textRef = GetTextReference(e);
            if (textRef != null)
            {
                group.TextID = textRef;
                VerifyTextMapping(textRef, null, true);
            }
            else
            {
                group.Label = GetTemplateText(e);
            }
        }

        private string GetLabelText(XElement e)
        {
            // Value joins the text of all descendants; trimming comes first, then every "{empty}"
            // is removed, so " {empty}Yes " gives "Yes".
            string text = e.Value;
            return text == null ? null : text.Trim().Replace("{empty}", "");
        }

        private void ParseItext(XElement e)
        {
            Localizer localizer = formDef.Localizer;
            // Only translation children are read; any other child of itext is passed over.
            foreach (XElement translation in e.Elements().Where(x => x.Name.LocalName == "translation"))
            {
                ParseTranslation(localizer, translation);
            }
        }

        /// <summary>
        /// The text id of a label or hint given as ref="jr:itext('id')", else null.
        /// </summary>
        private string GetTextReference(XElement e)
        {
            string r = (string)e.Attribute("ref");
            if (r == null)
            {
                return null;
            }
            // Spaces are allowed around the call and inside the parentheses, so " jr:itext( 'q1' )
            // " gives q1; anything else, such as double quotes or a plain path, stops the parse.
            Match m = Regex.Match(r, "^\\s*jr:itext\\(\\s*'([^']*)'\\s*\\)\\s*$");
            if (!m.Success)
            {
                throw new XFormParseException("Text reference must be jr:itext('id'): " + r, e);
            }
            return m.Groups[1].Value;
        }

        private string ParseHint(QuestionDef question, XElement e)
        {
            // Unlike a label, a hint's text id is not required to exist in every language; the
            // text is looked up once here and stored as text, not as an id.
            string textRef = GetTextReference(e);
            if (textRef != null)
            {
                VerifyTextMapping(textRef, null, false);
                return formDef.Localizer.getText(textRef);
            }
            return GetTemplateText(e);
        }

        private void ParseItem(QuestionDef question, XElement e)
        {
            // A choice without a label child uses its value as the label; the last label or value
            // child wins when there are several.
            string label = null;
            string textID = null;
            string value = null;
            foreach (XElement child in e.Elements())
            {
                if (child.Name.LocalName == "label")
                {
                    textID = GetTextReference(child);
                    // A jr:itext label is looked up at once, but its text id is also kept on the
                    // choice so it can be looked up again later.
                    label = textID != null ? formDef.Localizer.getText(textID) : GetLabelText(child);
                }
                else if (child.Name.LocalName == "value")
                {
                    value = GetLabelText(child);
                }
            }
            // A value child is required; a choice without one stops the parse.
            if (value == null)
            {
                throw new XFormParseException("A choice has no value", e);
            }
            // For example an item holding only a value child "y" becomes a choice with value y and
            // label y; the index is -1 here.
            SelectChoice choice = new SelectChoice(value, label ?? value, -1);
            choice.textID = textID;
            question.AddSelectChoice(choice);
        }

        /// <summary>
        /// Choices from a secondary instance; they are read in once the instances are parsed.
        /// </summary>
        private void ParseItemset(QuestionDef question, XElement e, FormElementBase parent)
        {
            // Only the nodeset expression and the value and label paths are kept here; they are
            // evaluated in VerifyItemsets once the instances exist.
            ItemsetBinding itemset = new ItemsetBinding { Question = question, NodesetExpression = (string)e.Attribute("nodeset") };
            foreach (XElement child in e.Elements())
            {
                if (child.Name.LocalName == "value") itemset.ValuePath = (string)child.Attribute("ref");
                if (child.Name.LocalName == "label") itemset.LabelPath = (string)child.Attribute("ref");
            }
            itemsets.Add(itemset);
        }

        /// <summary>
        /// A group (groupType 0) or repeat (1). A group with a ref, and every repeat, stands for
        /// the node at its reference; the controls inside take their references relative to it.
        /// </summary>
        private void ParseGroup(FormElementBase parent, XElement e, int groupType)
        {
            // A group without a ref is only a visual grouping and is not registered, while a
            // repeat must have a nodeset or the parse stops.
            GroupDef group = new GroupDef();
            group.Repeatable = groupType == 1;
            group.AppearanceAttr = (string)e.Attribute("appearance");
            // A repeat's reference comes from nodeset and a group's from ref; both are anchored at
            // the parent's reference.
            string refAttr = groupType == 1 ? (string)e.Attribute("nodeset") : (string)e.Attribute("ref");
            XPathReference dataRef = null;
            if (refAttr != null)
            {
                dataRef = GetAbsoluteRef(new XPathReference(XPathReference.GetPathExpr(refAttr)), parent);
                group.Bind = dataRef.TreeRef;
                group.Name = dataRef.TreeRef.GetNameLast();
            }
            else if (groupType == 1)
            {
                throw new XFormParseException("A repeat has no nodeset", e);
            }

            // A group with a reference becomes the scope for its children; a group without one is
            // transparent, so its children resolve against the group's own parent.
            FormElementBase scope = dataRef != null ? group : parent;
            foreach (XElement child in e.Elements())
            {
                string name = child.Name.LocalName;
                if (name == "label")
                {
                    ParseGroupLabel(group, child);
                }
                else if (name == "repeat" && groupType == 0 && dataRef != null && (string)child.Attribute("nodeset") != null
                         && GetAbsoluteRef(new XPathReference(XPathReference.GetPathExpr((string)child.Attribute("nodeset"))), parent).TreeRef.Equals(dataRef.TreeRef))
                {
                    // a group wrapping a repeat of the same nodes gives the repeat its label
                    ParseGroup(parent, child, 1);
                    // The inner repeat was parsed with the group's parent and registered under the
                    // same reference text, so it is found there and takes the group's label only
                    // if it has none of its own. That label exists only when the label element
                    // comes before the repeat, since children are read in order. The return skips
                    // the group's remaining children and its own registration.
                    GroupDef repeat = controls[dataRef.TreeRef.ToString()] as GroupDef;
                    if (repeat != null && repeat.TextID == null && repeat.Label == null)
                    {
                        repeat.TextID = group.TextID;
                        repeat.Label = group.Label;
                    }
                    return;
                }
                else
                {
                    ParseElement(child, scope, groupLevelHandlers);
                }
            }
            // Only groups with a reference are registered; a repeat lands under its nodeset
            // reference text.
            if (dataRef != null)
            {
                controls[dataRef.TreeRef.ToString()] = group;
            }
        }

        private TreeReference GetFormElementRef(FormElementBase element)
        {
            // Null for a null element, otherwise the element's Bind, which may itself be null.
            return element == null ? null : element.Bind;
        }

        private XPathReference GetAbsoluteRef(XPathReference reference, FormElementBase parent)
        {
            // The form, a null parent, or a parent with no Bind all anchor relative references at
            // the root reference.
            TreeReference parentRef = parent == null || parent is FormDef ? TreeReference.RootRef() : parent.Bind;
            return GetAbsoluteRef(reference, parentRef ?? TreeReference.RootRef());
        }

        /// <summary>
        /// A relative reference anchored under the parent's; an absolute one is kept.
        /// </summary>
        private static XPathReference GetAbsoluteRef(XPathReference reference, TreeReference parentRef)
        {
            TreeReference r = reference.TreeRef;
            // An absolute reference such as /data/age is returned unchanged, whatever the parent.
            if (r.IsAbsolute())
            {
                return reference;
            }
            // A relative reference is contextualized onto a clone of the parent reference, so the
            // parent's own Bind object is not the one handed to Contextualize; for example age
            // under /data/person gives /data/person/age.
            TreeReference abs = r.Contextualize(parentRef.Clone());
            return new XPathReference(abs);
        }

        /// <summary>
        /// A control must stand for a node of the main instance.
        /// </summary>
        private static void CheckForOrphan(FormElementBase element)
        {
            // The FormDef is the tree's root and needs no parent, and null is ignored; any other
            // element without a parent stops the parse.
            if (element != null && !(element is FormDef) && element.Parent == null)
            {
                throw new XFormParseException("The control for " + (element.Bind != null ? element.Bind.ToString() : element.Name)
                                              + " has no node in the form's instance");
            }
        }

        private void ParseSubmission(XElement e)
        {
            if (e == null)
            {
                return;
            }
            // The method defaults to post; when no registered parser accepts the method, the form
            // gets no submission profile and no error is raised.
            string method = (string)e.Attribute("method") ?? "post";
            string action = (string)e.Attribute("action");
            string refAttr = (string)e.Attribute("ref");
            // A submission without a ref passes a null reference to the parser.
            XPathReference dataRef = refAttr == null ? null : new XPathReference(XPathReference.GetPathExpr(refAttr));
            foreach (SubmissionParser parser in submissionParsers)
            {
                if (parser.MatchesCustomMethod(method))
                {
                    formDef.SubmissionProfile = parser.ParseSubmission(method, action, dataRef, e);
                    return;
                }
            }
        }

        private void ParseTranslation(Localizer localizer, XElement e)
        {
            // A translation must name its language; the language is registered before its texts
            // are read.
            string lang = (string)e.Attribute("lang");
            if (lang == null)
            {
                throw new XFormParseException("A translation has no lang", e);
            }
            localizer.addAvailableLocale(lang);
            // A language becomes the default when it carries a default attribute of any value, or
            // when it is the only language so far. For example en and then fr marked default: en
            // is set first, then fr replaces it.
            if ((string)e.Attribute("default") != null || localizer.getLanguages().Length == 1)
            {
                localizer.setDefaultLocale(lang);
            }
            TableLocaleSource source = localizer.getSource(lang);
            foreach (XElement text in e.Elements().Where(x => x.Name.LocalName == "text"))
            {
                ParseTextHandle(source, text);
            }
        }

        /// <summary>
        /// A text's plain value under its id, and each other form ("short", "image"...) under
        /// id;form.
        /// </summary>
        private void ParseTextHandle(TableLocaleSource source, XElement e)
        {
            // A text must carry an id; otherwise the parse stops.
            string id = (string)e.Attribute("id");
            if (id == null)
            {
                throw new XFormParseException("A text has no id", e);
            }
            foreach (XElement value in e.Elements().Where(x => x.Name.LocalName == "value"))
            {
                string form = (string)value.Attribute("form");
                // A plain value is stored under the id, and a value with a form under id;form, so
                // id q1 with a value of form image is stored as q1;image.
                source.setLocaleMapping(form == null ? id : id + ";" + form, GetTemplateText(value));
            }
        }

        private bool HasText(string textId, string locale)
        {
            // With no locale the localizer as a whole is asked; with one, that language's table is
            // asked.
            return locale == null ? formDef.Localizer.HasText(textId) : IsTextMapped(textId, locale);
        }

        /// <summary>
        /// A required text must exist in each language (or in the one given).
        /// </summary>
        private void VerifyTextMapping(string textId, string locale, bool required)
        {
            // Texts that are not required are not checked at all.
            if (!required)
            {
                return;
            }
            // Every language read so far is checked; for example with en and fr and q1 only in en,
            // the parse stops naming fr. With no languages at all the loop is empty and the check
            // passes.
            string[] locales = locale != null ? new[] { locale } : formDef.Localizer.getLanguages();
            foreach (string l in locales)
            {
                if (!IsTextMapped(textId, l))
                {
                    throw new XFormParseException("Text '" + textId + "' has no translation for " + l);
                }
            }
        }

        private bool IsTextMapped(string textId, string locale)
        {
            // Asks only the given language's table, with no fallback to another language.
            return formDef.Localizer.getSource(locale).hasMapping(textId);
        }

        /// <summary>
        /// Reads the bind attributes: nodeset, type, relevant, required, readonly, constraint with
        /// its message, calculate and preload. Each attribute read is added to usedAtts.
        /// </summary>
        protected internal virtual DataBinding ProcessStandardBindAttributes(List<string> usedAtts, XElement e)
        {
            // usedAtts gains each name this method reads, whether or not it is present, and
            // constraintMsg only when a constraint is present; the attributes are read in this
            // order.
            DataBinding binding = new DataBinding();
            binding.Id = (string)e.Attribute("id");
            usedAtts.Add("id");

            string nodeset = (string)e.Attribute("nodeset");
            usedAtts.Add("nodeset");
            // A bind must have a nodeset; otherwise the parse stops before any other attribute is
            // read.
            if (nodeset == null)
            {
                throw new XFormParseException("A bind has no nodeset", e);
            }
            // The nodeset is anchored at the root, so a relative nodeset becomes absolute; the
            // resulting reference is also the context for every condition and calculation of this
            // bind.
            XPathReference dataRef = GetAbsoluteRef(new XPathReference(XPathReference.GetPathExpr(nodeset)), TreeReference.RootRef());
            binding.NodeSet = dataRef;

            string type = (string)e.Attribute("type");
            usedAtts.Add("type");
            if (type != null)
            {
                // An unknown type name yields the unsupported code, which VerifyBindings rejects
                // once the instance is built.
                binding.DataType = GetDataType(type);
            }

            string relevant = (string)e.Attribute("relevant");
            usedAtts.Add("relevant");
            if (relevant != null)
            {
                binding.Relevancy = BuildCondition(relevant, Condition.TYPE_RELEVANT, dataRef);
            }

            string required = (string)e.Attribute("required");
            usedAtts.Add("required");
            // Only the exact text "true()" sets the flag, and "false()" leaves both flag and
            // condition unset; any other text, including "true" or " true()", becomes a condition
            // evaluated against the bind's node.
            if (required == "true()")
            {
                binding.Required = true;
            }
            else if (required != null && required != "false()")
            {
                binding.RequiredCondition = BuildCondition(required, Condition.TYPE_REQUIRED, dataRef);
            }

            string readOnly = (string)e.Attribute("readonly");
            usedAtts.Add("readonly");
            if (readOnly == "true()")
            {
                binding.ReadOnly = true;
            }
            else if (readOnly != null && readOnly != "false()")
            {
                // Readonly follows the same three cases as required: constant true, constant
                // false, or a condition.
                binding.ReadonlyCondition = BuildCondition(readOnly, Condition.TYPE_READONLY, dataRef);
            }

            string constraint = (string)e.Attribute("constraint");
            usedAtts.Add("constraint");
            if (constraint != null)
            {
                // checks the expression now, so a bad one fails the parse
                new XPathConditional(constraint);
                // The constraint is kept as text; ApplyBinding later turns it into a predicate on
                // the node's generic reference.
                binding.Constraint = constraint;
                // The message is looked up first with the jr namespace and then without a
                // namespace.
                binding.ConstraintMessage = (string)e.Attribute(XName.Get("constraintMsg", NSJAVAROSA)) ?? (string)e.Attribute("constraintMsg");
                usedAtts.Add("constraintMsg");
            }

            string calculate = (string)e.Attribute("calculate");
            usedAtts.Add("calculate");
            if (calculate != null)
            {
                binding.Calculate = BuildCalculate(calculate, dataRef);
            }

            // Preload and its params are read only in the jr namespace, so unprefixed attributes
            // of those names are not read.
            binding.Preload = (string)e.Attribute(XName.Get("preload", NSJAVAROSA));
            binding.PreloadParams = (string)e.Attribute(XName.Get("preloadParams", NSJAVAROSA));
            usedAtts.Add("preload");
            usedAtts.Add("preloadParams");
            return binding;
        }

        protected internal virtual void ParseBind(XElement e)
        {
            List<string> usedAtts = new List<string>();
            DataBinding binding = ProcessStandardBindAttributes(usedAtts, e);
            // The placeholder control is named after the nodeset's last step; Parse replaces it
            // with the form element found at the nodeset or drops the bind.
            binding.Controls = new List<FormElementBase> { new FormElementBase(binding.NodeSet.TreeRef.GetNameLast()) };
            AddBinding(binding);
            replaceQuestionRefs.Add(binding);
        }

        private static Condition BuildCondition(string xpath, string type, XPathReference contextRef)
        {
            try
            {
                // The condition takes its context from the bind's reference, so relative paths in
                // the expression are read from that node.
                return new Condition(new XPathConditional(xpath), type, contextRef.TreeRef);
            }
            catch (XPathSyntaxException ex)
            {
                // Only XPath syntax errors are turned into a parse error that names the condition
                // type and the expression; other exceptions pass through unchanged.
                throw new XFormParseException("Invalid " + type + " expression '" + xpath + "': " + ex.Message, ex);
            }
        }

        private static Recalculate BuildCalculate(string xpath, XPathReference contextRef)
        {
            try
            {
                return new Recalculate(new XPathConditional(xpath), contextRef.TreeRef);
            }
            catch (XPathSyntaxException ex)
            {
                // As with conditions, only syntax errors are rewrapped, with the calculate text in
                // the message.
                throw new XFormParseException("Invalid calculate expression '" + xpath + "': " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Registers the binding by its id (or nodeset) with the parser and the form.
        /// </summary>
        protected internal virtual void AddBinding(DataBinding binding)
        {
            // For example a bind with id b1 is stored under b1, and one without an id under its
            // nodeset reference text, such as /data/age.
            bindings[binding.Id ?? binding.NodeSet.TreeRef.ToString()] = binding;
            formDef.AddBinding(binding);
        }

        /// <summary>
        /// Keeps the main instance's data element (built once the controls are known) and the
        /// secondary instances, which are reached through instance('id').
        /// </summary>
        private void ParseInstance(XElement e, bool isMainInstance)
        {
            if (isMainInstance)
            {
                // Only the first child element is the data element; further children of the main
                // instance are ignored, and an instance with no child element stops the parse.
                instanceXml = e.Elements().FirstOrDefault();
                if (instanceXml == null)
                {
                    throw new XFormParseException("The main instance is empty", e);
                }
            }
            else
            {
                // Secondary instances are kept as XML and turned into trees in ParseForm after the
                // main instance.
                secondaryInstances.Add(e);
            }
        }

        private static void ApplyInstanceAttributes(XElement e, FormInstance instance)
        {
            // An id on the data element becomes the instance's name; without one the name is left
            // as it was.
            XAttribute id = e.Attribute("id");
            if (id != null)
            {
                instance.InstanceName = id.Value;
            }
        }

        /// <summary>
        /// Builds the node for an element, with its attributes, text and children, under the
        /// parent; returns the new node.
        /// </summary>
        public static TreeElement BuildInstanceStructure(XElement node, TreeElement parent)
        {
            // No controls are passed, so every node is a plain tree node without a form element
            // behind it.
            return BuildNode(node, parent, null, new List<FormElementBase>());
        }

        private List<TreeReference> GetRepeatableRefs()
        {
            // The references of every repeatable group among the used controls, rebuilt on each
            // call.
            List<TreeReference> repeats = new List<TreeReference>();
            foreach (FormElementBase c in usedControls)
            {
                if (c is GroupDef && c.Repeatable)
                {
                    repeats.Add(c.Bind);
                }
            }
            return repeats;
        }

        /// <summary>
        /// Each repeat gets a template (its position INDEX_TEMPLATE) that new instances are copied
        /// from: the node marked jr:template, or else a copy of the first instance.
        /// </summary>
        private void ProcessRepeats(FormInstance instance, bool checkTemplates)
        {
            foreach (TreeReference r in GetRepeatableRefs())
            {
                // Every node matching the repeat's generic reference is found, and their distinct
                // parents collected, since a repeat nested in another repeat has one parent per
                // outer instance.
                List<TreeReference> found = instance.ExpandReference(FormDef.Generic(r), true);
                List<TreeElement> parents = new List<TreeElement>();
                foreach (TreeReference f in found)
                {
                    TreeElement n = instance.ResolveReference(f);
                    if (n != null && !parents.Contains(n.Parent))
                    {
                        parents.Add(n.Parent);
                    }
                }
                foreach (TreeElement parent in parents)
                {
                    TreeElement template = null;
                    TreeElement first = null;
                    // Among each parent's children of the repeat's name, the one marked
                    // jr:template becomes the template (the last such when several are marked);
                    // otherwise the first unmarked one is noted for copying.
                    for (int i = 0; i < parent.GetNumChildren(); i++)
                    {
                        TreeElement c = parent.GetChildAt(i);
                        if (c.Name != r.GetNameLast())
                        {
                            continue;
                        }
                        if (c.GetAttribute(NSJAVAROSA, "template") != null)
                        {
                            template = c;
                        }
                        else if (first == null)
                        {
                            first = c;
                        }
                    }
                    if (template == null)
                    {
                        // With no marked template, a deep copy of the first instance is appended
                        // to the parent and used as the template.
                        template = first.DeepCopy(true);
                        parent.AddChild(template);
                    }
                    // The template gets the template position and the parent's children are
                    // renumbered; ProcessTemplateNode then clears NewRepeat through the template's
                    // whole subtree.
                    template.Multiplicity = TreeReference.INDEX_TEMPLATE;
                    FormDef.Renumber(parent);
                    ProcessTemplateNode(template);
                }
            }
            if (checkTemplates)
            {
                // Templates are first collected into a separate instance, each named by its repeat
                // path, and then every repeat instance is compared with its template's shape.
                FormInstance templates = CreateTemplateInstance(GetRepeatableRefs(), "templates");
                CheckTemplates(instance, templates, GetRepeatableRefs());
                CheckHomogeneity(instance, templates);
            }
            // Done after the checks, since the checks find templates by position and not by their
            // marks.
            StripTemplates(instance, GetRepeatableRefs());
        }

        /// <summary>
        /// A bind must point at nodes of the main instance.
        /// </summary>
        private void VerifyBindings(FormInstance instance)
        {
            foreach (DataBinding b in bindings.Values)
            {
                // Each bind's nodeset must resolve in the built instance; otherwise the parse
                // stops naming the nodeset.
                if (b.NodeSet.GetReference(instance) == null)
                {
                    throw new XFormParseException("The bind for " + b.NodeSet.TreeRef + " points at no node of the instance");
                }
                // Then its type must be known, so a bind with an unsupported type name fails here.
                ValidateBindingType(b);
            }
        }

        /// <summary>
        /// Each action's target must be a node of the instance.
        /// </summary>
        private void VerifyActions(FormInstance instance)
        {
            foreach (TreeReference target in actionTargets)
            {
                // The generic form of each target is expanded; zero matches stops the parse.
                if (instance.ExpandReference(FormDef.Generic(target), true).Count == 0)
                {
                    throw new XFormParseException("An action's target " + target + " is not a node of the instance");
                }
            }
        }

        /// <summary>
        /// An instance to hold one template per repeat, keyed by the repeat's path.
        /// </summary>
        private static FormInstance CreateTemplateInstance(List<TreeReference> repeats, string name)
        {
            // Returns an instance with an empty root; the repeats list is not read, as
            // CheckTemplates fills the root afterwards.
            return new FormInstance(new TreeElement()) { Name = name, InstanceName = name };
        }

        /// <summary>
        /// Collects the template of every repeat into templates.
        /// </summary>
        private static void CheckTemplates(FormInstance instance, FormInstance templates, List<TreeReference> repeats)
        {
            CheckTemplate(instance.Root, TreeReference.RootRef(), templates, repeats);
        }

        private static void CheckTemplate(TreeElement node, TreeReference reference, FormInstance templates, List<TreeReference> repeats)
        {
            for (int i = 0; i < node.GetNumChildren(); i++)
            {
                TreeElement child = node.GetChildAt(i);
                // Each child's path is extended with INDEX_UNBOUND, so it compares equal to the
                // generic form of a repeat reference at the same place.
                TreeReference childRef = reference.ExtendRef(child.Name, TreeReference.INDEX_UNBOUND);
                if (child.Multiplicity == TreeReference.INDEX_TEMPLATE && repeats.Exists(r => FormDef.Generic(r).Equals(childRef)))
                {
                    // A template is copied into the templates instance under its path text as the
                    // node name, which CheckHomogeneity later parses back into a reference.
                    TreeElement copy = child.DeepCopy(true);
                    copy.Name = childRef.ToString();
                    templates.Root.AddChild(copy);
                }
                // The walk continues into every child, templates included, so templates of nested
                // repeats are collected too.
                CheckTemplate(child, childRef, templates, repeats);
            }
        }

        /// <summary>
        /// Every instance of a repeat must have the shape of its template.
        /// </summary>
        private static void CheckHomogeneity(FormInstance instance, FormInstance templates)
        {
            for (int i = 0; i < templates.Root.GetNumChildren(); i++)
            {
                TreeElement template = templates.Root.GetChildAt(i);
                // The template's name is a path, so it is parsed back into the repeat's reference.
                TreeReference repeatRef = new XPathReference(XPathReference.GetPathExpr(template.Name)).TreeRef;
                foreach (TreeReference r in instance.ExpandReference(repeatRef))
                {
                    // The check is not strict, so repeat instances may differ in attributes but
                    // not in child names, their order or their number.
                    if (!StructurallyEquivalent(instance.ResolveReference(r), template, false))
                    {
                        throw new XFormParseException("Repeat " + template.Name + " has instances of differing structure");
                    }
                }
            }
        }

        /// <summary>
        /// The same child names in the same order, all the way down (strict: the same
        /// attributes too).
        /// </summary>
        private static bool StructurallyEquivalent(TreeElement first, TreeElement second, bool strict)
        {
            // For example, children x,y against x,z fail at the second child; any difference in
            // child count fails at once.
            if (first.GetNumChildren() != second.GetNumChildren())
            {
                return false;
            }
            if (strict && first.GetAttributeCount() != second.GetAttributeCount())
            {
                return false;
            }
            for (int i = 0; i < first.GetNumChildren(); i++)
            {
                TreeElement a = first.GetChildAt(i);
                TreeElement b = second.GetChildAt(i);
                if (a.Name != b.Name || !StructurallyEquivalent(a, b, strict))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The templates stay in the instance (new repeats are copied from them) but lose their
        /// jr:template marks, so copies do not carry them into the submission.
        /// </summary>
        private static void StripTemplates(FormInstance instance, List<TreeReference> repeats)
        {
            foreach (TreeReference r in repeats)
            {
                foreach (TreeReference t in instance.ExpandReference(FormDef.Generic(r), true))
                {
                    TreeElement node = instance.ResolveReference(t);
                    // Only nodes at the template position are cleared; ordinary instances keep
                    // their marks.
                    if (node != null && node.Multiplicity == TreeReference.INDEX_TEMPLATE)
                    {
                        ClearTemplateFlags(node);
                    }
                }
            }
        }

        private static void ClearTemplateFlags(TreeElement node)
        {
            // The mark is removed from the node and from every node below it.
            node.RemoveAttribute(NSJAVAROSA, "template");
            for (int i = 0; i < node.GetNumChildren(); i++)
            {
                ClearTemplateFlags(node.GetChildAt(i));
            }
        }

        /// <summary>
        /// A template holds no repeat of its own repeats: nested repeats keep one template each.
        /// </summary>
        private static void ProcessTemplateNode(TreeElement node)
        {
            node.NewRepeat = false;
            for (int i = 0; i < node.GetNumChildren(); i++)
            {
                ProcessTemplateNode(node.GetChildAt(i));
            }
        }

        /// <summary>
        /// A question must stand for a node without children.
        /// </summary>
        private void VerifyControlBindings(FormInstance instance)
        {
            // All errors are collected first and thrown together, joined by "; ", so one parse
            // reports every faulty question at once.
            List<string> errors = new List<string>();
            foreach (FormElementBase control in usedControls)
            {
                CollectControlErrors(control, instance, errors);
            }
            if (errors.Count > 0)
            {
                throw new XFormParseException(string.Join("; ", errors));
            }
        }

        /// <summary>
        /// Every control inside a repeat must have its node in the repeat's template too, so new
        /// repeats hold it.
        /// </summary>
        private void VerifyRepeatMemberBindings(FormInstance instance)
        {
            // For each repeat, every other control whose generic reference lies beneath the
            // repeat's must have a node inside a template; this compares each pair of controls.
            foreach (FormElementBase control in usedControls)
            {
                GroupDef repeat = control as GroupDef;
                if (repeat == null || !repeat.Repeatable)
                {
                    continue;
                }
                foreach (FormElementBase member in usedControls)
                {
                    if (member != repeat && repeat.Bind.IsParentOf(FormDef.Generic(member.Bind), true))
                    {
                        VerifyRepeatChildren(member, instance, repeat);
                    }
                }
            }
        }

        private static void CollectControlErrors(FormElementBase element, FormInstance instance, List<string> errors)
        {
            // Only questions are checked; a group is expected to stand for a node with children.
            if (!(element is QuestionDef))
            {
                return;
            }
            foreach (TreeReference r in instance.ExpandReference(FormDef.Generic(element.Bind), true))
            {
                // The first matching node with children is reported, and the remaining nodes of
                // that control are not checked.
                if (instance.ResolveReference(r).GetNumChildren() > 0)
                {
                    errors.Add("The question for " + element.Bind + " is bound to a node that has children");
                    return;
                }
            }
        }

        private void VerifyRepeatChildren(FormElementBase element, FormInstance instance, GroupDef repeat)
        {
            foreach (TreeReference r in instance.ExpandReference(FormDef.Generic(element.Bind), true))
            {
                // Walks up from each matching node; the node itself or any ancestor at the
                // template position passes. If no matching node lies under a template, the parse
                // stops naming the control and the repeat.
                for (TreeElement n = instance.ResolveReference(r); n != null; n = n.Parent)
                {
                    if (n.Multiplicity == TreeReference.INDEX_TEMPLATE)
                    {
                        return;
                    }
                }
            }
            throw new XFormParseException("The control for " + element.Bind + " in repeat " + repeat.Bind + " has no node in the repeat's template");
        }

        /// <summary>
        /// Reads each itemset's choices from its secondary instance.
        /// </summary>
        private void VerifyItemsets(FormInstance instance)
        {
            foreach (ItemsetBinding itemset in itemsets)
            {
                // The nodeset is evaluated with its context at the root and must give a node-set;
                // anything else stops the parse.
                XPathExpression nodeset = XPathParseTool.ParseXPath(itemset.NodesetExpression);
                XPathNodeset nodes = nodeset.Eval(instance, formDef.EvaluationContext.Rebase(TreeReference.RootRef())) as XPathNodeset;
                if (nodes == null)
                {
                    throw new XFormParseException("An itemset nodeset is not a node-set: " + itemset.NodesetExpression);
                }
                foreach (TreeReference r in nodes.Nodes)
                {
                    EvaluationContext ec = formDef.EvaluationContext.Rebase(r);
                    // Each choice is read from the node it came from, in that node's own instance:
                    // the value from the value path, or the node itself when there is none.
                    string value = XPathExpression.ToStr(XPathParseTool.ParseXPath(itemset.ValuePath ?? ".").Eval(nodes.Instance, ec));
                    // The label falls back to the value path, then to the node itself, so an
                    // itemset with only a value ref gets labels equal to its values.
                    string label = XPathExpression.ToStr(XPathParseTool.ParseXPath(itemset.LabelPath ?? itemset.ValuePath ?? ".").Eval(nodes.Instance, ec));
                    itemset.Question.AddSelectChoice(new SelectChoice(value, label, -1));
                }
            }
        }

        private void ApplyInstanceProperties(FormInstance instance)
        {
        }

        private void ApplyBindings(FormInstance instance)
        {
            foreach (DataBinding b in bindings.Values)
            {
                // Every node matching the bind's generic reference gets the bind, one per repeat
                // instance and including template nodes.
                foreach (TreeReference r in instance.ExpandReference(b.GenericRef, true))
                {
                    ApplyBinding(instance.ResolveReference(r), b);
                }
            }
        }

        private static void ValidateBindingType(DataBinding binding)
        {
            if (binding.DataType == Constants.DATATYPE_UNSUPPORTED)
            {
                throw new XFormParseException("The bind for " + binding.NodeSet.TreeRef + " has a type that is not known");
            }
        }

        /// <summary>
        /// The bind's type, flags, constraint and preload go onto the node; a default value is
        /// read again as the bind's type.
        /// </summary>
        private static void ApplyBinding(TreeElement node, DataBinding binding)
        {
            // A reference that resolves to no node is skipped.
            if (node == null)
            {
                return;
            }
            // The null type means the bind gave no type, so the node keeps its own type.
            if (binding.DataType != Constants.DATATYPE_NULL)
            {
                node.DataType = binding.DataType;
            }
            // Required is copied even when false, so it overwrites whatever the node had; a
            // required condition is not applied here.
            node.Required = binding.Required;
            // a calculated node takes its value from the calculation, not from the user
            node.ReadOnly = binding.ReadOnly || binding.Calculate != null;
            if (binding.Constraint != null)
            {
                TreeReference r = FormDef.Generic(node.GetRef());
                // The constraint is stored as the generic reference's text followed by the
                // constraint in brackets, with the bind's message.
                node.SetConstraint(new Constraint(r + "[" + binding.Constraint + "]", binding.ConstraintMessage));
            }
            node.SetPreloadHandler(binding.Preload);
            node.SetPreloadParams(binding.PreloadParams);
            // A default value from the instance is read again from its plain string as the node's
            // type now, so a default "5" on an int bind becomes integer data.
            if (node.GetValue() != null)
            {
                node.SetValue(ParseData(node.GetValue().Uncast().GetString(), node.DataType, node));
            }
        }

        /// <summary>
        /// Questions with no bind type take theirs from the control: choices for selects, text
        /// otherwise.
        /// </summary>
        private void InferDataTypes(FormInstance instance)
        {
            foreach (FormElementBase e in usedControls)
            {
                // Nodes resolved from each control's generic reference; only question nodes that
                // still have the null type are given one.
                foreach (TreeReference r in instance.ExpandReference(FormDef.Generic(e.Bind), true))
                {
                    QuestionDef q = instance.ResolveReference(r) as QuestionDef;
                    if (q == null || q.DataType != Constants.DATATYPE_NULL)
                    {
                        continue;
                    }
                    // A select one gets the choice type and a select multiple the choice list
                    // type; a trigger keeps the null type, and every other control, input
                    // included, gets text.
                    q.DataType = q.ControlType == Constants.CONTROL_SELECT_ONE ? Constants.DATATYPE_CHOICE
                        : q.ControlType == Constants.CONTROL_SELECT_MULTI ? Constants.DATATYPE_CHOICE_LIST
                        : q.ControlType == Constants.CONTROL_TRIGGER ? Constants.DATATYPE_NULL
                        : Constants.DATATYPE_TEXT;
                }
            }
        }

        /// <summary>
        /// Copies a saved element's values into the node, adding repeat instances as the saved
        /// data holds them; attributes and unknown elements are passed over.
        /// </summary>
        private static void LoadInstanceData(XElement e, TreeElement node, FormDef f)
        {
            // An element without child elements is a leaf: its text is parsed as the node's type,
            // and empty text clears the node's value.
            if (!e.HasElements)
            {
                string text = e.Value;
                node.SetValue(string.IsNullOrEmpty(text) ? null : ParseData(text, node.DataType, node));
                return;
            }
            // seen counts children by name, so mult is this child's 0-based position among
            // same-named siblings; for example the third item child gets mult 2 and leaves
            // seen[item] at 3.
            Dictionary<string, int> seen = new Dictionary<string, int>();
            foreach (XElement child in e.Elements())
            {
                string name = child.Name.LocalName;
                int mult;
                seen.TryGetValue(name, out mult);
                seen[name] = mult + 1;
                TreeElement target = null;
                TreeElement template = null;
                int count = 0;
                // Finds the existing node of that name at the same position and counts the
                // non-template nodes of that name.
                for (int i = 0; i < node.GetNumChildren(); i++)
                {
                    TreeElement c = node.GetChildAt(i);
                    if (c.Name != name) continue;
                    if (c.Multiplicity == TreeReference.INDEX_TEMPLATE) template = c;
                    else
                    {
                        count++;
                        if (c.Multiplicity == mult) target = c;
                    }
                }
                // A new repeat is created from the template only for the next position in line:
                // with one item in the form (position 0), a second saved item has mult 1 and count
                // 1, so one is created. A saved child with no match and no template is ignored.
                if (target == null && template != null && mult == count)
                {
                    target = f.CreateRepeat(template);
                }
                if (target != null)
                {
                    LoadInstanceData(child, target, f);
                }
            }
            // repeat instances the saved data does not hold are dropped
            for (int i = node.GetNumChildren() - 1; i >= 0; i--)
            {
                TreeElement c = node.GetChildAt(i);
                // Only repeatable instances with a position of 0 or more and a template sibling
                // can be removed; fixed nodes and templates stay.
                if (!c.Repeatable || c.Multiplicity < 0 || !HasTemplate(node, c.Name))
                {
                    continue;
                }
                int savedCount;
                seen.TryGetValue(c.Name, out savedCount);
                // For example with three items in the form and two saved, savedCount is 2 and the
                // item at position 2 is removed.
                if (c.Multiplicity >= savedCount)
                {
                    node.RemoveChild(c);
                }
            }
        }

        private static bool HasTemplate(TreeElement node, string name)
        {
            for (int i = 0; i < node.GetNumChildren(); i++)
            {
                TreeElement c = node.GetChildAt(i);
                if (c.Name == name && c.Multiplicity == TreeReference.INDEX_TEMPLATE) return true;
            }
            return false;
        }

        /// <summary>
        /// The question at the reference, when it holds data of the type.
        /// </summary>
        public static QuestionDef GhettoGetQuestionDef(int dataType, FormDef f, TreeReference refvar)
        {
            // The null type matches any question; otherwise the question's type must equal the one
            // asked for, else null is returned.
            QuestionDef q = f.FindElementByRef(refvar) as QuestionDef;
            return q != null && (dataType == Constants.DATATYPE_NULL || q.DataType == dataType) ? q : null;
        }

        private void CheckMissingInstance()
        {
            // Fails when the form has no main instance, no root, or a root with no children.
            if (formDef.MainInstance == null || formDef.MainInstance.Root == null || formDef.MainInstance.Root.GetNumChildren() == 0)
            {
                throw new XFormParseException("The form has no main instance");
            }
        }

        public static void LoadXmlInstance(FormDef f, StreamReader xmlReader)
        {
            XDocument xmlDoc;
            // The reader is disposed whether or not loading works; load errors are rewrapped as
            // XFormParseException.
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

        /// <summary>
        /// Loads a saved instance into the form. Its top element must be the form's data element.
        /// </summary>
        public static void LoadXmlInstance(FormDef f, XDocument xmlInst)
        {
            // The root's first child is the form's data element, and the saved document's top
            // element must have the same local name; namespaces are not compared.
            TreeElement top = f.MainInstance.Root.GetChildAt(0);
            if (xmlInst.Root == null || xmlInst.Root.Name.LocalName != top.Name)
            {
                throw new XFormParseException("The saved instance does not match the form: expected <" + top.Name + ">");
            }
            // Loading is set only while the data is copied and is reset even when copying throws.
            f.Loading = true;
            try
            {
                LoadInstanceData(xmlInst.Root, top, f);
            }
            finally
            {
                f.Loading = false;
            }
            // Repeats may have been added or removed, so the tree is renumbered and reindexed
            // before the form is recomputed.
            FormDef.Renumber(f.MainInstance.Root);
            FormDef.Reindex(f.MainInstance.Root);
            f.Recompute();
        }

        /// <summary>
        /// The data type code for an xsd type name (its prefix dropped); unknown names are
        /// unsupported.
        /// </summary>
        private static int GetDataType(string type)
        {
            // Only the text after the first colon is looked up, so xsd:int and int give the same
            // code, and an unknown name such as xs:foo gives the unsupported code.
            int i = type.IndexOf(':');
            string local = i >= 0 ? type.Substring(i + 1) : type;
            int code;
            return typeMappings.TryGetValue(local, out code) ? code : Constants.DATATYPE_UNSUPPORTED;
        }

        public static void AddModelPrototype(int type, TreeElement element)
        {
            prototypes.AddClass(element.GetType());
        }

        public static void AddDataType(String type, int dataType)
        {
            // The mapping is static, so it applies to every parser afterwards and can override a
            // built-in name such as string.
            typeMappings[type] = dataType;
        }

        public static void RegisterControlType(string type, int typeId)
        {
            // Registering an existing name replaces its handler for all parsers; registering
            // input, for example, replaces InputHandler with a plain control of the given type.
            groupLevelHandlers[type] = new ControlHandler(typeId);
        }

        public static void RegisterHandler(string type, IElementHandler handler)
        {
            // Any handler can be put in place of a built-in one; it receives the form or the
            // enclosing group as parent.
            groupLevelHandlers[type] = handler;
        }

        public static FormInstance RestoreDataModel(byte[] data, Type restorableType)
        {
            // The bytes are wrapped in a stream and read as an XML document.
            var stream = new MemoryStream(data);
            return RestoreDataModel(stream, restorableType);
        }

        public static FormInstance RestoreDataModel(Stream input, Type restorableType)
        {
            XDocument doc;
            try
            {
                // Any load error is rewrapped with a message about the saved document, keeping the
                // original as inner exception.
                doc = XDocument.Load(input);
            }
            catch (Exception e)
            {
                throw new XFormParseException("Problem reading previously saved form document.", e);
            }
            return RestoreDataModel(doc, restorableType);
        }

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

        /// <summary>
        /// A saved instance as a tree of its own (not tied to a form).
        /// </summary>
        public static FormInstance RestoreDataModel(XDocument doc, Type restorableType)
        {
            // The saved document's top element is built under a new empty root; the instance is
            // named after that top element.
            TreeElement root = new TreeElement();
            BuildInstanceStructure(doc.Root, root);
            return new FormInstance(root) { Name = doc.Root.Name.LocalName };
        }

        /// <summary>
        /// Where an element is, as its path from the document's top, e.g. " at /html/body/input".
        /// </summary>
        public static string GetVagueLocation(XElement e)
        {
            // Each ancestor's local name is prepended, so prefixes are dropped; an input under
            // body gives " at /html/body/input: " followed by the element printed one level deep.
            List<string> path = new List<string>();
            for (XElement x = e; x != null; x = x.Parent)
            {
                path.Insert(0, x.Name.LocalName);
            }
            return " at /" + string.Join("/", path) + ": " + GetVagueXElementPrintout(e, 1);
        }

        /// <summary>
        /// The element written out down to maxDepth levels; deeper children show as "...".
        /// </summary>
        public static string GetVagueXElementPrintout(XElement e, int maxDepth)
        {
            // Attribute values are written as they are, without escaping, and names without their
            // prefix.
            StringBuilder sb = new StringBuilder("<" + e.Name.LocalName);
            foreach (XAttribute a in e.Attributes())
            {
                sb.Append(" " + a.Name.LocalName + "=\"" + a.Value + "\"");
            }
            // An element with neither children nor text is written self-closing.
            if (!e.HasElements && e.Value.Length == 0)
            {
                return sb.Append("/>").ToString();
            }
            sb.Append(">");
            if (!e.HasElements)
            {
                sb.Append(e.Value);
            }
            else if (maxDepth <= 0)
            {
                // With depth used up, children show as "..."; for example at depth 1 an element's
                // children are printed and their own children become "...".
                sb.Append("...");
            }
            else
            {
                foreach (XElement c in e.Elements())
                {
                    sb.Append(GetVagueXElementPrintout(c, maxDepth - 1));
                }
            }
            return sb.Append("</" + e.Name.LocalName + ">").ToString();
        }

        private sealed class TitleHandler : IElementHandler
        {
            /// <summary>
            /// Each handler only adapts the table entry to a parser method; top-level handlers
            /// ignore the parent.
            /// </summary>
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseTitle(e);
            }
        }

        private sealed class MetaHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseMeta(e);
            }
        }

        private sealed class ModelHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseModel(e);
            }
        }

        private sealed class InputHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                // The parent is the form or the enclosing group and must cast to FormElementBase,
                // or the cast throws.
                parser.ParseControl((FormElementBase)parent, e, Constants.CONTROL_INPUT);
            }
        }

        private sealed class SecretHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseControl((FormElementBase)parent, e, Constants.CONTROL_SECRET);
            }
        }

        private sealed class SelectOneHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseControl((FormElementBase)parent, e, Constants.CONTROL_SELECT_ONE);
            }
        }

        private sealed class SelectMultiHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseControl((FormElementBase)parent, e, Constants.CONTROL_SELECT_MULTI);
            }
        }

        private sealed class GroupHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                // Group code 0 reads ref and may be ref-less; RepeatHandler passes 1, which
                // requires a nodeset.
                parser.ParseGroup((FormElementBase)parent, e, 0);
            }
        }

        private sealed class RepeatHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseGroup((FormElementBase)parent, e, 1);
            }
        }

        private sealed class GroupLabelHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseGroupLabel((GroupDef)parent, e);
            }
        }

        private sealed class TriggerHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                // A trigger is an ordinary control; InferDataTypes leaves its type null.
                parser.ParseControl((FormElementBase)parent, e, Constants.CONTROL_TRIGGER);
            }
        }

        private sealed class BindHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseBind(e);
            }
        }

        private sealed class UploadHandler : IElementHandler
        {
            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseUpload((FormElementBase)parent, e, Constants.CONTROL_UPLOAD);
            }
        }

        private sealed class ControlHandler : IElementHandler
        {
            /// <summary>
            /// The control type code fixed when the handler is made, used for textarea, range and
            /// every type added by RegisterControlType.
            /// </summary>
            private readonly int controlType;

            public ControlHandler(int controlType)
            {
                this.controlType = controlType;
            }

            public void Handle(XFormParser parser, XElement e, object parent)
            {
                parser.ParseControl((FormElementBase)parent, e, controlType);
            }
        }
    }
}
