/*
 * The design of a listing screen: its title, metadata, data source and a list of controls. The
 * three lookups below search that list by control type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
	[DataContract]
	public class ListingDesign
	{
		[DataMember(Name = "title")]
		public string Title { get; set; }

		[DataMember(Name = "controls")]
		public List<ListingDesignControl> Controls { get; set; }

		[DataMember(Name = "metadata")]
		public List<ScreenDesignMeta> Metadata { get; set; }

		[DataMember(Name = "dataSource")]
		public ScreenDesignDataSource DataSource { get; set; }

		/// <summary>
		/// Each lookup returns the first control of its type, so a later duplicate is ignored. It
		/// returns null when none matches, and Controls must not be null.
		/// </summary>
		public ListingDesignControl GetTitleBar()
		{
			return Controls.FirstOrDefault(c => c.Type == ListingDesignControlType.titleBar);
		}

		public ListingDesignControl GetFilterBar()
		{
			return Controls.FirstOrDefault(c => c.Type == ListingDesignControlType.filterBar);
		}

		public ListingDesignControl GetRowLine()
		{
			return Controls.FirstOrDefault(c => c.Type == ListingDesignControlType.rowLine);
		}
	}
}
