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
    /// <summary>
    /// Extends XFormSerializingVisitor so that answers also carry field types and group boundaries,
    /// along with the data-source and global-value bindings found.
    /// </summary>
    public class FormAnswerVisitor : XFormSerializingVisitor
    {
        private List<string> _fileNames;
        private HistoryEntry _historyEntry;
        private string _titleDataName;
        private FormController _controller;
        private List<DSBind> _boundDss;
        private List<GlobalValBind> _boundGlobals;
        private bool _noBackendDb;

        public FormAnswerVisitor(HistoryEntry hist, FormController fc, string titleDataName)
        {
        }

        /// <summary>
        /// FileNames, HistoryEntry, TitleDataName and Controller have private setters, so only this
        /// class assigns them.
        /// </summary>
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

        /// <summary>
        /// Unlike the properties above, BoundDSs and BoundGlobals can be replaced from outside
        /// after construction.
        /// </summary>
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
            return null;
        }

        /// <summary>
        /// Groups are serialized on their own path so grid and table boundaries stay in the output.
        /// </summary>
        private XElement SerializeGroup(TreeElement node)
        {
            return null;
        }

        /// <summary>
        /// Looks up the form element for a tree reference, starting from the element passed in.
        /// </summary>
        private FormElementBase GetFormElementEx(FormElementBase n, TreeReference reference)
        {
            return null;
        }

        private string GetGroupIdStr(GroupDef element)
        {
            return null;
        }
    }
}
