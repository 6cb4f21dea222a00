/*
 * Data contracts for an icon board screen: a title, metadata and a list of controls. Each control
 * is an icon with a button, a badge and older-format fields. Image picks the picture an icon
 * shows, falling back from the newer button field to the deprecated one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
	[DataContract]
	public class IconBoardDesign
	{
		[DataMember(Name = "title")]
		public string Title { get; set; }

		[DataMember(Name = "controls")]
		public List<IconBoardDesignControl> Controls { get; set; }

		[DataMember(Name = "metadata")]
		public List<ScreenDesignMeta> Metadata { get; set; }

		/// <summary>
		/// Returns the first control of any type, or null when the list is empty; Controls must not
		/// be null.
		/// </summary>
		public IconBoardDesignControl GetTitleBar()
		{
			return Controls.FirstOrDefault(c => true);
		}
	}

	[DataContract]
	public class IconBoardDesignControl : ScreenDesignControlBase
	{
		/// <summary>
		/// An icon on the board: what it shows, how it looks and the screen (Tag, ScreenKey) or
		/// item (ID) it opens.
		/// </summary>
		public Guid ID { get; set; }
		/// <summary>
		/// ID through Tag have no DataMember attribute, so the data contract serializer leaves them
		/// out; they exist only in memory.
		/// </summary>
		public string Name { get; set; }
		public string IconText { get; set; }
		public string Icon { get; set; }
		public string IconFontIcon { get; set; }
		public int IconSize { get; set; }
		public string AccentColor { get; set; }
		public string FontColor { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }
		public int DisplayOrder { get; set; }
		public Guid ScreenKey { get; set; }
		public int StorageVersionNo { get; set; }
		public object Tag { get; set; }

		/// <summary>
		/// The image the icon shows: its button's icon, else its own, else the old design's.
		/// </summary>
		public string Image { get { return IconBtn?.Icon ?? Icon ?? DeprecatedDisplayIcon; } }

		[DataMember(Name = "type")]
		public IconBoardControlType Type { get; set; }
		[DataMember(Name = "autoIcons")]
		public bool AutoIcons { get; set; }

		#region Icon Controls
		[DataMember(Name = "iconBtn")]
		public ScreenDesignButton IconBtn { get; set; }
		[DataMember(Name = "badgeBtn")]
		public ScreenDesignButton BadgeBtn { get; set; }
		#endregion

		#region Deprecated
		/// <summary>
		/// Older design fields, still read from their original keys. Image falls back to
		/// DeprecatedDisplayIcon only when both newer icon values are null.
		/// </summary>
		[DataMember(Name = "iconTitle")]
		public ScreenDesignTranslationText DeprecatedIconTitle { get; set; }
		[DataMember(Name = "displayIcon")]
		public string DeprecatedDisplayIcon { get; set; }
		[DataMember(Name = "interaction")]
		public ScreenDesignInteraction DeprecatedInteraction { get; set; }
		#endregion
	}
}
