using System;
using System.Collections.Generic;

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
            return null;
        }
    
		 

        public virtual byte[] SerializeInstance(FormInstance model)
        {
            return null;
        }
		

        /// <summary>
        /// The refvar overload takes the reference of the next question to fill when the instance
        /// is incomplete, as in GetSubmissionXml.
        /// </summary>
        public virtual  byte[] SerializeInstance(FormInstance model, XPathReference refvar)
        {
            return null;
        }


        public virtual IDataPayload CreateSerializedPayload(FormInstance model)
        {
            return null;
        }

        /// <summary>
        /// The payload and byte overloads take the same inputs, so they should stay in step when
        /// either changes.
        /// </summary>
        public virtual IDataPayload CreateSerializedPayload(FormInstance model, XPathReference refvar)
        {
            return null;
        }

        /// <summary>
        /// Serialize a string containing XML.
        /// </summary>
        /// <param name="xml">string containing xml.</param>
        /// <returns><see cref="ByteArrayPayload"/> consisting of serialized XML </returns>
        public ByteArrayPayload SerializeXml(string xml)
        {
            return null;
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
            return null;
        }

			
        public virtual void Visit(FormInstance tree)
        {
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
            return null;
        }

		 

        public virtual IInstanceSerializingVisitor NewInstance()
        {
            return null;
        }
	}
}
