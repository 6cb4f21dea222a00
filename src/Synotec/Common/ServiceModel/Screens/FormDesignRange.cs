/*
 * An optional min/max range switched by IsEnabled. The bounds are kept as strings, not numbers.
 */
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
	[DataContract]
	public class FormDesignRange
	{
		[DataMember(Name = "isEnabled")]
		public bool  IsEnabled { get; set; }
		[DataMember(Name = "min")]
		public string  Minimum { get; set; }
		[DataMember(Name = "max")]
		public string  Maximum { get; set; }
	}
}
