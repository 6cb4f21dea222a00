/*
 * Holds a node path, either as an XPath string or as a TreeReference converted from a parsed path.
 * Root and GetReference prefer the TreeReference and parse the string only when none is set.
 * Equality and hashing use only the TreeReference. ReadExternal and WriteExternal store the string
 * and then the nullable reference, and both must keep that order.
 */
using System;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Util.Externalizable;
using TorriTia.Xpath.Expr;
using TorriTia.Xpath;
using TorriTia.Core.Util.Xpath;

namespace TorriTia.Model.Xform
{
    public class XPathReference
    {
        private string xPathAsString;

        /** ...converted to simple TreeReference here... */
        private TorriTia.Core.Model.Instance.TreeReference refVar;

        public XPathReference()
        {
        }

        /// <summary>
        /// Stores only the string; TreeRef stays null until it is set, so Equals returns false for
        /// this instance.
        /// </summary>
        public XPathReference(String nodeset)
            : base()
        {
            this.xPathAsString = nodeset;
        }

        /// <summary>
        /// Parses the string and accepts only a path expression; anything else, for example a
        /// function call, throws XPathTypeMismatchException.
        /// </summary>
        public static XPathPathExpr GetPathExpr(String nodeset)
        {
            XPathExpression path = XPathParseTool.ParseXPath(nodeset);
            if (!(path is XPathPathExpr))
            {
                throw new XPathTypeMismatchException("Expected a path, got: " + nodeset);
            }
            return (XPathPathExpr)path;
        }

        /// <summary>
        /// The name of the node the reference ends at (its data name).
        /// </summary>
        public string Root
        {
            get
            {
                TreeReference r = TreeRef ?? (xPathAsString != null ? GetPathExpr(xPathAsString).getRef() : null);
                // Gives the last step's name, for example "age" for "/data/age", and null when no
                // reference can be built or it has no steps.
                return r == null || r.Size() == 0 ? null : r.GetNameLast();
            }
        }

        /// <summary>
        /// The reference when the instance holds a node there (or a template for one), else null.
        /// </summary>
        public TreeReference GetReference(TorriTia.Core.Model.Instance.FormInstance instance)
        {
            TreeReference r = TreeRef ?? (xPathAsString != null ? GetPathExpr(xPathAsString).getRef() : null);
            if (r == null)
            {
                return null;
            }
            // Expands the generic form of the reference against the instance with its second
            // argument true, and returns the reference only if at least one node is found.
            return instance.ExpandReference(TorriTia.Core.Model.FormDef.Generic(r), true).Count > 0 ? r : null;
        }

        public XPathReference(XPathPathExpr path)
        {
            refVar = XPathReferenceOperations.ConvertPathExpr(path);
        }

        public XPathReference(TreeReference refvar)
            : base()
        {
            this.refVar = refvar;
        }
        
        /**
	 * @return the treeRef
	 */
        public TreeReference TreeRef
        {
            get { return refVar; }
            set {this.refVar = value;}
        }

        public override bool Equals(Object o)
        {
            if (!(o is XPathReference))
            {
                return false;
            }
            else
            {
                XPathReference x = (XPathReference)o;
                // Two references are equal only when both hold TreeReferences that are equal; a
                // reference built only from a string never equals anything, not even itself.
                if (x.refVar != null && refVar != null)
                    return x.refVar.Equals(refVar);
                else
                    return false;
            }
        }

        public override int GetHashCode()
        {
            return refVar != null ? refVar.GetHashCode() : 0;
        }

        public virtual void ReadExternal(System.IO.BinaryReader dataIn, PrototypeFactory pf)
        {
            xPathAsString = ExtUtil.ReadString(dataIn);
            // Read order must match WriteExternal: the string first, then the nullable
            // TreeReference.
            refVar = (TreeReference)ExtUtil.ReadNullable(dataIn, pf, typeof(TreeReference));
        }

        public virtual void WriteExternal(System.IO.BinaryWriter dataOut)
        {
            ExtUtil.WriteString(dataOut, xPathAsString);
            ExtUtil.WriteNullable(dataOut, refVar);
        }
    }
}
