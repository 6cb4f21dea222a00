using TorriTia.Core.Model.Instance;
using TorriTia.Xpath.Expr;

namespace TorriTia.Core.Util.Xpath
{
	public static class XPathReferenceOperations
	{
		/// <summary>
		/// The reference a path names, positions left open.
		/// </summary>
		public static TreeReference ConvertPathExpr(XPathPathExpr path)
		{
			return path == null ? null : path.getRef();
		}
	}
}
