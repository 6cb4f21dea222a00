using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Adds no controls; everything it shows comes from FormVWidget.
	/// </summary>
	public class RestVWidget : FormVWidget
	{
        /// <summary>The values the request sends (key: the name sent, value: the data name).</summary>
        public System.Collections.Generic.List<Synotec.Common.KeyValue> Values { get; set; } = new System.Collections.Generic.List<Synotec.Common.KeyValue>();

        /// <summary>Sends the request.</summary>
        public VButton SendBtn { get; set; }
    }
}
