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

		/// <summary>
		/// Every part exists from the start, so callers set item.TitleLeft.Text straight away.
		/// </summary>
		public VListItem()
		{
			mTitleLeft = new VLabel();
			mTitleRight = new VLabel();
			mSubLeft = new VLabel();
			mSubRight = new VLabel();
			mThumb = new VImage();
			mThumbBox = new VLabel();
			mThumbRight = new VImage();
		}

		#region Public Methods

		/// <summary>
		/// Returns the row as a WPF Grid. CreateNative is the override point that subclasses use to
		/// build their own grid.
		/// </summary>
		public new virtual Grid ToNative()
		{
			// The row is built and attached on first use, then kept.
			if (_panel == null)
				Attach(CreateNative());

			return base.ToNative();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Thumb and badge on the left, titles over subtitles in the middle (left ones take the
		/// spare width), the right thumb last. Each part is attached to the control made for it.
		/// </summary>
		protected virtual Grid CreateNative()
		{
			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			AddPart(grid, mThumb, new Image(), 0, 0, 2);
			AddPart(grid, mThumbBox, new TextBlock() { VerticalAlignment = VerticalAlignment.Center }, 0, 0, 2);
			AddPart(grid, mTitleLeft, new TextBlock() { FontWeight = FontWeights.Bold }, 1, 0, 1);
			AddPart(grid, mSubLeft, new TextBlock(), 1, 1, 1);
			AddPart(grid, mTitleRight, new TextBlock(), 2, 0, 1);
			AddPart(grid, mSubRight, new TextBlock(), 2, 1, 1);
			AddPart(grid, mThumbRight, new Image(), 3, 0, 2);

			return grid;
		}

		/// <summary>
		/// Places native in the grid cell and attaches part to it; a part set to null is left out.
		/// </summary>
		protected void AddPart(Grid grid, VVisualElement part, FrameworkElement native, int column, int row, int rowSpan)
		{
			if (part == null)
				return;

			Grid.SetColumn(native, column);
			Grid.SetRow(native, row);
			Grid.SetRowSpan(native, rowSpan);
			grid.Children.Add(native);
			part.Attach(native);
		}

		#endregion

		#region Public Properties

		public VLabel TitleLeft
		{
			get { return mTitleLeft; }
			set { mTitleLeft = value; }
		}

		public VLabel TitleRight
		{
			get { return mTitleRight; }
			set { mTitleRight = value; }
		}

		public VLabel SubLeft
		{
			get { return mSubLeft; }
			set { mSubLeft = value; }
		}

		public VLabel SubRight
		{
			get { return mSubRight; }
			set { mSubRight = value; }
		}

		public VImage Thumb
		{
			get { return mThumb; }
			set { mThumb = value; }
		}

		public VLabel ThumbBox
		{
			get { return mThumbBox; }
			set { mThumbBox = value; }
		}

		public VImage ThumbRight
		{
			get { return mThumbRight; }
			set { mThumbRight = value; }
		}

		#endregion
	}
}
