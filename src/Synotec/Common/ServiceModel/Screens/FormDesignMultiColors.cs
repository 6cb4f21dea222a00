/*
 * Holds five colour values as strings for a control that uses several colours. Each one is
 * serialized under its own numbered key.
 */
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
	[DataContract]
	public class FormDesignMultiColors
	{
		[DataMember(Name = "color1")]
		public string Color1 { get; set; }

		[DataMember(Name = "color2")]
		public string Color2 { get; set; }

		[DataMember(Name = "color3")]
		public string Color3 { get; set; }

		[DataMember(Name = "color4")]
		public string Color4 { get; set; }

		[DataMember(Name = "color5")]
		public string Color5 { get; set; }
	}
}
