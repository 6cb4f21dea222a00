using System;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Services.Transport.Payload;
using TorriTia.Xpath;

namespace TorriTia.Core.Model.Util.Restorable
{
	/// <summary>
	/// What saving and restoring form data needs from the XForms side: references from paths,
	/// instance serialization and answer text in and out.
	/// </summary>
	public interface IXFormyFactory
	{
		TreeReference Ref(string xpath);

		IDataPayload SerializeInstance(FormInstance instance);

		FormInstance ParseRestore(byte[] data, Type restorableType);

		IAnswerData ParseData(string textVal, int dataType, TreeReference refvar, FormDef formDef);

		string SerializeData(IAnswerData data);

		XPathConditional RefToPathExpr(TreeReference refvar);
	}

	public static class XFormDataRestorable
	{
		private static IXFormyFactory factory;

		public static void SetXformyFactory(IXFormyFactory xformyFactory)
		{
			factory = xformyFactory;
		}
	}
}
