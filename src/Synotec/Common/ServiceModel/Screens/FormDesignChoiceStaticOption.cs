/*
 * Data contracts for a fixed list of choice options. Each option pairs a stored value with
 * translatable display text, and the collection type serializes the options as a plain list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
	[CollectionDataContract]
	public class FormDesignChoiceStaticOptions : List<FormDesignChoiceStaticOption>
	{
	}

	[DataContract]
	public class FormDesignChoiceStaticOption
	{
		[DataMember(Name = "val")]
		public string Value { get; set; }

		[DataMember(Name = "text")]
		public ScreenDesignTranslationText  Text { get; set; }
	}
}
