/*
 * Describes a choice control's options drawn from a data source: the source id, how it binds,
 * filters, which columns supply the display text and the stored value, and optional sorting. Each
 * member is serialized under the short key given in its attribute.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
	[DataContract]
	public class FormDesignChoicesDataSource
	{
		[DataMember(Name = "slistid")]
		public string DataSourceId { get; set; }

		[DataMember(Name = "listbindtype")]
		public FormDesignDataSourceBindType BindType { get; set; }

		[DataMember(Name = "slfilters")]
		public List<FormDesignChoiceFilter> Filters { get; set; }

		[DataMember(Name = "displayColumn")]
		public string DisplayColumn { get; set; }

		[DataMember(Name = "valueColumn")]
		public string ValueColumn { get; set; }

		/// <summary>
		/// Nullable, so a design can leave the sort type unset.
		/// </summary>
		[DataMember(Name = "sortOrderType")]
		public RowSortType? SortType { get; set; }

		[DataMember(Name = "sortOrderColumn")]
		public string SortColumn { get; set; }
	}

	/// <summary>
	/// One filter entry of the data source; all four fields, the formula included, are plain
	/// strings.
	/// </summary>
	[DataContract]
	public class FormDesignChoiceFilter
	{
		[DataMember(Name = "header")]
		public string  Header { get; set; }

		[DataMember(Name = "filtertype")]
		public string  FilterType { get; set; }

		[DataMember(Name = "dataname")]
		public string  DataName { get; set; }

		[DataMember(Name = "formula")]
		public string  Formula { get; set; }
	}
}
