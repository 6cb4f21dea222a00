using System.IO;


using System.Xml.Linq;
using TorriTia.Core;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Util.Externalizable;
using TorriTia.Core.Util.Xpath;
using TorriTia.Core.Util;
using TorriTia.Xform;

using TorriTia.Core.Model;
using TorriTia.Xpath.Expr;
using TorriTia.Xpath;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Core.Model.Instance;


namespace TorriTia.Xform.Parse
{
	/// <summary>
	/// Clients of the XformParser who do not have access to
	/// a concrete reader can use this factory
	/// to obtain a valid XFormParser containing one. The default
	/// should be a valid Xform parser.
	/// </summary>
	public class XFormParserFactory : IXFormParserFactory
	{
		 

        /// <summary>
        /// Every overload is virtual so that a subclass can return a parser built over a concrete
        /// reader.
        /// </summary>
        public virtual XFormParser GetXFormParser(StreamReader reader)
        {
            return new XFormParser(reader);
        }
    
		 

        public virtual XFormParser GetXFormParser(XDocument doc)
        {
            return new XFormParser(doc);
        }
    
		
        /// <summary>
        /// This overload takes the form and its instance data as separate streams.
        /// </summary>
        public virtual XFormParser GetXFormParser(StreamReader form, StreamReader instance)
        {
            return new XFormParser(form, instance);
        }
    
		
        /// <summary>
        /// This overload takes the form and its instance data as separate parsed documents.
        /// </summary>
        public virtual XFormParser GetXFormParser(XDocument form, XDocument instance)
        {
            return new XFormParser(form, instance);
        }
	}
}
