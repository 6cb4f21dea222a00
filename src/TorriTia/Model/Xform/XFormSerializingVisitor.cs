using System;
using System.Collections.Generic;

using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace TorriTia.Model.Xform
{
	
	using SubmissionParser = TorriTia.Xform.Parse.SubmissionParser;
	using TorriTia.Core;
	using TorriTia.Core.Api;
	using TorriTia.Core.Model;
	using TorriTia.Core.Model.Data;
	using TorriTia.Core.Model.Data.Helper;
	using TorriTia.Core.Model.Instance;
	using TorriTia.Core.Model.Util.Restorable;
	using TorriTia.Core.Services.Transport.Payload;
	using TorriTia.Core.Util;
	using TorriTia.Core.Util.Externalizable;
	using TorriTia.Core.Util.Xpath;
	using TorriTia.Xform;
	using TorriTia.Xpath;
	using TorriTia.Xpath.Expr;
	using TorriTia.Xpath.Parser;
	
	/// <summary>
	/// <para>Serializes an instance with respect to the form definition object.</para>
	/// 
	/// <para>The form definition will be used to determine what namespace the data
	/// model is in, and whether the instance data was exported from an older instance.
	/// </para> 
	/// </summary>
	public class XFormSerializingVisitor : IInstanceSerializingVisitor, IInstanceVisitor
	{
        /// <summary>
        /// These fields hold the state of one serialization.
        /// </summary>
        internal XDocument theXmlDoc;
        internal TreeReference rootRef;
        internal FormDef schema;
        internal List<Object> dataPointers;

		 

        public virtual byte[] SerializeInstance(FormInstance model, FormDef formDef)
        {
            this.schema = formDef;
            return SerializeInstance(model);
        }
    
		 

        public virtual byte[] SerializeInstance(FormInstance model)
        {
            return SerializeInstance(model, new XPathReference(TreeReference.RootRef()));
        }
		

        /// <summary>
        /// The refvar overload takes the reference of the next question to fill when the instance
        /// is incomplete, as in GetSubmissionXml.
        /// </summary>
        public virtual  byte[] SerializeInstance(FormInstance model, XPathReference refvar)
        {
            return Encoding.UTF8.GetBytes(GetSubmissionXml(model, refvar));
        }


        public virtual IDataPayload CreateSerializedPayload(FormInstance model)
        {
            return CreateSerializedPayload(model, new XPathReference(TreeReference.RootRef()));
        }

        /// <summary>
        /// The payload and byte overloads take the same inputs, so they should stay in step when
        /// either changes.
        /// </summary>
        public virtual IDataPayload CreateSerializedPayload(FormInstance model, XPathReference refvar)
        {
            return new ByteArrayPayload(SerializeInstance(model, refvar));
        }

        /// <summary>
        /// Serialize a string containing XML.
        /// </summary>
        /// <param name="xml">string containing xml.</param>
        /// <returns><see cref="ByteArrayPayload"/> consisting of serialized XML </returns>
        public ByteArrayPayload SerializeXml(string xml)
        {
            return new ByteArrayPayload(Encoding.UTF8.GetBytes(xml));
        }
    
		
        /// <summary>
        /// Returns a string representation of the xml submission for an
        /// instance.
        /// </summary>
        /// <param name="model">instance to be submitted (from formcontroller)</param>
        /// <param name="refvar">reference to next question to fill if incomplete (from formcontroller)</param>
        /// <returns>xml string representation of submission</returns>
        public virtual String GetSubmissionXml(FormInstance model, XPathReference refvar)
        {
            this.rootRef = refvar != null && refvar.TreeRef != null ? refvar.TreeRef : TreeReference.RootRef();
            this.dataPointers = new List<Object>();
            this.theXmlDoc = new XDocument();
            Visit(model);
            return theXmlDoc.Root == null ? "" : theXmlDoc.Root.ToString(SaveOptions.DisableFormatting);
        }

			
        /// <summary>
        /// Writes the part of the instance at the root reference: the data element when the
        /// reference is the instance root.
        /// </summary>
        public virtual void Visit(FormInstance tree)
        {
            TreeElement start = tree.ResolveReference(rootRef ?? TreeReference.RootRef());
            if (start != null && start.Parent == null && start.GetNumChildren() > 0)
            {
                start = start.GetChildAt(0);
            }
            if (theXmlDoc == null)
            {
                theXmlDoc = new XDocument();
            }
            XElement e = start == null ? null : SerializeNode(start);
            if (e != null)
            {
                theXmlDoc.Add(e);
            }
        }
	

        /// <summary>
        /// Method takes TreeElement and Serializes it to DOM element by
        /// applying serializer object.
        /// </summary>
        /// <returns>
        /// Element root 
        /// </returns>
        /// <param name="instanceNode">the instance node.</param>
        public virtual XElement SerializeNode(TreeElement instanceNode)
        {
            XElement e = new XElement(instanceNode.Name);
            for (int i = 0; i < instanceNode.GetAttributeCount(); i++)
            {
                string ns = instanceNode.GetAttributeNamespace(i);
                e.SetAttributeValue(ns == null ? XName.Get(instanceNode.GetAttributeName(i)) : XName.Get(instanceNode.GetAttributeName(i), ns),
                    instanceNode.GetAttributeValue(i));
            }
            if (instanceNode.GetNumChildren() > 0)
            {
                for (int i = 0; i < instanceNode.GetNumChildren(); i++)
                {
                    TreeElement child = instanceNode.GetChildAt(i);
                    if (child.Multiplicity == TreeReference.INDEX_TEMPLATE)
                    {
                        continue;
                    }
                    XElement c = SerializeNode(child);
                    if (c != null)
                    {
                        e.Add(c);
                    }
                }
            }
            else if (instanceNode.GetValue() != null && instanceNode.IsRelevant())
            {
                IAnswerData value = instanceNode.GetValue();
                if (value is PointerAnswerData || value is MultiPointerAnswerData)
                {
                    dataPointers.Add(value.Value);
                }
                e.Value = SerializeAnswer(value);
            }
            return e;
        }

        /// <summary>
        /// An answer as submission text: chosen values separated by spaces for selects, numbers
        /// in invariant form, otherwise the answer's text.
        /// </summary>
        internal static string SerializeAnswer(IAnswerData value)
        {
            object v = value.Value;
            if (v is Selection)
            {
                return ((Selection)v).GetValue();
            }
            if (v is List<Selection>)
            {
                List<string> parts = new List<string>();
                foreach (Selection sel in (List<Selection>)v)
                {
                    parts.Add(sel.GetValue());
                }
                return string.Join(" ", parts);
            }
            if (v is double)
            {
                return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            }
            if (v is long)
            {
                return ((long)v).ToString(CultureInfo.InvariantCulture);
            }
            UncastData u = value.Uncast();
            return u == null ? "" : u.GetString() ?? "";
        }

		 

        public virtual IInstanceSerializingVisitor NewInstance()
        {
            return new XFormSerializingVisitor();
        }
	}
}
