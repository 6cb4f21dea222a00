using System.Linq;
using System.Xml.Linq;
using TorriTia.Xform.Parse;

namespace TorriTia.Xform.Validation
{
	public class FormValidator
	{
		public enum ValidationOptions
		{
			Recommended,
			Required
		}
	}

	/// <summary>
	/// Checks a form's design before parsing: a model with a main instance is required, and with
	/// Recommended a body and a title are expected too.
	/// </summary>
	public class XFormValidator : FormValidator
	{
		public void ValidateForm(XDocument doc, ValidationOptions options)
		{
			XElement model = doc.Root == null ? null : doc.Root.Descendants().FirstOrDefault(e => e.Name.LocalName == "model");
			if (model == null)
				throw new XFormParseException("The form has no model");
			if (!model.Elements().Any(e => e.Name.LocalName == "instance"))
				throw new XFormParseException("The form's model has no instance");
			if (options == ValidationOptions.Recommended)
			{
				if (!doc.Root.Descendants().Any(e => e.Name.LocalName == "body"))
					throw new XFormParseException("The form has no body");
				if (!doc.Root.Descendants().Any(e => e.Name.LocalName == "title"))
					throw new XFormParseException("The form has no title");
			}
		}
	}
}
