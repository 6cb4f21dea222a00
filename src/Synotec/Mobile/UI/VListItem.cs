using Synotec.Mobile.UI;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Mobile.UI
{
	/// <summary>
	/// A list row made of named parts: left and right titles and subtitles, a left and a right
	/// thumbnail, and a text badge (ThumbBox). Row kinds with extra controls derive from it and
	/// override CreateNative.
	/// </summary>
	public class VListItem : VLayout
	{
		private VLabel mTitleLeft;
		private VLabel mTitleRight;
		private VLabel mSubLeft;
		private VLabel mSubRight;
		private VImage mThumb;
		private VLabel mThumbBox;
		private VImage mThumbRight;

		#region Public Methods

		/// <summary>
		/// Returns the row as a WPF Grid. CreateNative is the override point that subclasses use to
		/// build their own grid.
		/// </summary>
		public virtual Grid ToNative()
		{
			return null;
		}

		#endregion

		#region Private Methods

		protected virtual Grid CreateNative()
		{
			return null;
		}

		#endregion

		#region Public Properties

		public VLabel TitleLeft
		{
			get { return mTitleLeft; }
			set { }
		}

		public VLabel TitleRight
		{
			get { return mTitleRight; }
			set { }
		}

		public VLabel SubLeft
		{
			get { return mSubLeft; }
			set { }
		}

		public VLabel SubRight
		{
			get { return mSubRight; }
			set { }
		}

		public VImage Thumb
		{
			get { return mThumb; }
			set { }
		}

		public VLabel ThumbBox
		{
			get { return mThumbBox; }
			set { }
		}

		public VImage ThumbRight
		{
			get { return mThumbRight; }
			set { }
		}

		#endregion
	}
}
