using System;

#if CLR20
using Microsoft.CSharp;
#endif
using TorriTia.Core;
using TorriTia.Core.Api;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Model.Util.Restorable;
using TorriTia.Core.Services.Transport.Payload;
using TorriTia.Core.Util;
using TorriTia.Core.Util.Externalizable;
using TorriTia.Core.Util.Xpath;
using TorriTia.Xpath;
using TorriTia.Xpath.Expr;

namespace TorriTia.Model.Xform
{
	 

		/// <summary> Registers support for serializing XForms with JavaRosa.
		/// This includes all xforms elements defined in the specification:
		/// http://www.w3.org/TR/xforms/slice11.html#model-prop-relevant +
		/// additional Xforms serialization data which is not relevant to 
		/// JavaRosa execution.
		/// </summary>
	 
	public class XFormsModule : IModule
	{
		 
		public  void  RegisterModule()
		{
            PrototypeFactory.setStaticHelper(new ModelPrototypeFactoryDefaults());

            XFormDataRestorable.SetXformyFactory(new DefaultXFormyFactory());
        }


        private sealed class DefaultXFormyFactory : IXFormyFactory
        {
            #region Implementation of IXFormyFactory

            public TreeReference Ref(string xpath)
            {
                return new XPathReference(XPathReference.GetPathExpr(xpath)).TreeRef;
            }

            public IDataPayload SerializeInstance(FormInstance instance)
            {
                return new XFormSerializingVisitor().CreateSerializedPayload(instance);
            }


            public FormInstance ParseRestore(byte[] data, Type restorableType)
            {
                return TorriTia.Xform.Parse.XFormParser.RestoreDataModel(data, restorableType);
            }

            public IAnswerData ParseData(string textVal, int dataType, TreeReference refvar, FormDef formDef)
            {
                TreeElement node = formDef == null ? null : formDef.MainInstance.ResolveReference(refvar);
                return TorriTia.Xform.Parse.XFormParser.ParseData(textVal, dataType, node);
            }

            public string SerializeData(IAnswerData data)
            {
                return data == null ? null : XFormSerializingVisitor.SerializeAnswer(data);
            }

            #endregion

            #region Implementation of IXFormyFactory

            public XPathConditional RefToPathExpr(TreeReference refvar)
            {
                return new XPathConditional(refvar.ToString());
            }

            #endregion
        }
    }
}
