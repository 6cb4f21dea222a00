/*
 * Serializes a form's answers to XML, adds each node's field type, and notes groups, media files
 * and the entry title. SerializeNode resolves each instance node to the form element that defines
 * it. Groups go to SerializeGroup, questions get a type attribute from GetFieldType, and other
 * nodes are kept as the base visitor builds them. While it visits nodes, the visitor collects the
 * file names of non-empty media answers in FileNames. When it holds a HistoryEntry, it also copies
 * the answer of the node named TitleDataName into that entry's DisplayTitle.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Synotec.Common;
using Synotec.Mobile.Models;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Instance;
using TorriTia.Model.Xform;
using ODKCollect.Logic;

namespace Synotec.Mobile.Workers
{
    public class FormAnswerVisitor : XFormSerializingVisitor
    {
        /// <summary>
        /// Filled during serialization, so it is complete only after the whole instance has been
        /// visited.
        /// </summary>
        private List<string> _fileNames;
        private HistoryEntry _historyEntry;
        private string _titleDataName;
        private FormController _controller;
        private List<DSBind> _boundDss;
        private List<GlobalValBind> _boundGlobals;
        private bool _noBackendDb;

        /// <summary>
        /// hist may be null; then no title is written to a history entry.
        /// </summary>
        public FormAnswerVisitor(HistoryEntry hist, FormController fc, string titleDataName)
        {
            HistoryEntry = hist;
            Controller = fc;
            TitleDataName = titleDataName;
            FileNames = new List<string>();
            BoundDSs = new List<DSBind>();
            BoundGlobals = new List<GlobalValBind>();
        }

        public List<string> FileNames
        {
            get { return _fileNames; }
            private set { _fileNames = value; }
        }

        public HistoryEntry HistoryEntry
        {
            get { return _historyEntry; }
            private set { _historyEntry = value; }
        }

        public string TitleDataName
        {
            get { return _titleDataName; }
            private set { _titleDataName = value; }
        }

        public FormController Controller
        {
            get { return _controller; }
            private set { _controller = value; }
        }

        public List<DSBind> BoundDSs
        {
            get { return _boundDss; }
            set { _boundDss = value; }
        }

        public List<GlobalValBind> BoundGlobals
        {
            get { return _boundGlobals; }
            set { _boundGlobals = value; }
        }

        /// <summary>
        ///     Converts the answers stored inside a FormEntry into the NPF notation for
        ///     SpearGen2. It extends that provided by the XFormSerializingVisitor class by
        ///     storing field types and grid/table boundaries.
        /// </summary>
        public override XElement SerializeNode(TreeElement instanceNode)
        {
            // Resolves the node's reference against the main-instance root of the form definition
            // to find the group or question behind it.
            var element = GetFormElementEx(Controller.FormDef.MainInstance.Root as FormElementBase, instanceNode.GetRef());
            if (element is GroupDef)
            {
                return SerializeGroup(instanceNode);
            }

            var node = base.SerializeNode(instanceNode);
            var question = element as QuestionDef;
            if (question == null)
            {
                // Nodes with no question definition keep the base serialization and get no type
                // attribute.
                return node;
            }

            var type = GetFieldType(question);
            node.SetAttributeValue("type", type.ToString());
            var value = node.Value;
            // Empty answers add neither a file name nor a title.
            if (!string.IsNullOrEmpty(value))
            {
                if (type == FormElementType.Image || type == FormElementType.File || type == FormElementType.Audio || type == FormElementType.Video)
                {
                    FileNames.Add(value);
                }
                // Matched by node name, so under a repeat each node of that name overwrites the
                // title and the last one visited wins.
                if (HistoryEntry != null && instanceNode.Name == TitleDataName)
                {
                    HistoryEntry.DisplayTitle = value;
                }
            }
            return node;
        }

        /// <summary>
        /// A question's field type, from its control and data type.
        /// </summary>
        private static FormElementType GetFieldType(QuestionDef question)
        {
            if (question.ControlType == Constants.CONTROL_UPLOAD)
            {
                var mediaType = question.GetProperty("mediatype") ?? "";
                return mediaType.StartsWith("audio") ? FormElementType.Audio
                    : mediaType.StartsWith("video") ? FormElementType.Video
                    : mediaType.StartsWith("image") ? FormElementType.Image
                    : FormElementType.File;
            }
            switch (question.DataType)
            {
                case Constants.DATATYPE_INTEGER: return FormElementType.Integer;
                case Constants.DATATYPE_LONG: return FormElementType.Long;
                case Constants.DATATYPE_DECIMAL: return FormElementType.Decimal;
                case Constants.DATATYPE_DATE: return FormElementType.Date;
                case Constants.DATATYPE_TIME: return FormElementType.Time;
                case Constants.DATATYPE_DATE_TIME: return FormElementType.DateTime;
                case Constants.DATATYPE_CHOICE: return FormElementType.SelectOne;
                case Constants.DATATYPE_CHOICE_LIST: return FormElementType.SelectMulti;
                case Constants.DATATYPE_BOOLEAN: return FormElementType.Boolean;
                case Constants.DATATYPE_GEOPOINT: return FormElementType.GeoPoint;
                case Constants.DATATYPE_BARCODE: return FormElementType.Barcode;
                case Constants.DATATYPE_NULL: return FormElementType.Hidden;
                // Any data type not listed here is serialized as Text.
                default: return FormElementType.Text;
            }
        }

        private XElement SerializeGroup(TreeElement node)
        {
            var group = (GroupDef)GetFormElementEx(Controller.FormDef.MainInstance.Root as FormElementBase, node.GetRef());
            var element = base.SerializeNode(node);
            // Repeatable groups are typed RepeatGroup and others Group; both also get a group
            // attribute from GetGroupIdStr.
            element.SetAttributeValue("type", (group.Repeatable ? FormElementType.RepeatGroup : FormElementType.Group).ToString());
            element.SetAttributeValue("group", GetGroupIdStr(group));
            return element;
        }

        private FormElementBase GetFormElementEx(FormElementBase n, TreeReference reference)
        {
            // Wraps a new FormInstance around the given root on every call; a result that is not a
            // FormElementBase becomes null.
            return new FormInstance(n).ResolveReference(reference) as FormElementBase;
        }

        /// <summary>
        /// The group's layout (its appearance, such as a grid or table) and name, e.g.
        /// "table:items"; a plain group or repeat is "group" or "repeat".
        /// </summary>
        private string GetGroupIdStr(GroupDef element)
        {
            // Appearance wins over repeatability: a repeat named "items" with appearance "table"
            // gives "table:items", and without an appearance it gives "repeat:items".
            var kind = !string.IsNullOrEmpty(element.AppearanceAttr) ? element.AppearanceAttr : element.Repeatable ? "repeat" : "group";
            return kind + ":" + element.Name;
        }
    }
}
